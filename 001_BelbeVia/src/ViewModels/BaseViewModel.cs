/*
 * Base view model for Prism pages. It holds the navigation service, exposes bindable loader and
 * error flags that raise change notifications, and wires three commands to async handlers. The
 * back and login handlers share an IsBusy guard, so a repeated tap during a navigation is ignored.
 * The guard is cleared in finally even when navigation throws. On leaving a page, ForceReload is
 * written into the outgoing navigation parameters.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class BaseViewModel : BindableBase, INavigatedAware, IInitialize
    {
        private bool _showLoader;
        private bool _errorLoadingData;
        private bool _showLoginMessage;
        private bool _showLoading;
        
        public BaseViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
            GoBackCommand = new Command(async () => await ExecuteGoBackCommand());
            ReloadCommand = new Command(async () => await ExecuteReloadCommand());
            GoToLoginCommand = new Command(async () => await ExecuteGoToLoginCommand());
        }

        /// <summary>
        /// IsBusy and ForceReload are plain auto-properties, so changing them raises no
        /// PropertyChanged and bound views are not notified.
        /// </summary>
        public bool IsBusy { get; set; }
        public bool ForceReload { get; set; }
        public INavigationService NavigationService { get; }
        public ICommand GoBackCommand { get; }
        public ICommand ReloadCommand { get; }
        public ICommand GoToLoginCommand { get; }
        
        public bool ShowLoader
        {
            get => _showLoader;
            set => SetProperty(ref _showLoader, value);
        }

        public bool ErrorLoadingData
        {
            get => _errorLoadingData;
            set => SetProperty(ref _errorLoadingData, value);
        }

        public bool ShowLoginMessage
        {
            get => _showLoginMessage;
            set => SetProperty(ref _showLoginMessage, value);
        }
        
        public bool ShowLoading
        {
            get => _showLoading;
            set => SetProperty(ref _showLoading, value);
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Overrides that skip the base call stop passing ForceReload to the next page.
            parameters.Add(Parameters.ForceReload, ForceReload);
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        public virtual void Initialize(INavigationParameters parameters)
        {
            
        }

        public virtual async Task ExecuteGoBackCommand()
        {
            if (IsBusy)
                return;

            // Set before the first await, so a second invocation on the UI thread sees it and
            // returns at once.
            IsBusy = true;
            
            App.Logger.Log("Triggered GoBackCommand");
            try
            {
                await NavigationService.GoBackAsync();
            }
            catch (Exception e)
            {
                // Failures are logged, not rethrown, so nothing escapes the async lambda that runs
                // this command.
                e.Log("", null, nameof(ExecuteGoBackCommand));
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        /// <summary>
        /// Does nothing by default; subclasses override it to give ReloadCommand its behaviour.
        /// </summary>
        protected virtual async Task ExecuteReloadCommand()
        {

        }
        
        private async Task ExecuteGoToLoginCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            
            App.Logger.Log("Triggered GoToLoginCommand");
            try
            {
                // The leading slash makes Prism reset the navigation stack to the login page
                // rather than push onto it.
                await NavigationService.NavigateAsync($"/{Pages.LoginPage}");
            }
            catch (Exception e)
            {
                e.Log("", null, nameof(ExecuteGoToLoginCommand));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
