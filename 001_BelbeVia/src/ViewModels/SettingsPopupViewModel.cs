/*
 * Backs a settings popup whose commands open account information, change-password, interests and
 * notification-settings pages, go back, log out, or start account deletion. Deletion takes two
 * steps. DeleteAccountCommand opens HelpPopup with a confirmation button and a warning text. When
 * a page later returns here by back navigation with DeleteAccountSuccess set to true,
 * OnNavigatedTo queues the teardown: deregister the device, sign out of Facebook, then call the
 * HTTP client's Logout with PresentAccountDeletionInfo. LogoutCommand runs the same three services
 * in the same order, but directly and with null parameters. Every command uses the same pattern:
 * return early if IsBusy, set IsBusy, log the trigger, run the action, log any exception, and
 * clear IsBusy in finally.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class SettingsPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// These three services are used together only by the logout and deletion-teardown paths.
        /// Both call them in the order deregister, sign out, then Logout.
        /// </summary>
        private readonly INotificationRegistrationService _notificationRegistrationService;
        private readonly IFacebookSignInService _facebookSignInService;
        private readonly ITaldeRexHttpClient _taldeRexHttpClient;

        public SettingsPopupViewModel(INavigationService navigationService,
                                      IFacebookSignInService facebookSignInService,
                                      INotificationRegistrationService notificationRegistrationService,
                                      ITaldeRexHttpClient taldeRexHttpClient) : base(navigationService)
        {
            _taldeRexHttpClient = taldeRexHttpClient;
            _notificationRegistrationService = notificationRegistrationService;
            _facebookSignInService = facebookSignInService;

            DeleteAccountCommand = new Command(async () => await ExecuteDeleteAccountCommand());
            LogoutCommand = new Command(async () => await ExecuteLogoutCommand());
            ExitCommand = new Command(async () => await ExecuteExitCommand());
            AccountInformationCommand = new Command(async () => await ExecuteAccountInformationCommand());
            ChangePasswordCommand = new Command(async () => await ExecuteChangePasswordCommand());
            ManageInterestsCommand = new Command(async () => await ExecuteManageInterestsCommand());
            NotificationsSettingsCommand = new Command(async () => await ExecuteNotificationsSettingsCommand());
        }
        
        public ICommand DeleteAccountCommand { get; }

        public ICommand LogoutCommand { get; }
        
        public ICommand ExitCommand { get; }
        
        public ICommand AccountInformationCommand { get; }
        
        public ICommand ChangePasswordCommand { get; }
        
        public ICommand ManageInterestsCommand { get; }
        
        public ICommand NotificationsSettingsCommand { get; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Back navigation is handled separately so that returning from a child popup does not
            // log another page-opened analytics event. Only arrivals in any other navigation mode
            // log that event.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // Teardown starts only when the key is present and true. A missing key, a false
                // value, or a value that is not a bool leaves the user signed in.
                if (parameters.TryGetValue(Parameters.DeleteAccountSuccess, out bool deleteAccountSuccess) && deleteAccountSuccess)
                {
                    // This lambda is queued, not awaited, so OnNavigatedTo returns before teardown
                    // runs. Deregistration errors are logged inside it so teardown still completes.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            await _notificationRegistrationService.DeregisterDeviceAsync();
                        }
                        catch (Exception e)
                        {
                            e.Log();
                        }
                        _facebookSignInService.SignOut();
                        
                        var navigationParams = new NavigationParameters
                        {
                            { Parameters.PresentAccountDeletionInfo, true }
                        };
                        // Unlike ExecuteLogoutCommand, which passes null, this path passes
                        // PresentAccountDeletionInfo set to true to Logout.
                        _taldeRexHttpClient.Logout(navigationParams);
                    });
                }
            }
            else
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.UserSettingsPageOpened);
            }
        }

        /// <summary>
        /// Nothing is deleted here. The command only opens the confirmation popup, and teardown
        /// waits for the back navigation that OnNavigatedTo checks for DeleteAccountSuccess.
        /// </summary>
        private async Task ExecuteDeleteAccountCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered DeleteAccountCommand");

            try
            {
                var navigationParams = new NavigationParameters
                {
                    { Parameters.HasConfirmationButton, true },
                    { Parameters.Text, "To delete your account and remove all of your personal information, including any content you have posted, click the confirm button below. If you choose to proceed, all of your information will be removed except for any records required to be kept by applicable law. This action CANNOT BE UNDONE. If you simply wish to sign out, use the Log Out function instead." }
                };
                await NavigationService.NavigateAsync(Pages.HelpPopup, navigationParams);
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

        /// <summary>
        /// The three steps share one try block. If deregistration throws, SignOut and Logout are
        /// skipped, the error is logged, and the user stays signed in. The deletion teardown, by
        /// contrast, catches that error separately and carries on.
        /// </summary>
        private async Task ExecuteLogoutCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered LogoutCommand");

            try
            {
                await _notificationRegistrationService.DeregisterDeviceAsync();
                _facebookSignInService.SignOut();
                // Null is passed here, so no PresentAccountDeletionInfo flag reaches Logout on an
                // ordinary sign-out.
                _taldeRexHttpClient.Logout(null);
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
        
        /// <summary>
        /// Closes the popup by going back without parameters, so the previous page receives no
        /// result values.
        /// </summary>
        private async Task ExecuteExitCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered ExitCommand");

            try
            {
                await NavigationService.GoBackAsync();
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
        
        private async Task ExecuteChangePasswordCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered ChangePasswordCommand");

            try
            {
                // IsBusy stays set until the navigation task completes, so a second settings
                // command tapped during the page animation is ignored.
                await NavigationService.NavigateAsync(Pages.ChangePasswordPage, animated: true);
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
        
        /// <summary>
        /// This command follows the same guard pattern as the other page-opening commands and
        /// differs only in its target page.
        /// </summary>
        private async Task ExecuteAccountInformationCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered AccountInformationCommand");

            try
            {
                await NavigationService.NavigateAsync(Pages.AccountInfoPopup, animated: true);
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
        
        /// <summary>
        /// Opens the interests popup. If that navigation throws, the exception is only logged and
        /// IsBusy is cleared again.
        /// </summary>
        private async Task ExecuteManageInterestsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered ManageInterestsCommand");

            try
            {
                await NavigationService.NavigateAsync(Pages.ManageInterestsPopup, animated: true);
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
        
        /// <summary>
        /// Opens the notifications settings popup, using the same shared IsBusy guard as every
        /// other command in this view model.
        /// </summary>
        private async Task ExecuteNotificationsSettingsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered NotificationsSettingsCommand");

            try
            {
                await NavigationService.NavigateAsync(Pages.NotificationsSettingsPopup, animated: true);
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
