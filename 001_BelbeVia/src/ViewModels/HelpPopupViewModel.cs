/*
 * Shows a popup whose title, text and confirm-button flag arrive as navigation parameters in
 * Initialize. Its confirm command calls the account service's DeleteAccount, then navigates back
 * and passes whether the request succeeded. IsBusy stops a second delete from starting while one
 * is still running.
 */
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class HelpPopupViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;

        private string _title;
        private string _text;

        private bool _hasConfirmationButton;

        public HelpPopupViewModel(INavigationService navigationService, IAccountService accountService)
            : base(navigationService)
        {
            _accountService = accountService;

            ConfirmAction = new Command(async () => await ExecuteConfirmAction());
        }

        public ICommand ConfirmAction { get; }

        public string Title 
        { 
            get => _title; 
            // HasTitle has no backing field, so it is raised here to keep bindings on it current
            // whenever Title changes.
            set => SetProperty(ref _title, value, () => RaisePropertyChanged(nameof(HasTitle))); 
        }

        public bool HasTitle => !String.IsNullOrEmpty(Title);

        public string Text 
        { 
            get => _text; 
            set => SetProperty(ref _text, value); 
        }

        public bool HasConfirmationButton 
        {
            get => _hasConfirmationButton;
            set => SetProperty(ref _hasConfirmationButton, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // A missing key leaves the out value at its default. An absent title or text becomes
            // null, which makes HasTitle false, and an absent button flag becomes false.
            parameters.TryGetValue(Parameters.Title, out string title);
            Title = title;

            parameters.TryGetValue(Parameters.Text, out string text);
            Text = text;

            parameters.TryGetValue(Parameters.HasConfirmationButton, out bool hasConfirmationButton);
            HasConfirmationButton = hasConfirmationButton;
        }

        // -- private methods -- //

        private async Task ExecuteConfirmAction()
        {
            // Repeat taps are ignored until the finally block clears IsBusy, even if the delete
            // throws.
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                var result = await _accountService.DeleteAccount();

                // The previous page receives the success flag under DeleteAccountSuccess. If an
                // exception occurs, it is only logged and the popup stays open.
                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    { Parameters.DeleteAccountSuccess, result.IsRequestSuccessful }
                });
            }
            catch (Exception ex)
            {
                // log it
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
