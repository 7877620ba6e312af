/*
 * Runs a forgot-password flow whose screen is chosen by PasswordResetStep: at step 0 it requests a
 * reset for the email, at step 1 it submits the recovery code, and at step 2 it saves a new
 * password with that code and enters the main tabs. Each successful request moves the step forward
 * by one, and the back command moves it back before it leaves the page. Command enablement depends
 * on validation, so the view has to call CheckValidityCommand and PasswordTextChangedCommand as
 * text changes to make the reset and save buttons re-query CanExecute. The recovery code is kept
 * in _recoveryCode between steps and sent again when saving.
 */
using BelbeVia.Interfaces;
using BelbeVia.Helpers;
using Prism.Navigation;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Infrastructure;
using BelbeVia.Models.Ui;
using BelbeVia.Validation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class ForgotPasswordFlowPageViewModel : BaseViewModel
    {
        #region Fields

        private readonly IAuthenticationService _authenticationService;
        private readonly INotificationSettingsService _notificationSettingsService;
        private readonly INotificationRegistrationService _notificationRegistrationService;

        private Validatable<string> _email;
        private Validatable<string> _password;

        /// <summary>
        /// Starts at 0; changed only by the ++ after a successful request and by the -- in
        /// ExecuteGoBackCommand.
        /// </summary>
        private int _passwordResetStep;
        /// <summary>
        /// Filled by RecoveryCodeEnteredCommand and used by both the code-submission and
        /// password-save requests.
        /// </summary>
        private string _recoveryCode = string.Empty;

        /// <summary>
        /// Each rule indicator starts grey and is switched to the accent colour in
        /// ExecutePasswordTextChangedCommand once its rule is met.
        /// </summary>
        private Color _passwordRuleOneColor = (Color)Application.Current.Resources["neutral5Color"];
        private Color _passwordRuleTwoColor = (Color)Application.Current.Resources["neutral5Color"];
        private Color _passwordRuleThreeColor = (Color)Application.Current.Resources["neutral5Color"];

        #endregion

        #region Constructor

        public ForgotPasswordFlowPageViewModel(INavigationService navigationService,
            INotificationSettingsService notificationSettingsService,
            INotificationRegistrationService notificationRegistrationService,
            IAuthenticationService authenticationService) : base(navigationService)
        {
            _authenticationService = authenticationService;
            _notificationSettingsService = notificationSettingsService;
            _notificationRegistrationService = notificationRegistrationService;

            Email = new Validatable<string>();
            Password = new Validatable<string>();

            Email.Validations.Add(new EmailValidation("Enter a valid email address"));
            Password.Validations.Add(new PasswordValidation(""));

            // CanExecute reads Email.IsValid, but it is only re-queried when CheckValidityCommand
            // calls ChangeCanExecute.
            ResetPasswordCommand = new Command(async () => await ExecuteResetPasswordCommand(), () => Email.IsValid);
            CheckValidityCommand = new Command(ExecuteCheckValidityCommand);
            PasswordTextChangedCommand = new Command(ExecutePasswordTextChangedCommand);
            // Stores the code on every entry and submits it automatically when the entry reports
            // TriggeredOnEnd.
            RecoveryCodeEnteredCommand = new Command<CodeEntryModel>(async (model) => await ExecuteRecoveryCodeEnteredCommand(model));
            // Enabled only when a recovery code has been entered.
            SendRecoveryCodeCommand = new Command(async () => await ExecuteSendRecoveryCodeCommand(), () => !string.IsNullOrEmpty(_recoveryCode));
            SaveNewPasswordCommand = new Command(async () => await ExecuteSaveNewPasswordCommand(), () => Password.IsValid);
        }

        #endregion

        #region Properties

        public Validatable<string> Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public Validatable<string> Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public int PasswordResetStep
        {
            get => _passwordResetStep;
            set => SetProperty(ref _passwordResetStep, value);
        }

        public Color PasswordRuleOneColor
        {
            get => _passwordRuleOneColor;
            set => SetProperty(ref _passwordRuleOneColor, value);
        }

        public Color PasswordRuleTwoColor
        {
            get => _passwordRuleTwoColor;
            set => SetProperty(ref _passwordRuleTwoColor, value);
        }

        public Color PasswordRuleThreeColor
        {
            get => _passwordRuleThreeColor;
            set => SetProperty(ref _passwordRuleThreeColor, value);
        }

        public ICommand ResetPasswordCommand { get; }
        public ICommand CheckValidityCommand { get; }
        public ICommand PasswordTextChangedCommand { get; }
        public ICommand RecoveryCodeEnteredCommand { get; }
        public ICommand SendRecoveryCodeCommand { get; }
        public ICommand SaveNewPasswordCommand { get; }

        #endregion

        #region Methods

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ResetPasswordPageOpened);
        }

        private async Task ExecuteRecoveryCodeEnteredCommand(CodeEntryModel codeModel)
        {
            App.Logger.Log("Triggered RecoveryCodeEnteredCommand");

            // Stored before the TriggeredOnEnd check, so a partial code is still kept for a manual
            // submit.
            _recoveryCode = codeModel.Code;

            if (codeModel.TriggeredOnEnd)
            {
                await ExecuteSendRecoveryCodeCommand();
            }
        }

        private async Task ExecuteResetPasswordCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered ResetPasswordCommand");

            try
            {
                // Checked again here because the button state may be out of date if
                // CheckValidityCommand has not run since the last edit.
                if (!Email.IsValid)
                    return;

                ShowLoading = true;

                await _authenticationService.ResetPassword(Email.Value);

                ShowLoading = false;

                // Moves forward whenever ResetPassword does not throw; its result is not
                // inspected.
                PasswordResetStep++;
            }
            catch (Exception ex)
            {
                // ShowLoading is not cleared in finally here, so the catch block has to clear it
                // itself.
                ShowLoading = false;
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteSendRecoveryCodeCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered SendRecoveryCodeCommand");

            try
            {
                ShowLoading = true;

                (SendRecoveryCodeCommand as Command).ChangeCanExecute();

                await _authenticationService.SendResetPasswordCode(_recoveryCode);

                ShowLoading = false;

                // Moves forward whenever the code request does not throw; a thrown exception
                // leaves the user on the code step.
                PasswordResetStep++;
            }
            catch (Exception ex)
            {
                ShowLoading = false;
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteSaveNewPasswordCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered SaveNewPasswordCommand");

            try
            {
                if (!Password.IsValid)
                    return;

                ShowLoading = true;

                // A response that is not successful leaves the user on this step; finally still
                // clears the loader.
                var result = await _authenticationService.SaveNewPassword(Password.Value, _recoveryCode);

                if (result.IsRequestSuccessful)
                {
                    // Asks for notification permission only if notifications are off, then
                    // registers the device either way.
                    if (!_notificationSettingsService.NotificationsEnabled())
                    {
                        _notificationSettingsService.AskForPermissions();
                    } 

                    await _notificationRegistrationService.RegisterDeviceAsync();

                    App.GuestUser = false;

                    // The leading slash makes Prism navigate absolutely, replacing the navigation
                    // stack with the main tabbed page so back cannot return to this flow.
                    await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        private void ExecuteCheckValidityCommand()
        {
            (ResetPasswordCommand as Command).ChangeCanExecute();
        }

        /// <summary>
        /// Each rule is checked on its own and only colours its indicator. Rule one needs the whole
        /// password to be 8 or more characters from letters, digits and -_.+!*; rule two needs one
        /// character from -@$_!%*#?.+&amp;; rule three needs a digit. Example: "abc@1234" meets
        /// rules two and three but not rule one, because @ is not in rule one's set.
        /// </summary>
        private void ExecutePasswordTextChangedCommand()
        {
            if (!string.IsNullOrEmpty(Password.Value) &&
                Regex.IsMatch(Password.Value, "^[A-Za-z0-9-_.+!*]{8,}$"))
            {
                PasswordRuleOneColor = (Color)Application.Current.Resources["accentColor1"];
            }
            else
            {
                PasswordRuleOneColor = (Color)Application.Current.Resources["neutral5Color"];
            }

            if (!string.IsNullOrEmpty(Password.Value) &&
                Regex.IsMatch(Password.Value, @"[-@$_!%*#?.+&]+"))
            {
                PasswordRuleTwoColor = (Color)Application.Current.Resources["accentColor1"];
            }
            else
            {
                PasswordRuleTwoColor = (Color)Application.Current.Resources["neutral5Color"];
            }

            if (!string.IsNullOrEmpty(Password.Value) &&
                Regex.IsMatch(Password.Value, @"\d+"))
            {
                PasswordRuleThreeColor = (Color)Application.Current.Resources["accentColor1"];
            }
            else
            {
                PasswordRuleThreeColor = (Color)Application.Current.Resources["neutral5Color"];
            }

            (SaveNewPasswordCommand as Command).ChangeCanExecute();
        }

        /// <summary>
        /// Back steps through the flow first. At step 2 or 1 it only goes down one step and stays
        /// on the page; at step 0 it leaves the page.
        /// </summary>
        public override async Task ExecuteGoBackCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered GoBackCommand");

            try
            {
                if (PasswordResetStep > 0)
                {
                    PasswordResetStep--;
                    return;
                }

                await NavigationService.GoBackAsync();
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

        #endregion
    }
}
