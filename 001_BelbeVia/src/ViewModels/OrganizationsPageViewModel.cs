/*
 * Drives a paged, searchable and filterable list of organizations for a tab page. LoadData always
 * asks the service for page 1, using the current filter selections, search text and ordering. It
 * replaces Organizations when _currentPage was zero and appends otherwise, so every command that
 * changes the query zeroes _currentPage and _total first. LoadData also moves the user's own tags
 * to the front of each organization's tag list, and it fetches the membership and interest-group
 * option lists on the first run or after a reset. LoadMore appends later pages until the list
 * holds _total items. Opening search stashes the browsing list and its paging counters, and
 * closing search restores them.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models;
using BelbeVia.Models.Ui;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelbeVia.ViewModels
{
    /// <summary>
    /// Paging state is kept in two fields: _currentPage counts the pages loaded so far and _total
    /// holds the count the server last reported.
    /// </summary>
    public class OrganizationsPageViewModel : BaseTabbedViewModel
    {
        private readonly IOrganizationsService _organizationsService;
        private readonly IMembershipsService _membershipsService;
        private readonly ITagsService _tagsService;
        private readonly IAccountService _accountService;
        private ObservableCollection<Organization> _organizations;
        private ObservableCollection<Membership> _memberships;
        /// <summary>
        /// Starts empty rather than null, so LoadData's !InterestGroups.Any() check on the first
        /// run triggers the tag fetch instead of throwing.
        /// </summary>
        private ObservableCollection<InterestGroup> _interestGroups = new ObservableCollection<InterestGroup>();
        /// <summary>
        /// Set once a load has been started, so OnIsActiveChanged does not start a second one.
        /// LoadData clears it when it throws, so the next activation of the tab tries again.
        /// </summary>
        private bool _isLoaded;
        private int _currentPage, _total;
        /// <summary>
        /// This is the page size for LoadData's first page and for LoadMore requests.
        /// </summary>
        private int _pageSize = 10;
        /// <summary>
        /// While an earlier LoadMore call is still awaiting the service, ExecuteLoadMoreCommand
        /// returns at once, so the same page is not requested twice.
        /// </summary>
        private bool _loadMoreInProgress;
        private bool _isSearchOn, _filtersShown, _filterisReset;
        private bool _isMembershipFilterOn, _isInterestsFilterOn, _isMembershipFilterShown, _isInterestsFilterShown;
        private bool _filterButtonShown;
        private string _searchText;
        private string _filterText;
        /// <summary>
        /// LoadData and LoadMore send this ordering only while search is on; otherwise they send
        /// "Newest".
        /// </summary>
        private string _currentOrdering = "Newest";
        private Color _filterBackgroundColor, _filterBorderColor;
        /// <summary>
        /// Snapshot of the browsing list, taken when search opens and shown again when search
        /// closes.
        /// </summary>
        private List<Organization> _organizationsBeforeSearch;
        /// <summary>
        /// Selections confirmed by Apply. When the filter panel closes, ExecuteToggleFiltersCommand
        /// resets each checkbox to whether its item is in these lists (matched by Contains), which
        /// discards unapplied changes.
        /// </summary>
        private List<Membership> _savedMemberships = new List<Membership>();
        private List<Interest> _savedInterests = new List<Interest>();
        /// <summary>
        /// Paging counters saved together with _organizationsBeforeSearch, so LoadMore continues
        /// from the right page after search closes.
        /// </summary>
        private int _savedCurrentPage;
        private int _savedTotal;
        /// <summary>
        /// Tag ids from the user's profile. LoadData fetches them only while this is null or empty.
        /// </summary>
        private List<int> _userTags;

        /// <summary>
        /// Read from the "GoBackBlocked" navigation parameter in Initialize; TryGetValue leaves it
        /// false when the parameter is absent.
        /// </summary>
        public bool GoBackBlocked;
        public OrganizationsPageViewModel(INavigationService navigationService,
                                          IOrganizationsService organizationsService,
                                          IMembershipsService membershipsService,
                                          ITagsService tagsService,
                                          IAccountService accountService)
                                          : base(navigationService)
        {
            _organizationsService = organizationsService;
            _membershipsService = membershipsService;
            _tagsService = tagsService;
            _accountService = accountService;

            // Each async command awaits its Execute method, and each of those methods catches and
            // logs its own exceptions.
            NavigateToOrganizationDetailsCommand = new Command<int>(async (id) => await ExecuteNavigateToOrganizationDetailsCommand(id));
            LoadMoreCommand = new Command(async () => await ExecuteLoadMoreCommand());
            ToggleSearchCommand = new Command(() => ExecuteToggleSearchCommand());
            SearchOrganizationsCommand = new Command(async () => await ExecuteSearchOrganizationsCommand());
            SetOrderingCommand = new Command(async () => await ExecuteSetOrderingCommand());
            ToggleFiltersCommand = new Command(() => ExecuteToggleFiltersCommand());
            ApplyFiltersCommand = new Command(async () => await ExecuteApplyFiltersCommand());
            ResetFiltersCommand = new Command(async () => await ExecuteResetFiltersCommand());
        }
        public ICommand NavigateToOrganizationDetailsCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand ToggleSearchCommand { get; }
        public ICommand SearchOrganizationsCommand { get; }
        public ICommand SetOrderingCommand { get; }
        public ICommand ToggleFiltersCommand { get; }
        public ICommand ApplyFiltersCommand { get; }
        public ICommand ResetFiltersCommand { get; }
        public ObservableCollection<Membership> Memberships
        {
            get => _memberships;
            set => SetProperty(ref _memberships, value);
        }
        public ObservableCollection<InterestGroup> InterestGroups
        {
            get => _interestGroups;
            set => SetProperty(ref _interestGroups, value);
        }
        public ObservableCollection<Organization> Organizations
        {
            get => _organizations;
            set => SetProperty(ref _organizations, value);
        }
        public bool IsSearchOn
        {
            get => _isSearchOn;
            set => SetProperty(ref _isSearchOn, value);
        }
        public bool FiltersShown
        {
            get => _filtersShown;
            set => SetProperty(ref _filtersShown, value);
        }
        public bool FilterIsReset
        {
            get => _filterisReset;
            set => SetProperty(ref _filterisReset, value);
        }
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        public bool IsMembershipFilterOn
        {
            get => _isMembershipFilterOn;
            set => SetProperty(ref _isMembershipFilterOn, value);
        }
        public bool IsInterestsFilterOn
        {
            get => _isInterestsFilterOn;
            set => SetProperty(ref _isInterestsFilterOn, value);
        }
        public bool MembershipFilterShown
        {
            get => _isMembershipFilterShown;
            set => SetProperty(ref _isMembershipFilterShown, value);
        }
        public bool InterestsFilterShown
        {
            get => _isInterestsFilterShown;
            set => SetProperty(ref _isInterestsFilterShown, value);
        }
        public bool FilterButtonShown
        {
            get => _filterButtonShown;
            set => SetProperty(ref _filterButtonShown, value);
        }
        public string FilterText
        {
            get => _filterText;
            set => SetProperty(ref _filterText,value);
        }
        public Color FilterBackgroundColor
        {
            get => _filterBackgroundColor;
            set => SetProperty(ref _filterBackgroundColor, value);
        }
        public Color FilterBorderColor
        {
            get => _filterBorderColor;
            set => SetProperty(ref _filterBorderColor, value);
        }
        public string CurrentOrdering
        {
            get => _currentOrdering;
            set => SetProperty(ref _currentOrdering, value);
        }
        /// <summary>
        /// Logs an analytics event on every activation of the tab. The data load is started only on
        /// an activation that comes before any load has been started, or after a failed one.
        /// </summary>
        protected override void OnIsActiveChanged(object sender, System.EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);
            if (IsActive)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OrganizationsPageOpened);
            }
            if (!_isLoaded && IsActive)
            {
                // Fire-and-forget, so switching tabs does not wait for the network; LoadData
                // handles its own errors.
                LoadData().FireAndForget();
                _isLoaded = true;
            }
        }
        /// <summary>
        /// Sets the neutral filter button look (the same values that Reset restores) and starts the
        /// first load. Setting _isLoaded means the first activation does not start a second load.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            ShowLoader = true;
            FilterText = "Filters";
            FiltersShown = false;
            FilterBackgroundColor = Color.Transparent;
            FilterBorderColor = Color.FromHex("#D3D3D3");
            parameters.TryGetValue("GoBackBlocked", out GoBackBlocked);
            LoadData().FireAndForget();
            _isLoaded = true;
        }
        /// <summary>
        /// Handles the return from the ordering popup, which sends back SelectedOrdering. The
        /// counters are zeroed so the next load replaces the list. An immediate reload happens only
        /// when search text is present; otherwise the new ordering applies at the next search or
        /// reload.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.TryGetValue(Parameters.SelectedOrdering, out string ordering))
            {
                CurrentOrdering = ordering;
                _total = 0;
                _currentPage = 0;
                if (!string.IsNullOrEmpty(SearchText))
                {
                    LoadData().FireAndForget();
                }
            }
        }
        /// <summary>
        /// Shown at most once per run of the app. The flag and the secure-storage entry are written
        /// only after the popup navigation succeeds, so a failed attempt is tried again. Being
        /// async void, it catches everything itself.
        /// </summary>
        public async void PresentHelpPopupIfFirstOpen(string title, string text)
        {
            if (!App.OrganizationsTabHelpShown)
            {
                try
                {
                    var parameters = new NavigationParameters
                    {
                        { Parameters.Title, title },
                        { Parameters.Text, text }
                    };

                    await NavigationService.NavigateAsync(Pages.HelpPopup, parameters);
                    await SecureStorage.SetAsync(SecureStorageKeys.OrganizationsPageOpened, "opened");
                    App.OrganizationsTabHelpShown = true;
                }
                catch (Exception ex)
                {
                    ex.Log();
                }
            }
        }
        /// <summary>
        /// A failed response sets ErrorLoadingData and returns before the counters or the list
        /// change. The finally block always hides the loader.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;
                // When the interests filter is on, tagIds is the ids of the selected interests
                // followed by the ids of the selected sub-interests. For example, interests 3 and
                // 7 with sub-interest 12 give [3, 7, 12]. Each filter passes null when it is off.
                var data = await _organizationsService.GetOrganizations(tagIds: IsInterestsFilterOn ? InterestGroups.SelectMany(ig => ig.Interests).Where(i => i.IsSelected).Select(i => i.Id).ToList().Concat(InterestGroups.SelectMany(ig => ig.Interests).SelectMany(i => i.SubInterests).Where(si => si.IsSelected).Select(si => si.Id)).ToArray() : null,
                                                                         membershipIds: IsMembershipFilterOn ? Memberships.Where(m => m.Selected).Select(m => m.Id).ToArray() : null,
                                                                         sortBy: IsSearchOn ? CurrentOrdering : "Newest",
                                                                         page: 1,
                                                                         pageSize: _pageSize,
                                                                         myGroups: null,
                                                                         searchText: SearchText);

                if (data == null || !data.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }
                // The profile is fetched only while no user tags are known, so a user with no tags
                // triggers this call on every load.
                if (_userTags == null || _userTags.Count == 0)
                {
                    var profile = await _accountService.GetUserProfile();
                    if (profile.IsRequestSuccessful)
                    {
                        _userTags = profile.Data.TagIds;
                    }
                }
                if (_userTags != null && _userTags.Count > 0)
                {
                    data.Data.Results.ForEach(x =>
                    {
                        if (x.Tags != null)
                        {
                            // Ordering by a bool, descending, puts matching tags first.
                            // OrderByDescending is stable, so each group keeps its original order.
                            // For example, tags with ids [5, 9, 2] and user tags {2, 9} become [9,
                            // 2, 5].
                            x.Tags = x.Tags.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                        }
                    });
                }

                // A fresh load moves _currentPage from 0 to 1, which selects the replace branch
                // below.
                _currentPage++;
                _total = data.Data.Total;

                if (_currentPage == 1)
                {
                    Organizations = new ObservableCollection<Organization>(data.Data.Results);
                }
                else
                {
                    foreach (var org in data.Data.Results)
                    {
                        Organizations.Add(org);
                    }
                }
                // Memberships are fetched on the first load and after a reset. If this fetch
                // fails, Organizations has already been updated but ErrorLoadingData is still set.
                if (Memberships == null || FilterIsReset)
                {
                    var memberships = await _membershipsService.GetMemberships();

                    // Memberships that stay null after a failure cause the next LoadData to try
                    // this fetch again.
                    if (memberships == null || !memberships.IsRequestSuccessful)
                    {
                        ErrorLoadingData = true;
                        return;
                    }
                    Memberships = new ObservableCollection<Membership>(memberships.Data.Results);
                    MembershipFilterShown = Memberships?.Any() ?? false;
                }
                // Unlike the membership fetch, a failed tag fetch is passed over without setting
                // ErrorLoadingData.
                if (!InterestGroups.Any() || FilterIsReset)
                {
                    var tags = await _tagsService.GetTags();

                    if (tags != null && tags.IsRequestSuccessful)
                    {
                        // Keeps only groups flagged ForGroupSearch that have at least one
                        // interest. The ?. with == true drops groups whose Interests is null.
                        tags.Data = tags.Data.Where(x => x.ForGroupSearch && x.Interests?.Any() == true).ToList();
                        InterestGroups = new ObservableCollection<InterestGroup>(tags.Data);
                        InterestsFilterShown = InterestGroups?.Any() ?? false;
                    }
                }
                // The filter button appears when at least one of the two option lists has entries.
                FilterButtonShown = MembershipFilterShown || InterestsFilterShown;
                // Cleared so that later loads reuse the lists already fetched, and with them the
                // user's selections.
                FilterIsReset = false;
                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();
                ErrorLoadingData = true;
                // Lets the next activation of the tab start a fresh load.
                _isLoaded = false;
            }
            finally
            {
                ShowLoader = false;
            }
        }
        /// <summary>
        /// Zeroing the counters makes LoadData replace the list instead of appending to it.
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
                // Stops once every reported item is shown. For example, with _total 23 and 20
                // items loaded after two pages, the next request is page 3.
                if (Organizations.Count >= _total)
                {
                    return;
                }

                // Uses the same filter, ordering and search arguments as LoadData, but asks for
                // the page after the last one loaded.
                var organizations = await _organizationsService.GetOrganizations(tagIds: IsInterestsFilterOn ? InterestGroups.SelectMany(ig => ig.Interests).Where(i => i.IsSelected).Select(i => i.Id).ToList().Concat(InterestGroups.SelectMany(ig => ig.Interests).SelectMany(i => i.SubInterests).Where(si => si.IsSelected).Select(si => si.Id)).ToArray() : null,
                                                                                 membershipIds: IsMembershipFilterOn ? Memberships.Where(m => m.Selected).Select(m => m.Id).ToArray() : null,
                                                                                 page: _currentPage + 1,
                                                                                 pageSize: _pageSize,
                                                                                 sortBy: IsSearchOn ? CurrentOrdering : "Newest", 
                                                                                 searchText: SearchText);
                // A failed page leaves the counters unchanged, so the next LoadMore asks for the
                // same page again.
                if (!organizations.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }
                _currentPage++;
                _total = organizations.Data.Total;
                foreach (var org in organizations.Data.Results)
                {
                    // Applies the same user-tags-first ordering as LoadData, one organization at a
                    // time as each is added.
                    if (_userTags != null && _userTags.Any() && org.Tags != null)
                    {
                        org.Tags = org.Tags.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();
                    }
                    Organizations.Add(org);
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
        /// The IsBusy guard stops a repeated tap from opening several modal detail pages.
        /// </summary>
        private async Task ExecuteNavigateToOrganizationDetailsCommand(int id)
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            App.Logger.Log("Triggered NavigateToOrganizationDetailsCommand");

            try
            {
                var parameters = new NavigationParameters
                {
                    { Parameters.OrganizationId, id }
                };
                await NavigationService.NavigateAsync(Pages.OrganizationDetailsPage, parameters: parameters, useModalNavigation: true);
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
        /// Either switch turns off both filters and sets FilterIsReset, so the next LoadData
        /// fetches the membership and tag lists again.
        /// </summary>
        private void ExecuteToggleSearchCommand()
        {
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OrganizationsSearchOpened);
            IsSearchOn = !IsSearchOn;
            IsMembershipFilterOn = false;
            IsInterestsFilterOn = false;
            FilterIsReset = true;
            if (IsSearchOn)
            {
                // The paging counters and the current list are saved before being cleared, so
                // closing search can restore the browsing state without a request.
                _savedTotal = _total;
                _savedCurrentPage = _currentPage;
                _total = 0;
                _currentPage = 0;
                _organizationsBeforeSearch = Organizations.ToList();
                FilterText = "Filters";
                FilterBackgroundColor = Color.Transparent;
                FilterBorderColor = Color.FromHex("#D3D3D3");
                // Clears the memberships and the top-level interest selections; sub-interest
                // selections are left as they are.
                Memberships.ForEach(x => x.Selected = false);
                InterestGroups.ForEach(x =>
                {
                    x.Interests.ForEach(y => y.IsSelected = false);
                });
                // Emptied, so only search results appear once the user runs a search.
                Organizations.Clear();
            }
            else
            {
                // Clearing the text means later loads outside search send no search text.
                SearchText = "";
                _total = _savedTotal;
                _currentPage = _savedCurrentPage;
                Organizations = new ObservableCollection<Organization>(_organizationsBeforeSearch);
            }
        }
        /// <summary>
        /// Restarts paging and loads page 1 with the current SearchText and ordering.
        /// </summary>
        private async Task ExecuteSearchOrganizationsCommand()
        {
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            App.Logger.Log("Triggered SearchOrganizationsCommand");

            try
            {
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
        /// <summary>
        /// The popup receives the current ordering; the user's choice comes back through
        /// OnNavigatedTo.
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
                var param = new NavigationParameters
                {
                    { Parameters.SelectedOrdering, CurrentOrdering }
                };
                await NavigationService.NavigateAsync(Pages.SelectOrderingPopup, param);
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
        /// Closing the panel without applying puts the membership and interest checkboxes back to
        /// the last applied state; sub-interests are not touched.
        /// </summary>
        private void ExecuteToggleFiltersCommand()
        {
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OrganizationsFilterOpened);
            FiltersShown = !FiltersShown;
            if (!FiltersShown)
            {
                Memberships.ForEach(x => x.Selected = _savedMemberships.Contains(x));
                InterestGroups.ForEach(x =>
                {
                    x.Interests.ForEach(y => y.IsSelected = _savedInterests.Contains(y));
                });
            }
        }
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
                IsMembershipFilterOn = Memberships.Any(m => m.Selected);
                // The interests filter is on if any interest or any sub-interest is selected.
                IsInterestsFilterOn = InterestGroups.SelectMany(x => x.Interests).SelectMany(x => x.SubInterests).Any(x => x.IsSelected) || InterestGroups.SelectMany(ig => ig.Interests).Any(i => i.IsSelected);

                _total = 0;
                _currentPage = 0;

                // Every selected membership, interest and sub-interest is counted. For example,
                // one membership, two interests and one sub-interest give "4 Filter(s)" on the
                // highlighted button.
                var filterCount = Memberships.Count(m => m.Selected) + InterestGroups.SelectMany(x => x.Interests).SelectMany(x => x.SubInterests).Count(x => x.IsSelected) + InterestGroups.SelectMany(ig => ig.Interests).Count(i => i.IsSelected);
                FilterText = filterCount > 0 ? $"{filterCount} Filter(s)" : "Filters";
                FilterBackgroundColor = filterCount > 0 ? Color.FromHex("#4188dc") : Color.Transparent;
                FilterBorderColor = filterCount > 0 ? Color.FromHex("#4188dc") : Color.FromHex("#D3D3D3");

                // Snapshot of the applied selections, which ExecuteToggleFiltersCommand restores
                // from when the panel is closed.
                _savedMemberships = Memberships.Where(x => x.Selected).ToList();
                _savedInterests = InterestGroups.SelectMany(x => x.Interests).Where(y => y.IsSelected).ToList();
                FilterIsReset = false;
                await LoadData();
                // The panel closes after the load finishes, whether the load succeeded or not,
                // because LoadData catches its own errors.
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
        /// With FilterIsReset set, LoadData fetches the membership and tag lists again, replacing
        /// the lists whose items carried the old selections. The saved selections are emptied so
        /// that closing the panel later cannot bring them back.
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
                IsMembershipFilterOn = false;
                IsInterestsFilterOn = false;
                FilterIsReset = true;
                _total = 0;
                _currentPage = 0;
                FilterText = "Filters";
                FilterBackgroundColor = Color.Transparent;
                FilterBorderColor = Color.FromHex("#D3D3D3");
                _savedMemberships = new List<Membership>();
                _savedInterests = new List<Interest>();
                await LoadData();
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
    }
}
