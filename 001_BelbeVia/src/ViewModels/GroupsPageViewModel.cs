/*
 * Backs a tabbed groups screen: LoadData fetches recent, recommended and the user's own groups
 * plus the searchable tag list in parallel, and moves interests the user follows to the front of
 * each group's interest list. Two listings share one set of filters and one ordering, the user's
 * groups (MyGroups) and a text search (SearchedGroups), and IsSearchOn chooses which one filter
 * changes, ordering changes and LoadMoreCommand act on. Each listing keeps its own page counter
 * and server total, and both go back to page 1 whenever its first page is fetched again. Filter
 * checkboxes are toggled on the Interest objects themselves and copied into SelectedFilters only
 * when applied. Most commands share the base IsBusy flag and drop calls made while another one is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class GroupsPageViewModel : BaseTabbedViewModel
    {
        private readonly IGroupsService _groupsService;
        private readonly ITagsService _tagsService;
        private readonly IAccountService _accountService;

        private bool _isSearchOn;
        /// <summary>
        /// Set once a load has started, so OnIsActiveChanged does not start a second one; LoadData
        /// clears it again when loading fails, so the next activation retries.
        /// </summary>
        private bool _isLoaded;
        private List<Group> _recentGroups;
        private List<Group> _recommendedGroups;
        private bool _myGroupsLoading;
        private ObservableCollection<Group> _myGroups;
        private List<InterestGroup> _interests;
        private List<InterestGroup> _savedInterests;
        /// <summary>
        /// Ids of the tags on the user's profile, used to reorder each group's interests. It stays
        /// null for a guest user, and it is an empty list when the profile request fails; in both
        /// cases no reordering happens.
        /// </summary>
        private List<int> _userTags;
        private string _searchText;
        /// <summary>
        /// Server totals and current pages for the search listing and for MyGroups; LoadMore
        /// compares each total with the item count already shown to decide whether another page
        /// exists.
        /// </summary>
        private int _searchTotal;
        private int _searchCurrentPage;
        private ObservableCollection<Group> _searchedGroups;
        private bool _filtersShown;

        private int _myTotal;
        private int _myCurrentPage;
        /// <summary>
        /// Guards LoadMore by itself instead of through IsBusy, so scrolling for more items does
        /// not block the other commands or get blocked by them.
        /// </summary>
        private bool _loadMoreInProgress;

        /// <summary>
        /// Starts at 1; LoadData switches it to 0 once the user turns out to have at least one
        /// group of their own.
        /// </summary>
        private int _selectedIndex = 1;
        /// <summary>
        /// Sent to every GetGroups call except the fixed recent and recommended requests in
        /// LoadData; changed by the ordering popup through OnNavigatedTo and reset by the tab
        /// commands.
        /// </summary>
        private string _currentOrdering = "Newest";
        /// <summary>
        /// The filters actually applied to requests, as opposed to the IsSelected flags on each
        /// Interest, which change while the user is still choosing.
        /// </summary>
        private List<Interest> _selectedFilters = new List<Interest>();
        private bool _showFilter = true;

        public GroupsPageViewModel(INavigationService navigationService,
            IGroupsService groupsService,
            ITagsService tagsService,
            IAccountService accountService) : base(navigationService)
        {
            _groupsService = groupsService;
            _tagsService = tagsService;
            _accountService = accountService;

            // Command takes a plain delegate, so each async lambda awaits the Task-returning
            // method inside it; the lambda itself becomes fire-and-forget.
            ToggleSearchCommand = new Command(async () => await ExecuteToggleSearchCommand());
            ChangeSelectedIndexCommand = new Command<int>(async (int selectedIndex) => await ExecuteChangeSelectedIndexCommand(selectedIndex));
            SeeAllGroupsCommand = new Command(async () => await ExecuteSeeAllGroupsCommand());
            SearchGroupsCommand = new Command(async () => await ExecuteSearchGroupsCommand());
            SetOrderingCommand = new Command(async () => await ExecuteSetOrderingCommand());
            ToggleFiltersCommand = new Command(() => ExecuteToggleFiltersCommand());
            LoadMoreCommand = new Command(async () => await ExecuteLoadMoreCommand());
            NavigateToAllGroups = new Command<string>(async (string param) => await ExecuteNavigateToAllGroups(param));
            ApplyFiltersCommand = new Command(async () => await ExecuteApplyFiltersCommand());
            ResetFiltersCommand = new Command(async () => await ExecuteResetFiltersCommand());
            ShowGroupsForTagCommand = new Command<Interest>(async (Interest interest) => await ExecuteShowGroupsForTagCommand(interest));
            NavigateToGroupDetailsCommand = new Command<Group>(async (Group group) => await ExecuteNavigateToGroupDetailsCommand(group));
            ToggleSpecificInterestCommand = new Command<Interest>((Interest interest) => ExecuteToggleSpecificInterestCommand(interest));
        }

        public ICommand ToggleSearchCommand { get; }
        public ICommand ChangeSelectedIndexCommand { get; }
        public ICommand SeeAllGroupsCommand { get; }
        public ICommand SearchGroupsCommand { get; }
        public ICommand SetOrderingCommand { get; }
        public ICommand ToggleFiltersCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand NavigateToAllGroups { get; }
        public ICommand ApplyFiltersCommand { get; }
        public ICommand ResetFiltersCommand { get; }
        public ICommand ShowGroupsForTagCommand { get; }
        public ICommand NavigateToGroupDetailsCommand { get; }
        public ICommand ToggleSpecificInterestCommand { get; }

        /// <summary>
        /// Computed from MyGroups, so views learn of changes only through the explicit
        /// RaisePropertyChanged in LoadData.
        /// </summary>
        public bool IsMyGroupsEmpty =>
            MyGroups == null || !MyGroups.Any();

        /// <summary>
        /// Computed from SelectedFilters, so each place that changes the filters raises FiltersText
        /// by hand. For example, 0 filters give "Filters", 1 gives "1 Filter" and 3 give "3
        /// Filters".
        /// </summary>
        public string FiltersText
        {
            get
            {
                if (SelectedFilters.Count == 1)
                {
                    return "1 Filter";
                }
                if (SelectedFilters.Count > 1)
                {
                    return $"{SelectedFilters.Count} Filters";
                }
                return "Filters";
            }
        }

        public bool IsSearchOn
        {
            get => _isSearchOn;
            set => SetProperty(ref _isSearchOn, value);
        }
        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        public bool MyGroupsLoading
        {
            get => _myGroupsLoading;
            set => SetProperty(ref _myGroupsLoading, value);
        }

        public List<Group> RecentGroups
        {
            get => _recentGroups;
            set => SetProperty(ref _recentGroups, value);
        }

        public List<Group> RecommendedGroups
        {
            get => _recommendedGroups;
            set => SetProperty(ref _recommendedGroups, value);
        }

        public ObservableCollection<Group> MyGroups
        {
            get => _myGroups;
            set => SetProperty(ref _myGroups, value);
        }

        public List<InterestGroup> Interests
        {
            get => _interests;
            set => SetProperty(ref _interests, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        public ObservableCollection<Group> SearchedGroups
        {
            get => _searchedGroups;
            set => SetProperty(ref _searchedGroups, value);
        }

        public string CurrentOrdering
        {
            get => _currentOrdering;
            set => SetProperty(ref _currentOrdering, value);
        }

        public bool FiltersShown
        {
            get => _filtersShown;
            set => SetProperty(ref _filtersShown, value);
        }

        public List<Interest> SelectedFilters
        {
            get => _selectedFilters;
            set => SetProperty(ref _selectedFilters, value);
        }

        public bool ShowFilter
        {
            get => _showFilter;
            set => SetProperty(ref _showFilter, value);
        }

        /// <summary>
        /// Starts loading without awaiting; LoadData turns ShowLoader off again in its finally
        /// block.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            ShowLoader = true;
            LoadData().FireAndForget();
            // Set after LoadData hands back its task, which happens at its first await, so an
            // activation arriving while the load runs does not start another one.
            _isLoaded = true;
        }

        /// <summary>
        /// Handles values passed back when returning to this page: an ordering picked in the
        /// ordering popup refetches the first page of the listing in use, and ForceReload repeats
        /// the full LoadData.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The ordering popup is opened by ExecuteSetOrderingCommand with the current ordering,
            // and the chosen value arrives here.
            if (parameters.TryGetValue(Parameters.SelectedOrdering, out string ordering))
            {
                CurrentOrdering = ordering;

                if (IsSearchOn)
                {
                    ExecuteSearchGroupsCommand().FireAndForget();
                }
                else
                {
                    // This call returns without fetching if IsBusy is still set at this point.
                    ExecuteLoadMyGroups().FireAndForget();
                }
            }

            if (parameters.TryGetValue(Parameters.ForceReload, out bool reload) && reload)
            {
                ExecuteReloadCommand().FireAndForget();
            }
        }

        /// <summary>
        /// Logs and offers the help popup on each activation. It then loads data only when the tab
        /// is active and no load has started yet, which covers the case where Initialize ran but
        /// its load failed.
        /// </summary>
        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);
            if (IsActive)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.GroupsTabOpened);
                PresentHelpPopupIfFirstOpen("What are Groups?", "Explore upcoming in-person or virtual events. See who is speaking, view the schedule, and register.");
            }
            if (_isLoaded || !IsActive)
            {
                return;
            }

            LoadData().FireAndForget();
            _isLoaded = true;
        }


        /// <summary>
        /// async void, so callers cannot await it; exceptions are caught inside.
        /// </summary>
        public async void PresentHelpPopupIfFirstOpen(string title, string text)
        {
            if (!App.ContentTabHelpShown)
            {
                try
                {
                    var par = new NavigationParameters
                        {
                            { Parameters.Title, title },
                            { Parameters.Text, text }
                        };

                    // ContentTabHelpShown is set only after both the popup navigation and the
                    // secure-storage write succeed; if either throws, the flag stays false and the
                    // popup is offered again on the next activation.
                    await NavigationService.NavigateAsync(Pages.HelpPopup, par);
                    await Xamarin.Essentials.SecureStorage.SetAsync(SecureStorageKeys.ContentTabOpened, "opened");
                    App.ContentTabHelpShown = true;
                }
                catch (Exception ex)
                {
                    ex.Log();
                }
            }
        }

        /// <summary>
        /// Loads every section of the page. All four requests start before anything is awaited, so
        /// they run at the same time as the profile request below. Results are then awaited in a
        /// fixed order, and a failed request leaves its section unchanged. Any exception marks the
        /// page as failed to load and lets a later activation try again.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                var recentGroupsTask = _groupsService.GetGroups(null, "NEWEST", 1, 10, false, "");
                var recommendedGroupsTask = _groupsService.GetGroups(null, "RELEVANT", 1, 10, false, "");
                var myGroupsTask = _groupsService.GetGroups(null, CurrentOrdering, 1, 10, true, "");
                var tagsTask = _tagsService.GetTags();

                // The profile is awaited before the group results because the interest reordering
                // below needs _userTags. Guests skip this step and keep whatever _userTags already
                // holds.
                if (!App.GuestUser)
                {
                    var userProfileResult = await _accountService.GetUserProfile();
                    if (userProfileResult != null && userProfileResult.IsRequestSuccessful)
                    {
                        _userTags = userProfileResult.Data.TagIds;
                    }
                    else
                    {
                        _userTags = new List<int>();
                    }
                }

                var recentGroupsResult = await recentGroupsTask;
                if (recentGroupsResult.IsRequestSuccessful)
                {
                    if (_userTags != null && _userTags.Any())
                    {
                        recentGroupsResult.Data.Results.ForEach(x =>
                        {
                            if (x.Interests != null)
                            {
                                // OrderByDescending on a bool puts followed interests (true)
                                // first, and LINQ's stable sort keeps the original order inside
                                // each part. Example: interests with ids [3, 7, 9] and user tags
                                // [9] become [9, 3, 7].
                                x.Interests = x.Interests.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                            }
                        });
                    }

                    RecentGroups = recentGroupsResult.Data.Results;
                }

                var recommendedGroupsResult = await recommendedGroupsTask;
                if (recommendedGroupsResult.IsRequestSuccessful)
                {
                    if (_userTags != null && _userTags.Any())
                    {
                        recommendedGroupsResult.Data.Results.ForEach(x =>
                        {
                            if (x.Interests != null)
                            {
                                x.Interests = x.Interests.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                            }
                        });
                    }

                    RecommendedGroups = recommendedGroupsResult.Data.Results;
                }

                var myGroupsResult = await myGroupsTask;
                if (myGroupsResult.IsRequestSuccessful)
                {
                    if (_userTags != null && _userTags.Any())
                    {
                        myGroupsResult.Data.Results.ForEach(x =>
                        {
                            if (x.Interests != null)
                            {
                                x.Interests = x.Interests.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                            }
                        });
                    }
                    // Fetching the first page resets MyGroups paging: page 1 and the server total,
                    // so LoadMore asks for page 2 next.
                    _myCurrentPage = 1;
                    _myTotal = myGroupsResult.Data.Total;
                    MyGroups = new ObservableCollection<Group>(myGroupsResult.Data.Results);
                    // Switches to the user's own groups only when there are some; otherwise the
                    // initial index of 1 stays.
                    if (MyGroups.Any())
                    {
                        SelectedIndex = 0;
                        // ShowFilter is true when search is on, or when the MyGroups tab (index 0)
                        // has items. Example: search off, 3 groups and index 0 give true; search
                        // off on index 1 gives false.
                        ShowFilter = IsSearchOn || (!IsSearchOn && !IsMyGroupsEmpty && SelectedIndex == 0);
                    }
                }
                // Cleared once the MyGroups result has been handled, before the tags are awaited,
                // so that section does not wait for the tag list.
                MyGroupsLoading = false;

                var tagsResult = await tagsTask;
                if (tagsResult.IsRequestSuccessful)
                {
                    // Keeps only tag groups flagged for group search that have at least one
                    // interest; `?.Any() == true` treats a null Interests list as empty.
                    tagsResult.Data = tagsResult.Data.Where(x => x.ForGroupSearch && x.Interests?.Any() == true).ToList();

                    Interests = tagsResult.Data;
                }
                else
                {
                    // An empty list rather than null when the request fails, so the filter
                    // commands can still iterate Interests.
                    Interests = new List<InterestGroup>();
                }

                RaisePropertyChanged(nameof(IsMyGroupsEmpty));
                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();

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
            await LoadData();
        }

        /// <summary>
        /// Any applied filters are cleared and the data reloaded before IsSearchOn flips, so the
        /// reload refetches the listing that was showing, not the one being switched to. The search
        /// text is then cleared for the new mode.
        /// </summary>
        private async Task ExecuteToggleSearchCommand()
        {
            try
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.GroupsSearchOpened);

                if (SelectedFilters.Any())
                {
                    SelectedFilters = new List<Interest>();
                    // Unchecks every interest so the filter panel agrees with the now empty
                    // SelectedFilters.
                    Interests.ForEach((x) =>
                    {
                        x.Interests.ForEach((y) =>
                        {
                            y.IsSelected = false;
                        });
                    });
                    RaisePropertyChanged(nameof(FiltersText));
                    await FiltersChangedDataReload();
                }

                IsSearchOn = !IsSearchOn;
                ShowFilter = IsSearchOn || (!IsSearchOn && !IsMyGroupsEmpty && SelectedIndex == 0);
                SearchText = "";
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Changes tab. Applied filters are dropped and the current listing is reloaded, then the
        /// ordering goes back to "Newest". That reset comes after the reload, so the reload still
        /// uses the previous ordering.
        /// </summary>
        private async Task ExecuteChangeSelectedIndexCommand(int selectedIndex)
        {
            try
            {
                SelectedIndex = selectedIndex;
                if (SelectedFilters.Any())
                {
                    SelectedFilters = new List<Interest>();
                    Interests.ForEach((x) =>
                    {
                        x.Interests.ForEach((y) =>
                        {
                            y.IsSelected = false;
                        });
                    });
                    RaisePropertyChanged(nameof(FiltersText));
                    await FiltersChangedDataReload();
                }
                ShowFilter = IsSearchOn || (!IsSearchOn && !IsMyGroupsEmpty && SelectedIndex == 0);

                CurrentOrdering = "Newest";
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengesTabChanged, "SelectedIndex", selectedIndex.ToString());
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Same steps as ExecuteChangeSelectedIndexCommand with the index fixed at 1.
        /// </summary>
        private async Task ExecuteSeeAllGroupsCommand()
        {
            try
            {
                SelectedIndex = 1;
                if (SelectedFilters.Any())
                {
                    SelectedFilters = new List<Interest>();
                    Interests.ForEach((x) =>
                    {
                        x.Interests.ForEach((y) =>
                        {
                            y.IsSelected = false;
                        });
                    });
                    RaisePropertyChanged(nameof(FiltersText));
                    await FiltersChangedDataReload();
                }
                ShowFilter = IsSearchOn || (!IsSearchOn && !IsMyGroupsEmpty && SelectedIndex == 0);

                CurrentOrdering = "Newest";
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengesTabChanged, "SelectedIndex", "1");
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Runs a new search from page 1 with the current text, filters and ordering. It replaces
        /// SearchedGroups instead of appending, and a failed response keeps the old results while
        /// the total stays 0.
        /// </summary>
        private async Task ExecuteSearchGroupsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered SearchGroupsCommand");
            try
            {
                // Reset before the request so that, if it fails, LoadMore sees a total of 0 and
                // fetches nothing more.
                _searchTotal = 0;
                _searchCurrentPage = 1;
                var response = await _groupsService.GetGroups(SelectedFilters.Select(x => x.Id).ToArray(), CurrentOrdering, _searchCurrentPage, 10, false, SearchText);
                if (response.IsRequestSuccessful)
                {
                    SearchedGroups = new ObservableCollection<Group>(response.Data.Results);
                    _searchTotal = response.Data.Total;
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

        /// <summary>
        /// Only opens the popup; the chosen ordering comes back through OnNavigatedTo, which then
        /// refetches.
        /// </summary>
        private async Task ExecuteSetOrderingCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered SetOrderingCommand");

            try
            {
                var parameters = new NavigationParameters
                {
                    { Parameters.SelectedOrdering, CurrentOrdering }
                };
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

        /// <summary>
        /// Opening the panel only logs. Closing it without applying sets each checkbox back from
        /// whether SelectedFilters contains that interest, which undoes toggles that were never
        /// applied.
        /// </summary>
        private void ExecuteToggleFiltersCommand()
        {
            FiltersShown = !FiltersShown;

            if (FiltersShown)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OrganizationsFilterOpened);
            }
            else
            {
                Interests?.ForEach((x) =>
                {
                    x.Interests.ForEach((y) =>
                    {
                        y.IsSelected = SelectedFilters.Contains(y);
                    });
                });
            }
        }

        /// <summary>
        /// Collects every checked interest from all tag groups into SelectedFilters, refetches the
        /// current listing with them and closes the panel.
        /// </summary>
        private async Task ExecuteApplyFiltersCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered ApplyFiltersCommand");
            try
            {
                SelectedFilters = Interests.SelectMany(x => x.Interests).Where(y => y.IsSelected).ToList();

                await FiltersChangedDataReload();

                RaisePropertyChanged(nameof(FiltersText));
                FiltersShown = false;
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
        /// Clears both the applied filters and every checkbox, refetches the current listing
        /// unfiltered and closes the panel.
        /// </summary>
        private async Task ExecuteResetFiltersCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered ResetFiltersCommand");
            try
            {
                SelectedFilters = new List<Interest>();
                Interests.ForEach((x) =>
                {
                    x.Interests.ForEach((y) =>
                    {
                        y.IsSelected = false;
                    });
                });

                await FiltersChangedDataReload();

                RaisePropertyChanged(nameof(FiltersText));
                FiltersShown = false;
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
        /// Refetches page 1 of whichever listing IsSearchOn selects, using the current filters and
        /// ordering, and resets that listing's page counter and total. The other listing's paging
        /// is left as it is.
        /// </summary>
        private async Task FiltersChangedDataReload()
        {
            try
            {
                if (IsSearchOn)
                {
                    // Search mode passes the search text and false for the flag that the MyGroups
                    // requests set to true.
                    var newGroupsResult = await _groupsService.GetGroups(SelectedFilters.Select(x => x.Id).ToArray(), CurrentOrdering, 1, 10, false, SearchText);
                    _searchTotal = newGroupsResult.Data.Total;
                    _searchCurrentPage = 1;
                    SearchedGroups = new ObservableCollection<Group>(newGroupsResult.Data.Results);

                }
                else
                {
                    var myGroupsResult = await _groupsService.GetGroups(SelectedFilters.Select(x => x.Id).ToArray(), CurrentOrdering, 1, 10, true, "");
                    _myTotal = myGroupsResult.Data.Total;
                    _myCurrentPage = 1;
                    MyGroups = new ObservableCollection<Group>(myGroupsResult.Data.Results);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }
        /// <summary>
        /// Appends the next page of 10 to the listing in use. Example: with _myTotal 25 and 10
        /// groups shown, page 2 is requested, then page 3 at 20 shown; at 25 shown, the check below
        /// stops before any request.
        /// </summary>
        private async Task ExecuteLoadMoreCommand()
        {
            if (_loadMoreInProgress)
            {
                return;
            }

            _loadMoreInProgress = true;
            try
            {
                if (IsSearchOn ? _searchTotal <= SearchedGroups.Count : _myTotal <= MyGroups.Count)
                {
                    return;
                }

                // The page number is derived from the stored counter plus one, and the counter
                // advances only after a successful response, so a failed request asks for the same
                // page again next time.
                var response = await _groupsService.GetGroups(SelectedFilters.Select(x => x.Id).ToArray(), CurrentOrdering, IsSearchOn ? _searchCurrentPage + 1 : _myCurrentPage + 1, 10, !IsSearchOn, IsSearchOn ? SearchText : "");
                if (response == null || !response.IsRequestSuccessful)
                {
                    return;
                }
                if (IsSearchOn)
                {
                    _searchCurrentPage++;
                    _searchTotal = response.Data.Total;
                }
                else
                {
                    _myCurrentPage++;
                    _myTotal = response.Data.Total;
                }

                foreach (var group in response.Data.Results)
                {
                    // New items get the same followed-interests-first ordering that LoadData
                    // applies.
                    if (_userTags != null && _userTags.Any() && group.Interests != null)
                    {
                        group.Interests = group.Interests.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                    }
                    // Items are added one by one to the existing ObservableCollection, so the list
                    // grows in place instead of being replaced.
                    if (IsSearchOn)
                    {
                        SearchedGroups.Add(group);
                    }
                    else
                    {
                        MyGroups.Add(group);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
            finally
            {
                _loadMoreInProgress = false;
            }
        }

        /// <summary>
        /// Opens the full groups page for a category, built here from just the text that the
        /// command receives.
        /// </summary>
        private async Task ExecuteNavigateToAllGroups(string param)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered NavigateToAllGroups");
            try
            {
                var parameters = new NavigationParameters
                {
                    { Parameters.SelectedCategory, new Category() { Text = param } }
                };
                await NavigationService.NavigateAsync(Pages.AllGroupsPage, parameters);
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
        /// Refetches page 1 of the user's groups after an ordering change while search is off, and
        /// replaces MyGroups.
        /// </summary>
        private async Task ExecuteLoadMyGroups()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered NavigateToAllGroups");
            try
            {
                _myTotal = 0;
                _myCurrentPage = 1;
                var response = await _groupsService.GetGroups(SelectedFilters.Select(x => x.Id).ToArray(), CurrentOrdering, 1, 10, true, "");
                _myTotal = response.Data.Total;
                MyGroups = new ObservableCollection<Group>(response.Data.Results);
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
        /// Opens the full groups page filtered to one tag. The analytics event reads tag.Name
        /// before the try block.
        /// </summary>
        private async Task ExecuteShowGroupsForTagCommand(Interest tag)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered ShowGroupsForTagCommand");
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.InterestSelected, "Interest", tag.Name);
            try
            {
                var navigationParams = new NavigationParameters
                {
                    { Parameters.Tag, tag }
                };

                await NavigationService.NavigateAsync(Pages.AllGroupsPage, navigationParams);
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
        /// Opens the details page, passing only the group's id.
        /// </summary>
        private async Task ExecuteNavigateToGroupDetailsCommand(Group group)
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            App.Logger.Log("Triggered NavigateToGroupDetailsCommand");
            try
            {
                var parameters = new NavigationParameters
                {
                    { Parameters.GroupId, group.Id }
                };
                await NavigationService.NavigateAsync(Pages.GroupDetailsPage, parameters);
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
        /// Only flips the checkbox state; requests do not change until ApplyFiltersCommand copies
        /// the checked interests into SelectedFilters, and closing the panel without applying
        /// reverts the flip.
        /// </summary>
        private void ExecuteToggleSpecificInterestCommand(Interest interest)
        {
            interest.IsSelected = !interest.IsSelected;
        }
    }
}
