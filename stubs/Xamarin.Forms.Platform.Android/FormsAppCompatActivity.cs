// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Xamarin.Forms application.
using System;
using System.ComponentModel;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Application application;
        Platform platform;
        bool started;

        // Makes the application current, shows its main page (and each later one), and starts it with the activity.
        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            this.application = application;
            Application.SetCurrentApplication(application);
            platform = new Platform(this, application);
            SetContentView(platform.RootView);
            application.PropertyChanged += OnApplicationPropertyChanged;
            platform.SetPage(application.MainPage);
        }

        /// <summary>
        /// Only the start is sent here; the Xamarin.Forms activity also sends sleep and resume as
        /// the activity pauses and comes back.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (application != null && !started)
            {
                started = true;
                application.SendStart();
            }
        }

        public override void OnBackPressed()
        {
            if (platform != null && platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                platform.SetPage(application.MainPage);
        }
    }
}
