/*
 * Shows the user's notification preferences in a popup and saves them when it closes. Initialize
 * decides whether to offer the button that opens the device settings, then loads the preferences
 * from the account service in the background. The loaded list is exposed as Settings, and the full
 * response is kept for its opt-out flags. Closing builds a DTO from that stored response and the
 * current list, sends it, and only then leaves the modal; if nothing was loaded, it just leaves.
 * IsBusy keeps the commands from running at the same time, ShowLoader covers loading, and
 * ShowLoading covers saving.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System.ComponentModel;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Commands;
using BelbeVia.Models.Ui;
using BelbeVia.Helpers;
using Xamarin.Essentials;
using BelbeVia.Interfaces;
using BelbeVia.Extensions;
using BelbeVia.Models.Api;

namespace BelbeVia.ViewModels
{
    public class NotificationSettingsPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Handles both the read (GetNotificationSettings) and the write
        /// (UpdateNotificationSettings).
        /// </summary>
        IAccountService _accountService;
        INotificationSettingsService _notificationSettingsService;        
        bool weeklyChallengeToggle;
        bool completeChallengeToggle;
        bool shareYourStoryToggle;
        bool storyCommentsToggle;
        bool newContentToggle;

        List<Settings> _settings;
        public List<Settings> Settings
        {
            get => _settings;
            set => SetProperty(ref _settings, value);
        }

        /// <summary>
        /// Null until a load succeeds; ExecuteGoBackCommand uses that null to skip saving.
        /// </summary>
        NotificationSettings _notificationSettings;

        public bool WeeklyChallengeToggle {
            get => weeklyChallengeToggle;
            set => SetProperty(ref weeklyChallengeToggle, value); }

        public bool CompleteChallengeToggle {
            get => completeChallengeToggle;
            set => SetProperty(ref completeChallengeToggle, value); }

        public bool ShareYourStoryToggle {
            get => shareYourStoryToggle;
            set => SetProperty(ref shareYourStoryToggle, value); }

        public bool StoryCommentsToggle {
            get => storyCommentsToggle;
            set => SetProperty(ref storyCommentsToggle, value); }

        public bool NewContentToggle {
            get => newContentToggle;
            set => SetProperty(ref newContentToggle, value); }

        bool _allowNotificationsButtonVisible;
        public bool AllowNotificationsButtonVisible
        {
            get => _allowNotificationsButtonVisible;
            set => SetProperty(ref _allowNotificationsButtonVisible, value);
        }

        public ICommand OnToggledCommand { get; }
        public ICommand AllowNotificationsCommand { get; }

        public NotificationSettingsPopupViewModel(INavigationService navigationService, INotificationSettingsService notificationSettingsService, IAccountService accountService) : base(navigationService)
        {
            _accountService = accountService;
            _notificationSettingsService = notificationSettingsService;
            OnToggledCommand = new Command(async () => await ExecuteOnToggledCommand());
            AllowNotificationsCommand = new Command(async () => await ExecuteAllowNotificationsCommand());
        }

        public override void Initialize(INavigationParameters parameters)
        {            
            // The button is shown only while the notification service reports that notifications
            // are disabled.
            AllowNotificationsButtonVisible = !_notificationSettingsService.NotificationsEnabled();
            // FireAndForget lets Initialize return at once; LoadData catches its own exceptions
            // and reports them through ErrorLoadingData.
            LoadData().FireAndForget();
        }        

        async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                var result = await _accountService.GetNotificationSettings();

                // A null result and an unsuccessful request are handled the same way: the error
                // flag is set and Settings keeps its previous value.
                if (result is null || !result.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // Both fields come from the same response, so the later save pairs this list with
                // its matching opt-out flags.
                Settings = result.Data.Settings;
                _notificationSettings = result.Data;

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();
                ErrorLoadingData = true;
            }
            finally
            {
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Closing first sends the current settings, when they were loaded, and only then goes back.
        /// </summary>
        public override async Task ExecuteGoBackCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            ShowLoading = true;
            App.Logger.Log("Triggered OnToggledCommand");

            try
            {
                // If nothing was loaded, because loading is still running or has failed, there is
                // nothing to send, so the popup just closes.
                if (_notificationSettings is null)
                {
                    await NavigationService.GoBackAsync(useModalNavigation: true);
                    return;
                }

                // Each Settings item is copied field by field into a SettingsDto, so the request
                // carries whatever values the items hold at close time; the opt-out flags come
                // unchanged from the loaded response.
                var notificationSettingsDto = new NotificationSettingsDto
                {
                    OptedOutOfNotifications = _notificationSettings.OptedOutOfNotifications,
                    OptedOutOfPushNotifications = _notificationSettings.OptedOutOfPushNotifications,
                    Settings = Settings.Select(x => new SettingsDto
                    {
                        Description = x.Description,
                        Name = x.Name,
                        Type = x.Type,
                        PushEnabled = x.PushEnabled,
                        EmailEnabled = x.EmailEnabled
                    }).ToList()
                };

                // If this call throws, the catch logs the exception and the popup stays open,
                // because GoBackAsync is never reached.
                await _accountService.UpdateNotificationSettings(notificationSettingsDto);
                await NavigationService.GoBackAsync(useModalNavigation: true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
                ShowLoading = false;
            }
        }

        async Task ExecuteOnToggledCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            ShowLoading = true;
            App.Logger.Log("Triggered OnToggledCommand");

            try
            {
            }
            finally
            {
                IsBusy = false;
                ShowLoading = false;
            }            
        }

        public async Task ExecuteAllowNotificationsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered AllowNotificationsCommand");

            try
            {
                // Launcher passes the app-settings: URI to the platform; on iOS this opens the
                // app's own page in Settings, where the user can allow notifications.
                await Launcher.OpenAsync(new Uri("app-settings:"));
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
    }
}
