/*
 * Walks the user through a four-step onboarding carousel and then sends them to the login page.
 * Initialize fills in the first step's title, subtitle and video, and logs an analytics event.
 * Each Next tap reads SelectedIndex, swaps in the next step's text and advances the index. A tap
 * on the final step, or a Skip tap at any point, stores an "onboarding" flag in secure storage and
 * replaces the navigation stack with the login page. Both commands share the IsBusy flag, so only
 * one can run at a time.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class OnboardingFlowPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Current step from 0 to 3, bound to the carousel position; NextCommand advances it by one
        /// per tap.
        /// </summary>
        private int _selectedIndex;
        private string _title;
        private string _subtitle;
        /// <summary>
        /// Label kept until the last step, where it becomes "GET STARTED".
        /// </summary>
        private string _nextButtonText = "NEXT";
        private string _video;

        public OnboardingFlowPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            // Command does not await the returned task, so failures must be caught inside
            // ExecuteNextCommand itself.
            NextCommand = new Command(async () => await ExecuteNextCommand());
            SkipOnboardingCommand = new Command(async () => await ExecuteSkipOnboardingCommand());
        }

        public ICommand SkipOnboardingCommand { get; }

        public ICommand NextCommand { get; }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        public string NextButtonText
        {
            get => _nextButtonText;
            set => SetProperty(ref _nextButtonText, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        public string Video
        {
            get => _video;
            set => SetProperty(ref _video, value);
        }

        /// <summary>
        /// Supplies the text and media for step 0; later steps only change Title and Subtitle, so
        /// Video keeps this value throughout.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            Title = "What is One at a Time?";
            Subtitle = "We want to challenge you to be true disciples and fully commit to the unexpected, Jesus way of changing the world: by loving people one at a time.";

            Video = "https://player.vimeo.com/video/669902127?h=VIMEO_PRIVACY_HASH&badge=0&autopause=0&player_id=0&app_id=VIMEO_APP_ID&wmode=transparent&transparent=0";
        
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OnboardingOpened);
        }

        private async Task ExecuteNextCommand()
        {
            // Drops extra taps while an earlier tap is still awaiting storage or navigation.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered NextCommand");

            try
            {
                // Text is set for the step being moved to: at index 0 the "Content" text is shown
                // and the index becomes 1; at index 1 the "Challenges" text is shown and the index
                // becomes 2.
                switch (SelectedIndex)
                {
                    case 0: 
                        Title = "Content";
                        Subtitle = "Discover new video content throughout the week that helps guide you through everyday relationships and how to live a fulfilling one at a time lifestyle.";
                        break;
                    case 1:
                        Title = "Challenges";
                        Subtitle = "Each week, a new challenge is posted to encourage you to take what you've learned and apply it to your life and relationships in a meaningful way.";
                        break;
                }

                // Index 2 shows the last step and relabels the button; index 3 means that last
                // step's button was tapped, so onboarding ends.
                switch (SelectedIndex)
                {
                    case 2:
                        Title = "Stories";
                        Subtitle = "With Stories, you have the opportunity to encourage one another by sharing your approach to Challenges and relationships through the one at a time lens.";
                        NextButtonText = "GET STARTED";
                        break;
                    case 3:
                        // The flag is written before navigating. The leading "/" makes Prism
                        // navigate absolutely, so the onboarding page is removed from the stack.
                        // The return skips the increment below.
                        await SecureStorage.SetAsync("onboarding", "yes");
                        await NavigationService.NavigateAsync("/" + Pages.LoginPage);
                        return;
                }

                SelectedIndex++;
            }
            catch (Exception e)
            {
                // A failure is logged and swallowed; because the increment is skipped, the user
                // stays on the same step and can tap again.
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteSkipOnboardingCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered SkipOnboardingCommand");

            try
            {
                // Same finish as step 3 of NextCommand, reachable from any step and leaving
                // SelectedIndex unchanged.
                await SecureStorage.SetAsync("onboarding", "yes");
                await NavigationService.NavigateAsync("/" + Pages.LoginPage);
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
