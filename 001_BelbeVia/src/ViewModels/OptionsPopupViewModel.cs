/*
 * Backs an options popup that works in one of two modes, set from navigation parameters when the
 * popup first opens. Discussion mode gets a group id and a notification state and shows a
 * notification toggle. Delete is offered only for the user's own discussion. Story mode gets a
 * story id and always offers delete. Delete goes through a confirmation popup: the tap only opens
 * it. When navigation returns here with a true ConfirmMarkAsIncomplete, the delete runs and the
 * popup goes back with the result. Toggling notifications calls the groups service and then goes
 * back with the new state.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class OptionsPopupViewModel : BaseViewModel
    {
        private IStoriesService _storiesService;
        private IGroupsService _groupsService;
        /// <summary>
        /// Set only in story mode.
        /// </summary>
        private int _storyId;
        /// <summary>
        /// Set only in discussion mode, together with the optional _discussionId.
        /// </summary>
        private int _groupId;
        private int? _discussionId;
        /// <summary>
        /// Also serves as the mode flag: true means discussion mode for both delete and toggle.
        /// </summary>
        private bool _showNotificationToggle;
        private bool _notificationsEnabled;
        /// <summary>
        /// Chosen per mode in OnNavigatedTo and handed to the confirmation popup as its message.
        /// </summary>
        private string _deletePopupText;
        private bool _deleteEnabled;

        public OptionsPopupViewModel(INavigationService navigationService, IStoriesService storiesService, IGroupsService groupsService) : base(navigationService)
        {
            _storiesService = storiesService;
            _groupsService = groupsService;
        
            DeleteStoryCommand = new Command(async () => await ExecuteDeleteStoryCommand());
            ToggleNotificationsCommand = new Command(async () => await ExecuteToggleNotificationsCommand());
        }

        public ICommand DeleteStoryCommand { get; }

        public ICommand ToggleNotificationsCommand { get; }

        public bool ShowNotificationToggle
        {
            get => _showNotificationToggle;
            set => SetProperty(ref _showNotificationToggle, value);
        }

        public bool NotificationEnabled
        {
            get => _notificationsEnabled;
            set => SetProperty(ref _notificationsEnabled, value);
        }

        public bool DeleteEnabled
        {
            get => _deleteEnabled;
            set => SetProperty(ref _deleteEnabled, value);
        }

        /// <summary>
        /// Runs on the first open and again when a page on top navigates back here.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            bool confirmMarkAsIncomplete;

            // The confirmation popup's answer arrives here on the way back; a true value performs
            // the delete at once.
            if (parameters.TryGetValue<bool>(Parameters.ConfirmMarkAsIncomplete, out confirmMarkAsIncomplete) && confirmMarkAsIncomplete)
            {
                await ExecuteDeleteStory();
            }

            // Setup parameters are read only on a fresh open, so the mode and ids from that visit
            // survive later back navigations.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                bool notificationsEnabled;

                // Both GroupId and NotificationEnabled must be present for discussion mode; if
                // either is missing the popup falls into story mode.
                if (parameters.TryGetValue(Parameters.GroupId, out _groupId) && parameters.TryGetValue(Parameters.NotificationEnabled, out notificationsEnabled))
                {
                    parameters.TryGetValue(Parameters.DiscussionId, out _discussionId);

                    bool isOwnDiscussion;

                    // Without a true IsOwnDiscussion, DeleteEnabled keeps its default false, so
                    // only the toggle is offered.
                    if (parameters.TryGetValue(Parameters.IsOwnDiscussion, out isOwnDiscussion) && isOwnDiscussion)
                    {
                        DeleteEnabled = true;
                    }

                    NotificationEnabled = notificationsEnabled;
                    ShowNotificationToggle = true;

                    _deletePopupText = "Are you sure you want to delete your discussion?";
                }
                else
                {
                    parameters.TryGetValue(Parameters.StoryId, out _storyId);
                    DeleteEnabled = true;
                    _deletePopupText = "Are you sure you want to delete your story?";
                }
            }
        }

        /// <summary>
        /// Asks for confirmation only; the actual delete happens in ExecuteDeleteStory when the
        /// answer comes back through OnNavigatedTo.
        /// </summary>
        private async Task ExecuteDeleteStoryCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered DeleteStoryCommand");

            try
            {
                var navParams = new NavigationParameters
                {
                    { Parameters.PopupText, _deletePopupText }
                };

                await NavigationService.NavigateAsync(Pages.UncompleteChallengePopupPage, navParams);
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
        /// Deletes the discussion or story, depending on the mode, and reports the result to the
        /// page below.
        /// </summary>
        private async Task ExecuteDeleteStory()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered DeleteStoryCommand");

            try
            {
                RequestResult<object> deleteRequest = null;

                if (ShowNotificationToggle)
                {
                    deleteRequest = await _groupsService.DeleteDiscussion(_groupId, _discussionId.Value);
                }
                else
                {
                    deleteRequest = await _storiesService.DeleteStory(_storyId);
                }

                // Only the service's success flag is passed back; the popup closes whether or not
                // the delete succeeded.
                var navParams = new NavigationParameters
                {
                    { Parameters.DeleteStorySuccess, deleteRequest.IsRequestSuccessful }
                };

                // Pass if this is a discussion to stories page so we know if we need to delete a discussion or a story
                if (ShowNotificationToggle)
                {
                    navParams.Add(Parameters.DiscussionId, _discussionId.Value);
                }

                await NavigationService.GoBackAsync(navParams);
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
        /// Uses _groupId with the possibly null _discussionId, so the toggle can target a group or
        /// a single discussion.
        /// </summary>
        private async Task ExecuteToggleNotificationsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered ToggleNotificationsCommand");

            try
            {
                var request = await _groupsService.ToggleNotifications(_groupId, _discussionId);

                // On failure the flag stays as it was and the popup stays open; finally still
                // clears IsBusy.
                if (!request.IsRequestSuccessful)
                {
                    return;
                }

                // Inverts the local state rather than reading a state back from the service.
                NotificationEnabled = !NotificationEnabled;

                var navParams = new NavigationParameters
                {
                    { Parameters.NotificationEnabled, NotificationEnabled }
                };

                // A group-level toggle returns only NotificationEnabled; a discussion id is added
                // so the caller can tell which discussion changed.
                if (_discussionId.HasValue)
                {
                    navParams.Add(Parameters.DiscussionId, _discussionId);
                }

                await NavigationService.GoBackAsync(navParams);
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
