/*
 * Shows an organization's details alongside a video whose size follows the device orientation,
 * using the `video` element on Android and `videoIOS` elsewhere. Each layout pass re-enables free
 * rotation and gives the video a 16:9 height while the view is taller than wide. When the portrait
 * state differs from the stored `_isPortrait` flag, a platform handler resizes the video to fill
 * the display in landscape. Closing the video locks portrait and then frees rotation again, after
 * three seconds on Android. Bindable properties carry the model and the commands that the XAML
 * binds to.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Ioc;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrganizationOverview : ContentView
    {
        /// <summary>
        /// Supplies the token for the delayed rotation unlock in CloseVideo; on Android it is
        /// replaced with a new source on every layout pass.
        /// </summary>
        CancellationTokenSource _cts;

        /// <summary>
        /// Converts the display width from pixels to device-independent units, then scales it to
        /// 16:9; for example, 1080 px at density 3 gives 360 units, and 360 / 16 * 9 = 202.5.
        /// </summary>
        double VideoHeightInRatio { get => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 16 * 9; }

        /// <summary>
        /// Starts as true, so a first layout that is wider than tall counts as a change and runs
        /// the landscape branch.
        /// </summary>
        bool _isPortrait = true;

        public OrganizationOverview()
        {
            InitializeComponent();

            _cts = new CancellationTokenSource();

            var iScreenService = App.Current.Container.Resolve<IScreenManagmentService>();
            var safeArea = iScreenService.GetSafeAreaInsets();
            // Only the top inset is applied, which pushes the content below the top safe-area
            // edge.
            Padding = new Thickness(0,safeArea.Top, 0, 0);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // This runs on every size change, so rotation is free again after any later layout,
            // even if CloseVideo has just locked portrait.
            App.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation();

            if (Device.RuntimePlatform == Device.Android)
            {
                _cts = new CancellationTokenSource();
                if (height > width)
                    video.HeightRequest = VideoHeightInRatio;
            }
            else
            {
                if (height > width)
                    videoIOS.HeightRequest = VideoHeightInRatio;
            }

            // The handlers run only when the portrait/landscape state flips, not on every resize.
            if (_isPortrait != height > width)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    HandleAndroidOrientationChange(width, height);
                }
                else
                {
                    HandleIOSOrientationChange(width, height);
                }
            }
        }
        
        private void HandleAndroidOrientationChange(double width, double height)
        {
            if (width > height)
            {
                _isPortrait = false;
                // In landscape the video takes the full display size, converted from pixels to
                // units.
                video.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                video.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
            }
            else
            {
                _isPortrait = true;
                video.HeightRequest = VideoHeightInRatio;
            }
        }

        private void HandleIOSOrientationChange(double width, double height)
        {
            if (width > height)
            {
                _isPortrait = false;
                // On iOS the landscape height is the display height in units minus 20.
                videoIOS.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - 20;
                videoIOS.WidthRequest = DeviceDisplay.MainDisplayInfo.Width/DeviceDisplay.MainDisplayInfo.Density;
            }
            else
            {
                _isPortrait = true;
                // Clears the left, top and right margins and keeps the existing bottom margin.
                videoIOS.Margin = new Thickness(0,0,0, videoIOS.Margin.Bottom);
                videoIOS.HeightRequest = VideoHeightInRatio;
            }
        }

        void CloseVideo(object sender, System.EventArgs e)
        {
            App.Current.Container.Resolve<IScreenManagmentService>().SetLockedPortraitOrientation();
            // On Android the unlock waits three seconds and is tied to the current `_cts` token;
            // other platforms unlock straight away.
            if (Device.RuntimePlatform == Device.Android) 
                Task.Delay(3000).ContinueWith(x => { App.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation(); }, _cts.Token);
            else
                App.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation();
        }

        public OrganizationDetails Model
        {
            get => (OrganizationDetails)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        /// <summary>
        /// Each bindable property below is registered under its own name with this view as the
        /// owner, so XAML bindings can set the model and the commands.
        /// </summary>
        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(OrganizationDetails), typeof(OrganizationOverview));

        public ICommand OpenWebsiteCommand
        {
            get => (ICommand)GetValue(OpenWebsiteCommandProperty);
            set => SetValue(OpenWebsiteCommandProperty, value);
        }

        public static readonly BindableProperty OpenWebsiteCommandProperty =
            BindableProperty.Create(nameof(OpenWebsiteCommand), typeof(ICommand), typeof(OrganizationOverview));

        public ICommand LikeCommand
        {
            get => (ICommand)GetValue(LikeCommandProperty);
            set => SetValue(LikeCommandProperty, value);
        }

        public static readonly BindableProperty LikeCommandProperty =
            BindableProperty.Create(nameof(LikeCommand), typeof(ICommand), typeof(OrganizationOverview));

        public ICommand OpenSocialCommand
        {
            get => (ICommand)GetValue(OpenSocialCommandProperty);
            set => SetValue(OpenSocialCommandProperty, value);
        }

        public static readonly BindableProperty OpenSocialCommandProperty =
            BindableProperty.Create(nameof(OpenSocialCommand), typeof(ICommand), typeof(OrganizationOverview));
    }
}
