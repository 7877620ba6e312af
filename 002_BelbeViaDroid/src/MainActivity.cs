/*
 * Serves as the Android launcher activity: it registers platform services in the Prism container,
 * starts the UI and SDK plugins, and then loads the shared App. Once the app is loaded it resolves
 * the device installation service. If notifications are supported, it asks Firebase for a
 * messaging token, which arrives later in OnSuccess and is stored both on that service and in
 * secure storage. Notification taps reach ProcessNotificationActions at launch through the
 * starting intent and later through OnNewIntent. Activity and permission results are passed on to
 * the plugins that asked for them.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.Content;
using BelbeVia.Droid.Services;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Services;
using Firebase.Messaging;
using FFImageLoading.Forms.Platform;
using LabelHtml.Forms.Plugin.Droid;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using NativeMedia;
using Prism;
using Prism.Ioc;
using Prism.Plugin.Popups;
using Raygun4Xamarin.Forms.Android;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using Xamarin.Facebook;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Firebase;

namespace BelbeVia.Droid
{
    [Activity(Label = "Medical Missions", Icon = "@drawable/icon_MM", Theme = "@style/MyThemeMM.Splash", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : FormsAppCompatActivity, IOnSuccessListener
    {
        /// <summary>
        /// Supplies the Android implementations of shared interfaces. Register gives a new instance
        /// on each resolve, while the device installation service and the background worker are
        /// singletons, so state such as the token set in OnSuccess is seen by every later resolve.
        /// </summary>
        public class AndroidInitializer : IPlatformInitializer
        {
            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
                containerRegistry.Register<IFacebookSignInService, FacebookSignInServiceiAndroid>();
                containerRegistry.Register<Interfaces.IAppleSignInService, WebAppleSignInService>();
                containerRegistry.Register<BelbeVia.Infrastructure.IImageResizerService, ImageResizerService>();
                containerRegistry.RegisterSingleton<IDeviceInstallationService, DeviceInstallationService>();

                containerRegistry.Register<BelbeVia.Infrastructure.IFileHelper, BelbeVia.Droid.Services.FileHelper>();

                containerRegistry.Register<INotificationSettingsService, NotificationSettingsService>();

                containerRegistry.Register<IFirebaseAnalyticsService, FirebaseAnalyticsService>();

                containerRegistry.Register<IKeyboardService, KeyboardService>();
                containerRegistry.Register<IScreenManagmentService, ScreenManagmentService>();
                containerRegistry.Register<IVideoTrimmingService, VideoTrimmingService>();
                containerRegistry.Register<BelbeVia.Infrastructure.IVideoCompression, BelbeVia.Droid.Services.VideoCompression>();
                containerRegistry.RegisterSingleton<IBackgroundWorker, BelbeVia.Droid.Services.BackgroundWorker>();
            }
        }

        /// <summary>
        /// Set in OnCreate, so it points to the most recently created activity even after the
        /// activity is recreated.
        /// </summary>
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Popup.Init(this);

            FacebookSdk.ClientToken = "YOUR_FACEBOOK_CLIENT_TOKEN";
            FacebookSdk.SdkInitialize(ApplicationContext);

            if (this != Instance)
            {
                Instance = this;
            }

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            NativeMedia.Platform.Init(this, savedInstanceState);

            HtmlLabelRenderer.Initialize();

            Forms.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);
            LoadApplication(new App(new AndroidInitializer()));
            // App.Current.Container is only usable after LoadApplication has built the App with
            // AndroidInitializer's registrations, so this resolve must stay below that call.
            var deviceInstallationService = App.Current.Container.Resolve<IDeviceInstallationService>();

            FirebaseApp.InitializeApp(ApplicationContext);
            if (deviceInstallationService.NotificationsSupported)
            {
                // The token is delivered later to this activity's OnSuccess; no token is requested
                // when notifications are not supported.
                FirebaseMessaging.Instance.GetToken().AddOnSuccessListener(this);
            }

            // Covers a cold start from a notification tap, where the notification extras ride on
            // the launching intent.
            ProcessNotificationActions(Intent);
            RaygunPlatform.Configure(this);
            CreateNotificationChannel();
        }

        /// <summary>
        /// Lets an open popup take the back press; base.OnBackPressed is passed as the action to
        /// run when no popup handles it.
        /// </summary>
        public override void OnBackPressed() => Popup.SendBackPressed(base.OnBackPressed);

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Every result is offered to the Facebook login callback first. NativeMedia handles
            // only results it recognizes as its own, and base runs for all of them.
            BelbeVia.Droid.Services.FacebookAndroid.Instance.OnActivityResult(requestCode, (int)resultCode, data);

            if (NativeMedia.Platform.CheckCanProcessResult(requestCode, resultCode, data))
            {
                NativeMedia.Platform.OnActivityResult(requestCode, resultCode, data);
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Receives the Firebase messaging token. Because the service is a singleton, setting Token
        /// here is visible everywhere it is resolved, and the same value is also kept under the
        /// "device_token" key.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            var deviceInstallationService = App.Current.Container.Resolve<IDeviceInstallationService>();
            deviceInstallationService.Token = result.ToString();

            SecureStorage.SetAsync("device_token", result.ToString());
        }

        /// <summary>
        /// Only intents with a notificationType extra are routed. ResourceId falls back to the
        /// challengeId extra and GroupId to an empty string; for example, an intent with
        /// notificationType and challengeId but no resourceId routes with ResourceId set to the
        /// challengeId value. Exceptions are caught here, so a failure does not propagate out of
        /// OnCreate or OnNewIntent.
        /// </summary>
        private void ProcessNotificationActions(Intent intent)
        {
            try
            {
                if (intent != null)
                {
                    if (intent.HasExtra("notificationType"))
                    {

                        var notification_payload = new NotificationModel
                        {
                            NotificationType = intent.HasExtra("notificationType") ? intent.GetStringExtra("notificationType") : "",
                            ResourceId = intent.HasExtra("resourceId") ? intent.GetStringExtra("resourceId") : intent.GetStringExtra("challengeId"),
                            GroupId = intent.HasExtra("groupId") ? intent.GetStringExtra("groupId") : ""
                        };
                        var notificationActionService = App.Current.Container.Resolve<INotificationActionService>();
                        notificationActionService.RouteNotification(notification_payload);
                    }

                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// When Android hands this existing activity a new intent, it arrives here rather than in
        /// OnCreate, so notification extras are handled the same way.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            ProcessNotificationActions(intent);
        }

        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Creating a channel whose ID already exists does not make a duplicate on Android, so
            // this can run on every OnCreate.
            var channel = new NotificationChannel(CHANNEL_ID,
                "FCM Notifications",
                NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        /// <summary>
        /// Notifications posted with this ID land in the channel created in
        /// CreateNotificationChannel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;


        /// <summary>
        /// Reports an uncaught Java throwable to App Center Crashes and logs its message; it
        /// neither rethrows nor hands off to another handler.
        /// </summary>
        public class CustomExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler
        {

            public void UncaughtException(Java.Lang.Thread t, Java.Lang.Throwable e)
            {
                Crashes.TrackError(e);
                App.Logger.Log(e.Message);
            }

        }

    }
}
