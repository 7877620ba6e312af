/*
 * Backs a popup shown after a challenge is finished. It displays a sentence naming the challenge
 * passed in navigation and offers two choices. Each choice closes the popup and passes its own
 * flag back to the page underneath, one for taking another challenge and one for adding a story.
 * Both commands share the IsBusy guard, so only one navigation runs at a time.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using Prism.Navigation;

namespace BelbeVia.ViewModels
{
	public class CompleteChallengePopupPageViewModel : BaseViewModel, IInitialize
	{
		#region -- Public properties --
		public ICommand TakeAnotherChallengeCommand { get; }

		public ICommand ShareStoryCommand { get; }

		private string _completionText;
		public string CompletionText
		{
			get => _completionText;
			set => SetProperty(ref _completionText, value);
		}

        #endregion

        #region -- Constructor --

        public CompleteChallengePopupPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            TakeAnotherChallengeCommand = new Xamarin.Forms.Command(async () =>
            {
                await ExecuteTakeAnotherChallengeCommand();
            });
            ShareStoryCommand = new Xamarin.Forms.Command(async () =>
            {
                await ExecuteShareStoryCommand();
            });

			// Gives the text a value before Initialize runs; Initialize then replaces it with the
			// real name.
			CompletionText = $"You completed the challenge \"{String.Empty}\" ";
        }

        #endregion

        public void Initialize(INavigationParameters parameters)
		{
			// If the parameter is missing, challenge is null and the sentence shows empty quotes.
			parameters.TryGetValue(Parameters.Challenge, out string challenge);
			CompletionText = $"You completed the challenge \"{challenge}\" ";
		}

		#region -- Private helpers --

		async Task ExecuteTakeAnotherChallengeCommand()
        {
            // Stops a second tap on either button from starting another GoBackAsync while one is
            // running.
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered TakeAnotherChallengeCommand");

            try
            {
                // The page underneath reads this flag from the parameters of the back navigation.
                var parameters = new NavigationParameters
                {
                    { Parameters.TakeMoreChallenges, true }
                };
                await NavigationService.GoBackAsync(parameters);
            }
            catch (Exception ex)
            {
                LoggerExtensions.Log(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteShareStoryCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered ShareStoryCommand");

            try
            {
                // Uses the same pattern as the other command with a different key, so the receiver
                // can tell which button closed the popup.
                var parameters = new NavigationParameters
                {
                    { Parameters.AddStory, true }
                };
                await NavigationService.GoBackAsync(parameters);
            }
            catch (Exception ex)
            {
                LoggerExtensions.Log(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

    }
}
