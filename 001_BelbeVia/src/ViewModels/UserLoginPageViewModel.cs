/*
 * Drives the sign-in screen: email and password login, Facebook and Apple sign-in, and links to
 * account creation and password reset. Email and Password are Validatable wrappers that rerun
 * their rules each time Value is set. Each successful sign-in path follows the same order. It logs
 * an analytics event, asks for notification permission if notifications are off, registers the
 * device, clears the guest flag and resets navigation to the main tabbed page. Every command
 * handler except InputChangedCommand checks and sets IsBusy, so while one runs the others return
 * immediately.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Validation;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class UserLoginPageViewModel : BaseViewModel
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly IFacebookSignInService _facebookSignInService;
        private readonly IAppleSignInService _appleSignInService;
        private readonly IToastService _toastService;
        private readonly INotificationSettingsService _notificationSettingsService;
        private readonly INotificationRegistrationService _notificationRegistrationService;

        private Validatable<string> _email;
        private Validatable<string> _password;
        /// <summary>
        /// ErrorText and ErrorLogin are set together by a failed email login; InputChangedCommand
        /// clears ErrorLogin.
        /// </summary>
        private string _errorText;
        private bool _errorLogin;

        public UserLoginPageViewModel(
            IAuthenticationService authenticationService,
            INavigationService navigationService,
            IFacebookSignInService facebookSignInService,
            INotificationSettingsService notificationSettingsService,
            INotificationRegistrationService notificationRegistrationService,
            IToastService toastService,
            IAppleSignInService appleSignInService)
            : base(navigationService)
        {
            _authenticationService = authenticationService;
            _facebookSignInService = facebookSignInService;
            _appleSignInService = appleSignInService;
            _toastService = toastService;
            _notificationSettingsService = notificationSettingsService;
            _notificationRegistrationService = notificationRegistrationService;

            // Validatable starts with IsValid true and validates only when Value is set, so an
            // untouched field reports valid.
            Email = new Validatable<string>();
            Password = new Validatable<string>();

            // The email must match the pattern in EmailValidation, while the password only needs
            // to be non-empty.
            Email.Validations.Add(new EmailValidation("Enter a valid email."));
            Password.Validations.Add(new RequiredValidation("Password is required"));

            LoginCommand = new Command(async () => await ExecuteLoginCommand());
            CreateAccountCommand = new Command(async () => await ExecuteCreateAccountCommand());
            ResetPasswordCommand = new Command(async () => await ExecuteResetPasswordCommand());
            SignInWithFacebookCommand = new Command(async () => await ExecuteSignInWithFacebookCommand());
            SignInWithAppleCommand = new Command(async () => await ExecuteSignInWithAppleCommand());
            // Runs synchronously, unlike the other commands, and does not take the IsBusy guard.
            InputChangedCommand = new Command(() => ExecuteInputChangedCommand());
        }

        #region -- Public properties --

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

        public string ErrorText
        {
            get => _errorText;
            set => SetProperty(ref _errorText, value);
        }

        public bool ErrorLogin
        {
            get => _errorLogin;
            set => SetProperty(ref _errorLogin, value);
        }

        public ICommand LoginCommand { get; }
        public ICommand CreateAccountCommand { get; }
        public ICommand ResetPasswordCommand { get; }
        public ICommand SignInWithFacebookCommand { get; }
        public ICommand SignInWithAppleCommand { get; }
        public ICommand InputChangedCommand { get; }

        #endregion

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.UserLoginPageOpened);
        }

        /// <summary>
        /// Closes this page as a modal. The loading indicator shows during the back navigation and
        /// is cleared in finally even if navigation throws.
        /// </summary>
        public override async Task ExecuteGoBackCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.LoginCommand)}");

            try
            {
                ShowLoading = true;
                await NavigationService.GoBackAsync(useModalNavigation: true);
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Email.Value and Password.Value go to the service as they stand, and this handler does
        /// not read their IsValid state. Any unsuccessful result falls through to the generic error
        /// text.
        /// </summary>
        private async Task ExecuteLoginCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.LoginCommand)}");

            try
            {
                ShowLoading = true;

                var result = await _authenticationService.LoginWithEmailPassword(Email.Value, Password.Value);

                if (result.IsRequestSuccessful)
                {
                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.UserLogin);

                    // Permission is asked for only when notifications are off. Device registration
                    // is awaited in either case before navigating.
                    if (!_notificationSettingsService.NotificationsEnabled())
                    {
                        _notificationSettingsService.AskForPermissions();
                    }

                    await _notificationRegistrationService.RegisterDeviceAsync();

                    // Pages such as the story details read App.GuestUser when loading, so the flag
                    // is cleared before navigating to them.
                    App.GuestUser = false;
                    // The leading slash makes this an absolute Prism navigation, which replaces
                    // the navigation stack with the main tabbed page. The return skips the error
                    // text below.
                    await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
                    return;
                }

                // Reached for every unsuccessful result; the message does not distinguish between
                // causes.
                ErrorText = "Incorrect email or password.";
                ErrorLogin = true;
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        private async Task ExecuteCreateAccountCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.CreateAccountCommand)}");

            try
            {
                await NavigationService.NavigateAsync(Pages.CreateAccountFlowPage);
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

        private async Task ExecuteResetPasswordCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.ResetPasswordCommand)}");

            try
            {
                await NavigationService.NavigateAsync(Pages.ForgotPasswordFlowPage);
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
        /// Both an id and a token are required. If either is empty, or the result is null, the
        /// handler ends without a message.
        /// </summary>
        private async Task ExecuteSignInWithFacebookCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.SignInWithFacebookCommand)}");

            try
            {
                ShowLoading = true;
                var facebookResult = await _facebookSignInService.SignInAsync();

                if (!string.IsNullOrEmpty(facebookResult?.Id))
                {
                    if (!string.IsNullOrEmpty(facebookResult?.Token))
                    {
                        var result = await _authenticationService.LoginWithFacebook(facebookResult.Id, facebookResult.Token);
                        if (result.IsRequestSuccessful)
                        {
                            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.FacebookLogin);

                            if (!_notificationSettingsService.NotificationsEnabled())
                            {
                                _notificationSettingsService.AskForPermissions();
                            }

                            await _notificationRegistrationService.RegisterDeviceAsync();

                            App.GuestUser = false;
                            await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
                            return;
                        }

                        // When the backend rejects the Facebook credentials, the Facebook session
                        // is signed out before the server's message is shown as a toast.
                        _facebookSignInService.SignOut();

                        _toastService.ShowToast(Enums.ToastType.Error, "Error", result.ResponseMessage);
                    }
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// On Android the handler returns before showing the loader, and finally still clears
        /// IsBusy and ShowLoading. An empty UserId ends without a message. A rejected login shows
        /// the server's message but, unlike the Facebook path, signs nothing out.
        /// </summary>
        private async Task ExecuteSignInWithAppleCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log($"Triggered {nameof(this.SignInWithAppleCommand)}");

            try
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    return;
                }
                ShowLoading = true;
                var appleResult = await _appleSignInService.SignInAsync();

                if (!string.IsNullOrEmpty(appleResult?.UserId))
                {
                    // Only UserId is checked above, so the email, name and token are passed on as
                    // they are, including when they are empty.
                    var result = await _authenticationService.LoginWithApple(appleResult.UserId,
                        appleResult.Email, appleResult.Name, appleResult.AccessToken);
                    if (result.IsRequestSuccessful)
                    {
                        App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AppleLogin);
                        
                        if (!_notificationSettingsService.NotificationsEnabled())
                        {
                            _notificationSettingsService.AskForPermissions();
                        }

                        await _notificationRegistrationService.RegisterDeviceAsync();

                        App.GuestUser = false;
                        await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
                        return;
                    }

                    _toastService.ShowToast(Enums.ToastType.Error, "Error", result.ResponseMessage);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                IsBusy = false;
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Hides the login error message; the next failed email login shows it again.
        /// </summary>
        private void ExecuteInputChangedCommand()
        {
            ErrorLogin = false;
        }
    }
}
