/*
 * Runs a sign-up flow of up to four steps. Step 0 needs valid name, e-mail, password and username
 * fields. Step 1 needs a picked photo. Step 2 needs selected interest tags, or notifications
 * already on. Step 3 is reached only while notifications are off. AccountCreationStep is the
 * shared state: NextCommand and the back command move it, and CheckValidity, which is
 * NextCommand's CanExecute, reads it to enable or disable the button. Passing the last step sends
 * the form values, the base64 photo and the selected tags as one account creation request, then
 * opens the main tabs. Facebook and Apple sign-in skip the flow and log in directly, and most
 * commands share the IsBusy flag so only one runs at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Events;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models;
using BelbeVia.Models.Api;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using BelbeVia.Resources;
using BelbeVia.Validation;
using NativeMedia;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = Xamarin.Forms.Command;
using Device = Xamarin.Forms.Device;

namespace BelbeVia.ViewModels
{
    /// <summary>
    /// The steps run 0 to 3 when notifications are off and 0 to 2 when they are on, and the button
    /// text becomes FINISH on whichever step is last.
    /// </summary>
    public class CreateAccountFlowPageViewModel : BaseViewModel
    {
        private readonly IFacebookSignInService _facebookSignInService;
        private readonly IAppleSignInService _appleSignInService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IAccountService _accountService;
        private readonly ITagsService _tagsService;
        private readonly IToastService _toastService;
        private readonly INotificationSettingsService _notificationSettingsService;
        private readonly INotificationRegistrationService _notificationRegistrationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IKeyboardService _keyboardService;
        /// <summary>
        /// Current step index, 0 to 3, changed only by ExecuteNextCommand and ExecuteGoBackCommand.
        /// </summary>
        private int _accountCreationStep;
        private string _stepButtonText;
        private Validatable<string> _email;
        private Validatable<string> _password;
        private Validatable<string> _firstName;
        private Validatable<string> _lastName;
        private Validatable<string> _username;
        private bool _usernameTaken;
        /// <summary>
        /// Preview source for the picked photo; imageFile below holds the same bytes as base64 for
        /// the upload.
        /// </summary>
        private ImageSource selectedImage;
        /// <summary>
        /// Set to true once a photo is read and never cleared here, so step 1 stays passable after
        /// that.
        /// </summary>
        private bool _photoSelected;
        /// <summary>
        /// Sent as ProfileImage and stays null when no photo was picked.
        /// </summary>
        private string imageFile;
        /// <summary>
        /// Each rule color starts neutral and switches to the accent color when
        /// ExecutePasswordTextChangedCommand finds its rule met.
        /// </summary>
        private Color _passwordRuleOneColor = (Color)Application.Current.Resources["neutral5Color"];
        private Color _passwordRuleTwoColor = (Color)Application.Current.Resources["neutral5Color"];
        private Color _passwordRuleThreeColor = (Color)Application.Current.Resources["neutral5Color"];
        private List<SelectionItem> _privacyOptions;
        private List<InterestGroup> _interestGroups;
        private bool _allowNotificationsButtonVisible;
        private string _notificationStatusText;
        /// <summary>
        /// Set only after a successful tag load, so NextCommand keeps retrying LoadData until one
        /// succeeds.
        /// </summary>
        private bool _tagsLoaded;
        private string _setUpAccDescription;

        public CreateAccountFlowPageViewModel(INavigationService navigationService, IAuthenticationService authenticationService, IFacebookSignInService facebookSignInService, IAppleSignInService appleSignInService, IAccountService accountService,
            IToastService toastService, IEventAggregator eventAggregator, IKeyboardService keyboardService,
            INotificationRegistrationService notificationRegistrationService, INotificationSettingsService notificationSettingsService, ITagsService tagsService) : base(navigationService)
        {
            _facebookSignInService = facebookSignInService;
            _appleSignInService = appleSignInService;
            _authenticationService = authenticationService;
            _accountService = accountService;
            _tagsService = tagsService;
            _toastService = toastService;
            _notificationSettingsService = notificationSettingsService;
            _notificationRegistrationService = notificationRegistrationService;
            _eventAggregator = eventAggregator;
            _keyboardService = keyboardService;
            // The flow starts at step 0 with NEXT, and the text becomes FINISH when the last step
            // is reached.
            AccountCreationStep = 0;
            StepButtonText = "NEXT";
            // Read once here; after this it changes only through
            // NotificationPermissionsEventHandler.
            NotificationStatusText = _notificationSettingsService.NotificationsEnabled() ? "Notifications are enabled!" : "Notifications are disabled!";
            SetUpAccDescription = Localization.SetupAccountDescription;
            FirstName = new Validatable<string>();
            LastName = new Validatable<string>();
            Email = new Validatable<string>();
            Password = new Validatable<string>();
            Username = new Validatable<string>();
            FirstName.Validations.Add(new RequiredValidation("This field is required!"));
            LastName.Validations.Add(new RequiredValidation("This field is required!"));
            Email.Validations.Add(new EmailValidation("Enter a valid email address"));
            // Password and username get empty messages; the password rules are shown through the
            // three rule colors, which are recomputed on each text change.
            Password.Validations.Add(new PasswordValidation(""));
            Username.Validations.Add(new RequiredValidation(""));
            // CanExecute is CheckValidity, which the button re-reads only when ChangeCanExecute is
            // raised; CheckDataCommand lets the view raise it after a field edit.
            NextCommand = new Command(async () => await ExecuteNextCommand(), CheckValidity);
            CheckDataCommand = new Command(() => (NextCommand as Command).ChangeCanExecute());
            PasswordTextChangedCommand = new Command(ExecutePasswordTextChangedCommand);
            SignInWithFacebookCommand = new Command(async () => await ExecuteSignInWithFacebookCommand());
            SignInWithAppleCommand = new Command(async () => await ExecuteSignInWithAppleCommand());
            TermsAndConditionsCommand = new Command(async () => await ExecuteTermsAndConditionsCommand());
            PrivacyPolicyCommand = new Command(async () => await ExecutePrivacyPolicyCommand());
            CheckUsernameCommand = new Command(async () => await ExecuteCheckUsernameCommand());
            // Any edit clears the taken warning, so it stays hidden until the name is checked
            // again.
            UsernameTextChangedCommand = new Command(() => UsernameTaken = false);
            UploadPhotoCommand = new Command(async () => await ExecuteUploadPhotoCommand());
            // Has no CanExecute, so it can pass a step that CheckValidity would block.
            SkipStepCommand = new Command(async () => await ExecuteSkipStepCommand());
            OpenInterestsSelectionCommand = new Command<InterestGroup>(async (interestGroup) => await ExecuteOpenInterestsSelectionCommand(interestGroup));
            AllowNotificationsCommand = new Command(() => ExecuteAllowNotificationsCommand());
        }

        public ICommand NextCommand { get; }
        public ICommand CheckDataCommand { get; }
        public ICommand PasswordTextChangedCommand { get; }
        public ICommand SignInWithFacebookCommand { get; }
        public ICommand SignInWithAppleCommand { get; }
        public ICommand TermsAndConditionsCommand { get; }
        public ICommand PrivacyPolicyCommand { get; }
        public ICommand CheckUsernameCommand { get; }
        public ICommand UsernameTextChangedCommand { get; }
        public ICommand UploadPhotoCommand { get; }
        public ICommand SkipStepCommand { get; }
        public ICommand OpenInterestsSelectionCommand { get; }
        public ICommand AllowNotificationsCommand { get; }
        
        public string StepButtonText
        {
            get => _stepButtonText;
            set => SetProperty(ref _stepButtonText, value);
        }
        public int AccountCreationStep
        {
            get => _accountCreationStep;
            set => SetProperty(ref _accountCreationStep, value);
        }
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
        public Validatable<string> FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value);
        }
        public Validatable<string> LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value);
        }
        public Validatable<string> Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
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
        public bool UsernameTaken
        {
            get => _usernameTaken;
            set => SetProperty(ref _usernameTaken, value);
        }
        public ImageSource SelectedImage
        {
            get => selectedImage;
            set => SetProperty(ref selectedImage, value);
        }
        public List<SelectionItem> PrivacyOptions
        {
            get => _privacyOptions;
            set => SetProperty(ref _privacyOptions, value);
        }
        public List<InterestGroup> InterestGroups
        {
            get => _interestGroups;
            set => SetProperty(ref _interestGroups, value);
        }
        public bool AllowNotificationsButtonVisible
        {
            get => _allowNotificationsButtonVisible;
            set => SetProperty(ref _allowNotificationsButtonVisible, value);
        }
        public string NotificationStatusText
        {
            get => _notificationStatusText;
            set => SetProperty(ref _notificationStatusText, value);
        }
        public string SetUpAccDescription
        {
            get => _setUpAccDescription;
            set => SetProperty(ref _setUpAccDescription, value);
        }

        /// <summary>
        /// Logs the page-open event on every arrival, including a return from a page further along
        /// the stack.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.CreateAccountPageOpened);
            // A back navigation, such as a return from InterestSelectionPage, keeps the loaded
            // groups and their selections and only re-evaluates the button, since step 2's rule
            // depends on the selected interests.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                (NextCommand as Command).ChangeCanExecute();
                return;
            }
            // Not awaited, so the page becomes usable while the tags load.
            LoadData().FireAndForget();
        }
        
        /// <summary>
        /// Drops the permission event subscription that ExecuteAllowNotificationsCommand may have
        /// added, before leaving the page.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            _eventAggregator.GetEvent<NotificationPermissionsEvent>().Unsubscribe(NotificationPermissionsEventHandler);
            base.OnNavigatedFrom(parameters);
        }

        /// <summary>
        /// Shares the IsBusy guard with the other commands, so a back press is ignored while, for
        /// example, the account request is running.
        /// </summary>
        public override async Task ExecuteGoBackCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered GoBackCommand");

            try
            {
                // Inside the flow, back lowers the step by one and refreshes the button for the
                // new step's rule.
                if (AccountCreationStep > 0)
                {
                    // Leaving the step that showed FINISH restores NEXT. That step is 3, or 2 when
                    // notifications are on. Example: with notifications off, back from step 3
                    // gives step 2 with NEXT.
                    if (AccountCreationStep == 3 || (AccountCreationStep == 2 && _notificationSettingsService.NotificationsEnabled()))
                    {
                        StepButtonText = "NEXT";
                    }
                    AccountCreationStep--;
                    (NextCommand as Command).ChangeCanExecute();
                    return;
                }
                // Only at step 0 does back leave the page.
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

        /// <summary>
        /// Loads the interest groups and decides whether the allow-notifications button is shown.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                var getTagsResult = await _tagsService.GetTags();
                // The button shows only when notifications are neither enabled nor denied; it is
                // set before the success check, so it updates even when the tags fail to load.
                AllowNotificationsButtonVisible = !_notificationSettingsService.NotificationsEnabled() && !await _notificationSettingsService.NotificationsDenied();
                if (!getTagsResult.IsRequestSuccessful)
                {
                    _toastService.ShowToast(ToastType.Error, "Error", "Falied loading tags!");
                    return;
                }
                // Only groups marked for the user profile are offered for selection.
                InterestGroups = getTagsResult.Data.Where(x => x.ForUserProfile).ToList();
                _tagsLoaded = true;
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Either advances one step or, on the last step, builds and sends the account request.
        /// </summary>
        private async Task ExecuteNextCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered NextCommand");

            try
            {
                // If an earlier load failed, it is retried in the background, and this call does
                // not wait for it.
                if (!_tagsLoaded)
                {
                    LoadData().FireAndForget();
                }
                // Hides the keyboard when leaving the form fields of step 0.
                if (AccountCreationStep == 0)
                {
                    _keyboardService.HideKeyboard();
                }
                // The step advances unless it is already the last one: step 3, or step 2 when
                // notifications are on. Example with notifications on at step 1: the condition
                // holds, the step becomes 2 and the text FINISH. Pressing again at 2 fails the
                // condition and creates the account.
                if (AccountCreationStep < 3 && (!_notificationSettingsService.NotificationsEnabled() || AccountCreationStep != 2))
                {
                    AccountCreationStep++;
                    if (AccountCreationStep == 3 || (_notificationSettingsService.NotificationsEnabled() && AccountCreationStep == 2))
                    {
                        StepButtonText = "FINISH";
                    }
                    (NextCommand as Command).ChangeCanExecute();
                    // Returning here means the account request below runs only from the last step.
                    return;
                }
                ShowLoading = true;
                // Only groups with at least one selected interest become TagSets, and TagSets is
                // null when InterestGroups is null. AgreeToTerms is always sent as true.
                var user = new CreateUserDto
                {
                    Email = Email.Value,
                    Username = Username.Value,
                    Password = Password.Value,
                    AgreeToTerms = true,
                    FirstName = FirstName.Value,
                    LastName = LastName.Value,
                    ProfileImage = imageFile,
                    TagSets = InterestGroups?.Where(x => x.SelectedInterests?.Any() ?? false).Select(x => new TagSetDto
                    {
                        TagSetId = x.Id,
                        TagIds = x.SelectedInterests.Select(y => y.Id).ToArray()
                    }).ToList()
                };
                var result = await _accountService.CreateAccount(user);
                if (result.IsRequestSuccessful)
                {
                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AccountCreated);
                    // Clears the guest flag once the account exists.
                    App.GuestUser = false;
                    // Device registration runs only when finishing from step 2 with notifications
                    // on; finishing from step 3 skips it, even if permission was granted there.
                    if (AccountCreationStep == 2 && _notificationSettingsService.NotificationsEnabled())
                    {
                        await _notificationRegistrationService.RegisterDeviceAsync();
                    }
                    // The absolute path replaces the navigation stack with the main tabs.
                    await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
                }
                else
                {
                    // On a failed request the step stays as it is, so pressing FINISH again
                    // resends the same data.
                    _toastService.ShowToast(ToastType.Error, "Error", result.ResponseMessage);
                }
                ShowLoading = false;
            }
            catch (Exception ex)
            {
                ex.Log();
                // Clears the loader here because the throw skips the reset after the request.
                ShowLoading = false;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks three password rules on each edit and colors each one. Rule one: the whole value
        /// is 8 or more characters from letters, digits and the listed symbols. Rule two: it holds
        /// at least one listed symbol. Rule three: it holds at least one digit. Example "abc12345":
        /// rules one and three are met, rule two is not.
        /// </summary>
        private void ExecutePasswordTextChangedCommand()
        {
            if (!string.IsNullOrEmpty(Password.Value) && Regex.IsMatch(Password.Value, @"^[A-Za-z0-9-@$_!%*#?.+&]{8,}$"))
            {
                PasswordRuleOneColor = (Color)Application.Current.Resources["accentColor1"];
            }
            else
            {
                PasswordRuleOneColor = (Color)Application.Current.Resources["neutral5Color"];
            }
            if (!string.IsNullOrEmpty(Password.Value) && Regex.IsMatch(Password.Value, @"[-@$_!%*#?.+&]+"))
            {
                PasswordRuleTwoColor = (Color)Application.Current.Resources["accentColor1"];
            }
            else
            {
                PasswordRuleTwoColor = (Color)Application.Current.Resources["neutral5Color"];
            }
            if (!string.IsNullOrEmpty(Password.Value) && Regex.IsMatch(Password.Value, @"\d+"))
            {
                PasswordRuleThreeColor = (Color)Application.Current.Resources["accentColor1"];
            }
            else
            {
                PasswordRuleThreeColor = (Color)Application.Current.Resources["neutral5Color"];
            }
            (NextCommand as Command).ChangeCanExecute();
        }

        /// <summary>
        /// Logs in through Facebook outside the step flow. It uses the loader but not IsBusy.
        /// </summary>
        private async Task ExecuteSignInWithFacebookCommand()
        {
            try
            {
                ShowLoading = true;
                var facebookAccount = await _facebookSignInService.SignInAsync();

                // Both an account id and a token are needed; if either is missing it returns
                // quietly, and finally still clears the loader.
                if (string.IsNullOrEmpty(facebookAccount?.Id)) return;

                if (string.IsNullOrEmpty(facebookAccount?.Token)) return;

                var loginResult = await _authenticationService.LoginWithFacebook(facebookAccount.Id, facebookAccount.Token);
                if (loginResult.IsRequestSuccessful)
                {
                    App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.FacebookLogin);
                    App.GuestUser = false;
                    // Permission is requested if notifications are off, and device registration
                    // then runs whatever the answer.
                    if (!_notificationSettingsService.NotificationsEnabled())
                    {
                        _notificationSettingsService.AskForPermissions();
                    }
                    await _notificationRegistrationService.RegisterDeviceAsync();
                    await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
                }
                else
                {
                    // The error toast shows the server's response message.
                    _toastService.ShowToast(ToastType.Error, "Error", loginResult.ResponseMessage, "", "", "\uf071");
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Logs in through Apple outside the step flow, with the same permission and registration
        /// steps as Facebook.
        /// </summary>
        private async Task ExecuteSignInWithAppleCommand()
        {
            try
            {
                // On Android it returns before the loader is shown.
                if (Device.RuntimePlatform == Device.Android) return;

                ShowLoading = true;
                var appleAccount = await _appleSignInService.SignInAsync();

                // An empty user id returns quietly.
                if (string.IsNullOrEmpty(appleAccount?.UserId)) return;

                // This analytics event is logged before the login result is known.
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AppleLogin);
                var loginResult = await _authenticationService.LoginWithApple(appleAccount.UserId, appleAccount.Email, appleAccount.Name, appleAccount.AccessToken);
                if (loginResult.IsRequestSuccessful)
                {
                    App.GuestUser = false;
                    if (!_notificationSettingsService.NotificationsEnabled())
                    {
                        _notificationSettingsService.AskForPermissions();
                    }
                    await _notificationRegistrationService.RegisterDeviceAsync();
                    await NavigationService.NavigateAsync($"/{Pages.MainTabbedPage}");
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "Error", loginResult.ResponseMessage, "", "", "\uf071");
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Opens the terms page in the system browser; IsBusy ignores repeated taps while it opens.
        /// </summary>
        private async Task ExecuteTermsAndConditionsCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered TermsAndConditionsCommand");

            try
            {
                await Browser.OpenAsync("https://www.organization.example/terms", BrowserLaunchMode.SystemPreferred);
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

        /// <summary>
        /// Opens the privacy policy page in the system browser, guarded by IsBusy like the terms
        /// command.
        /// </summary>
        private async Task ExecutePrivacyPolicyCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered PrivacyPolicyCommand");

            try
            {
                await Browser.OpenAsync("https://www.organization.example/privacypolicy", BrowserLaunchMode.SystemPreferred);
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

        /// <summary>
        /// Asks the server whether the username is free and stores the answer in the field's
        /// validity.
        /// </summary>
        private async Task ExecuteCheckUsernameCommand()
        {
            if(IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered CheckUsernameCommand");

            try
            {
                // Skips the server call when the name already fails its own validation.
                if(!Username.IsValid) return;
                var result = await _accountService.CheckUsernameAvailability(Username.Value);
                // A failed request leaves the current validity and the taken flag as they were.
                if(!result.IsRequestSuccessful) return;
                if (result.Data.IsAvailable)
                {
                    Username.IsValid = true;
                    (NextCommand as Command).ChangeCanExecute();
                }
                else
                {
                    // Marks the name invalid so step 0 cannot pass, and shows the taken warning
                    // until the next edit.
                    Username.IsValid = false;
                    UsernameTaken = true;
                    (NextCommand as Command).ChangeCanExecute();
                }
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

        private async Task ExecuteUploadPhotoCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered UploadPhotoCommand");

            try
            {
                // Asks the gallery for a single image.
                var mediaFile = await MediaGallery.PickAsync(new MediaPickRequest(1, MediaFileType.Image) 
                { 
                    PresentationSourceBounds = System.Drawing.Rectangle.Empty, 
                    UseCreateChooser = true, 
                    Title = "Please select an image"
                });

                // Cancelling the picker yields no file and keeps any earlier photo.
                if (mediaFile?.Files?.FirstOrDefault() == null) return;

                var fileStream = await mediaFile?.Files.FirstOrDefault().OpenReadAsync();
                byte[] fileBytes;
                using (var memoryStream = new MemoryStream())
                {
                    // Copies the whole image into memory, and the bytes feed both the base64
                    // upload text and the preview.
                    fileStream.CopyTo(memoryStream);
                    fileBytes = memoryStream.ToArray();
                    imageFile = Convert.ToBase64String(fileBytes);
                }
                // The factory opens a fresh stream over the same bytes on each call, so the
                // preview can load more than once.
                SelectedImage = ImageSource.FromStream(() => new MemoryStream(fileBytes));
                // Step 1 can pass from now on.
                _photoSelected = true;
                (NextCommand as Command).ChangeCanExecute();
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

        /// <summary>
        /// Takes the same path as NextCommand without its CanExecute check, so the step rules do
        /// not block it; on the last step it creates the account.
        /// </summary>
        private async Task ExecuteSkipStepCommand()
        {
            await ExecuteNextCommand();
        }

        /// <summary>
        /// Passes the tapped group to InterestSelectionPage as a navigation parameter.
        /// </summary>
        private async Task ExecuteOpenInterestsSelectionCommand(InterestGroup interestGroup)
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered OpenInterestsSelectionCommand");

            try
            {
                var navigationParameters = new NavigationParameters
                {
                    { Parameters.Interests, interestGroup}
                };

                await NavigationService.NavigateAsync(Pages.InterestSelectionPage, navigationParameters);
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
        
        /// <summary>
        /// Subscribes to the permission result and then asks for permission, so the answer updates
        /// the status text.
        /// </summary>
        private void ExecuteAllowNotificationsCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered OpenInterestsSelectionCommand");

            try
            {
                _eventAggregator.GetEvent<NotificationPermissionsEvent>().Subscribe(payload => NotificationPermissionsEventHandler(payload));
                _notificationSettingsService.AskForPermissions();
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

        /// <summary>
        /// Updates the status text and hides the allow button, whether permission was granted or
        /// refused.
        /// </summary>
        private void NotificationPermissionsEventHandler(NotificationPermissionEventModel permissionResult)
        {
            try
            {
                NotificationStatusText = permissionResult.PermissionGranted ? "Notifications are enabled!" : "Notifications are disabled!";
                AllowNotificationsButtonVisible = false;
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// This is the CanExecute for NextCommand, judged per step. Step 0 needs the name,
        /// e-mail, password and username fields valid. Step 1 needs a picked photo. Step 2 needs at least one
        /// interest picked in any group, or notifications already enabled. Step 3 is always
        /// allowed. Every change to this state must be followed by ChangeCanExecute, or the button
        /// keeps its old state.
        /// </summary>
        private bool CheckValidity()
        {
            if (AccountCreationStep == 0)
            {
                return FirstName.IsValid && LastName.IsValid && Email.IsValid && Password.IsValid && Username.IsValid;
            }
            if (AccountCreationStep == 1)
            {
                return _photoSelected;
            }
            if (AccountCreationStep == 2)
            {
                // If the tags never loaded, InterestGroups is null and the ?? false leaves enabled
                // notifications as the only way past step 2.
                return (InterestGroups?.Any(x => x.SelectedInterests?.Any() ?? false) ?? false) || _notificationSettingsService.NotificationsEnabled();
            }
            return true;
        }
    }
}
