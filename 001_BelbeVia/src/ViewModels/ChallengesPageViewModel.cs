/*
 * Drives a two-tab challenges screen: tab index 0 lists all challenges, with the first item of the
 * first page held apart as TopChallenge, and index 1 lists the user's own challenges narrowed by
 * one of three filters. LoadData and LoadMyChallengesData fetch pages from IChallengesService,
 * each with its own page and total counters, and keep the full lists in Challenges and
 * MyChallenges. ShownChallenges is the list the view binds to; it is rebuilt from those lists when
 * the tab or filter changes, and appended to as more pages arrive. Search mode reuses LoadData and
 * the main counters, saving and restoring them around the search, and writes only to
 * ShownChallenges. A successful LoadData starts LoadMyChallengesData whenever no page of the
 * user's challenges has been loaded yet, and a SelectingChallengeTab subscription made in the
 * constructor is removed in Destroy.
 */
using Plugin.InputKit.Shared.Commands;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using BelbeVia.Enums;
using BelbeVia.Interfaces;
using Prism.Plugin.Popups;
using BelbeVia.Models.Ui;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Events;
using Prism.Events;
using System.ComponentModel;
using BelbeVia.Infrastructure;

namespace BelbeVia.ViewModels
{
    public class ChallengesPageViewModel : BaseTabbedViewModel, IDestructible
    {
        #region Fields

        private readonly IChallengesService _challengesService;
        private readonly IAccountService _accountService;
        private readonly IToastService _toastService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IPopupDialogService _popupDialogService;

        private List<Challenge> _challenges;
        private Challenge _topChallenge;
        
        /// <summary>
        /// Set after the first load is started and reset to false when a load fails, so
        /// OnIsActiveChanged retries loading the next time the tab becomes active.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Number of pages already loaded for the main or search list. Zero means nothing is
        /// loaded, and the next request asks for page _currentPage + 1, so pages sent to the
        /// service start at 1.
        /// </summary>
        private int _currentPage = 0;
        /// <summary>
        /// Item count reported by the server for the last main or search request.
        /// ExecuteLoadMoreCommand compares it with the items held to decide whether another page
        /// exists.
        /// </summary>
        private int _total;
        /// <summary>
        /// Page counter for the user's own challenges, kept apart from _currentPage so both lists
        /// can page independently.
        /// </summary>
        private int _myCurrentPage = 0;
        private int _myTotal;
        /// <summary>
        /// Stops ExecuteLoadMoreCommand from starting a second fetch while one is still running,
        /// for example when the view fires load-more repeatedly during a scroll.
        /// </summary>
        private bool _loadMoreInProgress;
        private bool _hasTopChallenge = false;
        private bool _isSearchOn = false;

        /// <summary>
        /// Hold the main-list counters while search mode borrows _currentPage and _total, and are
        /// restored when search is closed.
        /// </summary>
        private int _savedCurrentPage = 0;
        private int _savedTotal = 0;
        private int _savedMyCurrentPage = 0;
        private int _savedMyTotal = 0;

        private string _searchText;
        /// <summary>
        /// Tag ids from the user profile. They are fetched once, on the first LoadData that finds
        /// this list null or empty, and are used to move matching tags to the front of each
        /// challenge's tag list.
        /// </summary>
        private List<int> _userTags;
        private int _selectedIndex;
        private List<Challenge> _myChallenges;
        private ObservableCollection<Challenge> _shownChallenges;
        private List<Filter> _filters;
        private string _profileImage;

        /// <summary>
        /// Page size for both the main and the my-challenges requests.
        /// </summary>
        private int _pageSize = 10;
        /// <summary>
        /// Stored as the enum member's name string, because it is passed straight to the service as
        /// orderBy; LoadData uses it only while search is on.
        /// </summary>
        private string _currentOrdering = nameof(ChallengeOrderingEnum.Newest);
        #endregion

        #region Constructor

        /// <summary>
        /// Wires dependencies and commands. The event subscription made here stays active until
        /// Destroy unsubscribes it.
        /// </summary>
        public ChallengesPageViewModel(INavigationService navigationService, IChallengesService challengesService, IToastService toastService, IEventAggregator eventAggregator, IAccountService accountService, IPopupDialogService popupDialogService) : base(navigationService)
        {
            _challengesService = challengesService;
            _accountService = accountService;
            _toastService = toastService;
            _eventAggregator = eventAggregator;
            _popupDialogService = popupDialogService;

            SelectedIndex = 0;

            // A SelectingChallengeTab event switches the tab and filter through SetSelectedIndex.
            _eventAggregator.GetEvent<SelectingChallengeTab>().Subscribe(SetSelectedIndex);

            NavigateToChallengeDetailsCommand = new Command<int>(async (id) => await ExecuteNavigateToChallengeDetailsCommand(id));
            LoadMoreCommand = new Command(async () => await ExecuteLoadMoreCommand());
            ToggleSearchCommand = new Command(() => ExecuteToggleSearchCommand());
            SearchChallengesCommand = new Command(async () => await ExecuteSearchChallengesCommand());
            SetOrderingCommand = new Command(async () => await ExecuteSetOrderingCommand());
            CreateChallengeCommand = new Command(async () => await ExecuteCreateChallengeCommand());
            AddNewStoryCommand = new Command(async () => await ExecuteAddNewStoryCommand());
            FilterSelectedCommand = new Command<int>((id) => ExecuteSelectedFilterCommand(id));
            ChangeSelectedIndexCommand = new Command<int>((selectedIndex) => ExecuteChangeSelectedIndexCommand(selectedIndex));
        }

        #endregion

        #region Commands
        public ICommand NavigateToChallengeDetailsCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand ToggleSearchCommand { get; }
        public ICommand SearchChallengesCommand { get; }
        public ICommand SetOrderingCommand { get; }
        public ICommand CreateChallengeCommand { get; }
        public ICommand AddNewStoryCommand { get; }
        public ICommand ChangeSelectedIndexCommand { get; }

        public ICommand FilterSelectedCommand { get; }

        #endregion

        #region Bindable Attributes

        public List<Challenge> Challenges
        {
            get => _challenges;
            set => SetProperty(ref _challenges, value);
        }

        public List<Challenge> MyChallenges 
        {
            get => _myChallenges;
            set => SetProperty(ref _myChallenges, value);
        } 

        public ObservableCollection<Challenge> ShownChallenges 
        {
            get => _shownChallenges;
            set => SetProperty(ref _shownChallenges, value);
        }

        public Challenge TopChallenge
        {
            get => _topChallenge;
            set => SetProperty(ref _topChallenge, value);
        }

        public bool HasTopChallenge
        {
            get => _hasTopChallenge;
            set => SetProperty(ref _hasTopChallenge, value);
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

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        public List<Filter> Filters
        {
            get => _filters;
            set => SetProperty(ref _filters, value);
        }

        public string ProfileImage
        {
            get => _profileImage;
            set => SetProperty(ref _profileImage, value);
        }

        #endregion

        #region Methods

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Filter ids 1 to 3 must match the ids that FilterMyChallenges tests. "Doing Now"
            // starts selected, so tab 1 first shows challenges that are neither completed nor
            // skipped.
            Filters = new List<Filter>()
            {
                new Filter()
                {
                    Id =1, 
                    Name = "Doing Now",
                    IsSelected = true
                },
                new Filter()
                {
                    Id =2, 
                    Name = "Doing Later",
                    IsSelected = false
                },
                new Filter()
                {
                    Id = 3,
                    Name = "Completed",
                    IsSelected = false
                }
            };

            ShowLoader = true;

            // Loading runs in the background. _isLoaded is set before it finishes, and LoadData
            // sets it back to false if the load fails.
            LoadData().FireAndForget();

            _isLoaded = true;
        }

        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);

            // Analytics and the first-open help run on every activation, not only on the first
            // one.
            if (IsActive)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengesTabOpened);
                PresentHelpPopupIfFirstOpen("What are Challenges?", "Challenges allow you to take action - explore and accept one today!");
            }

            // Loading here only happens when _isLoaded is false, which after Initialize means a
            // previous load failed.
            if (_isLoaded || !IsActive)
                return;

            LoadData().FireAndForget();

            _isLoaded = true;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only the tab index is set from this parameter; the shown list is left as it is.
            if (parameters.TryGetValue<int>(Parameters.ChallengeTab, out var tab))
                SelectedIndex = tab;

            // A forced reload resets and refetches only the tab that is currently selected (see
            // ExecuteReloadCommand).
            if (parameters.TryGetValue<bool>(Parameters.ForceReload, out var reload) && reload)
                ExecuteReloadCommand().FireAndForget();

            // This parameter arrives when the ordering popup opened by ExecuteSetOrderingCommand
            // returns. The main counters are reset so the next LoadData starts again from page 1
            // with the new ordering.
            if (parameters.TryGetValue<string>(Parameters.SelectedOrdering, out var selectedOrdering))
            {
                CurrentOrdering = selectedOrdering;
                _total = 0;
                _currentPage = 0;
                if (!string.IsNullOrEmpty(SearchText))
                    LoadData().FireAndForget();
            }

            if (parameters.TryGetValue<bool>(Parameters.CreateStorySuccess, out var showSuccessNotification) && showSuccessNotification)
                _toastService.ShowToast(ToastType.Success, "Successfully submitted!", "Community moderators will review your story and publish it.", "", "", "\uF058", null, null);

            if (parameters.TryGetValue<bool>(Parameters.UploadVideoStoryStarted, out var videoStoryUploadStarted) && videoStoryUploadStarted)
                _toastService.ShowToast(ToastType.Success, "Video story upload started", "Your story is being submitted. You can continue browsing or exit the app.", "", "", "\uF058", null, null);
        }

        /// <summary>
        /// Shows the help popup once. App.ChallengesTabHelpShown and the secure-storage key are set
        /// only after navigation succeeds, so a failure in either step leaves the flag unset and
        /// the popup is tried again on the next activation.
        /// </summary>
        public async void PresentHelpPopupIfFirstOpen(string title, string text)
        {
            if (!App.ChallengesTabHelpShown)
            {
                try
                {
                    var p = new NavigationParameters();
                    p.Add(Parameters.Title, title);
                    p.Add(Parameters.Text, text);

                    await NavigationService.NavigateAsync(Pages.HelpPopup, p);

                    await SecureStorage.SetAsync(SecureStorageKeys.ChallengesTabOpened, "opened");
                    App.ChallengesTabHelpShown = true;
                }
                catch (Exception ex)
                {
                    ex.Log();
                }
            }
        }

        /// <summary>
        /// Fetches the next page of the main list, or of search results when IsSearchOn is true. It
        /// decorates each challenge with a badge, tag order and a shortened description, then
        /// places the items in Challenges or ShownChallenges depending on mode, tab and whether
        /// this is the first page.
        /// </summary>
        async Task LoadData()
        {
            try
            {
                if (_currentPage == 0)
                    ShowLoader = true;

                // Outside search the order is fixed to Newest. While searching on tab 1 the
                // request is limited to the current user's challenges.
                var res = await _challengesService.GetChallenges(page: _currentPage + 1, pageSize: _pageSize, orderBy: IsSearchOn ? CurrentOrdering : nameof(ChallengeOrderingEnum.Newest),
                                                                              searchText: SearchText, currentUserChallenges: IsSearchOn && SelectedIndex == 1);
                // A failed request leaves the page counters untouched, so the same page is
                // requested again on the next attempt.
                if (!res.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }
                if (_userTags == null || !_userTags.Any())
                {
                    var userProfileResponse = await _accountService.GetUserProfile();
                    if (userProfileResponse.IsRequestSuccessful) 
                    {
                        _userTags = userProfileResponse.Data.TagIds;
                        ProfileImage = userProfileResponse.Data.Image;
                    }
                }

                var firstChallenge = true;
                // The badge checks run in priority order: completed, then skipped, then accepted.
                // A challenge marked both completed and skipped shows only the completed badge.
                res.Data.Results.ForEach(x =>
                {
                    if (x.CompletedByUser)
                    {
                        x.BadgeText = "You completed this challenge";
                        x.BadgeVisible = true;
                    }
                    else if (x.SkippedByUser)
                    {
                        x.BadgeText = "You skipped this challenge";
                        x.BadgeVisible = true;
                    }
                    else if (x.AcceptedByUser)
                    {
                        x.BadgeText = "You accepted this challenge";
                        x.BadgeVisible = true;
                    }

                    // OrderByDescending on a bool puts tags whose id appears in _userTags first.
                    // The sort is stable, so each group keeps the server's order.
                    if (x.Tags != null && _userTags != null && _userTags.Any())
                        x.Tags = x.Tags.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();

                    // Limit description length based on the result
                    // First challenge is the featured challenge and gets a more limited length
                    if (!string.IsNullOrEmpty(x.DescriptionCleaned))
                    {
                        // The first item with a long description is cut near 80 characters, and
                        // every other item near 230. Shorter texts are left unchanged.
                        if (x.DescriptionCleaned.Length > 230 || (firstChallenge && x.DescriptionCleaned.Length > 80))
                        {
                            var i = 0;
                            char current;

                            if (firstChallenge)
                            {
                                i = 80;
                                current = x.DescriptionCleaned[79];
                                firstChallenge = false;
                            }
                            else
                            {
                                i = 230;
                                current = x.DescriptionCleaned[229];
                            }

                            // Worked example at the 230 limit: if the character at index 229 is a
                            // space, the text keeps its first 229 characters. Otherwise the scan
                            // moves forward to the next space at some index k and keeps k + 1
                            // characters, ending with that space. If no space follows, the whole
                            // text is kept. In each of these cases "..." is appended.
                            while (current != ' ' && i <= x.DescriptionCleaned.Length)
                            {
                                current = x.DescriptionCleaned[i - 1];
                                i = i + 1;
                            }

                            x.DescriptionCleaned = x.DescriptionCleaned.Substring(0, i - 1) + "...";
                        }
                    }
                });

                // Counters advance only after a successful response, so a failed page is not
                // skipped.
                _currentPage++;
                _total = res.Data.Total;

                // On the first page of the main list, the first result becomes TopChallenge and is
                // left out of Challenges and ShownChallenges. Search results keep all items, and
                // Challenges and TopChallenge are not touched while searching.
                if (_currentPage == 1)
                {
                    if (!IsSearchOn)
                    {
                        TopChallenge = res.Data.Results.FirstOrDefault();
                        HasTopChallenge = TopChallenge != null;
                        Challenges = res.Data.Results.Skip(1).ToList();

                        // ShownChallenges is replaced only when tab 0 is visible. On tab 1 it
                        // keeps the filtered MyChallenges view.
                        if (SelectedIndex == 0)
                            ShownChallenges = new ObservableCollection<Challenge>(res.Data.Results.Skip(1));
                    }
                    else
                    {
                        ShownChallenges = new ObservableCollection<Challenge>(res.Data.Results);
                    }
                }
                else
                {
                    // Later pages are appended to the existing lists rather than replacing them,
                    // so the view keeps its scroll content.
                    if (!IsSearchOn)
                    {
                        Challenges.AddRange(res.Data.Results);
                        if (SelectedIndex == 0)
                        {
                            foreach (var challenge in res.Data.Results)
                                ShownChallenges.Add(challenge);
                        }
                    }
                    else
                        foreach (var challenge in res.Data.Results)
                            ShownChallenges.Add(challenge);
                }

                // Starts the first page of the user's challenges after any successful main load
                // until one has arrived.
                if (_myCurrentPage == 0)
                    LoadMyChallengesData().FireAndForget();

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();
                ErrorLoadingData = true;
                // Marking the page as not loaded lets OnIsActiveChanged retry on the next tab
                // activation.
                _isLoaded = false;
            }
            finally
            {
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Fetches the next page of the user's own challenges, using a one-based page number as
        /// LoadData does. It adds badges and tag order to each item, and updates ShownChallenges
        /// only while tab 1 is visible and search is off.
        /// </summary>
        async Task LoadMyChallengesData()
        {
            try
            {
                if (_currentPage == 0)
                    ShowLoader = true;

                var res = await _challengesService.GetChallenges(null, nameof(ChallengeOrderingEnum.Newest), _myCurrentPage + 1, _pageSize, true);

                res.Data.Results.ForEach(challenge =>
                {
                    if (challenge.Tags != null && _userTags != null && _userTags.Any())
                        challenge.Tags = challenge.Tags.OrderByDescending(z => _userTags.Any(y => y == z.Id)).ToList();

                    if (challenge.CompletedByUser)
                    {
                        challenge.BadgeText = "You completed this challenge";
                        challenge.BadgeVisible = true;
                    }
                    else if (challenge.SkippedByUser)
                    {
                        challenge.BadgeText = "You skipped this challenge";
                        challenge.BadgeVisible = true;
                    }
                    else if (challenge.AcceptedByUser)
                    {
                        challenge.BadgeText = "You accepted this challenge";
                        challenge.BadgeVisible = true;
                    }
                });

                _myCurrentPage++;
                _myTotal = res.Data.Total;

                if (_myCurrentPage == 1)
                {
                    // The first page replaces MyChallenges. If tab 1 is visible, the shown list is
                    // rebuilt through the selected filter.
                    MyChallenges = res.Data.Results;

                    if (!IsSearchOn && SelectedIndex == 1)
                        ExecuteSelectedFilterCommand(Filters.FirstOrDefault(x => x.IsSelected).Id);
                }
                else
                {
                    // Later pages are filtered on their own and appended, so the items already
                    // shown stay in place.
                    MyChallenges.AddRange(res.Data.Results);
                    if (!IsSearchOn && SelectedIndex == 1)
                        foreach (var challenge in FilterMyChallenges(res.Data.Results, Filters.FirstOrDefault(x => x.IsSelected).Id))
                            ShownChallenges.Add(challenge);
                }

                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                ex.Log();
                // Only _isLoaded is reset here; ErrorLoadingData keeps whatever value it had
                // before.
                _isLoaded = false;
            }
            finally
            {
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Rebuilds ShownChallenges for the chosen tab from the cached lists without fetching. Tab
        /// 0 shows Challenges, which excludes TopChallenge, and tab 1 shows MyChallenges through
        /// the selected filter. Other indexes leave the list unchanged.
        /// </summary>
        void ExecuteChangeSelectedIndexCommand(int selectedIndex)
        {
            SelectedIndex = selectedIndex;
            
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengesTabChanged, "SelectedIndex", selectedIndex.ToString());

            if (SelectedIndex == 0)
            {
                ShownChallenges = new ObservableCollection<Challenge>(Challenges ?? new List<Challenge>());
            }
            else if (SelectedIndex == 1)
            {
                ExecuteSelectedFilterCommand(Filters.FirstOrDefault(x => x.IsSelected).Id);
            }
        }

        /// <summary>
        /// Resets only the counters of the visible tab, so the load that follows requests page 1
        /// and replaces that tab's lists instead of appending to them.
        /// </summary>
        protected override async Task ExecuteReloadCommand()
        {
            if (SelectedIndex == 0)
            {
                _currentPage = 0;
                _total = 0;

                await LoadData();
            }
            else if (SelectedIndex == 1)
            {
                _myCurrentPage = 0;
                _myTotal = 0;

                await LoadMyChallengesData();
            }
        }

        async Task ExecuteLoadMoreCommand()
        {
            if (_loadMoreInProgress)
                return;

            _loadMoreInProgress = true;

            try
            {
                // A page is requested only while the server total exceeds the items held for the
                // current tab. Search results are counted from the shown list, and the main list
                // counts the featured challenge too.
                if (IsSearchOn)
                {
                    // Example: with _total 25, ten items per page and two pages loaded on tab 0,
                    // Challenges holds 19 items plus the top challenge, giving 20. Since 25 > 20,
                    // page 3 is requested.
                    if (_total > ShownChallenges.Count)
                        await LoadData();
                }
                else if (SelectedIndex == 0 && _total > Challenges.Count() + (HasTopChallenge ? 1 : 0))
                    await LoadData();
                else if (SelectedIndex == 1 && _myTotal > MyChallenges.Count())
                    await LoadMyChallengesData();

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
        /// Handles the SelectingChallengeTab event. It returns to the root page without awaiting,
        /// switches to the requested tab, then selects "Completed" (id 3) if completed stats were
        /// tapped, or "Doing Now" (id 1) otherwise.
        /// </summary>
        void SetSelectedIndex(ChallengeStatsTapped model)
        {
            NavigationService.GoBackToRootAsync();
            ExecuteChangeSelectedIndexCommand(model.Index);

            var filterSelected = model.CompletedTapped ? 3 : 1;

            // The filters are updated after the tab switch, so the final ShownChallenges comes
            // from the filter call below and not from the tab change, which used the filter that
            // was selected before.
            Filters.ForEach(x => x.IsSelected = filterSelected == x.Id);

            ExecuteSelectedFilterCommand(filterSelected);
        }

        void ExecuteSelectedFilterCommand(int id)
        {
            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengesFilterChange, "SelectedFilter", id.ToString());
            
            // The shown list is always rebuilt from the full MyChallenges.
            ShownChallenges = new ObservableCollection<Challenge>(FilterMyChallenges(MyChallenges ?? new List<Challenge>(), id));
        }

        /// <summary>
        /// The IsBusy guard drops repeated taps while a navigation is in progress. The same pattern
        /// is used by the other navigation and search commands below.
        /// </summary>
        async Task ExecuteNavigateToChallengeDetailsCommand(int id)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(NavigateToChallengeDetailsCommand)}");

            try
            {
                var p = new NavigationParameters();
                p.Add(Parameters.ChallengeId, id);

                await NavigationService.NavigateAsync(Pages.ChallengeDetailsPage, p);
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
        /// Entering search saves the main counters and empties the shown list. Leaving search
        /// clears the text, restores the counters and rebuilds the tab's list from the cached
        /// Challenges or MyChallenges, which search never changed.
        /// </summary>
        void ExecuteToggleSearchCommand()
        {
            IsSearchOn = !IsSearchOn;

            if (IsSearchOn)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.ChallengesSearchOpened);
                _savedTotal = _total;
                _savedCurrentPage = _currentPage;
                ShownChallenges.Clear();
            }
            else
            {
                SearchText = "";
                _total = _savedTotal;
                _currentPage = _savedCurrentPage;
                ExecuteChangeSelectedIndexCommand(SelectedIndex);
            }
        }

        /// <summary>
        /// Resetting the counters makes LoadData request page 1 and replace ShownChallenges with
        /// fresh results for the current SearchText.
        /// </summary>
        async Task ExecuteSearchChallengesCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(SearchChallengesCommand)}");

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

        async Task ExecuteSetOrderingCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(SetOrderingCommand)}");

            try
            {
                var p = new NavigationParameters();
                p.Add(Parameters.SelectedOrdering, CurrentOrdering);

                // upon choosing the new ordering through user input, we get returned back to this page and OnNavigatedTo() is triggered
                await NavigationService.NavigateAsync(Pages.SelectOrderingPopup, p);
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

        async Task ExecuteCreateChallengeCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(CreateChallengeCommand)}");

            try
            {
                await NavigationService.NavigateAsync(Pages.CreateNewChallengePage, useModalNavigation: true, animated: true);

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

        async Task ExecuteAddNewStoryCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log($"Triggered {nameof(AddNewStoryCommand)}");

            try
            {

                // Each option carries a callback that opens AddStoryPage modally with its story
                // type. The popup only returns the chosen id.
                var options = new List<SelectableItem>()
                {
                    new SelectableItem()
                    {
                        Id = 1,
                        Icon = "\uF305",
                        Text = "Written story",
                        Callback =  async () => {
                            var p = new NavigationParameters();
                            p.Add(Parameters.StoryType, StoryTypeEnum.Text);
                            await NavigationService.NavigateAsync(Pages.AddStoryPage, p, useModalNavigation: true, animated: true);
                        }
                    },
                    new SelectableItem()
                    {
                        Id = 2,
                        Icon = "\uF03D",
                        Text = "Video story",
                        Callback =  async () => {
                            var p = new NavigationParameters();
                            p.Add(Parameters.StoryType, StoryTypeEnum.Video);
                            await NavigationService.NavigateAsync(Pages.AddStoryPage, p, useModalNavigation: true, animated: true);
                        }
                    }
                };

                var navParameters = new NavigationParameters();
                navParameters.Add(Parameters.Options, options);
                navParameters.Add(Parameters.Title, "Post a story");

                var res = await _popupDialogService.DisplayAsync(Pages.SelectionPopup, navParameters);

                // A null result, or one without a selection, leaves the page unchanged. An id that
                // matches no option makes First throw, and the catch logs it.
                if (res != null && res.TryGetValue<int>(Parameters.Selection, out var selection))
                {
                    options.First(x => x.Id == selection).Callback();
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
        /// Maps filter ids to status checks. Id 1 keeps challenges that are neither completed nor
        /// skipped, so accepted and untouched ones both pass; id 2 keeps skipped ones and id 3
        /// keeps completed ones. Any other id yields an empty list.
        /// </summary>
        List<Challenge> FilterMyChallenges(List<Challenge> challengesToFilter, int selectedFilterId)
        {
            var filteredChallenges = new List<Challenge>();

            if (selectedFilterId == 1)
                filteredChallenges = challengesToFilter.Where(x => !x.CompletedByUser && !x.SkippedByUser).ToList();
            else if (selectedFilterId == 2)
                filteredChallenges = challengesToFilter.Where(x => x.SkippedByUser).ToList();
            else if (selectedFilterId == 3)
                filteredChallenges = challengesToFilter.Where(x => x.CompletedByUser).ToList();

            return filteredChallenges;
        }

        /// <summary>
        /// Unsubscribes the handler added in the constructor so that events published after the
        /// page is destroyed no longer reach this view model.
        /// </summary>
        public void Destroy()
        {
            _eventAggregator.GetEvent<SelectingChallengeTab>().Unsubscribe(SetSelectedIndex);
        }
        #endregion
    }
}
