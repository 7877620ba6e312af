/*
 * Backs a popup that lists selectable options under a title, with optional help text;
 * OnNavigatedTo reads all of these from navigation parameters. Choosing an option closes the popup
 * and passes its id back under Parameters.Selection. Going back closes it without parameters.
 */
using System.Collections.Generic;
using System.Windows.Input;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class SelectionPopupViewModel : BaseViewModel
    {
        private IPopupDialogService _popupDialogService;

        private List<SelectableItem> _options;
        private string _title;
        private string _helpText;
        /// <summary>
        /// Only set to true when help text arrives; nothing here sets it back to false.
        /// </summary>
        private bool _hasHelpText;

        public ICommand OptionSelectedCommand { get; }

        public List<SelectableItem> Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string HelpText
        {
            get => _helpText;
            set => SetProperty(ref _helpText, value);
        }

        public bool HasHelpText
        {
            get => _hasHelpText;
            set => SetProperty(ref _hasHelpText, value);
        }

        public SelectionPopupViewModel
        (
            INavigationService navigationService,
            IPopupDialogService popupDialogService
        ) : base(navigationService)
        {
            _popupDialogService = popupDialogService;

            OptionSelectedCommand = new Command<int>(id => ExecuteOptionSelectedCommand(id));
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Each parameter is optional, and a missing one leaves its property at its previous
            // value.
            if (parameters.TryGetValue(Parameters.Title, out string title))
            {
                Title = title;
            }

            if (parameters.TryGetValue(Parameters.Options, out List<SelectableItem> options))
            {
                // The list reference is stored directly, so the popup shows the same
                // SelectableItem objects the caller holds.
                Options = options;
            }

            if (parameters.TryGetValue(Parameters.HelpText, out string helpText))
            {
                HelpText = helpText;
                HasHelpText = true;
            }
        }

        /// <summary>
        /// Returns void, so nothing awaits it, and any exception from closing is caught and logged
        /// here.
        /// </summary>
        public async void ExecuteOptionSelectedCommand(int id)
        {
            // A second tap while the popup is still closing is dropped.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered OptionSelectedCommand");

            try
            {
                // The chosen id is the only value passed back to the page that opened the popup.
                var navigationParameters = new NavigationParameters() { { Parameters.Selection, id } };
                await _popupDialogService.CloseAsync(navigationParameters, closePopupToRoot: true);
            }
            catch (System.Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async System.Threading.Tasks.Task ExecuteGoBackCommand()
        {
            // Closing with null means no Selection value is passed back.
            await _popupDialogService.CloseAsync(null, closePopupToRoot: true);
        }
    }
}
