/*
 * Shows a paged list of groups, optionally narrowed to one interest passed in by navigation or to
 * interest filters picked in a panel, and sorted by an ordering chosen in a popup. OnNavigatedTo
 * reads the navigation parameters and starts LoadData, which fetches page 1 of groups and the
 * searchable tags together; LoadMoreData then appends pages of 10 until the server total is
 * reached. tagIds, CurrentOrdering, _pageNumber and _groupsTotal are shared by every fetch, so a
 * filter or ordering change carries into later page loads. Toggling an interest only flips its
 * IsSelected mark; Apply copies the marks into SelectedFilters, and closing the panel without
 * applying puts the marks back.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Infrastructure;
using BelbeVia.Models.Ui;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class AllGroupsPageViewModel : BaseViewModel
    {
        private readonly IGroupsService _groupsService;
        private readonly ITagsService _tagsService;
        private string _name;
        private ObservableCollection<Group> _items;
        /// <summary>
        /// Stays null unless the page was opened with an interest or filters were applied, and is
        /// passed to the groups service as is.
        /// </summary>
        private int[] tagIds;
        /// <summary>
        /// Server-reported total, compared with Items.Count to decide whether another page exists.
        /// </summary>
        private int _groupsTotal;
        /// <summary>
        /// Stops overlapping load-more triggers from requesting the same page twice.
        /// </summary>
        private bool _loadMoreInProgress;
        private string _noDataText;
        private bool _isEmpty;
        private bool _filtersShown;
        /// <summary>
        /// Last page appended to Items; every full reload sets it back to 1.
        /// </summary>
        private int _pageNumber = 1;
        private string _currentOrdering = "NEWEST";
        private List<InterestGroup> _interests;
        /// <summary>
        /// Filters actually applied to the query; the IsSelected marks on Interests can differ from
        /// this until Apply or a panel close.
        /// </summary>
        private List<Interest> _selectedFilters = new List<Interest>();

        public AllGroupsPageViewModel(INavigationService navigationService, IGroupsService groupsService, ITagsService tagsService)
            : base(navigationService)
        {
            _groupsService = groupsService;
            _tagsService = tagsService;

            GroupTappedCommand = new Command<Group>(async group => await ExecuteGroupTappedCommand(group));
            LoadMoreCommand = new Command(async () => await LoadMoreData());
            ToggleFiltersCommand = new Command(() => ExecuteToggleFiltersCommand());
            SetOrderingCommand = new Command(async () => await ExecuteSetOrderingCommand());
            ApplyFiltersCommand = new Command(async () => await ExecuteApplyFiltersCommand());
            ResetFiltersCommand = new Command(async () => await ExecuteResetFiltersCommand());
            ToggleSpecificInterestCommand = new Command<Interest>(interest => ExecuteToggleSpecificInterestCommand(interest));
        }

        public ICommand GroupTappedCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand ToggleFiltersCommand { get; }
        public ICommand SetOrderingCommand { get; }
        public ICommand ApplyFiltersCommand { get; }
        public ICommand ResetFiltersCommand { get; }
        public ICommand ToggleSpecificInterestCommand { get; }

        /// <summary>
        /// Worked values: 0 filters gives "Filters", 1 gives "1 Filter", 3 gives "3 Filters". The
        /// SelectedFilters setter does not notify this property, so Apply and Reset raise it
        /// themselves.
        /// </summary>
        public string FiltersText
        {
            get
            {
                if (SelectedFilters.Count == 1) return $"1 Filter";
                return SelectedFilters.Count < 1 ? $"Filters" : $"{SelectedFilters.Count} Filters";
            }
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public ObservableCollection<Group> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public string NoDataText
        {
            get => _noDataText;
            set => SetProperty(ref _noDataText, value);
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetProperty(ref _isEmpty, value);
        }

        public bool FiltersShown
        {
            get => _filtersShown;
            set => SetProperty(ref _filtersShown, value);
        }

        public string CurrentOrdering
        {
            get => _currentOrdering;
            set => SetProperty(ref _currentOrdering, value);
        }

        public List<InterestGroup> Interests
        {
            get => _interests;
            set => SetProperty(ref _interests, value);
        }

        public List<Interest> SelectedFilters
        {
            get => _selectedFilters;
            set => SetProperty(ref _selectedFilters, value);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.AllGroupsPageOpened);

            // On back navigation the list is reloaded only when the popup returned an ordering;
            // any other return keeps the current list and position.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.TryGetValue(Parameters.SelectedOrdering, out string ordering))
                {
                    CurrentOrdering = ordering;
                }
                else
                {
                    return;
                }
            }

            // A category sets the ordering from its Text; an interest instead narrows the query to
            // its id and sets the empty-list message.
            if (parameters.TryGetValue(Parameters.SelectedCategory, out Category category))
            {
                Name = "ALL GROUPS";
                CurrentOrdering = category.Text;
            }
            else if (parameters.TryGetValue(Parameters.Tag, out Interest interest))
            {
                Name = interest.Name;
                tagIds = new[] { interest.Id };

                NoDataText = "There is not any content for the " + Name + " interest at this time. Please check back later.";
            }

            // Not awaited; LoadData catches and logs its own exceptions.
            LoadData().FireAndForget();
        }

        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // Both requests start before either is awaited, so they run concurrently; the
                // groups request always asks for page 1 with page size 10.
                var groupsTask = _groupsService.GetGroups(tagIds, CurrentOrdering, 1, 10);
                var tagsTask = _tagsService.GetTags();

                var groupsResponse = await groupsTask;

                // A failed groups response returns before the tags are awaited, leaving Interests
                // as it was; the finally block still hides the loader.
                if (!groupsResponse.IsRequestSuccessful)
                {
                    ErrorLoadingData = true;
                    return;
                }

                IsEmpty = !groupsResponse.Data.Results.Any();

                Items = new ObservableCollection<Group>(groupsResponse.Data.Results);
                _groupsTotal = groupsResponse.Data.Total;
                _pageNumber = 1;

                var tagsResponse = await tagsTask;
                // A failed tags response is ignored and the filter panel keeps its previous
                // interests.
                if (tagsResponse.IsRequestSuccessful)
                {
                    // Keeps only tag groups meant for group search that hold at least one
                    // interest; a null Interests list is dropped by the "== true" test.
                    tagsResponse.Data = tagsResponse.Data.Where(x => x.ForGroupSearch && x.Interests?.Any() == true).ToList();
                    Interests = tagsResponse.Data;
                }

                ErrorLoadingData = false;
            }
            catch (Exception e)
            {
                ErrorLoadingData = true;
                e.Log();
            }
            finally
            {
                ShowLoader = false;
            }
        }

        private async Task LoadMoreData()
        {
            if (_loadMoreInProgress) return;

            _loadMoreInProgress = true;
            try
            {
                // Example: with a total of 25, pages 1 to 3 bring Items.Count to 25, so no further
                // request is sent.
                if (_groupsTotal == Items.Count)
                {
                    return;
                }

                // The page is advanced before the request and rolled back on failure, so the next
                // trigger retries the same page.
                _pageNumber++;
                var response = await _groupsService.GetGroups(tagIds, CurrentOrdering, _pageNumber, 10);
                if (response == null || !response.IsRequestSuccessful)
                {
                    _pageNumber--;
                    return;
                }

                foreach (var group in response.Data.Results)
                {
                    Items.Add(group);
                }

                // Refreshed from each response so the stop condition follows the server's current
                // total.
                _groupsTotal = response.Data.Total;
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

        private async Task ExecuteGroupTappedCommand(Group group)
        {
            // The IsBusy guard keeps a double tap from pushing the details page twice.
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered GroupTappedCommand");

            try
            {
                var parameters = new NavigationParameters
                {
                    {Parameters.GroupId, group.Id}
                };

                await NavigationService.NavigateAsync(Pages.GroupDetailsPage, parameters);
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
        /// Maps ThisWeek to the Newest name and every other filter type to its own enum name.
        /// </summary>
        private string ConvertToSort(ContentFilterType contentFilter)
        {
            if (contentFilter == ContentFilterType.ThisWeek) return ContentFilterType.Newest.ToString();

            return contentFilter.ToString();
        }

        private void ExecuteToggleFiltersCommand()
        {
            // Opening only logs the event; closing resets each interest's mark to whether
            // SelectedFilters contains it, discarding toggles that were never applied.
            FiltersShown = !FiltersShown;
            if (FiltersShown)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.OrganizationsFilterOpened);
                return;
            }

            Interests?.ForEach(x =>
            {
                x.Interests.ForEach(y =>
                {
                    // Matching uses List.Contains, so it depends on how Interest instances compare
                    // for equality.
                    y.IsSelected = SelectedFilters.Contains(y);
                });
            });
        }

        private async Task ExecuteSetOrderingCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered SetOrderingCommand");

            try
            {
                var parameters = new NavigationParameters
                {
                    {Parameters.SelectedOrdering, CurrentOrdering}
                };

                // The popup sends the chosen ordering back through back navigation, which
                // OnNavigatedTo picks up and reloads with.
                await NavigationService.NavigateAsync(Pages.SelectOrderingPopup, parameters);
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

        private async Task ExecuteApplyFiltersCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered ApplyFiltersCommand");

            try
            {
                // Flattens the interests of every tag group and keeps the marked ones as the new
                // applied filters.
                SelectedFilters = Interests.SelectMany(x => x.Interests).Where(y => y.IsSelected).ToList();

                // FiltersChangedDataReload logs its own exceptions, so the text refresh and panel
                // close still run when the reload fails.
                await FiltersChangedDataReload();
                RaisePropertyChanged(nameof(FiltersText));
                FiltersShown = false;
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

        private async Task ExecuteResetFiltersCommand()
        {
            if (IsBusy) return;
            IsBusy = true;

            App.Logger.Log("Triggered ResetFiltersCommand");

            try
            {
                // Clears both the applied list and every mark, so reopening the panel shows
                // nothing selected.
                SelectedFilters = new List<Interest>();

                Interests.ForEach(x =>
                {
                    x.Interests.ForEach(y => y.IsSelected = false);
                });

                await FiltersChangedDataReload();
                RaisePropertyChanged(nameof(FiltersText));
                FiltersShown = false;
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
        /// Fetches page 1 for the current filters and ordering and replaces Items, resetting the
        /// paging state so load-more continues from page 2 of the new result.
        /// </summary>
        private async Task FiltersChangedDataReload()
        {
            try
            {
                // The selected filter ids replace tagIds from navigation, so later reloads and
                // load-more use them too. An empty selection sends an empty array.
                tagIds = SelectedFilters.Select(x => x.Id).ToArray();
                var response = await _groupsService.GetGroups(tagIds, CurrentOrdering, 1, 10);

                _groupsTotal = response.Data.Total;

                _pageNumber = 1;

                Items = new ObservableCollection<Group>(response.Data.Results);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        private void ExecuteToggleSpecificInterestCommand(Interest interest)
        {
            // Only flips the mark; no request is sent until filters are applied.
            interest.IsSelected = !interest.IsSelected;
        }
    }
}
