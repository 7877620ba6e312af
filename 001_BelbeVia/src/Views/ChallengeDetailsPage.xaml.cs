/*
 * Shows a challenge video in a page that switches between an inline portrait layout and a
 * fullscreen landscape layout as the device rotates. OnSizeAllocated compares the new size with
 * the _isPortrait flag and, on a real change, calls the Android or iOS handler. Each handler swaps
 * the two labels, collapses or restores the last row of topGrid, and resizes the video, the first
 * row of mainGrid and the scroll view. Rotation is unlocked while the page is visible and locked
 * to portrait when it disappears or the video is closed. _cts links the delayed Android unlock in
 * CloseVideo to the page's visibility.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelbeVia.Events;
using BelbeVia.Interfaces;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChallengeDetailsPage : BaseContentPage
    {
        private BaseContentPage challengeDetailsPage;
        /// <summary>
        /// The handlers use video only on Android and videoIOS only on iOS.
        /// </summary>
        private WebView video;
        private Controls.InlineVideoWebView videoIOS;
        private FFImageLoading.Forms.CachedImage blogImage;
        private Label nonFullscreenLabel;
        private Label fullscreenLabel;
        private Grid mainGrid;
        private Grid topGrid;
        private Controls.CmScrollView scrollView;

        /// <summary>
        /// On Android this is replaced on each appearance and cancelled on disappearing, so a
        /// delayed unlock queued by CloseVideo is dropped once the page is left.
        /// </summary>
        CancellationTokenSource _cts;

        /// <summary>
        /// Display width in device-independent units, scaled to 16:9. For example, 1080 px at
        /// density 3 gives 360, and 360 / 16 * 9 = 202.5. The width follows the current
        /// orientation.
        /// </summary>
        double VideoHeightInRatio => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 16 * 9;

        /// <summary>
        /// Starts true to match the portrait lock set when the page is left.
        /// </summary>
        bool _isPortrait = true;

        public ChallengeDetailsPage()
        {
            InitializeComponent();
            _cts = new CancellationTokenSource();
            // The top safe-area inset becomes top padding, so content starts below the status
            // area.
            var insets = Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().GetSafeAreaInsets();
            Padding = new Thickness(0, insets.Top, 0, 0);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Returns when the stored orientation already matches the new size. For example, width
            // 400 and height 800 with _isPortrait true changes nothing.
            if (_isPortrait == height > width) return;

            if (Device.RuntimePlatform == Device.Android)
            {
                HandleAndroidOrientationChange(width, height);
            }
            else
            {
                HandleIOSOrientationChange(width, height);
            }
        }

        void HandleAndroidOrientationChange(double width, double height)
        {
            if (width > height)
            {
                 nonFullscreenLabel.IsVisible = false;
                 fullscreenLabel.IsVisible = true;

                // Collapses the last row of topGrid so the video can take the screen.
                topGrid.RowDefinitions.Last().Height =  0;
                _isPortrait = false;

                Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFullScreen();

                // The video fills the whole display. For example, 1920x1080 px at density 3 gives
                // 640x360, and row 0 becomes 360 + 90 = 450.
                video.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                video.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
                 mainGrid.RowDefinitions[0].Height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density + 90;

                // Scrolls to the top before disabling scrolling, so the video stays in view.
                scrollView.ScrollToAsync(0, 0, false);
                scrollView.IsEnabled = false;
                Prism.PrismApplicationBase.Current.MainPage.AnchorY = Prism.PrismApplicationBase.Current.MainPage.Height;
                // Animates the main page over 250 ms to the full display height plus 100.
                Prism.PrismApplicationBase.Current.MainPage.LayoutTo(new Rectangle(0, 0, Application.Current.MainPage.Width, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density + 100), 250);
            }
            else
            {
                fullscreenLabel.IsVisible = false;
                nonFullscreenLabel.IsVisible = true;
                topGrid.RowDefinitions.Last().Height =  GridLength.Auto;
                _isPortrait = true;

                // Returns the video to the 16:9 inline height, with row 0 kept 90 taller.
                video.HeightRequest = VideoHeightInRatio;
                 mainGrid.RowDefinitions[0].Height = VideoHeightInRatio + 90;

                scrollView.IsEnabled = true;
                // Reverses the SetFullScreen call made in the landscape branch.
                Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().ResetScreenSettings();
            }
        }

        void HandleIOSOrientationChange(double width, double height)
        {
            if (width > height)
            {
                 nonFullscreenLabel.IsVisible = false;
                 fullscreenLabel.IsVisible = true;

                // Publishing true on HideTabBarEvent asks subscribers to hide the tab bar. The
                // portrait branch publishes false.
                Prism.PrismApplicationBase.Current.Container.Resolve<IEventAggregator>().GetEvent<HideTabBarEvent>()
                                    .Publish(true);
                topGrid.RowDefinitions.Last().Height = 0;
                _isPortrait = false;

                // The insets are read here and used as side margins, so the video clears the left
                // and right safe areas once padding is removed.
                var insets = Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().GetSafeAreaInsets();
                Padding = new Thickness(0);
                BackgroundColor = Color.Black;
                mainGrid.BackgroundColor = Color.Black;
                
                videoIOS.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - 20;
                videoIOS.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                videoIOS.Margin = new Thickness(insets.Left, 0, insets.Right, videoIOS.Margin.Bottom);
                mainGrid.RowDefinitions[0].Height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density + 180;
                // Animates the scroll view over 250 ms to cover the whole display.
                scrollView.LayoutTo(new Rectangle(0, 0,DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density,DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density), 250);

                scrollView.ScrollToAsync(0, 0, false);
                scrollView.ScrollEnabled = false;

            }
            else
            {
                fullscreenLabel.IsVisible = false;
                nonFullscreenLabel.IsVisible = true;

                Prism.PrismApplicationBase.Current.Container.Resolve<IEventAggregator>().GetEvent<HideTabBarEvent>()
                                    .Publish(false);
                topGrid.RowDefinitions.Last().Height = GridLength.Auto;
                _isPortrait = true;

                var insets = Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().GetSafeAreaInsets();
                // Restores the top safe-area padding that the landscape branch removed.
                Padding = new Thickness(0, insets.Top + 1, 0, 0);

                // Clears the side margins and keeps the existing bottom margin.
                videoIOS.Margin = new Thickness(0, 0, 0, videoIOS.Margin.Bottom);
                videoIOS.HeightRequest = VideoHeightInRatio;
                mainGrid.RowDefinitions[0].Height = VideoHeightInRatio + 90;
                // The scroll view height is the display height minus the top inset added back as
                // padding.
                scrollView.LayoutTo(new Rectangle(0, 0, Application.Current.MainPage.Width, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - insets.Top), 250);

                scrollView.Orientation = ScrollOrientation.Vertical;
                scrollView.ScrollEnabled = true;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rotation is unlocked only while the page is visible. OnDisappearing locks it again.
            Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation();

            if (Device.RuntimePlatform == Device.Android)
            {
                // A fresh source is needed because the previous one was cancelled in
                // OnDisappearing and cannot be reset.
                _cts = new CancellationTokenSource();
                video.HeightRequest = VideoHeightInRatio;
            }
            else
                videoIOS.HeightRequest = VideoHeightInRatio;
        }

        protected override void OnDisappearing()
        {
            Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetLockedPortraitOrientation();

            // Leaving in landscape would keep the tab bar hidden, so false is published to show it
            // again.
            if (!_isPortrait)
            {
                Prism.PrismApplicationBase.Current.Container.Resolve<IEventAggregator>().GetEvent<HideTabBarEvent>()
                                    .Publish(false);
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                // Cancels any pending delayed unlock from CloseVideo.
                _cts.Cancel();
                // Runs script in the WebView that pauses every video element on the page.
                const string javascriptPauseCommand = "\n                            var videos = document.querySelectorAll('video');  \n                            [].forEach.call(videos, function(video) { video.pause(); });";
                video.Eval(javascriptPauseCommand);
            }
            else
            {
                // Invoked only if a handler is attached.
                videoIOS.StopVideoPlaying?.Invoke(this, null);
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Forces portrait, then unlocks rotation again. On Android the unlock waits 3 seconds and
        /// is skipped if _cts is cancelled first. On iOS it happens at once.
        /// </summary>
        void CloseVideo(object sender, EventArgs e)
        {
            Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetLockedPortraitOrientation();
            if (Device.RuntimePlatform == Device.Android)
            {
                Task.Delay(3000).ContinueWith(t => Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation(), _cts.Token);
            }
            else
                Prism.PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation();
        }
    }
}
