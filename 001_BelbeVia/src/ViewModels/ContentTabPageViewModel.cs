/*
 * Runs the content tab. It loads the eight newest items: the first becomes the featured
 * LatestContent and the rest fill ThisWeekContent. It also builds three fixed categories and a set
 * of interest groups from the tags service. Navigation and like commands share the IsBusy flag, so
 * a tap is ignored while another of them is running. Search mode shows ContentList, which
 * ExecuteSearchContentCommand fills from page one and ExecuteLoadMoreCommand extends page by page;
 * both use _currentPage and _total. Values sent back from other pages arrive through
 * OnNavigatedTo, which applies a new ordering or updates like and comment counts.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using System;
using System.Collections.Generic;
using Prism.Navigation;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BelbeVia.ViewModels
{
    /// <summary>
    /// Commands are created once in the constructor; the data is loaded on Initialize or on the
    /// first activation of the tab, whichever comes first.
    /// </summary>
    public class ContentTabPageViewModel : BaseTabbedViewModel
    {
        private readonly IContentService _contentService;
        private readonly IToastService _toastService;
        private readonly IAccountService _accountService;
        private readonly ITagsService _tagsService;
        private List<Interest> _tags;
        private List<Category> _categories;
        private List<BelbeVia.Models.Ui.Content> _thisWeekContent;
        private List<InterestGroup> _interestGroups;
        /// <summary>
        /// Page size for search and load-more requests only; LoadData asks for its own fixed page
        /// of eight.
        /// </summary>
        private int _pageSize = 10;
        /// <summary>
        /// Set as soon as a load is started, not when it finishes. The catch in LoadData resets it
        /// to false so that the next activation tries again.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Sent as the contentFilter string for search requests. It starts as "Newest" and is
        /// replaced by the SelectedOrdering value from the ordering popup.
        /// </summary>
        private string _currentOrdering = "Newest";
        /// <summary>
        /// Number of search pages already appended to ContentList; the next request asks for
        /// _currentPage + 1.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// Server-side total for the current search. Load-more stops once ContentList.Count reaches
        /// it: with a total of 23 and pages of 10, pages 1 to 3 give 23 items, and the fourth call
        /// returns early.
        /// </summary>
        private int _total;
        /// <summary>
        /// Guards only ExecuteLoadMoreCommand and is independent of IsBusy, so a load-more can run
        /// while a command holds IsBusy.
        /// </summary>
        private bool _loadMoreInProgress;
        /// <summary>
        /// Tag ids from the user's profile, used to sort LatestContent's tags. Guests never fetch a
        /// profile, so for them it stays empty.
        /// </summary>
        private List<int> _userTags = new List<int>();
        private bool _isSearchOn;
        private Content _latestContent;
        private string _searchText;
        private ObservableCollection<BelbeVia.Models.Ui.Content> _contentList;

        public ContentTabPageViewModel(INavigationService navigationService, IContentService contentService,
            IToastService toastService, IAccountService accountService, ITagsService tagsService) : base(
            navigationService)
        {
            _contentService = contentService;
            _toastService = toastService;
            _accountService = accountService;
            _tagsService = tagsService;

            // Each command forwards to an Execute method. The async ones are awaited inside an
            // async lambda, so invoking the command returns before the work completes.
            CategorySelectedCommand = new Command<Category>(async category => { await ExecuteCategorySelectedCommand(category); });

            ContentSelectedCommand = new Command<int>(async id => { await ExecuteContentSelectedCommand(id); });

            ViewAllWeekContent = new Command(async () => { await ExecuteViewAllWeekContent(); });

            ShowContentForTagCommand = new Command<Interest>(async tag => { await ExecuteShowContentForTagCommand(tag); });

            LikeCommand = new Command<int>(async id => { await ExecuteLikeCommand(id); });

            LoadMoreCommand = new Command(async () => { await ExecuteLoadMoreCommand(); });

            ToggleSearchCommand = new Command(() => { ExecuteToggleSearchCommand(); });

            SearchContentCommand = new Command(async () => { await ExecuteSearchContentCommand(); });

            SetOrderingCommand = new Command(async () => { await ExecuteSetOrderingCommand(); });
        }

        public ICommand CategorySelectedCommand { get; }
        public ICommand ContentSelectedCommand { get; }
        public ICommand ViewAllWeekContent { get; }
        public ICommand ShowContentForTagCommand { get; }
        public ICommand LikeCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand ToggleSearchCommand { get; }
        public ICommand SearchContentCommand { get; }
        public ICommand SetOrderingCommand { get; }

        public Content LatestContent
        {
            get => _latestContent;
            set => SetProperty(ref _latestContent, value);
        }

        public List<Category> Categories
        {
            get => _categories;
            set => SetProperty(ref _categories, value);
        }

        public List<Interest> Tags
        {
            get => _tags;
            set => SetProperty(ref _tags, value);
        }

        public List<BelbeVia.Models.Ui.Content> ThisWeekContent
        {
            get => _thisWeekContent;
            set => SetProperty(ref _thisWeekContent, value);
        }

        public List<InterestGroup> InterestGroups
        {
            get => _interestGroups;
            set => SetProperty(ref _interestGroups, value);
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

        public ObservableCollection<BelbeVia.Models.Ui.Content> ContentList
        {
            get => _contentList;
            set => SetProperty(ref _contentList, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // LoadData is started without awaiting it. _isLoaded is set straight away so that the
            // activation handler does not start a second load.
            ShowLoader = true;
            LoadData().FireAndForget();
            _isLoaded = true;
        }

        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);

            // On every activation the tab logs an event and makes sure ContentList exists, because
            // the search code adds to it and load-more reads its Count. It also offers the
            // first-run help popup.
            if (IsActive)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ContentTabOpened);

                if (ContentList == null)
                {
                    ContentList = new ObservableCollection<BelbeVia.Models.Ui.Content>();
                }

                PresentHelpPopupIfFirstOpen("What is Content?", "Content allows you to explore recent and historical teachings - dive in today!");
            }

            // Loads only when the tab is active and no load has been started yet, or when the
            // previous load failed and reset _isLoaded.
            if (_isLoaded || !IsActive) return;

            LoadData().FireAndForget();
            _isLoaded = true;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // ForceReload runs LoadData even if the tab has already loaded.
            if (parameters.TryGetValue(Parameters.ForceReload, out bool reload) && reload)
            {
                LoadData().FireAndForget();
            }

            // A new ordering resets paging. The search is re-run at once only when there is search
            // text; otherwise the ordering takes effect on the next search.
            if (parameters.TryGetValue(Parameters.SelectedOrdering, out string ordering))
            {
                CurrentOrdering = ordering;
                _total = 0;
                _currentPage = 0;

                if (!string.IsNullOrEmpty(SearchText))
                {
                    ExecuteSearchContentCommand().FireAndForget();
                }
            }

            // Applied only when like status, content id and comment count are all present. In
            // search mode the matching ContentList item is updated; otherwise only LatestContent
            // is updated, and only if its id matches. Likes change by one only when the like state
            // differs: 12 likes, not liked, returning liked gives 13. The comment count is always
            // replaced.
            if (parameters.TryGetValue(Parameters.LikeStatus, out bool likeStatus) &&
                parameters.TryGetValue(Parameters.ContentId, out int contentId) &&
                parameters.TryGetValue(Parameters.Comments, out int comments))
            {
                if (IsSearchOn)
                {
                    var entry = ContentList.FirstOrDefault(x => x.Id == contentId);

                    if (entry.IsLiked != likeStatus)
                    {
                        entry.StatsModel.Likes += likeStatus ? 1 : -1;
                        entry.IsLiked = likeStatus;
                    }

                    entry.StatsModel.Comments = comments;
                }
                else
                {
                    if (LatestContent.Id == contentId)
                    {
                        if (LatestContent.IsLiked != likeStatus)
                        {
                            LatestContent.StatsModel.Likes += likeStatus ? 1 : -1;
                            LatestContent.IsLiked = likeStatus;
                        }

                        LatestContent.StatsModel.Comments = comments;
                    }
                }
            }
        }

        /// <summary>
        /// The flag and the stored marker are set only after the popup navigation and the storage
        /// write succeed. If either throws, the error is logged and the popup is offered again on
        /// the next activation.
        /// </summary>
        public async void PresentHelpPopupIfFirstOpen(string title, string text)
        {
            if (!App.ContentTabHelpShown)
            {
                try
                {
                    var helpParams = new NavigationParameters();
                    helpParams.Add(Parameters.Title, title);
                    helpParams.Add(Parameters.Text, text);

                    await NavigationService.NavigateAsync(Pages.HelpPopup, helpParams);
                    await SecureStorage.SetAsync(SecureStorageKeys.ContentTabOpened, "opened");

                    App.ContentTabHelpShown = true;
                }
                catch (Exception ex)
                {
                    ex.Log(nameof(PresentHelpPopupIfFirstOpen));
                }
            }
        }

        /// <summary>
        /// Builds all tab data in one pass. ShowLoader is cleared in finally on every path,
        /// including early returns.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // The tags request is started here and awaited near the end, so it overlaps with
                // the content and profile requests.
                var tagsTask = _tagsService.GetTags();

                // Fetches eight of the newest items: the first becomes the featured item and up to
                // seven go to the this-week list.
                var content = await _contentService.GetContent(contentFilter: ContentFilterType.Newest.ToString(),
                    currentPage: 1, pageSize: 8);

                // A failed request, a zero total or an empty result marks an error and stops here.
                // The earlier properties keep their previous values.
                if (!content.IsRequestSuccessful || content.Data.Total == 0 || !content.Data.Results.Any())
                {
                    ErrorLoadingData = true;

                    return;
                }

                // Guests skip the profile call and keep the current _userTags.
                if (!App.GuestUser)
                {
                    var userProfile = await _accountService.GetUserProfile();

                    if (userProfile != null && userProfile.IsRequestSuccessful)
                    {
                        _userTags = userProfile.Data.TagIds;
                    }
                    else
                    {
                        _userTags = new List<int>();
                    }
                }

                var latestContent = content.Data.Results.FirstOrDefault();

                // Ordering by a bool in descending order puts the tags the user follows first. The
                // sort is stable, so each group keeps the server's order.
                if (latestContent.Tags != null)
                {
                    latestContent.Tags =
                        latestContent.Tags.OrderByDescending(x => _userTags.Any(y => y == x.Id)).ToList();
                }

                LatestContent = latestContent;

                // Everything after the featured item.
                ThisWeekContent = content.Data.Results.Skip(1).ToList();

                // The category tiles are fixed and built locally: three entries, each tied to a
                // ContentFilterType.
                Categories = new()
                {
                    new Category()
                    {
                        Id = 1,
                        Text = "Popular",
                        ContentFilter = ContentFilterType.Popular,
                        Color = Color.BlueViolet
                    },
                    new Category()
                    {
                        Id = 2,
                        Text = "For You",
                        ContentFilter = ContentFilterType.Relevant,
                        Color = Color.MediumPurple
                    },
                    new Category()
                    {
                        Id = 3,
                        Text = "Newest",
                        ContentFilter = ContentFilterType.Newest,
                        Color = Color.DarkKhaki
                    }
                };

                var tags = await tagsTask;

                if (tags.IsRequestSuccessful)
                {
                    // Keeps only groups flagged for content search that have at least one
                    // interest. Each kept group then starts with all of its interests selected.
                    tags.Data = tags.Data.Where(x => x.ForContentSearch && (x.Interests?.Any() ?? false)).ToList();

                    tags.Data.ForEach(x => x.SelectedInterests = x.Interests);

                    InterestGroups = tags.Data;
                }
                else
                {
                    // A failed tags request leaves an empty list rather than null.
                    InterestGroups = new List<InterestGroup>();
                }

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                // Logs the partly built state for context.
                ex.Log("", new Dictionary<string, object>
                {
                    {"LatestContent", LatestContent},
                    {"ThisWeekContent", ThisWeekContent},
                    {"User tags", _userTags?.Any()}
                });

                // Lets the next activation retry the load.
                _isLoaded = false;
                ErrorLoadingData = true;
            }
            finally
            {
                ShowLoader = false;
            }
        }

        protected override async Task ExecuteReloadCommand()
        {
            // Reload rebuilds the main tab data only outside search mode; search results are left
            // as they are.
            if (!IsSearchOn)
            {
                await LoadData();
            }
        }

        private async Task ExecuteCategorySelectedCommand(Category category)
        {
            // If another command holds IsBusy, the tap is dropped rather than queued. The finally
            // block always releases the flag.
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(CategorySelectedCommand)}");

            // The analytics event is logged before the try, so it is recorded even if navigation
            // then fails.
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.CategorySelected,
                "Category", category.Text);

            try
            {
                var navigationParams = new NavigationParameters();
                navigationParams.Add(Parameters.SelectedCategory, category);

                await NavigationService.NavigateAsync(Pages.ContentListPage, navigationParams);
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

        private async Task ExecuteContentSelectedCommand(int id)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(ContentSelectedCommand)}");

            try
            {
                var navigationParams = new NavigationParameters();
                navigationParams.Add(Parameters.ContentId, id);

                await NavigationService.NavigateAsync(Pages.ContentDetailsPage, navigationParams);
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

        private async Task ExecuteViewAllWeekContent()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(ViewAllWeekContent)}");

            try
            {
                var navigationParams = new NavigationParameters();
                // An ad-hoc category with no Id that asks the list page for this week's content.
                navigationParams.Add(Parameters.SelectedCategory, new Category()
                {
                    Text = "ALL CONTENT",
                    ContentFilter = ContentFilterType.ThisWeek
                });

                await NavigationService.NavigateAsync(Pages.ContentListPage, navigationParams);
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

        private async Task ExecuteShowContentForTagCommand(Interest tag)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(ShowContentForTagCommand)}");

            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.InterestSelected,
                "Interest", tag.Name);

            try
            {
                var navigationParams = new NavigationParameters();
                navigationParams.Add(Parameters.Tag, tag);

                await NavigationService.NavigateAsync(Pages.ContentListPage, navigationParams);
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

        private async Task ExecuteLikeCommand(int id)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(LikeCommand)}");

            try
            {
                // Guests return here; because this is inside the try, finally still resets IsBusy.
                if (App.GuestUser) return;

                // In search mode the ContentList item with this id is toggled. Otherwise
                // LatestContent is toggled, and id is only passed to the service.
                if (IsSearchOn)
                {
                    var content = ContentList.FirstOrDefault(x => x.Id == id);

                    // Optimistic update: the state and count change before the request. On failure
                    // they are reverted with the same rule, e.g. 5 likes, unliked, goes to liked
                    // with 6 and then back to unliked with 5.
                    content.IsLiked = !content.IsLiked;
                    content.StatsModel.Likes += content.IsLiked ? 1 : -1;

                    var likeResult = await _contentService.LikeContent(id, content.IsLiked);

                    if (!likeResult.IsRequestSuccessful)
                    {
                        content.IsLiked = !content.IsLiked;
                        content.StatsModel.Likes += content.IsLiked ? 1 : -1;

                        _toastService.ShowToast(ToastType.Error, message: likeResult.ResponseMessage);

                        App.FirebaseAnalyticsService.LogEvent(content.IsLiked ? AnalyticsEvents.LikedContent : AnalyticsEvents.UnLikedContent);
                    }
                }
                else
                {
                    // Same optimistic toggle and revert, applied to the featured item.
                    LatestContent.IsLiked = !LatestContent.IsLiked;
                    LatestContent.StatsModel.Likes += LatestContent.IsLiked ? 1 : -1;

                    var likeResult = await _contentService.LikeContent(id, LatestContent.IsLiked);

                    if (!likeResult.IsRequestSuccessful)
                    {
                        LatestContent.IsLiked = !LatestContent.IsLiked;
                        LatestContent.StatsModel.Likes += LatestContent.IsLiked ? 1 : -1;

                        _toastService.ShowToast(ToastType.Error, message: likeResult.ResponseMessage);

                        App.FirebaseAnalyticsService.LogEvent(LatestContent.IsLiked ? AnalyticsEvents.LikedContent : AnalyticsEvents.UnLikedContent);
                    }                    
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

        private void ExecuteToggleSearchCommand()
        {
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ContentSearchOpened);

            // The open event is logged on both opening and closing. Closing clears the text and
            // the results, so the next search starts empty.
            IsSearchOn = !IsSearchOn;

            if (!IsSearchOn)
            {
                SearchText = "";
                ContentList = new ObservableCollection<BelbeVia.Models.Ui.Content>();
            }
        }

        private async Task ExecuteSearchContentCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(SearchContentCommand)}");

            try
            {
                // Every search starts over at page one, with _total and _currentPage reset before
                // the request.
                ShowLoader = true;

                _total = 0;
                _currentPage = 0;

                // The chosen ordering is used only in search mode; otherwise the newest filter is
                // sent.
                var content = await _contentService.GetContent(contentFilter: IsSearchOn ? 
                    CurrentOrdering : ContentFilterType.Newest.ToString(), 
                    currentPage: _currentPage + 1, pageSize: _pageSize, search: SearchText);

                if (!content.IsRequestSuccessful)
                {
                    // On failure the list is replaced by an empty one and the counters stay at
                    // zero, so load-more does nothing until a search succeeds.
                    ContentList = new ObservableCollection<BelbeVia.Models.Ui.Content>();

                    return;
                }

                // The counters advance only after a successful response.
                _currentPage++;
                _total = content.Data.Total;

                if (_currentPage == 1)
                {
                    // A non-empty list is replaced by a new collection before the first page is
                    // added, so earlier results disappear in one change.
                    if (ContentList != null && ContentList.Count > 0)
                    {
                        ContentList = new ObservableCollection<BelbeVia.Models.Ui.Content>();
                    }

                    foreach (var cont in content.Data.Results)
                    {
                        ContentList.Add(cont);
                    }
                }
                else
                {
                    foreach (var cont in content.Data.Results)
                    {
                        ContentList.Add(cont);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // Releases both flags whether the search succeeded, failed or threw.
                IsBusy = false;
                ShowLoader = false;
            }
        }

        private async Task ExecuteSetOrderingCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(SetOrderingCommand)}");

            try
            {
                var navigationParams = new NavigationParameters();
                // The popup receives the current ordering; its choice comes back as
                // SelectedOrdering in OnNavigatedTo.
                navigationParams.Add(Parameters.SelectedOrdering, CurrentOrdering);

                await NavigationService.NavigateAsync(Pages.SelectOrderingPopup, navigationParams);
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

        private async Task ExecuteLoadMoreCommand()
        {
            if (_loadMoreInProgress)
                return;

            _loadMoreInProgress = true;

            try
            {
                // Stops when the list already holds the server total. Before any search, _total
                // and the count are both zero, so nothing is fetched.
                if (_total <= ContentList.Count)
                {
                    return;
                }

                // Requests the next page with the same ordering and search text as the original
                // search.
                var content = await _contentService.GetContent(contentFilter: IsSearchOn ?
                    CurrentOrdering : ContentFilterType.Newest.ToString(), 
                    currentPage: _currentPage + 1, pageSize: _pageSize, search: SearchText);

                // A failed page leaves the counters alone, so the same page is requested again on
                // the next call.
                if (!content.IsRequestSuccessful)
                {
                    return;
                }

                _currentPage++;
                _total = content.Data.Total;

                foreach (var cont in content.Data.Results)
                {
                    ContentList.Add(cont);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                // Always cleared so that later load-more calls are not blocked.
                _loadMoreInProgress = false;
            }
        }
    }
}
