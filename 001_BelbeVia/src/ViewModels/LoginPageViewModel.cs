/*
 * Drives the screen shown before sign-in: it opens the login page modally, starts the account
 * creation flow, or enters the app as a guest, and after an account deletion it shows an
 * information popup on arrival. The navigation commands share the IsBusy guard, so only one runs
 * at a time, and their failures are logged rather than shown. A tap counter on SwitchEnvironment
 * flips the app between production and QA, and IsQaEnv mirrors the result.
 */
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using Prism.Commands;
using Prism.Navigation;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        IToastService _toastService;

        public ICommand LoginCommand { get; }
        public ICommand CreateAccountCommand { get; }
        public ICommand GuestLoginCommand { get; }
        public ICommand SwitchEnvironment { get; }


        /// <summary>
        /// Counts SwitchEnvironment taps since the last toggle; it lives only in this instance.
        /// </summary>
        int _count;
        bool _isQaEnv;
        public bool IsQaEnv
        {
            get => _isQaEnv;
            set => SetProperty(ref _isQaEnv, value);
        }


        public LoginPageViewModel(INavigationService navigationService, IToastService toastService)
            : base(navigationService)
        {
            _toastService = toastService;

            // Starts from the app-wide flag so the environment indicator is correct before any
            // tap.
            IsQaEnv = !App.IsProd;

            LoginCommand = new Command(async () => await ExecuteLoginCommand());
            CreateAccountCommand = new Command(async () => await ExecuteCreateAccountCommand());
            GuestLoginCommand = new Command(async () => await ExecuteGuestLoginCommand());
            SwitchEnvironment = new Command(() => ExecuteSwitchEnvironment());
        }

        /// <summary>
        /// async void because it overrides a void method, so the caller cannot await the popup
        /// navigation.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The popup appears only when the flag is present and true; a missing or false value
            // does nothing.
            if (parameters.TryGetValue(Parameters.PresentAccountDeletionInfo, out bool presentAccountDeletionInfo) && presentAccountDeletionInfo)
            {
                var navigationParameters = new NavigationParameters();
                navigationParameters.Add(Parameters.Text, "You will be emailed once the account deletion process is completed!");

                await NavigationService.NavigateAsync(Pages.HelpPopup, navigationParameters);
            }
        }

        async Task ExecuteLoginCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered LoginCommand");

            try
            {
                await NavigationService.NavigateAsync(Pages.UserLoginPage, useModalNavigation: true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteCreateAccountCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered CreateAccountCommand");

            try
            {
                await NavigationService.NavigateAsync(Pages.CreateAccountFlowPage);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task ExecuteGuestLoginCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered GuestLoginCommand");

            // The event is logged before the try, so it is recorded even if storing the token or
            // navigating fails.
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.GuestLogin);

            try
            {
                // The token and the guest flag are written before navigating, so both are in place
                // before the main page is created.
                await SecureStorage.SetAsync("cm_token", "{}");
                App.GuestUser = true;

                // The leading slash makes this an absolute Prism navigation, which replaces the
                // navigation stack with the tabbed page.
                await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        void ExecuteSwitchEnvironment()
        {
            _count++;
            // The toggle fires on the fifth call. Calls one to four raise _count to 4, and the
            // fifth makes it 5 > 4, which flips App.IsProd, refreshes IsQaEnv and resets the count
            // to 0.
            if (_count > 4)
            {
                App.ToggleIsProd();

                IsQaEnv = !App.IsProd;

                _count = 0;
            }
        }
    }
}
