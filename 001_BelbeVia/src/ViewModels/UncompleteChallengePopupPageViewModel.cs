/*
 * Backs a confirmation popup for marking a challenge incomplete. It shows default or
 * caller-supplied text and, on confirm, goes back with ConfirmMarkAsIncomplete set to true.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class UncompleteChallengePopupPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Default prompt; Initialize replaces it when the caller passes a PopupText parameter.
        /// </summary>
        private string _text = "Are you sure you want to mark this challenge as incomplete?";

        public UncompleteChallengePopupPageViewModel(INavigationService navigationService) 
            : base(navigationService)
        {
            ConfirmCommand = new Command(async () => await ExecuteConfirmCommand());
        }

        public ICommand ConfirmCommand { get; }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue(Parameters.PopupText, out string text))
            {
                Text = text;
            }
        }

        /// <summary>
        /// The confirmation flag is added only here and always as true. IsBusy blocks repeated taps
        /// while the back navigation runs.
        /// </summary>
        private async Task ExecuteConfirmCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.ConfirmCommand)}");

            try
            {
                var navParams = new NavigationParameters
                {
                    {Parameters.ConfirmMarkAsIncomplete, true}
                };

                await NavigationService.GoBackAsync(navParams);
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
