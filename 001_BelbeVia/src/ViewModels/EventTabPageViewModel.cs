/*
 * Drives the events tab. On first initialization, or the first time the tab becomes active, it
 * loads the newest upcoming and past events and the featured event through the events service,
 * then removes the featured event from the upcoming list. The _isLoaded flag stops the tab from
 * loading again on later activations, and a failed load clears it so the next activation retries.
 * The Has* properties are raised from the list setters so empty sections can hide. Every
 * navigation command shares the IsBusy guard, so a second tap while a page is being pushed does
 * nothing.
 */
using BelbeVia.Enums;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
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
    public class EventTabPageViewModel : BaseTabbedViewModel
    {
        #region Fields

        /// <summary>
        /// Source of the three event queries made in LoadData.
        /// </summary>
        private readonly IEventsService _eventsService;

        /// <summary>
        /// Backing fields for the bound properties; each is replaced as a whole, never changed in
        /// place, so setting the property is what refreshes the view.
        /// </summary>
        private Event _featuredEvent;
        private List<Event> _upcomingEvents;
        private List<Event> _pastEvents;
        private List<InterestGroup> _interestGroups;

        private bool _isSearchOn;

        /// <summary>
        /// Set by Initialize and OnIsActiveChanged after they start a load, and reset by LoadData's
        /// catch block, so activation can trigger a reload after a failure.
        /// </summary>
        private bool _isLoaded = false;

        #endregion

        #region Constructor

        public EventTabPageViewModel(INavigationService navigationService, IEventsService eventsService) : base(navigationService)
        {
            _eventsService = eventsService;

            // Each command wraps an async Task method in an async lambda, so exceptions must be
            // handled inside those methods; each one has its own try/catch.
            NavigateToEventDetailsCommand = new Command<int>(async (id) => await ExecuteNavigateToEventDetailsCommand(id));
            ViewAllUpcomingEventsCommand = new Command(async () => await ExecuteViewAllUpcomingEventsCommand());
            ViewAllPastEventsCommand = new Command(async () => await ExecuteViewAllPastEventsCommand());

            NavigateToRegisterEvent = new Command<int>(async (id) => await ExecuteNavigateToRegisterEvent(id));
        }

        #endregion

        #region Properties

        public ICommand NavigateToEventDetailsCommand { get; }
        public ICommand ViewAllUpcomingEventsCommand { get; }
        public ICommand ViewAllPastEventsCommand { get; }
        public ICommand NavigateToRegisterEvent { get; }

        public Event FeaturedEvent
        {
            get => _featuredEvent;
            // The callback raises HasFeaturedEvent, because that computed property has no setter
            // of its own to notify bindings.
            set => SetProperty(ref _featuredEvent, value, () => RaisePropertyChanged(nameof(HasFeaturedEvent)));
        }

        public bool HasFeaturedEvent => FeaturedEvent != null;

        public List<Event> PastEvents
        {
            get => _pastEvents;
            set => SetProperty(ref _pastEvents, value, () => RaisePropertyChanged(nameof(HasPastEvents)));
        }

        /// <summary>
        /// False for both a null list (before the first load, or when the request failed) and an
        /// empty one.
        /// </summary>
        public bool HasPastEvents => PastEvents != null && PastEvents.Count > 0;

        public List<Event> UpcomingEvents
        {
            get => _upcomingEvents;
            set => SetProperty(ref _upcomingEvents, value, () => RaisePropertyChanged(nameof(HasUpcomingEvents)));
        }

        public bool HasUpcomingEvents => UpcomingEvents != null && UpcomingEvents.Count > 0;

        public List<InterestGroup> InterestGroups
        {
            get => _interestGroups;
            set => SetProperty(ref _interestGroups, value);
        }

        public bool IsSearchOn
        {
            get => _isSearchOn;
            set
            {
                SetProperty(ref _isSearchOn, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the load without awaiting it, so Initialize returns at once and ShowLoader covers
        /// the wait.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            ShowLoader = true;
            LoadData().FireAndForget();
            _isLoaded = true;
        }

        /// <summary>
        /// Analytics and the help popup run on every activation; the data load runs only on the
        /// first activation that finds _isLoaded unset.
        /// </summary>
        protected override void OnIsActiveChanged(object sender, EventArgs e)
        {
            base.OnIsActiveChanged(sender, e);

            if (IsActive)
            {
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.EventsTabOpened);

                PresentHelpPopupIfFirstOpen(@"What are Events?", "Explore upcoming in-person or virtual events. See who is speaking, view the schedule, and register.");
            }

            // Leaves when data is already loaded or when the tab is being deactivated rather than
            // activated.
            if (_isLoaded || !IsActive)
                return;
            LoadData().FireAndForget();
            _isLoaded = true;
        }

        /// <summary>
        /// The App.ContentTabHelpShown flag is set only after the popup navigation and the storage
        /// write both succeed, so if either throws, the popup is offered again on the next
        /// activation.
        /// </summary>
        public async void PresentHelpPopupIfFirstOpen(string title, string text)
        {
            if (App.ContentTabHelpShown)
                return;

            try
            {
                INavigationParameters navParams = new NavigationParameters();
                navParams.Add(Parameters.Title, title);
                navParams.Add(Parameters.Text, text);

                await NavigationService.NavigateAsync(Pages.HelpPopup, navParams);

                await SecureStorage.SetAsync(SecureStorageKeys.ContentTabOpened, "opened");

                App.ContentTabHelpShown = true;
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Makes three requests one after another. Each result is assigned only when its request
        /// reports success, so a failed request leaves that section as it was (null on first load,
        /// so its Has* flag stays false). Every request asks for page 1 with 8 items sorted by
        /// newest.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                var upcomingEventsResult = await _eventsService.GetUpcomingEvents(null, nameof(EventsSortBy.Newest), 1, 8, null, "");

                if (upcomingEventsResult.IsRequestSuccessful)
                {
                    UpcomingEvents = upcomingEventsResult.Data.Results.ToList();
                }

                var pastEventsResult = await _eventsService.GetPastEvents(null, nameof(EventsSortBy.Newest), 1, 8, null, "");

                if (pastEventsResult.IsRequestSuccessful)
                {
                    PastEvents = pastEventsResult.Data.Results.ToList();
                }

                var featuredEventResult = await _eventsService.GetFeaturedEvent();

                // The filter below runs after UpcomingEvents was set above. Example: upcoming ids
                // 4, 7, 9 and featured id 7 leave 4 and 9.
                if (featuredEventResult.IsRequestSuccessful)
                {
                    FeaturedEvent = featuredEventResult.Data;

                    // If the featured event isn't among the 8 upcoming ones, nothing is left out. A
                    // new list, so the bound layout drops the featured event's card too.
                    UpcomingEvents = UpcomingEvents.Where(e => e.Id != FeaturedEvent.Id).ToList();
                }

                // Always set to an empty list; no request fills it here.
                InterestGroups = new List<InterestGroup>();
                ErrorLoadingData = false;
            }
            catch (Exception ex)
            {
                // The current lists and featured event are logged with the exception to show how
                // far the load got before it failed.
                ex.Log("", new Dictionary<string, object>
                {
                    { "FeaturedEvent", FeaturedEvent },
                    { "UpcomingEvents", UpcomingEvents },
                    { "PastEvents", PastEvents }
                });
                _isLoaded = false;
                ErrorLoadingData = true;
            }
            finally
            {
                // Runs on success and failure, so the loader never stays on screen.
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Reload reuses the same load path and awaits it, so the loader and error flags behave as
        /// on first load.
        /// </summary>
        protected override async Task ExecuteReloadCommand()
        {
            await LoadData();
        }

        /// <summary>
        /// The view-all commands differ only in the EventsType passed as SelectedCategory, which
        /// tells AllEventsPage which list to open.
        /// </summary>
        private async Task ExecuteViewAllUpcomingEventsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered ViewAllUpcomingEventsCommand");

            try
            {
                INavigationParameters navParams = new NavigationParameters();
                navParams.Add(Parameters.SelectedCategory, EventsType.Upcoming);
                await NavigationService.NavigateAsync(Pages.AllEventsPage, navParams);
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

        private async Task ExecuteViewAllPastEventsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered ViewAllPastEventsCommand");

            try
            {
                INavigationParameters navParams = new NavigationParameters();
                navParams.Add(Parameters.SelectedCategory, EventsType.Past);
                await NavigationService.NavigateAsync(Pages.AllEventsPage, navParams);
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

        private async Task ExecuteNavigateToEventDetailsCommand(int id)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered NavigateToEventDetailsCommand");

            try
            {
                INavigationParameters navParams = new NavigationParameters();
                navParams.Add(Parameters.EventId, id);
                await NavigationService.NavigateAsync(Pages.EventDetailsPage, navParams);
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
        /// Opens the same details page as NavigateToEventDetailsCommand, with GoToPricingTab set to
        /// true as an extra parameter.
        /// </summary>
        private async Task ExecuteNavigateToRegisterEvent(int id)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered NavigateToRegisterEvent");

            try
            {
                INavigationParameters navParams = new NavigationParameters();
                navParams.Add(Parameters.EventId, id);
                navParams.Add(Parameters.GoToPricingTab, true);

                await NavigationService.NavigateAsync(Pages.EventDetailsPage, navParams);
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

        #endregion
    }
}
