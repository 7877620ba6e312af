/*
 * Shows a paged list of stories, either general stories from the stories service or, when a
 * challenge id is passed in, stories related to that challenge. Loading runs through LoadData for
 * a fresh first page and ExecuteLoadMoreCommand for later pages, and both share _currentPage and
 * _total as the paging cursor. Search mode saves the current list and cursor, clears the list, and
 * restores both when search is turned off. Values returned from other pages (chosen ordering, like
 * and comment state, delete or create results) come back through OnNavigatedTo, which patches the
 * list in place or triggers a reload. Tags on each story are sorted so the user's own tags come
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    /// <summary>
    /// View model for the stories tab; it loads at most once per successful load, either from
    /// Initialize or from the first time the tab becomes active.
    /// </summary>
    public class StoriesPageViewModel : BaseTabbedViewModel
    {
        private readonly IStoriesService _storiesService;
        private readonly IToastService _toastService;
        private readonly IChallengesService _challengesService;
        private readonly IAccountService _accountService;
        private readonly IPopupDialogService _popupDialogService;

        private ObservableCollection<Story> _stories;
        private bool _isLoaded;
        /// <summary>
        /// Number of stories requested per page, used by both the first-page load and load-more
        /// requests.
        /// </summary>
        private int _pageSize = 10;
        /// <summary>
        /// Count of pages loaded so far; zero means the next LoadData replaces the collection
        /// instead of appending to it.
        /// </summary>
        private int _currentPage;
        private int _total;
        /// <summary>
        /// Guards load-more on its own, separate from IsBusy, so repeated scroll-end triggers don't
        /// start overlapping page requests.
        /// </summary>
        private bool _loadMoreInProgress;
        private int? _challengeId;
        private bool _isRelatedStories;
        private bool _isSearchOn;
        /// <summary>
        /// Snapshot of the list taken when search turns on, so it can be shown again when search
        /// turns off.
        /// </summary>
        private List<Story> _storiesBeforeSearch;
        private int _savedCurrentPage;
        private int _savedTotal;
        private string _searchText;
        private string _currentOrdering = "Newest";
        /// <summary>
        /// Tag ids from the user profile, fetched lazily on the first LoadData where the list is
        /// null or empty.
        /// </summary>
        private List<int> _userTags;

        public StoriesPageViewModel(INavigationService navigationService, IStoriesService storiesService,
            IChallengesService challengesService, IAccountService accountService, IPopupDialogService popupDialogService,
            IToastService toastService)
            : base(navigationService)
        {
            _storiesService = storiesService;
            _toastService = toastService;
            _challengesService = challengesService;
            _accountService = accountService;
            _popupDialogService = popupDialogService;
            // Each command wraps its async method in an async lambda; the methods catch and log
            // their own exceptions.
            LikeStoryCommand = new Command<int>(async (id) => await ExecuteLikeStoryCommand(id));
            NavigateToStoryDetailsCommand = new Command<int>(async (id) => await ExecuteNavigateToStoryDetailsCommand(id));
            LoadMoreCommand = new Command(async () => await ExecuteLoadMoreCommand());
            AddStoryCommand = new Command(async () => await ExecuteAddStoryCommand());
            ToggleSearchCommand = new Command(() => ExecuteToggleSearchCommand());
            SearchStoriesCommand = new Command(async () => await ExecuteSearchStoriesCommand());
            SetOrderingCommand = new Command(async () => await ExecuteSetOrderingCommand());
        }

        public ICommand LikeStoryCommand { get; }
        public ICommand NavigateToStoryDetailsCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand AddStoryCommand { get; }
        public ICommand ToggleSearchCommand { get; }
        public ICommand SearchStoriesCommand { get; }
        public ICommand SetOrderingCommand { get; }

        public ObservableCollection<Story> Stories
        {
            get => _stories;
            set => SetProperty(ref _stories, value);
        }

        public bool IsRelatedStories
        {
            get => _isRelatedStories;
            set => SetProperty(ref _isRelatedStories, value);
        }

        public bool IsSearchOn
        {
            get => _isSearchOn;
            set => SetProperty(ref _isSearchOn, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public string CurrentOrdering
        {
            get => _currentOrdering;
            set => SetProperty(ref _currentOrdering, value);
        }

        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);

            // The analytics event and help-popup check run on every activation, even when data is
            // already loaded.
            if (IsActive)
            {
                // Analytics log
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.StoriesTabOpened);
                PresentHelpPopupIfFirstOpen("What are Stories?", "Stories allow our community to share and read personal experiences - explore and share today!");
            }

            // If we're already loaded we don't need to load again.
            if (_isLoaded || !IsActive)
            {
                return;
            }

            // _isLoaded is set without waiting for the load; if LoadData throws, it sets _isLoaded
            // back to false so the next activation retries.
            LoadData().FireAndForget();
            _isLoaded = true;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // A missing challenge id leaves _challengeId null, which makes LoadData use the
            // general stories service instead of the challenge service.
            parameters.TryGetValue(Parameters.ChallengeId, out _challengeId);
            parameters.TryGetValue(Parameters.IsRelatedStories, out bool isRelatedStories);
            IsRelatedStories = isRelatedStories;
            ShowLoader = true;
            LoadData().FireAndForget();

            // Marking the page as loaded here stops OnIsActiveChanged from starting a second load
            // when the tab becomes active.
            _isLoaded = true;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // On returning from ordering popup
            if (parameters.TryGetValue(Parameters.SelectedOrdering, out string ordering))
            {
                CurrentOrdering = ordering;
                // Resetting the cursor to zero makes the next LoadData replace the list rather
                // than append to it.
                _total = 0;
                _currentPage = 0;

                // Only fetch data if there is search text
                if (!string.IsNullOrEmpty(SearchText))
                {
                    LoadData().FireAndForget();
                }
            }

            // On returning from story details
            if (parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) &&
                parameters.TryGetValue(Parameters.StoryId, out int storyId) &&
                parameters.TryGetValue(Parameters.Comments, out int comments))
            {
                var story = Stories.FirstOrDefault(x => x.Id == storyId);

                // Likes are adjusted only when the returned status differs from the local one, so
                // a round trip with no change doesn't count twice; e.g. IsLiked false with 4 likes
                // and a returned status of true gives 5 likes.
                if (story.IsLiked != likeStatus)
                {
                    story.StatsModel.Likes += likeStatus ? 1 : -1;
                    story.IsLiked = likeStatus;
                }
                // The comment count from the details page always overwrites the local count,
                // whether or not the like status changed.
                story.StatsModel.Comments = comments;
            }

            // On returning from deleting a story
            if (parameters.TryGetValue(Parameters.DeleteStorySuccess, out bool deleteSuccess) && deleteSuccess)
            {
                _toastService.ShowToast(ToastType.Warning, "", "Your story has been deleted.", "", "", "\uF06A");
                // After a delete, the list is reloaded from page 1 so the removed story
                // disappears.
                ExecuteReloadCommand().FireAndForget();
            }

            // On returning from creating a story
            if (parameters.TryGetValue(Parameters.CreateStorySuccess, out bool createSuccess) && createSuccess)
            {
                // A short delay before the toast, so it appears after the navigation back has
                // settled.
                await Task.Delay(500);
                _toastService.ShowToast(ToastType.Success, "Successfully submitted!", "Community moderators will review your story and publish it.", "", "", "\uF058");
            }

            // On returning from creating a video story
            if (parameters.TryGetValue(Parameters.UploadVideoStoryStarted, out bool uploadVideoStoryStarted) && uploadVideoStoryStarted)
            {
                _toastService.ShowToast(ToastType.Success, "Video story upload started", "Your story is being submitted. You can continue browsing or exit the app.", "", "", "\uF058");
            }
        }

        public async void PresentHelpPopupIfFirstOpen(string title, string text)
        {
            // The session flag is checked first; it only becomes true after the popup navigation
            // succeeds, so a failed navigation leaves it false and the popup is tried again on the
            // next activation.
            if (App.StoriesTabHelpShown == false)
            {
                try
                {
                    var navParams = new NavigationParameters {
                        { Parameters.Title, title },
                        { Parameters.Text, text }
                    };

                    await NavigationService.NavigateAsync(Pages.HelpPopup, navParams);

                    // to storage
                    await SecureStorage.SetAsync(SecureStorageKeys.StoriesTabOpened, "opened");
                    // to session
                    App.StoriesTabHelpShown = true;

                }
                catch (Exception ex)
                {
                    ex.Log();
                }
            }
        }

        /// <summary>
        /// Always requests page 1, then increments _currentPage. Callers that want a fresh list
        /// reset the cursor to zero first, so the increment lands on 1 and the collection is
        /// replaced.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                RequestResult<ListResponse<Story>> data;
                if (!_challengeId.HasValue)
                {
                    // The chosen ordering is used only while search is on; otherwise the list is
                    // always ordered by "Newest".
                    var orderingKey = IsSearchOn ? CurrentOrdering : "Newest";
                    data = await _storiesService.GetStories(null, orderingKey, 1, _pageSize, null, SearchText);
                }
                else
                {
                    data = await _challengesService.GetRelatedStories(_challengeId.Value, 1, _pageSize);
                }

                // A null or failed result flags the error and returns before the cursor moves, so
                // the page counters stay unchanged.
                if (data == null || !data.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // fetch user tags if necessary
                if (_userTags is null || !_userTags.Any()) {
                    var userProfileResult = await _accountService.GetUserProfile();
                    if (userProfileResult.IsRequestSuccessful) {
                        _userTags = userProfileResult.Data.TagIds;
                    }
                }

                // reorder tags
                if (_userTags != null && _userTags.Any()) {
                    data.Data.Results.ForEach((x) => {
                        if (x.Tags != null) {
                            // OrderByDescending on a bool puts the user's tags first and keeps the
                            // original order within each group, because the sort is stable; e.g.
                            // tags with ids [3, 7, 9] and user tags [7] become [7, 3, 9].
                            x.Tags = x.Tags.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                        }
                    });
                }

                _currentPage++;
                _total = data.Data.Total;

                if (_currentPage == 1)
                {
                    Stories = new ObservableCollection<Story>(data.Data.Results);
                }
                else
                {
                    foreach (var result in data.Data.Results)
                    {
                        Stories.Add(result);
                    }
                }

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();
                ErrorLoadingData = true;
                // Only an exception clears _isLoaded; a result that merely reports failure leaves
                // the page marked as loaded.
                _isLoaded = false;
            }
            finally
            {
                // The loader is hidden on every path, including the early return for a failed
                // request.
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Reload resets the cursor so that LoadData replaces the whole list with a fresh first
        /// page.
        /// </summary>
        protected override async Task ExecuteReloadCommand()
        {
            _currentPage = 0;
            _total = 0;
            await LoadData();
        }

        private async Task ExecuteLoadMoreCommand()
        {
            if (_loadMoreInProgress)
            {
                return;
            }

            _loadMoreInProgress = true;

            try
            {
                RequestResult<ListResponse<Story>> data = null;
                if (!_challengeId.HasValue)
                {
                    var orderingKey = IsSearchOn ? CurrentOrdering : "Newest";
                    // Requests the page after the last one loaded; e.g. with two pages loaded it
                    // asks for page 3 of 10 stories.
                    data = await _storiesService.GetStories(null, orderingKey, _currentPage + 1, _pageSize, null, SearchText);
                }
                else
                {
                    data = await _challengesService.GetRelatedStories(_challengeId.Value, _currentPage + 1, _pageSize);
                }

                if (!data.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                // The cursor advances only after a successful response, so a failed page is
                // requested again on the next load-more.
                _currentPage++;
                _total = data.Data.Total;

                foreach (var result in data.Data.Results)
                {
                    // reorder tags
                    if (_userTags != null && _userTags.Any() && result.Tags != null)
                    {
                        // Applies the same user-tag-first ordering as LoadData to each appended
                        // story, one story at a time.
                        result.Tags = result.Tags.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                    }

                    Stories.Add(result);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // Released in finally so that an exception doesn't leave load-more blocked for
                // good.
                _loadMoreInProgress = false;
            }
        }

        private async Task ExecuteLikeStoryCommand(int id)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            App.Logger.Log("Triggered LikeStoryCommand");

            try
            {
                // Guests return here without a request; the finally block still clears IsBusy.
                if (App.GuestUser)
                    return;

                var story = Stories.FirstOrDefault(x => x.Id == id);
                // Sends the opposite of the current like state; the local state is flipped only if
                // the server accepts it.
                var response = await _storiesService.LikeStory(id, !story.IsLiked);

                if (response.IsRequestSuccessful)
                {
                    story.IsLiked = !story.IsLiked;
                    // The count moves according to the new state; e.g. liking a story with 4 likes
                    // gives IsLiked true and 5 likes.
                    story.StatsModel.Likes += story.IsLiked ? 1 : -1;

                    // Analytics log
                    App.FirebaseAnalyticsService.LogEvent(story.IsLiked ? AnalyticsEvents.LikedStory : AnalyticsEvents.UnLikedStory);
                }
                else
                {
                    _toastService.ShowToast(ToastType.Error, "", response.ResponseMessage, "", "", "\uF071");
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

        private async Task ExecuteNavigateToStoryDetailsCommand(int id)
        {
            if (IsBusy)
                return;
            IsBusy = true;
            App.Logger.Log("Triggered NavigateToStoryDetailsCommand");

            try
            {
                var parameters = new NavigationParameters {
                    { Parameters.StoryId, id }
                };
                await NavigationService.NavigateAsync(Pages.StoryDetailsPage, parameters);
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

        private async Task ExecuteAddStoryCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            App.Logger.Log("Triggered AddStoryCommand");

            try {
                // Each option carries its own navigation callback, so the popup only has to return
                // the selected Id.
                var options = new List<SelectableItem>() {
                    new SelectableItem() { Id = 1, Icon = "\uF305", Text = "Written story", Callback = async () => {
                        var parameters = new NavigationParameters {
                            { Parameters.StoryType, StoryTypeEnum.Text }
                        };
                        // Both options open the same add-story page modally and differ only in the
                        // story type parameter.
                        await NavigationService.NavigateAsync(Pages.AddStoryPage, parameters, useModalNavigation: true, true);
                    } },
                    new SelectableItem() { Id = 2, Icon = "\uF03D", Text = "Video story", Callback = async () => {
                        var parameters = new NavigationParameters {
                            { Parameters.StoryType, StoryTypeEnum.Video }
                        };
                        await NavigationService.NavigateAsync(Pages.AddStoryPage, parameters, useModalNavigation: true, true);
                    } },
                };

                var navParams = new NavigationParameters {
                        { Parameters.Options, options },
                        { Parameters.Title, "Post a story" }
                    };
                // The selection popup returns parameters holding the chosen Id, or null when it
                // returns nothing.
                var modalResponse = await _popupDialogService.DisplayAsync(Pages.SelectionPopup, navParams, true, false);

                if (modalResponse != null)
                {
                    if (modalResponse.TryGetValue(Parameters.Selection, out int resultId))
                    {
                        // Runs the callback of the option whose Id matches the popup's selection.
                        options.First(x => x.Id == resultId).Callback.Invoke();
                    }
                }
            }
            catch (Exception ex) {
                ex.Log();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void ExecuteToggleSearchCommand()
        {
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.StoriesSearchOpened);

            // Turning search on saves the list and cursor and shows an empty list until a search
            // runs; turning it off clears the text and restores the saved list and cursor.
            IsSearchOn = !IsSearchOn;

            if (IsSearchOn)
            {
                _savedTotal = _total;
                _savedCurrentPage = _currentPage;
                // Copies the current items into a new list before Clear, so the saved snapshot
                // keeps them.
                _storiesBeforeSearch = Stories?.ToList() ?? new List<Story>();
                Stories?.Clear();
            }
            else
            {
                SearchText = "";
                _total = _savedTotal;
                _currentPage = _savedCurrentPage;
                // Restoring the saved page count means load-more continues from where browsing
                // stopped, e.g. page 3 after two pages had been loaded.
                Stories = new ObservableCollection<Story>(_storiesBeforeSearch);
            }
        }

        private async Task ExecuteSearchStoriesCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            App.Logger.Log("Triggered SearchStoriesCommand");

            try
            {
                // A new search starts from page 1 and replaces the current results.
                _total = 0;
                _currentPage = 0;
                await LoadData();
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

        private async Task ExecuteSetOrderingCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            App.Logger.Log("Triggered SetOrderingCommand");

            try
            {
                var parameters = new NavigationParameters
                {
                    { Parameters.SelectedOrdering, CurrentOrdering }
                };
                // Opens the ordering popup with the current choice; the selected value comes back
                // through OnNavigatedTo, which applies it.
                await NavigationService.NavigateAsync(Pages.SelectOrderingPopup, parameters);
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
