/*
 * Drives an organization details screen: loads the organization, its events and, for signed-in
 * users, their tag choices, then exposes them to the view along with tab visibility flags and
 * contact, share, like and message commands. Initialize stores the navigation id and starts
 * LoadData without waiting, and the reload command calls LoadData again. The tab commands, sending
 * a message and liking share the IsBusy flag, so only one of them runs at a time and repeat taps
 * are dropped. Sending a message is gated by FieldsValid, which combines the name and email
 * validators with the comment check kept up to date in the Comment setter.
 */
using BelbeVia.Common;
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using BelbeVia.Validation;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class OrganizationDetailsPageViewModel : BaseViewModel
    {
        private readonly IOrganizationsService _organizationsService;
        private readonly IToastService _toastService;
        private readonly IAccountService _accountService;
        private readonly IScreenManagmentService _screenManagmentService;
        /// <summary>
        /// Taken from the navigation parameters in Initialize and passed to every organization
        /// service call.
        /// </summary>
        private int _organizationId;
        private OrganizationDetails _organizationDetails;
        private OrganizationEventsModel _organizationEvents;
        private bool _organizationOverviewTabVisible;
        private bool _organizationGalleryTabVisible;
        private bool _organizationEventsTabVisible;
        private bool _organizationContactTabVisible;
        private bool _galleryTabButtonVisible;
        private bool _eventsTabButtonVisible;
        private Validatable<string> _firstName;
        private Validatable<string> _lastName;
        private Validatable<string> _email;
        private string _comment;
        /// <summary>
        /// Starts true so the comment error is not shown before the user has typed anything.
        /// </summary>
        private bool _isCommentValid = true;
        /// <summary>
        /// Stays null for guest users; for signed-in users it holds the profile's tag ids, or an
        /// empty list if the profile request fails.
        /// </summary>
        private List<int> _userTags;

        public OrganizationDetailsPageViewModel(INavigationService navigationService,
            IOrganizationsService organizationsService,
            IScreenManagmentService screenManagmentService,
            IAccountService accountService,
            IToastService toastService)
            : base(navigationService)
        {
            _organizationsService = organizationsService;
            _toastService = toastService;
            _accountService = accountService;
            _screenManagmentService = screenManagmentService;
            FirstName = new Validatable<string>();
            LastName = new Validatable<string>();
            Email = new Validatable<string>();
            FirstName.Validations.Add(new RequiredValidation("This field is required!"));
            LastName.Validations.Add(new RequiredValidation("This field is required!"));
            Email.Validations.Add(new EmailValidation("Enter a valid email address"));

            OverviewTabSelectedCommand = new Command(() => ExecuteOverviewTabSelectedCommand());
            GalleryTabSelectedCommand = new Command(() => ExecuteGalleryTabSelectedCommand());
            EventsTabSelectedCommand = new Command(() => ExecuteEventsTabSelectedCommand());
            ContactTabSelectedCommand = new Command(() => ExecuteContactTabSelectedCommand());
            OpenWebsiteCommand = new Command(async () => await ExecuteOpenWebsiteCommand());
            CallPhoneNumberCommand = new Command(() => ExecuteCallPhoneNumberCommand());
            SendEmailCommand = new Command(async () => await ExecuteSendEmailCommand());
            LikeCommand = new Command(async () => await ExecuteLikeCommand());
            ShareCommand = new Command(async () => await ExecuteShareCommand());
            OpenSocialCommand = new Command<string>(async (url) => await ExecuteOpenSocialCommand(url));
            // Only re-queries SendMessageCommand's CanExecute, because nothing else in this class
            // refreshes it when the name or email values change. The lambda reads
            // SendMessageCommand when it runs, so assigning that command on the next line is fine.
            CheckDataCommand = new Command(() => (SendMessageCommand as Command).ChangeCanExecute());
            // CanExecute is FieldsValid, so the command stays disabled until all three validators
            // and the comment check pass.
            SendMessageCommand = new Command(async () => await ExecuteSendMessageCommand(), () => FieldsValid);
        }

        public ICommand OverviewTabSelectedCommand { get; }
        public ICommand GalleryTabSelectedCommand { get; }
        public ICommand EventsTabSelectedCommand { get; }
        public ICommand ContactTabSelectedCommand { get; }
        public ICommand OpenWebsiteCommand { get; }
        public ICommand CallPhoneNumberCommand { get; }
        public ICommand SendEmailCommand { get; }
        public ICommand CheckDataCommand { get; }
        public ICommand SendMessageCommand { get; }
        public ICommand LikeCommand { get; }
        public ICommand ShareCommand { get; }
        public ICommand OpenSocialCommand { get; }

        public OrganizationDetails OrganizationDetails
        {
            get => _organizationDetails;
            set => SetProperty(ref _organizationDetails, value);
        }

        public OrganizationEventsModel OrganizationEventsModel
        {
            get => _organizationEvents;
            set => SetProperty(ref _organizationEvents, value);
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

        public Validatable<string> Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value,
                () =>
                {
                    // True only when the comment has at least one non-whitespace character, e.g.
                    // "Hi" gives true and "   " or "" gives false.
                    IsCommentValid = !string.IsNullOrEmpty(Comment) &&
                                     !string.IsNullOrWhiteSpace(Comment);
                    // FieldsValid is computed rather than stored, so its change is announced by
                    // hand and the send command is re-evaluated right after.
                    RaisePropertyChanged(nameof(FieldsValid));
                    (SendMessageCommand as Command).ChangeCanExecute();
                });
        }

        public bool OrganizationOverviewTabVisible
        {
            get => _organizationOverviewTabVisible;
            set => SetProperty(ref _organizationOverviewTabVisible, value);
        }

        public bool OrganizationGalleryTabVisible
        {
            get => _organizationGalleryTabVisible;
            set => SetProperty(ref _organizationGalleryTabVisible, value);
        }

        public bool OrganizationEventsTabVisible
        {
            get => _organizationEventsTabVisible;
            set => SetProperty(ref _organizationEventsTabVisible, value);
        }

        public bool OrganizationContactTabVisible
        {
            get => _organizationContactTabVisible;
            set => SetProperty(ref _organizationContactTabVisible, value);
        }

        public bool GalleryTabButtonVisible
        {
            get => _galleryTabButtonVisible;
            set => SetProperty(ref _galleryTabButtonVisible, value);
        }

        public bool EventsTabButtonVisible
        {
            get => _eventsTabButtonVisible;
            set => SetProperty(ref _eventsTabButtonVisible, value);
        }

        public bool IsCommentValid
        {
            get => _isCommentValid;
            set => SetProperty(ref _isCommentValid, value);
        }

        /// <summary>
        /// Read by SendMessageCommand's CanExecute; it is not cached, so callers must raise change
        /// notifications themselves when any part changes.
        /// </summary>
        private bool FieldsValid => FirstName.IsValid && LastName.IsValid && Email.IsValid && IsCommentValid;

        public override void Initialize(INavigationParameters parameters)
        {
            // If the parameter is missing, the out value is the int default 0 and that id is used
            // for loading.
            parameters.TryGetValue(Parameters.OrganizationId, out _organizationId);
            // Not awaited, so navigation finishes right away; LoadData catches and logs its own
            // exceptions.
            LoadData().FireAndForget();
        }

        /// <summary>
        /// Fetches details first and events second, and stops at the first failed or empty response
        /// with ErrorLoadingData set. In that case OrganizationDetails is not assigned. The loader
        /// is cleared in finally on every path.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OrganizationDetailsPageOpened,
                    new Dictionary<string, string> {{"Id", _organizationId.ToString()}});

                var organizationDetails = await _organizationsService.GetOrganizationDetails(_organizationId);

                if (!organizationDetails.IsRequestSuccessful || organizationDetails.Data == null)
                {
                    ErrorLoadingData = true;
                    return;
                }

                var organizationEvents = await _organizationsService.GetOrganizationEvents(_organizationId);

                if (!organizationEvents.IsRequestSuccessful || organizationEvents.Data == null)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // Wraps the event list before the details are published, so EventsTabButtonVisible
                // below can read it.
                OrganizationEventsModel = new OrganizationEventsModel {Events = organizationEvents.Data.Results};

                if (!App.GuestUser)
                {
                    var userProfile = await _accountService.GetUserProfile();

                    if (userProfile != null && userProfile.IsRequestSuccessful)
                    {
                        _userTags = userProfile.Data.TagIds;

                        // Marks each organization tag as selected when its id is among the user's
                        // tags, before OrganizationDetails is assigned, so the view gets the
                        // selection with the first property change.
                        organizationDetails.Data.Tags.ForEach(x => x.IsSelected = _userTags.Contains(x.Id));
                    }
                    else
                        _userTags = new List<int>();
                }

                OrganizationDetails = organizationDetails.Data;

                // Only pages with a welcome video switch the screen to free rotation.
                if (OrganizationDetails.HasWelcomeVideo) _screenManagmentService.SetFreeRotationOrientation();

                // && binds tighter than ||, so the button shows when the gallery has at least one
                // URL or the welcome video URL is not blank. Example: GalleryUrls null and
                // WelcomeVideoUrl "v" gives true.
                GalleryTabButtonVisible = OrganizationDetails.GalleryUrls != null &&
                                          OrganizationDetails.GalleryUrls.Any() ||
                                          !string.IsNullOrWhiteSpace(OrganizationDetails.WelcomeVideoUrl);
                EventsTabButtonVisible = OrganizationEventsModel.Events != null && OrganizationEventsModel.Events.Any();
                // Opens on the overview tab. This is set directly without HideAllTabs.
                OrganizationOverviewTabVisible = true;
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                // Keeps the loader up for a further 100 ms after loading ends, whether it
                // succeeded, failed or threw.
                await Task.Delay(100);
                ShowLoader = false;
            }
        }

        protected override async Task ExecuteReloadCommand()
        {
            // Clears the error state first so the error view goes away while the new load runs.
            // LoadData sets the flag again if it fails.
            ErrorLoadingData = false;
            await LoadData();
        }

        /// <summary>
        /// Each tab command follows the same pattern: skip if busy, hide all four panels, then show
        /// one, so after any tab command exactly one panel is visible.
        /// </summary>
        private void ExecuteContactTabSelectedCommand()
        {
            // IsBusy is shared with the message and like commands, so a tab tap during a send or
            // like is ignored rather than queued.
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered ContactTabSelectedCommand");
            try
            {
                ShowLoading = true;
                HideAllTabs();
                OrganizationContactTabVisible = true;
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

        private void ExecuteEventsTabSelectedCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered EventsTabSelectedCommand");
            try
            {
                ShowLoading = true;
                HideAllTabs();
                OrganizationEventsTabVisible = true;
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

        private void ExecuteGalleryTabSelectedCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered GalleryTabSelectedCommand");
            try
            {
                ShowLoading = true;
                HideAllTabs();
                OrganizationGalleryTabVisible = true;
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

        private void ExecuteOverviewTabSelectedCommand()
        {
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered OverviewTabSelectedCommand");
            try
            {
                ShowLoading = true;
                HideAllTabs();
                OrganizationOverviewTabVisible = true;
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

        private async Task ExecuteOpenWebsiteCommand()
        {
            try
            {
                // Opens the organization's website in the system's preferred browser mode. Any
                // failure, including missing details or an invalid URL, is logged instead of
                // thrown.
                await Browser.OpenAsync(OrganizationDetails.Website, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
                App.Logger.Log($"{nameof(ExecuteOpenWebsiteCommand)} {nameof(Exception)} {e}");
            }
        }

        private void ExecuteCallPhoneNumberCommand()
        {
            try
            {
                // Any exception from the dialer, such as a null number or a device without phone
                // support, is caught and logged.
                PhoneDialer.Open(OrganizationDetails.ContactPhone);
            }
            catch (ArgumentNullException e)
            {
                App.Logger.Log($"{nameof(ExecuteCallPhoneNumberCommand)} {nameof(Exception)} {e}");
            }
            catch (FeatureNotSupportedException e)
            {
                App.Logger.Log($"{nameof(ExecuteCallPhoneNumberCommand)} {nameof(Exception)} {e}");
            }
            catch (Exception e)
            {
                App.Logger.Log($"{nameof(ExecuteCallPhoneNumberCommand)} {nameof(Exception)} {e}");
            }
        }

        private async Task ExecuteSendEmailCommand()
        {
            var url = $"mailto:{OrganizationDetails.ContactEmail}";

            try
            {
                await Launcher.OpenAsync(url);
            }
            catch (Exception e)
            {
                App.Logger.Log($"{nameof(ExecuteSendEmailCommand)} {nameof(Exception)} {e}");
            }
        }

        private async Task ExecuteSendMessageCommand()
        {
            // Shares IsBusy with the tab and like commands, so a second tap while a send is in
            // flight returns at once.
            if (IsBusy) return;
            IsBusy = true;
            App.Logger.Log("Triggered SendMessageCommand");
            try
            {
                // Checks the comment again at send time. When it is blank, the error is shown and
                // the command is disabled, without calling the service.
                if (string.IsNullOrEmpty(Comment) ||
                    string.IsNullOrWhiteSpace(Comment))
                {
                    IsCommentValid = false;
                    RaisePropertyChanged(nameof(FieldsValid));
                    (SendMessageCommand as Command).ChangeCanExecute();
                    return;
                }

                ShowLoading = true;
                // Sends the current name, email and comment values for the loaded organization id.
                var response = await _organizationsService.SendMessage(_organizationId, FirstName.Value, LastName.Value,
                    Email.Value, Comment);

                if (response.IsRequestSuccessful)
                {
                    _toastService.ShowToast(ToastType.Success, "", "Your message was successfully sent to the organization!", "", "", "\uF058");
                    // Clearing the comment runs its setter, which marks the empty comment invalid
                    // and refreshes the command. The next line sets the flag back to true so no
                    // error shows on the emptied field.
                    Comment = "";
                    IsCommentValid = true;
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "", "Error sending a message!",
                        "", "", "\uF071");
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                // Runs on every path, including the early return for a blank comment, so the busy
                // flag and loading indicator never stay set.
                IsBusy = false;
                ShowLoading = false;
            }
        }

        /// <summary>
        /// Toggles the like state. Guests return early, but the finally block still clears IsBusy.
        /// </summary>
        private async Task ExecuteLikeCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered LikeCommand");
            try
            {
                if (App.GuestUser)
                    return;

                // Sends the desired new state, the opposite of the current one. For example, if
                // Liked is false, true is sent.
                var result = await _organizationsService.Like(_organizationId, !OrganizationDetails.Liked);

                if (!result.IsRequestSuccessful)
                {
                    // On failure the service's own message is shown and the local Liked value is
                    // left as it was.
                    _toastService.ShowToast(ToastType.Error, "", result.ResponseMessage, "", "", "\uF071");
                    return;
                }

                // The local state is flipped only after the server accepts the change, so it stays
                // in step with what was sent.
                OrganizationDetails.Liked = !OrganizationDetails.Liked;

                // Only a new like shows a success toast; removing a like changes the state without
                // any toast.
                if (OrganizationDetails.Liked) _toastService.ShowToast(ToastType.Success,
                    "", "Organization liked successfully!", "", "", "\uF00C");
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

        private async Task ExecuteShareCommand()
        {
            try
            {
                // Shares the organization's website as the link, with a fixed title. Any exception
                // from the share sheet is logged.
                var shareWebLinkRequest = new ShareTextRequest
                {
                    Uri = OrganizationDetails.Website,
                    Title = "Share Web Link"
                };

                await Share.RequestAsync(shareWebLinkRequest);
            }
            catch (Exception e)
            {
                App.Logger.Log($"{nameof(ExecuteShareCommand)} {nameof(Exception)} {e}");
            }
        }

        /// <summary>
        /// Bound with the social link as its command parameter. The URL opens in the system's
        /// preferred browser mode, and failures are logged.
        /// </summary>
        private async Task ExecuteOpenSocialCommand(string url)
        {
            try
            {
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception e)
            {
                App.Logger.Log($"{nameof(ExecuteOpenWebsiteCommand)} {nameof(Exception)} {e}");
            }
        }

        /// <summary>
        /// Clears all four panel flags. Each tab command calls this before setting its own flag, so
        /// two panels are never visible at once.
        /// </summary>
        private void HideAllTabs()
        {
            OrganizationOverviewTabVisible = false;
            OrganizationGalleryTabVisible = false;
            OrganizationEventsTabVisible = false;
            OrganizationContactTabVisible = false;
        }
    }
}
