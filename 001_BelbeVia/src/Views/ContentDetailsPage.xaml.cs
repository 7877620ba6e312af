/*
 * Code-behind for a details page that shows a video, audio, document or blog item, chosen by the
 * view model's ContentDetails.ContentType. For video, OnSizeAllocated detects a flip between
 * portrait and landscape and hands off to a per-platform handler. That handler either enlarges the
 * player to fill the display or restores it to a 16:9 strip, and toggles the fullscreen icons,
 * padding and scrolling. A pull-up panel (pullUpBar) moves between a collapsed strip at the bottom
 * and an open position over the lower 70% of the page. Taps and vertical pans drive it through the
 * shared _opened and _totalPan state. OnAppearing frees screen rotation, and OnDisappearing locks
 * it to portrait, pauses playback and uses _cts to cancel CloseVideo's delayed Android unlock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelbeVia.ViewModels;
using Prism;
using Prism.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVia.Interfaces;
using Prism.Events;
using BelbeVia.Events;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentDetailsPage : BaseContentPage
    {
        /// <summary>
        /// True while the pull-up panel is in its open position; only TapGestureRecognizer_Tapped
        /// flips it, and the pan handler calls that method too.
        /// </summary>
        bool _opened;
        /// <summary>
        /// Its cancellation in OnDisappearing on Android stops CloseVideo's pending rotation
        /// unlock; OnAppearing replaces it on Android so a page shown again starts with an
        /// uncancelled token.
        /// </summary>
        CancellationTokenSource _cts;
        /// <summary>
        /// Running sum of the TotalY values seen during one pan; each TotalY is already the
        /// distance from the pan start, so the sum grows faster than the finger moves. Reset to 0
        /// when a pan completes or triggers a toggle.
        /// </summary>
        double _totalPan;

        private double VideoHeightInRatio
        {
            // Display width in device-independent units scaled to a 16:9 height: a display 1080 px
            // wide at density 3 is 360 units wide, giving 360 / 16 * 9 = 202.5. It is read on each
            // use, so it follows the display's current orientation.
            get => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 16 * 9;
        }

        //==============
        //View setup
        //==============
        public ContentDetailsPage()
		{
            InitializeComponent();
            relatedContentList.ItemTemplate = CreateContentCardTemplate();
            BindableLayout.SetItemTemplate(relatedStoriesList, CreateStoryTemplate());

            _cts = new CancellationTokenSource();

            // Offsets the page content by the top safe-area inset reported by the screen service.
            var insets = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().GetSafeAreaInsets();
            Padding = new Thickness(0, insets.Top, 0, 0);

            // In this class the panel is made visible only by the portrait branches of the
            // orientation handlers.
            pullUpBar.IsVisible = false;
        }

        /// <summary>
        /// Distance from the page bottom to the top of the collapsed panel, which is laid out 124
        /// units tall. With Height 800 on Android the panel spans y 676 to 800, while 184 elsewhere
        /// places it at 616 to 740, leaving 60 units below it.
        /// </summary>
        int _pullUpLayoutBottomClearance = Device.RuntimePlatform == "Android" ? 124 : 184;
        /// <summary>
        /// Orientation last handled for video content; only the orientation handlers change it.
        /// </summary>
        private bool _isPortrait = true;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Acts only when the new shape disagrees with _isPortrait, so repeated allocations in
            // the same orientation do nothing. Because only the handlers update _isPortrait, for
            // non-video content it stays true and the test re-fires without effect in landscape.
            if (_isPortrait != height > width)
            {
                var vm = BindingContext as ContentDetailsPageViewModel;
                if (vm != null
                    && vm.ContentDetails?.ContentType == "Video")
                {
                    if (Device.RuntimePlatform == "Android")
                        HandleAndroidOrientationChange(width, height);
                    else
                        HandleIOSOrientationChange(width, height);
                }
            }
        }

        /// <summary>
        /// This logic handles the orientation change for Android.
        /// </summary>
        private void HandleAndroidOrientationChange(double width, double height)
        {
            if (width > height)
            {
                //Changed to Fullscreen icon
                nonFullscreenLabel.IsVisible = false;
                fullscreenLabel.IsVisible = true;

                _isPortrait = false;

                // Switches the device into full-screen mode before the player is resized to the
                // whole display.
                PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFullScreen();

                video.WidthRequest = width;
                // Display height in device-independent units; the player and the first grid row
                // both take it so the video fills the landscape screen.
                video.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
                mainGrid.RowDefinitions[0].Height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;

                // Jumps to the top without animation so the enlarged video row is in view;
                // scrolling is then disabled so the page cannot move away from it.
                scrollView.ScrollToAsync(0, 0, false);

                scrollView.IsEnabled = false;

                pullUpBar.IsVisible = false;
                // The main page is anchored at its bottom edge and laid out 100 units taller than
                // the display height.
                Application.Current.MainPage.AnchorY = Application.Current.MainPage.Height;
                Application.Current.MainPage.LayoutTo(new Rectangle(0, 0, Application.Current.MainPage.Width, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density + 100));
            }
            else
            {
                //Restore to non-Fullscreen icon
                fullscreenLabel.IsVisible = false;
                nonFullscreenLabel.IsVisible = true;

                _isPortrait = true;

                // Back to the 16:9 height, now computed from the portrait display width.
                video.HeightRequest = VideoHeightInRatio;
                mainGrid.RowDefinitions[0].Height = VideoHeightInRatio;

                scrollView.IsEnabled = true;

                pullUpBar.IsVisible = true;

                // Reverses the SetFullScreen call made in the landscape branch.
                PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().ResetScreenSettings();
            }
        }

        private void HandleIOSOrientationChange(double width, double height)
        {
            if (width > height)
            {
                //Changed to Fullscreen icon
                nonFullscreenLabel.IsVisible = false;
                fullscreenLabel.IsVisible = true;

                // Asks subscribers to hide the tab bar; the portrait branch and OnDisappearing
                // publish false to bring it back.
                PrismApplicationBase.Current.Container.Resolve<IEventAggregator>().GetEvent<HideTabBarEvent>().Publish(true);
                _isPortrait = false;

                var insets = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().GetSafeAreaInsets();
                // Page padding is dropped and the safe-area insets move onto the player's margin
                // instead, with its height reduced by the bottom inset.
                Padding = new Thickness(0);
                videoIOS.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - insets.Bottom;
                videoIOS.WidthRequest = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
                videoIOS.Margin = insets;
                mainGrid.RowDefinitions[0].Height = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
                BackgroundColor = Color.Black;
                NavBarColor = Xamarin.Forms.Color.Red;

                // The scroll view is stretched to cover the full display in device-independent
                // units.
                scrollView.LayoutTo(new Rectangle(0, 0, DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density));

                pullUpBar.IsVisible = false;

                scrollView.ScrollToAsync(0, 0, false);
                scrollView.ScrollEnabled = false;
            }
            else
            {
                //Restore to non-Fullscreen icon
                fullscreenLabel.IsVisible = false;
                nonFullscreenLabel.IsVisible = true;

                PrismApplicationBase.Current.Container.Resolve<IEventAggregator>().GetEvent<HideTabBarEvent>().Publish(false);

                _isPortrait = true;

                var insets = PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().GetSafeAreaInsets();

                videoIOS.Margin = new Thickness(0);

                videoIOS.HeightRequest = VideoHeightInRatio;

                mainGrid.RowDefinitions[0].Height = VideoHeightInRatio;

                // The scroll view returns to the page width and the display height less the top
                // inset, matching the top padding restored below.
                scrollView.LayoutTo(new Rectangle(0, 0, Application.Current.MainPage.Width, DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density  - insets.Top));

                scrollView.Padding = new Thickness(0, 0, 0, 120);

                pullUpBar.IsVisible = true;

                scrollView.ScrollEnabled = true;
                // Restores the top safe-area padding removed for landscape, one unit larger than
                // the constructor's value.
                Padding = new Thickness(0, insets.Top + 1, 0, 0);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // Rotation is freed only while this page is shown; OnDisappearing locks it back to
            // portrait.
            PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation();
            if (Device.RuntimePlatform == "Android")
            {
                // A fresh source replaces one that OnDisappearing may have cancelled, so
                // CloseVideo's delayed unlock works again after the page returns.
                _cts = new CancellationTokenSource();
                video.HeightRequest = VideoHeightInRatio;
            }
            else
                videoIOS.HeightRequest = VideoHeightInRatio;
        }


        protected override void OnDisappearing()
        {
            PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetLockedPortraitOrientation();
            // A page left in landscape still has the tab bar hidden by the iOS handler, so it is
            // shown again here.
            if (!_isPortrait)
            {
                PrismApplicationBase.Current.Container.Resolve<IEventAggregator>().GetEvent<HideTabBarEvent>().Publish(false);
            }              
            
            var vm = BindingContext as ContentDetailsPageViewModel;

            if (vm != null)
            {
                if (vm?.ContentDetails?.ContentType == "Video")
                {
                    //If the video page is left, the playing video is stopped
                    if (Device.RuntimePlatform == "Android")
                    {
                        // Cancels the delayed unlock CloseVideo may have scheduled, so rotation is
                        // not freed after the page has been left.
                        _cts.Cancel();

                        //Issue with self hosted videos and Android only
                        string javascriptPauseCommand = @"
                            var videos = document.querySelectorAll('video');  
                            [].forEach.call(videos, function(video) { video.pause(); });";
                        // Eval runs the script in the web view hosting the player, pausing every
                        // video element it contains.
                        video.Eval(javascriptPauseCommand);

                    }
                    else
                    {
                        // The null-conditional call does nothing when no handler is attached.
                        videoIOS.StopVideoPlaying?.Invoke(this, null);
                    }
                }
                else if (vm?.ContentDetails?.ContentType == "Audio")
                {
                    string javascriptPauseCommand = @"
                            var players = document.querySelectorAll('audio');  
                            [].forEach.call(players, function(audio) { audio.pause(); });";
                    // The same pause script, applied to audio elements in the audio player's web
                    // view.
                    audioPlayer.Eval(javascriptPauseCommand);
                }
            }

            base.OnDisappearing();
        }

        //===========
        //User input
        //===========
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Closing: the panel returns to its bottom strip, and the header image and first grid
            // row grow to 55% of the page height (the audio image to 50%).
            if (_opened)
            {
                _opened = false;
                pullUpBar.LayoutTo(new Rectangle(0, Height - _pullUpLayoutBottomClearance, Width, 124));

                var vm = BindingContext as ContentDetailsPageViewModel;
                if(vm != null)
                {
                    if (vm.ContentDetails.ContentType == "Audio")
                    {
                        audioImage.HeightRequest = Height * 0.5;
                        mainGrid.RowDefinitions[0].Height = Height * 0.55;
                    }
                    else if (vm.ContentDetails.ContentType == "Document")
                    {
                        documentImage.HeightRequest = Height * 0.55;
                        mainGrid.RowDefinitions[0].Height = Height * 0.55;
                    }
                    else if (vm.ContentDetails.ContentType == "Blog")
                    {
                        blogImage.HeightRequest = Height * 0.55;
                        mainGrid.RowDefinitions[0].Height = Height * 0.55;
                    }
                }

                // The panel's inner scroll is disabled while collapsed and enabled again when
                // opened.
                expandableScroll.IsEnabled = false;

                //The icon is changed to the open event
                btnLabel.Text = "\uF062";
            }
            else
            {
                _opened = true;
                // Open position: the top sits at 30% of the page height and the height is 24 units
                // more than the remaining 70%, so the panel runs past the bottom edge. With Height
                // 800 it spans y 240 to 824.
                pullUpBar.LayoutTo(new Rectangle(0, Height * 0.3, Width, Height * 0.7 + 24));

                expandableScroll.IsEnabled = true;

                var vm = BindingContext as ContentDetailsPageViewModel;
                if (vm != null)
                {
                    // The header shrinks to 30% only when there is a feature photo or video URL;
                    // otherwise it keeps its current height.
                    if (!string.IsNullOrEmpty(vm.ContentDetails.FeaturePhoto) || !string.IsNullOrEmpty(vm.ContentDetails.VideoUrl))
                    {
                        if (vm.ContentDetails.ContentType == "Audio")
                        {
                            audioImage.HeightRequest = Height * 0.30;
                            mainGrid.RowDefinitions[0].Height = Height * 0.30;
                        }
                        else if (vm.ContentDetails.ContentType == "Document")
                        {
                            documentImage.HeightRequest = Height * 0.30;
                            mainGrid.RowDefinitions[0].Height = Height * 0.30;
                        }
                        else if (vm.ContentDetails.ContentType == "Blog")
                        {
                            blogImage.HeightRequest = Height * 0.30;
                            mainGrid.RowDefinitions[0].Height = Height * 0.30;
                        }
                    }
                }

                //The icon is changed to the close event
                btnLabel.Text = "\uF00D";
            }
        }

        private void PanGestureRecognizer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Running updates in the wrong direction match neither inner branch and are ignored;
            // only Completed snaps the panel back.
            if(!_opened)
            {
                //Pan up from bottom
                if (e.TotalY < 0 && e.StatusType == GestureStatus.Running)
                {
                    // Toggles once the summed offsets pass 500 units upward. With TotalY values
                    // -100, -200 and -250 the sum reaches -550, so the fourth Running update opens
                    // the panel instead of moving it.
                    if(_totalPan < -500)
                    {
                        TapGestureRecognizer_Tapped(sender, e);
                        _totalPan = 0;
                    }
                    else
                    {
                        // Below the threshold the panel follows the finger: its top rises by the
                        // pan distance and its height grows by the same amount, so its bottom edge
                        // stays put.
                        pullUpBar.LayoutTo(new Rectangle(0, Height - _pullUpLayoutBottomClearance + e.TotalY, Width, 124 - e.TotalY));
                        _totalPan += e.TotalY;
                    }

                }
                //Released (Return back to original spot on bottom of screen)
                else if (e.StatusType == GestureStatus.Completed && !_opened)
                {
                    // Released before the threshold: snaps back to the collapsed strip and clears
                    // the sum for the next pan.
                    pullUpBar.LayoutTo(new Rectangle(0, Height - _pullUpLayoutBottomClearance, Width, 124));
                    _totalPan = 0;
                }
            }
            else if(_opened)
            {
                //Pan down
                if (e.TotalY > 0 && e.StatusType == GestureStatus.Running)
                {
                    // Mirror of the upward case: a summed downward offset over 500 collapses the
                    // panel.
                    if (_totalPan > 500)
                    {
                        TapGestureRecognizer_Tapped(sender, e);
                        _totalPan = 0;
                    }
                    else
                    {
                        // The top moves down with the finger and the height shrinks by the same
                        // amount, keeping the bottom edge fixed.
                        pullUpBar.LayoutTo(new Rectangle(0, Height * 0.3 + e.TotalY, Width, Height * 0.7 + 24 - e.TotalY));
                        _totalPan += e.TotalY;
                    }
                }
                //Released (Return back to open spot on the screen)
                else if (e.StatusType == GestureStatus.Completed && _opened)
                {
                    // Released before the threshold: returns to the open position used by
                    // TapGestureRecognizer_Tapped.
                    pullUpBar.LayoutTo(new Rectangle(0, Height * .30, Width, Height * .70 + 24));
                    _totalPan = 0;
                }
            }
        }

        /// <summary>
        /// For when the video is closed (not expanded).
        /// The orientation is locked to portrait and then freed again,
        /// on Android after a 3 second delay.
        /// </summary>
        private void CloseVideo(object sender, EventArgs e)
        {
            PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetLockedPortraitOrientation();
            if (Device.RuntimePlatform == "Android")
            {
                // The continuation is tied to _cts.Token, so if OnDisappearing cancels the source
                // during the 3-second wait, rotation is never freed.
                Task.Delay(3000).ContinueWith(x =>
                {
                    PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation();
                }, _cts.Token);
            }
            else
            {
                PrismApplicationBase.Current.Container.Resolve<IScreenManagmentService>().SetFreeRotationOrientation();
            }
        }
    }

    
}
