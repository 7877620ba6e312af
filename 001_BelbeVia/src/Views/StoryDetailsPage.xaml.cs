/*
 * Shows a story's details: it appends the story's HTML description when the view model reports it
 * loaded and, for video stories, switches the video between an inline 16:9 box and a full-screen
 * landscape layout as the device rotates. OnSizeAllocated compares the new shape with _isPortrait
 * and, only when it changes for a video story, calls the Android or the iOS handler. Android
 * resizes the `video` element and uses the screen service's full-screen mode; iOS resizes
 * `videoIOS` within the safe-area insets and hides the tab bar through HideTabBarEvent.
 * OnAppearing unlocks rotation, OnDisappearing locks portrait and stops playback, and CloseVideo
 * locks portrait and then unlocks rotation again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelbeVia.Controls;
using BelbeVia.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Ioc;
using BelbeVia.ViewModels;
using BelbeVia.Interfaces;
using BelbeVia.Events;
using Xamarin.Essentials;
using Prism.Events;
using BelbeVia.Extensions;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoryDetailsPage : BaseContentPage
    {
        /// <summary>
        /// Cancels the delayed Android rotation unlock queued by CloseVideo. OnDisappearing cancels
        /// it, and OnAppearing makes a new one on Android so a later CloseVideo is not left holding
        /// an already cancelled token.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Height in device-independent units for a 16:9 box as wide as the display. For example,
        /// 1080 px at density 2.625 gives 411.43 / 16 * 9 ≈ 231.4.
        /// </summary>
        private double VideoHeightInRatio => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 16 * 9;

        /// <summary>
        /// Starts as true, so the first layout in landscape counts as a change. Only the two
        /// orientation handlers update it, which means it stays true for stories that are not
        /// videos.
        /// </summary>
        private bool _isPortrait = true;

        /// <summary>
        /// Set only when iOS enters landscape and read back when it returns to portrait. Because
        /// the portrait branch runs only after a landscape one, the saved values are always set
        /// before they are used.
        /// </summary>
        private Color _portraitBackgroundColor;
        private Color _portraitNavBarColor;

        public StoryDetailsPage()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(gallery, CreateUpperImageTemplate());
            _cts = new CancellationTokenSource();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Each time a view model of this type is bound, the handler is subscribed to that view
            // model's event.
            if(BindingContext is StoryDetailsPageViewModel viewModel)
                viewModel.StoryDescriptionLoaded += OnStoryDescriptionLoaded;
        }
        private void OnStoryDescriptionLoaded(object sender, EventArgs e)
        {
            // The view model passes the HTML as the sender rather than in the event args, and any
            // other sender is ignored. Each raise appends one more label, so raising twice shows
            // the description twice.
            if (sender is string storyHtml)
            {
                htmlContainer.Children.Add(new LabelHtml.Forms.Plugin.Abstractions.HtmlLabel
                {
                    Text = storyHtml,
                    Style = (Style)Application.Current.Resources["AssistiveTextLabelStyle"],
                    LinkColor = (Color)Application.Current.Resources["accentColor12"],
                    Margin = new Thickness(16, 8, 16, 0)
                });
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Height greater than width means portrait. Comparing this with the stored flag makes
            // the handlers run only when the orientation changes, not on every layout pass.
            if (_isPortrait != (height > width))
            {
                if (BindingContext is StoryDetailsPageViewModel viewModel && viewModel.Story != null && viewModel.Story.Type == StoryTypeEnum.Video)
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
        }

        private void HandleAndroidOrientationChange(double width, double height)
        {
            if (width > height)
            {
                nonFullscreenLabel.IsVisible = false;
                fullscreenLabel.IsVisible = true;

                _isPortrait = false;

                var screenService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();
                screenService.SetFullScreen();

                video.WidthRequest = width;
                // The display height is divided by density to convert pixels into the layout's
                // units, so the video fills the screen vertically.
                video.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
                

                mainGrid.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
                // The page is scrolled back to the top so the video is in view, and then scrolling
                // is disabled while in full screen.
                scrollView.ScrollToAsync(0, 0, false);
                scrollView.IsEnabled = false;

                Application.Current.MainPage.AnchorY = Application.Current.MainPage.Height;
                Application.Current.MainPage.LayoutTo(new Rectangle(0, 0, Application.Current.MainPage.Width, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density + 100));
            }
            else
            {
                fullscreenLabel.IsVisible = false;
                nonFullscreenLabel.IsVisible = true;

                _isPortrait = true;

                // Only the heights go back to the 16:9 value. The width set for landscape is left
                // as it was.
                video.HeightRequest = VideoHeightInRatio;
                mainGrid.HeightRequest = VideoHeightInRatio;
                scrollView.IsEnabled = true;

                var screenService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();
                screenService.ResetScreenSettings();
            }
        }

        private void HandleIOSOrientationChange(double width, double height)
        {
            if (width > height)
            {
                nonFullscreenLabel.IsVisible = false;
                fullscreenLabel.IsVisible = true;

                var eventAggregator = PrismApplicationBase.Current.Container.Resolve<IEventAggregator>();
                // Hides the tab bar while in landscape. The portrait branch and OnDisappearing
                // publish false to show it again.
                eventAggregator.GetEvent<HideTabBarEvent>().Publish(true);

                _isPortrait = false;

                var screenService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();

                var safeAreaInsets = screenService.GetSafeAreaInsets();
                Padding = new Thickness(0, 0, 0, 0);
                // The bottom inset is subtracted from the height and the insets are applied as
                // margin, so the video stays inside the safe area.
                videoIOS.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - safeAreaInsets.Bottom;
                videoIOS.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                videoIOS.Margin = safeAreaInsets;
                mainGrid.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
                // The current colors are saved before they are overridden, so the portrait branch
                // can restore them.
                _portraitBackgroundColor = BackgroundColor;
                _portraitNavBarColor = NavBarColor;
                BackgroundColor = Color.Black;
                NavBarColor = Color.Red;

                scrollView.LayoutTo(new Rectangle(0, 0, DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density));
                scrollView.ScrollToAsync(0, 0, false);
                scrollView.ScrollEnabled = false;
            }
            else
            {
                fullscreenLabel.IsVisible = false;
                nonFullscreenLabel.IsVisible = true;

                var eventAggregator = PrismApplicationBase.Current.Container.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<HideTabBarEvent>().Publish(false);

                _isPortrait = true;

                var screenService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();

                var safeAreaInsets = screenService.GetSafeAreaInsets();

                videoIOS.Margin = new Thickness(0);
                BackgroundColor = _portraitBackgroundColor;
                NavBarColor = _portraitNavBarColor;
                videoIOS.HeightRequest = VideoHeightInRatio;
                mainGrid.HeightRequest = VideoHeightInRatio;

                // Lays the scroll view out at full display height minus the top inset, adds bottom
                // padding, and puts the top safe-area inset (plus one) back as page padding, since
                // landscape had cleared it.
                scrollView.LayoutTo(new Rectangle(0, 0, Application.Current.MainPage.Width, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - safeAreaInsets.Top));
                scrollView.Padding = new Thickness(0, 0, 0, 120);
                scrollView.ScrollEnabled = true;
                Padding = new Thickness(0, safeAreaInsets.Top + 1, 0, 0);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var screenService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();
            // Rotation is unlocked only while this page is shown, and OnDisappearing locks it back
            // to portrait.
            screenService.SetFreeRotationOrientation();

            if (Device.RuntimePlatform == Device.Android)
            {
                _cts = new CancellationTokenSource();
                video.HeightRequest = VideoHeightInRatio;
            }
            else
            {
                videoIOS.HeightRequest = VideoHeightInRatio;
            }
        }

        protected override void OnDisappearing()
        {
            var screenService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();
            screenService.SetLockedPortraitOrientation();

            // Leaving the page while in landscape would otherwise keep the tab bar hidden on the
            // next page.
            if (!_isPortrait)
            {
                var eventAggregator = PrismApplicationBase.Current.Container.Resolve<IEventAggregator>();
                eventAggregator.GetEvent<HideTabBarEvent>().Publish(false);
            }

            if (BindingContext is StoryDetailsPageViewModel viewModel && viewModel.Story != null && viewModel.Story.Type == StoryTypeEnum.Video)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Stops a pending rotation unlock from CloseVideo from firing after the page
                    // is gone.
                    _cts.Cancel();

                    // Pauses every HTML video element inside the Android video view, because
                    // leaving the page does not stop it.
                    var js = @"
                            var videos = document.querySelectorAll('video');  
                            [].forEach.call(videos, function(video) { video.pause(); });";
                    video.Eval(js);
                }
                else
                {
                    // If nothing is subscribed to StopVideoPlaying, no action is taken.
                    videoIOS.StopVideoPlaying?.Invoke(this, null);
                }
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Locking to portrait forces the player out of landscape. On Android, free rotation comes
        /// back after 3000 ms unless _cts is cancelled first, in which case the continuation never
        /// runs. On iOS, rotation is unlocked again at once.
        /// </summary>
        private void CloseVideo(object sender, EventArgs e)
        {
            var screenService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();
            screenService.SetLockedPortraitOrientation();

            if (Device.RuntimePlatform == Device.Android)
                Task.Delay(3000).ContinueWith(x =>
                {
                    var rotationService = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>();
                    rotationService.SetFreeRotationOrientation();
                }, _cts.Token);
            else
            {
                screenService.SetFreeRotationOrientation();
            }
        }
    }
}
