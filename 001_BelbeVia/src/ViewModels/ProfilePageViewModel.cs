/*
 * Drives the profile tab. It shows the user's name, photo and challenge counts, and on its second
 * filter a paged list of stories. Profile data comes from LoadData, which runs when the tab
 * becomes active, when a caller forces a reload, and during a full reload. Stories arrive ten per
 * page through ExecuteLoadMoreCommand and are cached in _loadedStories, so switching filters
 * rebuilds Stories without a new request. Parameters passed back when this page is navigated to
 * can patch one story's like and comment counts, or trigger a full reset after a deletion.
 * _shouldReload, cleared in OnNavigatedFrom, makes the next tab activation skip its reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Events;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.TabbedPages;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class ProfilePageViewModel : BaseTabbedViewModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IStoriesService _storiesService;
        private readonly IAccountService _accountService;
        private readonly IToastService _toastService;

        /// <summary>
        /// Filter items for the two views. Id 1 is the stats view and any other Id is the stories
        /// view, which matches the check in ExecuteSelectionChangedCommand.
        /// </summary>
        private List<Filter> _filters;
        private ObservableCollection<Story> _stories;
        /// <summary>
        /// Every story fetched since the last reload, in arrival order. It outlives Stories, which
        /// is replaced on each filter change, and only ExecuteReloadCommand empties it.
        /// </summary>
        private List<Story> _loadedStories = new List<Story>();
        private bool _personalStatsSelected;
        private string _displayName;
        private ImageSource _profilePhoto;
        private int _challengesCompleted;
        private int _challengesAccepted;
        /// <summary>
        /// Set while a page request is running, so repeated load-more triggers cannot fetch the
        /// same page twice.
        /// </summary>
        private bool _loadMoreInProgress;
        /// <summary>
        /// Last page fetched successfully. 0 means no page has been fetched yet, and the next
        /// request always asks for _currentPage + 1.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// Starts true so the first activation loads. OnNavigatedFrom clears it, and the next
        /// activation consumes it: that activation skips its reload and sets the flag back to true.
        /// </summary>
        private bool _shouldReload = true;
        /// <summary>
        /// Kept as a field because Initialize writes it through an out argument, which a property
        /// could not take.
        /// </summary>
        public bool GoBackBlocked = true;

        public ProfilePageViewModel(
            INavigationService navigationService,
            IAccountService accountService,
            IToastService toastService,
            IEventAggregator eventAggregator,
            IStoriesService storiesService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _storiesService = storiesService;
            _accountService = accountService;
            _toastService = toastService;

            Filters = new List<Filter>
            {
                new Filter {Id = 1, Name = "Your Stats", IsSelected = true},
                new Filter {Id = 2, Name = "Stories", IsSelected = false},
            };

            // Matches the preselected Filter with Id 1, so the page opens on the stats view.
            PersonalStatsSelected = true;

            // Command does not await the task its async lambda produces, so each async command
            // method catches and logs its own exceptions.
            LikeStoryCommand = new Command<int>(async id => await ExecuteLikeStoryCommand(id));
            LoadMoreCommand = new Command(async () => await ExecuteLoadMoreCommand());
            SelectionChangedCommand = new Command<int>(id => ExecuteSelectionChangedCommand(id));
            NavigateToStoryDetailsCommand = new Command<int>(async id => await ExecuteNavigateToStoryDetailsCommand(id));
            OpenSettingsCommand = new Command(async () => await ExecuteOpenSettingsCommand());
            NavigateToMyChallenges = new Command<bool>(
#pragma warning disable VSTHRD101 // Avoid unsupported async delegates
                async (completed) => await ExecuteNavigateToMyChallenges(completed));
#pragma warning restore VSTHRD101 // Avoid unsupported async delegates
        }

        public ICommand SelectionChangedCommand { get; }
        public ICommand NavigateToStoryDetailsCommand { get; }
        public ICommand OpenSettingsCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand LikeStoryCommand { get; }
        public ICommand NavigateToMyChallenges { get; }

        public List<Filter> Filters
        {
            get => _filters;
            set => SetProperty(ref _filters, value);
        }

        public bool PersonalStatsSelected
        {
            get => _personalStatsSelected;
            set => SetProperty(ref _personalStatsSelected, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public ImageSource ProfilePhoto
        {
            get => _profilePhoto;
            set => SetProperty(ref _profilePhoto, value);
        }

        public ObservableCollection<Story> Stories
        {
            get => _stories;
            set => SetProperty(ref _stories, value);
        }

        public int ChallengesCompleted
        {
            get => _challengesCompleted;
            set => SetProperty(ref _challengesCompleted, value);
        }

        public int ChallengesAccepted
        {
            get => _challengesAccepted;
            set => SetProperty(ref _challengesAccepted, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // The loader stays on until the finally block in LoadData clears it.
            ShowLoader = true;
            // Because the argument is out, this call always assigns GoBackBlocked, whether or not
            // the key is present, so its initial true lasts only until Initialize runs.
            parameters.TryGetValue("GoBackBlocked", out GoBackBlocked);
        }

        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);

            // Analytics is logged on every activation, including for guests, before any early
            // return.
            if (IsActive)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ProfileTabOpened);
            }

            // Guests get the login prompt on any activation change, active or not, and never load
            // profile data here.
            if (App.GuestUser)
            {
                ShowLoginMessage = true;
                return;
            }

            if (!IsActive)
            {
                return;
            }

            // A false flag means the tab is becoming active again after OnNavigatedFrom. That
            // activation is skipped and the flag is reset, so the following one reloads.
            if (!_shouldReload)
            {
                _shouldReload = true;

                return;
            }

            // Only the profile and stats are refreshed here; the story list and the page counter
            // are kept.
            LoadData().FireAndForget();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A caller can demand fresh profile data by passing ForceReload as true. A false or
            // missing value does nothing.
            if (parameters.TryGetValue(Parameters.ForceReload, out bool needsReload) && needsReload)
            {
                LoadData().FireAndForget();
            }

            // All three values must be present to sync a story that was changed on another page.
            // For example, likes 5 with IsLiked false, plus LikeStatus true, gives 6 likes and
            // IsLiked true.
            if (parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) &&
                parameters.TryGetValue(Parameters.StoryId, out int storyId) &&
                parameters.TryGetValue(Parameters.Comments, out int comments))
            {
                var story = Stories.FirstOrDefault(x => x.Id == storyId);

                // Adjusting only when the status differs keeps the count right if the returned
                // status matches what the list already shows.
                if (story.IsLiked != likeStatus)
                {
                    story.StatsModel.Likes += likeStatus ? 1 : -1;
                    story.IsLiked = likeStatus;
                }

                // The comment count is replaced outright rather than adjusted.
                story.StatsModel.Comments = comments;
            }
            // After a deletion, the toast is shown and the whole page, including the loaded
            // stories, is reset through ExecuteReloadCommand.
            if (parameters.TryGetValue(Parameters.DeleteStorySuccess, out bool StoryDeleted) && StoryDeleted)
            {
                _toastService.ShowToast(ToastType.Warning, "", "Your story has been deleted.", "", "", "\uF06A");
                ExecuteReloadCommand().FireAndForget();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Leaving for another page makes the next tab activation skip its reload.
            _shouldReload = false;
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // Both requests start before either is awaited, so they run at the same time.
                var profileTask = _accountService.GetUserProfile();
                var userStatsTask = _accountService.GetUserProfileStats();

                // The profile result decides the outcome. On failure, ErrorLoadingData is set and
                // the stats result is never read.
                var request = await profileTask;

                if (!request.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                DisplayName = $"{request.Data.FirstName} {request.Data.LastName}";
                ProfilePhoto = (ImageSource)request.Data.Image;

                // A failed stats request keeps the previous counts and does not mark the load as
                // failed.
                var requestStats = await userStatsTask;

                if (requestStats.IsRequestSuccessful)
                {
                    ChallengesAccepted = requestStats.Data.ChallengesAccepted;
                    ChallengesCompleted = requestStats.Data.ChallengesCompleted;
                }

                ErrorLoadingData = false;
            }
            catch (Exception e)
            {
                e.Log();
                ErrorLoadingData = true;
            }
            finally
            {
                // Runs on success, on failure and on the early return alike.
                ShowLoader = false;
            }
        }

        protected override async Task ExecuteReloadCommand()
        {
            ErrorLoadingData = false;
            // Resetting to page 0 makes the next ExecuteLoadMoreCommand request page 1.
            _currentPage = 0;
            _loadedStories?.Clear();
            // Null-conditional because, in this class, Stories stays null until a filter change
            // assigns it.
            Stories?.Clear();
            await LoadData();
            // Stories are refetched only when the stories view is showing. Otherwise they load on
            // the next switch to it, since _currentPage is back to 0.
            if (!PersonalStatsSelected) await ExecuteLoadMoreCommand();
        }

        private async Task ExecuteLoadMoreCommand()
        {
            // A call made while a request runs returns at once rather than queuing.
            if (_loadMoreInProgress)
            {
                return;
            }

            _loadMoreInProgress = true;

            try
            {
                // Asks for the page after the last one received, ten stories at a time. With
                // _currentPage at 2, this requests page 3.
                var request = await _storiesService.GetStories(null, "Newest", _currentPage + 1, 10, true);

                if (!request.IsRequestSuccessful)
                {
                    return;
                }

                // The counter moves only after a successful response, so a failed page is
                // requested again on the next call.
                _currentPage += 1;

                foreach (var item in request.Data.Results)
                {
                    // Each story goes into both the cache, used to rebuild the list on filter
                    // switches, and the visible collection.
                    _loadedStories.Add(item);
                    Stories.Add(item);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            finally
            {
                _loadMoreInProgress = false;
            }
        }

        private void ExecuteSelectionChangedCommand(int id)
        {
            // Id 1 is the stats filter; any other Id shows stories.
            if (id == 1)
            {
                PersonalStatsSelected = true;
                // A fresh empty collection hides the stories while _loadedStories keeps them.
                Stories = new ObservableCollection<Story>();
            }
            else
            {
                // Rebuilt from the cache, so the stories view reappears without a request.
                Stories = new ObservableCollection<Story>(_loadedStories);
                PersonalStatsSelected = false;
                // Nothing loaded yet: the first page is asked for here, the next ones as the list scrolls.
                if (_currentPage == 0) LoadMoreCommand.Execute(null);
            }
        }

        private async Task ExecuteNavigateToStoryDetailsCommand(int id)
        {
            // IsBusy is shared by the navigation and like commands, so a tap while any of them
            // runs is dropped.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered NavigateToStoryDetailsCommand");

            try
            {
                var navigationParameters = new NavigationParameters { { Parameters.StoryId, id } };
                await NavigationService.NavigateAsync(Pages.StoryDetailsPage, navigationParameters);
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

        private async Task ExecuteOpenSettingsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered OpenSettingsCommand");

            try
            {
                var navigationParameters = new NavigationParameters { { Parameters.UserId, 1 } };
                await NavigationService.NavigateAsync(Pages.SettingsPopup, navigationParameters);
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

        private async Task ExecuteLikeStoryCommand(int id)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered LikeStoryCommand");

            try
            {
                // Guests return inside the try, so the finally still clears IsBusy.
                if (App.GuestUser)
                {
                    return;
                }

                var story = Stories.FirstOrDefault(x => x.Id == id);
                // Sends the state the story should end in, which is the opposite of its current
                // IsLiked.
                var request = await _storiesService.LikeStory(id, !story.IsLiked);

                // Local state changes only after the server accepts the request. For example,
                // IsLiked false with 4 likes becomes IsLiked true with 5 likes.
                if (request.IsRequestSuccessful)
                {
                    story.IsLiked = !story.IsLiked;
                    story.StatsModel.Likes += story.IsLiked ? 1 : -1;                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "", request.ResponseMessage, "", "", "\uF071");
                }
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

        private async Task ExecuteNavigateToMyChallenges(bool completed)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            App.Logger.Log("Triggered NavigateToMyChallenges");

            try
            {
                // The event is published before the tab switch is requested, and it carries which
                // stat was tapped.
                _eventAggregator.GetEvent<SelectingChallengeTab>().Publish(new ChallengeStatsTapped { CompletedTapped = completed, Index = 1 });
                await NavigationService.SelectTabAsync("ChallengesPage");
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
