/*
 * Drives an event details page split into tabs: overview, schedule, speakers, exhibitors,
 * sessions, pricing and FAQ. Initialize reads the event id, and LoadData fetches the event details
 * and overview. Each tab command fetches its model through IEventsService the first time it is
 * selected and keeps it for later visits. It then hides every tab and shows its own. The sessions
 * tab adds date, time and attendance-type filters, which rebuild each schedule's visible Sessions
 * from its full SessionsStore. Registration and the live view load an address into an embedded web
 * view. Most commands share the base IsBusy flag, so while one is running the others return at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BelbeVia.Common;
using BelbeVia.Enums;
using BelbeVia.Events;
using BelbeVia.Extensions;
using BelbeVia.Helpers;
using BelbeVia.Infrastructure;
using BelbeVia.Interfaces;
using BelbeVia.Models.Ui;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.ViewModels
{
    public class EventDetailsPageViewModel : BaseViewModel
    {
        private readonly IEventsService _eventsService;
        private readonly IAccountService _accountService;
        private readonly IToastService _toastService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Set in Initialize and passed to every IEventsService call and to the analytics entry in
        /// LoadData.
        /// </summary>
        private int _eventId;

        private EventDetails _eventDetails;
        private bool _eventOverviewTabVisible;
        private bool _eventScheduleTabVisible;
        private bool _eventSpeakersTabVisible;
        private bool _eventExhibitorsTabVisible;
        private bool _eventSessionsTabVisible;
        private bool _eventPricingTabVisible;
        private bool _eventFAQTabVisible;
        private EventSpeakersModel _eventSpeakers;
        private EventOverviewModel _eventOverview;
        private EventFAQModel _eventFAQ;
        private EventPricingModel _eventPricing;
        private EventExhibitorsModel _eventExhibitors;
        /// <summary>
        /// Fed by its own GetEventSchedule call, separate from _eventSchedule. Only the sessions
        /// tab changes it, by adding pickers, clearing IsVirtual and replacing Sessions.
        /// </summary>
        private EventScheduleModel _eventSessions;
        private EventScheduleModel _eventSchedule;
        private List<EventSchedule> _schedulesOnSelectedDate;
        private EventScheduleDate _seletedScheduleDate;
        private string _seletedScheduleDateFormatted;
        private string _seletedScheduleDateFormattedLong;
        private List<EventSchedule> _sessionsOnSelectedDate;
        private EventScheduleDate _seletedSessionDate;
        private string _seletedSessionDateFormatted;
        private string _seletedSessionDateFormattedLong;
        private bool _showWebView;
        private string _eventWebViewSource;
        private string _seletedSessionTimeFormatted;
        private EventScheduleTime _seletedSessionTime;
        private List<EventSchedule> _sessionsOnSelectedTime;
        private bool _hasMoreSessions;
        /// <summary>
        /// The session navigation command guards on this flag instead of IsBusy. It calls
        /// ExecuteSessionsTabSelectedCommand, which returns at once whenever IsBusy is already set.
        /// </summary>
        private bool _opening;
        private EventTypePicker _selectedEventType;
        private string _selectedEventTypeFormatted;

        public EventDetailsPageViewModel(INavigationService navigationService,
                                         IEventsService eventsService,
                                         IAccountService accountService,
                                         IEventAggregator eventAggregator,
                                         IToastService toastService) : base(navigationService)
        {
            _eventsService = eventsService;
            _accountService = accountService;
            _toastService = toastService;
            _eventAggregator = eventAggregator;

            OverviewTabSelectedCommand = new Command(() =>
                ExecuteOverviewTabSelectedCommand());

            ScheduleTabSelectedCommand = new Command(async () =>
                await ExecuteScheduleTabSelectedCommand());

            SpeakersTabSelectedCommand = new Command(async () =>
                await ExecuteSpeakersTabSelectedCommand());


            ExhibitorsTabSelectedCommand = new Command(async () =>
                await ExecuteExhibitorsTabSelectedCommand());


            SessionsTabSelectedCommand = new Command(async () =>
                await ExecuteSessionsTabSelectedCommand());


            PricingTabSelectedCommand = new Command(async () =>
                await ExecutePricingTabSelectedCommand());


            FAQTabSelectedCommand = new Command(async () =>
                await ExecuteFAQTabSelectedCommand());

            SessionDateChangedCommand = new Command(() =>
                ExecuteSessionDateChangedCommand());

            SessionTimeChangedCommand = new Command(() =>
                ExecuteSessionTimeChangedCommand());

            SessionTypeChangedCommand = new Command(() =>
                ExecuteSessionTypeChangedCommand());

            ScheduleDateChangedCommand = new Command(() =>
                ExecuteScheduleDateChangedCommand());

            RegisterForEventCommand = new Command<EventType>(async (EventType eventType) =>
                await ExecuteRegisterForEventCommand(eventType));

            NavigateToRegisterEventCommand = new Command(async () =>
                await ExecuteNavigateToRegisterEventCommand());

            CloseWebViewCommand = new Command(() =>
                ExecuteCloseWebViewCommand());

            OpenLiveEventCommand = new Command(async () =>
                    await ExecuteOpenLiveEventCommand());

            OpenOrganizationCommand = new Command<int?>(async (organizationId) =>
                await ExecuteOpenOrganizationCommand(organizationId));

            NavigateToSessionCommand = new Command<EventSchedule>(async model => await ExecuteNavigateToSessionCommand(model));
        }

        #region Properties

        public EventDetails EventDetails
        {
            get => _eventDetails;
            // EnableVirtualEventSpace is computed from EventDetails and has no field of its own,
            // so its change notice is raised here.
            set => SetProperty(ref _eventDetails, value, () =>
            {
                RaisePropertyChanged(nameof(EnableVirtualEventSpace));
            });
        }

        public bool EventOverviewTabVisible
        {
            get => _eventOverviewTabVisible;
            set => SetProperty(ref _eventOverviewTabVisible, value);
        }

        public bool EventScheduleTabVisible
        {
            get => _eventScheduleTabVisible;
            set => SetProperty(ref _eventScheduleTabVisible, value);
        }

        public bool EventSpeakersTabVisible
        {
            get => _eventSpeakersTabVisible;
            set => SetProperty(ref _eventSpeakersTabVisible, value);
        }

        public bool EventExhibitorsTabVisible
        {
            get => _eventExhibitorsTabVisible;
            set => SetProperty(ref _eventExhibitorsTabVisible, value);
        }

        public bool EventSessionsTabVisible
        {
            get => _eventSessionsTabVisible;
            set => SetProperty(ref _eventSessionsTabVisible, value);
        }

        public bool EventPricingTabVisible
        {
            get => _eventPricingTabVisible;
            set => SetProperty(ref _eventPricingTabVisible, value);
        }

        public bool EventFAQTabVisible
        {
            get => _eventFAQTabVisible;
            set => SetProperty(ref _eventFAQTabVisible, value);
        }

        public EventSpeakersModel EventSpeakersModel
        {
            get => _eventSpeakers;
            set => SetProperty(ref _eventSpeakers, value);
        }

        public EventOverviewModel EventOverviewModel
        {
            get => _eventOverview;
            set => SetProperty(ref _eventOverview, value);
        }

        public EventFAQModel EventFAQModel
        {
            get => _eventFAQ;
            set => SetProperty(ref _eventFAQ, value);
        }

        public EventPricingModel EventPricingModel
        {
            get => _eventPricing;
            set => SetProperty(ref _eventPricing, value);
        }

        public EventExhibitorsModel EventExhibitorsModel
        {
            get => _eventExhibitors;
            set => SetProperty(ref _eventExhibitors, value);
        }

        public EventScheduleModel EventSessionsModel
        {
            get => _eventSessions;
            set => SetProperty(ref _eventSessions, value);
        }

        public EventScheduleModel EventScheduleModel
        {
            get => _eventSchedule;
            set => SetProperty(ref _eventSchedule, value);
        }

        public List<EventSchedule> SchedulesOnSelectedDate
        {
            get => _schedulesOnSelectedDate;
            set => SetProperty(ref _schedulesOnSelectedDate, value);
        }

        public EventScheduleDate SelectedScheduleDate
        {
            get => _seletedScheduleDate;
            set => SetProperty(ref _seletedScheduleDate, value);
        }

        public string SelectedScheduleDateFormatted
        {
            get => _seletedScheduleDateFormatted;
            set => SetProperty(ref _seletedScheduleDateFormatted, value);
        }

        public string SelectedScheduleDateFormattedLong
        {
            get => _seletedScheduleDateFormattedLong;
            set => SetProperty(ref _seletedScheduleDateFormattedLong, value);
        }

        public List<EventSchedule> SessionsOnSelectedDate
        {
            get => _sessionsOnSelectedDate;
            set => SetProperty(ref _sessionsOnSelectedDate, value);
        }

        public List<EventSchedule> SessionsOnSelectedTime
        {
            get => _sessionsOnSelectedTime;
            set => SetProperty(ref _sessionsOnSelectedTime, value);
        }

        public EventScheduleDate SelectedSessionDate
        {
            get => _seletedSessionDate;
            set => SetProperty(ref _seletedSessionDate, value);
        }

        public EventScheduleTime SelectedSessionTime
        {
            get => _seletedSessionTime;
            // Written out by hand instead of using SetProperty. It raises only its own notice, so
            // callers set SelectedSessionTimeFormatted themselves.
            set
            {
                if (_seletedSessionTime == value)
                    return;

                _seletedSessionTime = value;
                RaisePropertyChanged(nameof(SelectedSessionTime));
            }
        }

        public EventTypePicker SelectedEventType
        {
            get => _selectedEventType;
            // Keeps the picker's display text in step with the selected entry. Selecting null
            // clears the text.
            set => SetProperty(ref _selectedEventType, value, () =>
            {
                SelectedEventTypeFormatted = SelectedEventType?.EventTypeFormatted;
            });
        }

        public string SelectedEventTypeFormatted
        {
            get => _selectedEventTypeFormatted;
            set => SetProperty(ref _selectedEventTypeFormatted, value);
        }

        public string SelectedSessionDateFormatted
        {
            get => _seletedSessionDateFormatted;
            set => SetProperty(ref _seletedSessionDateFormatted, value);
        }

        public string SelectedSessionTimeFormatted
        {
            get => _seletedSessionTimeFormatted;
            set => SetProperty(ref _seletedSessionTimeFormatted, value);
        }

        public string SelectedSessionDateFormattedLong
        {
            get => _seletedSessionDateFormattedLong;
            set => SetProperty(ref _seletedSessionDateFormattedLong, value);
        }

        public bool ShowWebView
        {
            get => _showWebView;
            set => SetProperty(ref _showWebView, value);
        }

        public string EventWebViewSource
        {
            get => _eventWebViewSource;
            set => SetProperty(ref _eventWebViewSource, value);
        }

        /// <summary>
        /// True only while the current UTC time lies strictly between the open and close times. A
        /// change notice is raised only when EventDetails is assigned, so a bound view reads a new
        /// value only at that moment.
        /// </summary>
        public bool EnableVirtualEventSpace =>
            EventDetails is not null &&
            EventDetails.VirtualSpaceOpenDateUtc < DateTime.UtcNow &&
            EventDetails.VirtualSpaceCloseDateUtc > DateTime.UtcNow;

        public bool HasMoreSessions
        {
            get => _hasMoreSessions;
            set => SetProperty(ref _hasMoreSessions, value);
        }

        #endregion

        public ICommand OverviewTabSelectedCommand { get; }
        public ICommand ScheduleTabSelectedCommand { get; }
        public ICommand SpeakersTabSelectedCommand { get; }
        public ICommand ExhibitorsTabSelectedCommand { get; }
        public ICommand SessionsTabSelectedCommand { get; }
        public ICommand PricingTabSelectedCommand { get; }
        public ICommand FAQTabSelectedCommand { get; }
        public ICommand SessionDateChangedCommand { get; }
        public ICommand SessionTimeChangedCommand { get; }
        public ICommand SessionTypeChangedCommand { get; }
        public ICommand ScheduleDateChangedCommand { get; }
        public ICommand RegisterForEventCommand { get; }
        public ICommand NavigateToRegisterEventCommand { get; }
        public ICommand CloseWebViewCommand { get; }
        public ICommand OpenLiveEventCommand { get; }
        public ICommand OpenOrganizationCommand { get; }
        public ICommand NavigateToSessionCommand { get; }


        /// <summary>
        /// Starts the pricing fetch and LoadData without awaiting either, so both run at the same
        /// time.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            parameters.TryGetValue(Parameters.EventId, out _eventId);

            // Only the presence of the key matters here; the bool read out of it is never checked.
            // On this path no tab is visible until the pricing fetch succeeds. While that fetch
            // holds IsBusy, taps on other tabs are ignored.
            if (parameters.TryGetValue(Parameters.GoToPricingTab, out bool goToPricingTab))
                ExecutePricingTabSelectedCommand().FireAndForget();
            else
                EventOverviewTabVisible = true;

            LoadData().FireAndForget();
        }

        /// <summary>
        /// Uses ShowLoader for the whole page, not the ShowLoading flag the tab commands use. The
        /// details and the overview are fetched one after the other. If the first fails, the second
        /// is never requested.
        /// </summary>
        private async Task LoadData()
        {
            try
            {
                ShowLoader = true;

                // Records the page opening with the event id before any request is made. It is
                // recorded on every load, including reloads.
                App.FirebaseAnalyticsService.LogEvent(AnalyticsEvents.EventDetailsPageOpened,
                    new Dictionary<string, string>
                    {
                        { "Id", _eventId.ToString() }
                    });

                var eventDetailsResponse = await _eventsService.GetEventDetails(_eventId);
                // A failed request and a successful one with no data are both treated as a load
                // error. The early return still runs the finally block, so the loader is cleared.
                if (!eventDetailsResponse.IsRequestSuccessful ||
                    eventDetailsResponse.Data is null)
                {
                    ErrorLoadingData = true;
                    return;
                }
                else
                    EventDetails = eventDetailsResponse.Data;

                var eventOverviewResponse = await _eventsService.GetEventOverview(_eventId);
                // The details are already assigned at this point, so a failure here leaves
                // EventDetails filled and EventOverviewModel unset.
                if (!eventOverviewResponse.IsRequestSuccessful ||
                    eventOverviewResponse.Data is null)
                {
                    ErrorLoadingData = true;
                    return;
                }
                else
                    EventOverviewModel = eventOverviewResponse.Data;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(LoadData));
            }
            finally
            {
                // Runs on every exit, including both early returns, and hides the loader after a
                // 100 ms pause.
                await Task.Delay(100);
                ShowLoader = false;
            }
        }

        /// <summary>
        /// Clears the error flag and repeats only the details and overview fetch. Tab models loaded
        /// earlier stay cached. A tab whose fetch failed still has a null model, so it fetches
        /// again the next time it is selected.
        /// </summary>
        protected override async Task ExecuteReloadCommand()
        {
            ErrorLoadingData = false;
            await LoadData();
        }

        /// <summary>
        /// Follows the same steps as the other fetching tabs. Check IsBusy, fetch the model only if
        /// none is cached, then switch tabs. On a failed fetch it returns before HideAllTabs, so
        /// the current tab stays on screen and ErrorLoadingData is set.
        /// </summary>
        public async Task ExecuteFAQTabSelectedCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered FAQTabSelectedCommand");

            try
            {
                ShowLoading = true;

                if (EventFAQModel is null)
                {
                    var response = await _eventsService.GetEventFaq(_eventId);
                    if (!response.IsRequestSuccessful ||
                    response.Data is null)
                    {
                        ErrorLoadingData = true;
                        return;
                    }
                    else
                        EventFAQModel = response.Data;
                }

                HideAllTabs();
                EventFAQTabVisible = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteFAQTabSelectedCommand));
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Besides its tab button, this runs from Initialize when the pricing flag is present and
        /// from NavigateToRegisterEventCommand.
        /// </summary>
        private async Task ExecutePricingTabSelectedCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered PricingTabSelectedCommand");

            try
            {
                ShowLoading = true;

                // Pricing is fetched only once per page instance. Later calls just switch to the
                // tab.
                if (EventPricingModel is null)
                {
                    var response = await _eventsService.GetEventPricing(_eventId);

                    if (!response.IsRequestSuccessful ||
                    response.Data is null)
                    {
                        ErrorLoadingData = true;
                        return;
                    }
                    else
                        EventPricingModel = response.Data;
                }

                HideAllTabs();
                EventPricingTabVisible = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecutePricingTabSelectedCommand));
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// The bound command passes no argument. ExecuteSessionsTabSelectedCommand passes the
        /// schedule being navigated to, and that schedule then selects the matching time slot.
        /// </summary>
        private void ExecuteSessionDateChangedCommand(EventSchedule eventSchedule = null)
        {
            try
            {
                if (SelectedSessionDate == null)
                    return;

                // Undoes any attendance-type filtering by refilling every schedule's Sessions from
                // its full SessionsStore. The counts and the picker times below therefore see
                // every session.
                EventSessionsModel.Schedules.ForEach(x => x.Sessions = new System.Collections.ObjectModel.ObservableCollection<EventSession>(x.SessionsStore));

                SelectedSessionDateFormatted = SelectedSessionDate.DateFormattedShort;
                SelectedSessionDateFormattedLong = SelectedSessionDate.DateFormattedLong;

                // Keeps the schedules whose start falls on the picked calendar day, in start-time
                // order. Times of day are dropped from both sides of the comparison.
                SessionsOnSelectedDate = EventSessionsModel.Schedules?
                    .Where(x => x.StartDate.Date == SelectedSessionDate.Date.Date)
                    .OrderBy(x => x.ScheduleStartTime)
                    .ToList();

                // The time picker is offered only when some schedule on this date holds two or
                // more sessions. With at most one session per schedule, PickerScheduledTimes keeps
                // its previous values and the time filter goes back to all times.
                HasMoreSessions = SessionsOnSelectedDate?.Any(x => x.Sessions != null 
                && x.Sessions.Count > 1) ?? false;
                // When the time picker is hidden, the time filter resets to a default entry that
                // matches every time.
                if (!HasMoreSessions)
                    SelectedSessionTime = new EventScheduleTime { IsDefault = true };
                
                // Resets the type filter to the first picker entry, which is "All". The explicit
                // notice is needed because the entry object is changed in place. If that entry was
                // already selected, the setter sees the same reference and raises nothing.
                SelectedEventType = EventSessionsModel.PickerEventTypes.First();
                SelectedEventType.EventType = EventTypePickerEnum.All;
                RaisePropertyChanged(nameof(SelectedEventType));

                if (HasMoreSessions)
                {
                    var timeAll = new EventScheduleTime { IsDefault = true };

                    // Gathers every session of the day and makes one picker entry per distinct
                    // start time. For example, sessions at 09:00, 09:00 and 11:30 give All, 09:00
                    // and 11:30.
                    var pickerTimes = SessionsOnSelectedDate?
                        .SelectMany(x => x.Sessions)
                        .ToList()
                        .GroupBy(x => x.StartDate.TimeOfDay)
                        .Select(x => new EventScheduleTime
                        { Time = x.Key })
                        .ToList();

                    // The default entry goes first, so index 0 of the picker always means all
                    // times.
                    pickerTimes.Insert(0, timeAll);

                    EventSessionsModel.PickerScheduledTimes = pickerTimes;

                    // On the navigation path, the time is built from the schedule's own start time
                    // rather than taken from the picker list.
                    if (eventSchedule is not null)
                    {
                        SelectedSessionTime = new EventScheduleTime
                        {
                            Time = eventSchedule.ScheduleStartTime
                        };
                    }
                    else
                    {
                        SelectedSessionTime = timeAll;
                    }

                    SelectedSessionTimeFormatted = SelectedSessionTime.ScheduleTimeFormatted;

                    // Only the navigation path narrows the list by time. With the default entry
                    // selected, the list already holds every schedule of the day.
                    if (eventSchedule is not null)
                        ExecuteSessionTimeChangedCommand();
                }
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteSessionDateChangedCommand));
            }
        }

        /// <summary>
        /// Runs when a time is picked. It first restores the full session lists and resets the type
        /// filter to "All". Unlike the date handler, it raises no extra notice for the entry it
        /// changes in place.
        /// </summary>
        private void ExecuteSessionTimeChangedCommand()
        {
            try
            {
                if (SelectedSessionTime == null)
                    return;

                EventSessionsModel.Schedules.ForEach(x => x.Sessions = new System.Collections.ObjectModel.ObservableCollection<EventSession>(x.SessionsStore));

                SelectedEventType = EventSessionsModel.PickerEventTypes.First();
                SelectedEventType.EventType = EventTypePickerEnum.All;

                SelectedSessionTimeFormatted = SelectedSessionTime.ScheduleTimeFormatted;
                // The picker entries were built from session start times, so a schedule is kept
                // when its own start time or one of its sessions' start times equals the picked
                // value.
                SessionsOnSelectedDate = EventSessionsModel.Schedules
                    .Where(x => x.StartDate.Date == SelectedSessionDate.Date.Date && (SelectedSessionTime.IsDefault || x.ScheduleStartTime == SelectedSessionTime.Time || x.SessionsStore.Any(y => y.StartDate.TimeOfDay == SelectedSessionTime.Time)))
                    .ToList();

            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteSessionTimeChangedCommand));
            }
        }

        /// <summary>
        /// Runs when an attendance type is picked. It reapplies the current date and time filter,
        /// then narrows each remaining schedule to sessions of that type.
        /// </summary>
        private void ExecuteSessionTypeChangedCommand()
        {
            try
            {
                if (SelectedEventType == null)
                    return;

                SessionsOnSelectedDate = EventSessionsModel.Schedules
                    .Where(x => x.StartDate.Date == SelectedSessionDate.Date.Date && (SelectedSessionTime.IsDefault || x.ScheduleStartTime == SelectedSessionTime.Time || x.SessionsStore.Any(y => y.StartDate.TimeOfDay == SelectedSessionTime.Time)))
                    .ToList();

                // Replaces Sessions on the shared schedule objects themselves. This is why the
                // date and time handlers restore them from SessionsStore before filtering. A
                // session marked both in-person and virtual passes under either choice.
                SessionsOnSelectedDate.ForEach(x => x.Sessions = new System.Collections.ObjectModel.ObservableCollection<EventSession>(
                    x.SessionsStore.Where(y => (SelectedEventType.EventType == EventTypePickerEnum.All)
                                            || (SelectedEventType.EventType == EventTypePickerEnum.InPerson && y.IsInPerson)
                                            || (SelectedEventType.EventType == EventTypePickerEnum.VirtualEvent && y.IsVirtual))));

                // Drops schedules left with no sessions. For example, choosing Virtual removes a
                // schedule whose sessions are all in-person, and leaves a mixed schedule showing
                // only its virtual sessions.
                SessionsOnSelectedDate = SessionsOnSelectedDate.Where(x => x.Sessions.Any()).ToList();
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteSessionTypeChangedCommand));
            }
        }

        /// <summary>
        /// The first visit fetches the schedule and sets up every filter. A later visit with a
        /// schedule reruns the date handler for that schedule's day. A later visit without one
        /// keeps whatever filters were last chosen.
        /// </summary>
        private async Task ExecuteSessionsTabSelectedCommand(EventSchedule eventSchedule = null)
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered SessionsTabSelectedCommand");

            try
            {
                ShowLoading = true;

                if (EventSessionsModel is null)
                {
                    var response = await _eventsService.GetEventSchedule(_eventId);

                    if (!response.IsRequestSuccessful ||
                        response.Data is null)
                    {
                        ErrorLoadingData = true;
                        return;
                    }

                    // The three type picker entries are fixed here. The first one, "All", is what
                    // the date and time handlers reset to.
                    response.Data.PickerEventTypes = new List<EventTypePicker>
                    {
                        new EventTypePicker { EventType = EventTypePickerEnum.All, EventTypeFormatted = "All" },
                        new EventTypePicker { EventType = EventTypePickerEnum.InPerson, EventTypeFormatted = "In Person" },
                        new EventTypePicker { EventType = EventTypePickerEnum.VirtualEvent, EventTypeFormatted = "Virtual" }
                    };

                    SelectedEventType = response.Data.PickerEventTypes.First();

                    // Clears IsVirtual on every schedule before the model is exposed to the view.
                    response.Data.Schedules.ForEach(x => x.IsVirtual = false);

                    EventSessionsModel = response.Data;

                    // Date keeps the full StartDate, time of day included. Every filter compares
                    // only the date part, so the time part has no effect.
                    if (eventSchedule is not null)
                    {
                        SelectedSessionDate = new EventScheduleDate { Date = eventSchedule.StartDate.Date };
                    }
                    else
                    {
                        // Picks the earliest schedule's start. With no schedules, First throws,
                        // the exception is logged, and the tab is never shown.
                        SelectedSessionDate = new EventScheduleDate
                        {
                            Date = EventSessionsModel.Schedules
                                            .OrderBy(x => x.StartDate)
                                            .Select(x => x.StartDate)
                                            .Distinct()
                                            .First()
                        };
                    }


                    SelectedSessionDateFormatted = SelectedSessionDate.DateFormattedShort;
                    SelectedSessionDateFormattedLong = SelectedSessionDate.DateFormattedLong;

                    // This path repeats the date handler's filtering inline. Unlike the handler,
                    // it uses no null-conditional on the result.
                    SessionsOnSelectedDate = EventSessionsModel.Schedules.Where(x => x.StartDate.Date == SelectedSessionDate.Date.Date).OrderBy(x => x.ScheduleStartTime).ToList();

                    HasMoreSessions = SessionsOnSelectedDate.Any(x => x.Sessions != null && x.Sessions.Count > 1);
                    if (!HasMoreSessions)
                        SelectedSessionTime = new EventScheduleTime { IsDefault = true };

                    if (HasMoreSessions)
                    {
                        var timeAll = new EventScheduleTime { IsDefault = true };

                        var pickerTimes = SessionsOnSelectedDate
                            .SelectMany(x => x.Sessions)
                            .ToList()
                            .GroupBy(x => x.StartDate.TimeOfDay)
                            .Select(x => new EventScheduleTime
                            {
                                Time = x.Key
                            })
                            .ToList();

                        pickerTimes.Insert(0, timeAll);

                        EventSessionsModel.PickerScheduledTimes = pickerTimes;

                        if (eventSchedule is not null)
                        {
                            SelectedSessionTime = new EventScheduleTime
                            {
                                Time = eventSchedule.ScheduleStartTime
                            };
                        }
                        else
                        {
                            SelectedSessionTime = timeAll;
                        }

                        SelectedSessionTimeFormatted = SelectedSessionTime.ScheduleTimeFormatted;

                        // Set directly because SelectedEventType was assigned before the model
                        // existed. The formatted text is written here again only when the time
                        // picker is offered.
                        SelectedEventTypeFormatted = "All";

                        if (eventSchedule is not null)
                            ExecuteSessionTimeChangedCommand();
                    }
                }
                else if (eventSchedule is not null)
                {
                    // Finds the day among PickerScheduledDates. If no entry matches,
                    // FirstOrDefault yields null and the date handler returns at its null check,
                    // so the previous list stays.
                    SelectedSessionDate = EventSessionsModel.PickerScheduledDates
                                                            .FirstOrDefault(x => x.Date.Date == eventSchedule.StartDate.Date);

                    ExecuteSessionDateChangedCommand(eventSchedule);
                }

                // Reached only when no fetch failed and nothing threw, so a failure leaves the
                // previous tab visible.
                HideAllTabs();
                EventSessionsTabVisible = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteSessionsTabSelectedCommand));
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same fetch-once-then-switch steps as the other tabs, with the exhibitors model cached
        /// after its first successful fetch.
        /// </summary>
        private async Task ExecuteExhibitorsTabSelectedCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered ExhibitorsTabSelectedCommand");

            try
            {
                ShowLoading = true;

                if (EventExhibitorsModel is null)
                {
                    var response = await _eventsService.GetEventExhibitors(_eventId);

                    if (!response.IsRequestSuccessful ||
                    response.Data is null)
                    {
                        ErrorLoadingData = true;
                        return;
                    }
                    else
                        EventExhibitorsModel = response.Data;
                }

                HideAllTabs();
                EventExhibitorsTabVisible = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteExhibitorsTabSelectedCommand));
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same fetch-once-then-switch steps as the other tabs, with the speakers model cached
        /// after its first successful fetch.
        /// </summary>
        private async Task ExecuteSpeakersTabSelectedCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered SpeakersTabSelectedCommand");

            try
            {
                ShowLoading = true;

                if (EventSpeakersModel is null)
                {
                    var response = await _eventsService.GetEventSpeakers(_eventId);

                    if (!response.IsRequestSuccessful ||
                    response.Data is null)
                    {
                        ErrorLoadingData = true;
                        return;
                    }
                    else
                        EventSpeakersModel = response.Data;
                }

                HideAllTabs();
                EventSpeakersTabVisible = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteSpeakersTabSelectedCommand));
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Unlike the session handlers, this has no try/catch, so an exception goes to the
        /// command's caller.
        /// </summary>
        private void ExecuteScheduleDateChangedCommand()
        {
            if (SelectedScheduleDate == null)
                return;

            SelectedScheduleDateFormatted = SelectedScheduleDate.DateFormattedShort;
            SelectedScheduleDateFormattedLong = SelectedScheduleDate.DateFormattedLong;

            SchedulesOnSelectedDate = EventScheduleModel.Schedules.Where(x => x.StartDate.Date == SelectedScheduleDate.Date.Date).OrderBy(x=>x.ScheduleStartTime).ToList();

            // Time entries here come from schedule start times, not session start times, and no
            // "All" entry is added. For example, schedules at 09:00, 09:00 and 14:00 give 09:00
            // and 14:00.
            EventScheduleModel.PickerScheduledTimes = SchedulesOnSelectedDate
                .GroupBy(x => x.ScheduleStartTime)
                .Select(x => new EventScheduleTime
                {
                    Time = x.Key
                })
                .ToList();
        }

        /// <summary>
        /// Sets up the schedule tab's date and list on its first visit. Its time list is built only
        /// later, by ExecuteScheduleDateChangedCommand.
        /// </summary>
        private async Task ExecuteScheduleTabSelectedCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered ScheduleTabSelectedCommand");

            try
            {
                ShowLoading = true;

                if (EventScheduleModel is null)
                {
                    var response = await _eventsService.GetEventSchedule(_eventId);

                    if (!response.IsRequestSuccessful ||
                        response.Data is null)
                    {
                        ErrorLoadingData = true;
                        return;
                    }

                    EventScheduleModel = response.Data;

                    // Uses FirstOrDefault, unlike the sessions tab. With no schedules, the date
                    // becomes the default DateTime and the list comes out empty instead of
                    // throwing.
                    SelectedScheduleDate = new EventScheduleDate
                    {
                        Date = EventScheduleModel.Schedules
                                                 .OrderBy(x => x.StartDate)
                                                 .Select(x => x.StartDate)
                                                 .Distinct()
                                                 .FirstOrDefault()
                    };

                    SelectedScheduleDateFormatted = SelectedScheduleDate.DateFormattedShort;
                    SelectedScheduleDateFormattedLong = SelectedScheduleDate.DateFormattedLong;

                    SchedulesOnSelectedDate = EventScheduleModel.Schedules.Where(x => x.StartDate.Date == SelectedScheduleDate.Date.Date).OrderBy(x=>x.ScheduleStartTime).ToList();
                }

                HideAllTabs();
                EventScheduleTabVisible = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteScheduleTabSelectedCommand));
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches nothing, because LoadData already supplies the overview model. Only the IsBusy
        /// guard and the visibility switch remain.
        /// </summary>
        private void ExecuteOverviewTabSelectedCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered OverviewTabSelectedCommand");

            try
            {
                ShowLoading = true;

                HideAllTabs();
                EventOverviewTabVisible = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteOverviewTabSelectedCommand));
            }
            finally
            {
                ShowLoading = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Every caller sets exactly one flag back to true straight after this, so a successful
        /// switch leaves one tab visible.
        /// </summary>
        private void HideAllTabs()
        {
            EventOverviewTabVisible = false;
            EventScheduleTabVisible = false;
            EventSpeakersTabVisible = false;
            EventExhibitorsTabVisible = false;
            EventSessionsTabVisible = false;
            EventPricingTabVisible = false;
            EventFAQTabVisible = false;
        }

        /// <summary>
        /// Opens the registration page inside the web view. A short-lived token from the account
        /// service signs the user in on the site, which then redirects to the event's register
        /// page.
        /// </summary>
        private async Task ExecuteRegisterForEventCommand(EventType eventType)
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered RegisterForEventCommand");

            try
            {
                //cross site authentication process - Web view
                //get temp access token
                var tokenResult = await _accountService.GetCmWebToken();
                //verify result
                if (!tokenResult.IsRequestSuccessful || string.IsNullOrEmpty(tokenResult.Data))
                {
                    _toastService.ShowToast(ToastType.Error, "Error", "Error registering for an event!");
                    return;
                }
                //devise a return URL
                var returnUrl = $"/events/{EventDetails.Slug}/register?availableToEventVenueType={eventType}&id={EventDetails.Id}";
                //devise a url and assign it to web view source along with temp access token
                EventWebViewSource = (App.IsProd ? AppConfig.ProdWebAddress : AppConfig.WebAddress) + $"account/crosssiteauthenticate?accessToken={tokenResult.Data}&returnUrl={Uri.EscapeDataString(returnUrl)}";

                ShowWebView = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteRegisterForEventCommand));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only opens the pricing tab and registers nothing itself. Because that tab command checks
        /// IsBusy, this does nothing while another command runs.
        /// </summary>
        private async Task ExecuteNavigateToRegisterEventCommand()
        {
            App.Logger.Log("Triggered NavigateToRegisterEventCommand");

            try
            {
                await ExecutePricingTabSelectedCommand();
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteNavigateToRegisterEventCommand));
            }
        }

        /// <summary>
        /// Hides the web view and empties its source, so the next open loads its address from
        /// scratch.
        /// </summary>
        private void ExecuteCloseWebViewCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered CloseWebViewCommand");

            try
            {
                ShowWebView = false;
                EventWebViewSource = "";
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteCloseWebViewCommand));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Loads the event's live page into the same web view, using the same base address rule as
        /// registration. It does not check EnableVirtualEventSpace itself.
        /// </summary>
        private async Task ExecuteOpenLiveEventCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            App.Logger.Log("Triggered OpenLiveEventCommand");

            try
            {
                EventWebViewSource = (App.IsProd ? AppConfig.ProdWebAddress : AppConfig.WebAddress) + $"live/{EventDetails.Slug}";

                ShowWebView = true;
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteOpenLiveEventCommand));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Opens the organization page modally. A null id returns early, and the finally block
        /// still clears IsBusy.
        /// </summary>
        private async Task ExecuteOpenOrganizationCommand(int? organizationId)
        {
            if (IsBusy)
                return;
            IsBusy = true;

            App.Logger.Log("Triggered OpenOrganizationCommand");

            try
            {
                if (!organizationId.HasValue)
                    return;

                var navParams = new NavigationParameters
                {
                    { Parameters.OrganizationId, organizationId },
                };

                await NavigationService.NavigateAsync(Pages.OrganizationDetailsPage, navParams, useModalNavigation: true);
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteOpenOrganizationCommand));
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Only a schedule that has sessions switches to the sessions tab, focused on that
        /// schedule's day and start time. The scroll event is published after the tab has been
        /// shown.
        /// </summary>
        private async Task ExecuteNavigateToSessionCommand(EventSchedule model)
        {
            if (_opening)
                return;

            _opening = true;

            App.Logger.Log("Triggered NavigateToSessionCommand");

            try
            {
                // Checks the schedule's current Sessions collection, which a type filter may
                // already have narrowed.
                if (model.Sessions.Any())
                {
                    ShowLoading = true;

                    await Task.Delay(50);

                    await ExecuteSessionsTabSelectedCommand(model);

                    _eventAggregator.GetEvent<ScrollEvent>().Publish(true);
                }
            }
            catch (Exception ex)
            {
                ex.Log(nameof(ExecuteNavigateToSessionCommand));
            }
            finally
            {
                // Clears the loading flag again even when the tab command returned early. Its own
                // finally block only runs once it has got past its IsBusy check.
                ShowLoading = false;
                _opening = false;
            }
        }
    }
}
