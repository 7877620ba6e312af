/*
 * View models for events and their detail tabs: a basic Event, its EventDetails extension, and
 * separate models for exhibitors, FAQ, overview with sponsors, pricing, schedule, sessions and
 * speakers. Most list-holding models start their lists empty in constructors, so counts and joins
 * work before data arrives. Display strings are derived in getters: dates and money use fixed
 * en-US formats, while clock times follow the current culture. EventScheduleModel and
 * EventSchedule derive from BindableBase, so a picker's time list and a schedule's session list
 * can be swapped while bound.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    /// <summary>
    /// Date and DisplayDate are kept as strings and not parsed here; the virtual-space open and
    /// close times are nullable DateTime values.
    /// </summary>
    public class Event : BindableBase
    {
        public int Id { get; set; }
        public string FeaturePhoto { get; set; }
        public string FeaturePhotoURL { get; set; }
        public string Title { get; set; }
        public string Date { get; set; }
        public int RegistrationCount { get; set; }
        public string Location { get; set; }
        public string DisplayDate { get; set; }
        public string Slug { get; set; }
        public bool IsPhysical { get; set; }
        public bool IsVirtual { get; set; }
        public DateTime? VirtualSpaceOpenDateUtc { get; set; }
        public DateTime? VirtualSpaceCloseDateUtc { get; set; }
        public List<Interest> Tags { get; set; }
        public bool CanRegisterAttendees { get; set; }
    }

    /// <summary>
    /// Adds the current user's registration state and per-section availability flags to the basic
    /// event.
    /// </summary>
    public class EventDetails : Event
    {
        public bool IsCurrentUserRegistered { get; set; }

        // Tab Content Available Flags
        public bool HasSpeakers { get; set; }
        public bool HasExhibitors { get; set; }
        public bool HasSessions { get; set; }
        public bool HasPricing { get; set; }
        public bool HasFaq { get; set; }
    }

    public class EventExhibitorsModel {

        public EventExhibitorsModel()
        {
            Organizations = new List<EventOrganization>();
        }

        public string ExhibitHallInfo { get; set; }

        public List<EventOrganization> Organizations { get; set; }

        /// <summary>
        /// The null-conditional makes Count null when Organizations is null, and null &gt; 0 is
        /// false, so a null list reads as having none.
        /// </summary>
        public bool HasOrganizations => Organizations?.Count > 0;
    }

    public class EventOrganization
    {
        public EventOrganization()
        {
            Booths = new List<string>();
        }

        public int OrganizationId { get; set; }

        public string Name { get; set; }

        public string ImageUrl { get; set; }

        public List<string> Booths { get; set; }

        /// <summary>
        /// Joins booth names with commas, so booths A1 and B2 give "Booth(s): A1, B2"; the empty
        /// list from the constructor gives just "Booth(s): ".
        /// </summary>
        public string BoothsFormatted => "Booth(s): " + String.Join(", ", Booths);
    }

    public class EventFAQModel
    {
        public EventFAQModel()
        {
            Items = new List<EventFAQItem>();
        }
        public List<EventFAQItem> Items { get; set; }
    }

    public class EventFAQItem
    {
        public string Question { get; set; }

        public string Answer { get; set; }

        public string AnswerCleaned { get; set; }
    }

    public class EventOverviewModel
    {
        public EventOverviewModel() => this.Sponsors = new List<EventSponsor>();

        public string Overview { get; set; }
        public string OverviewCleaned { get; set; }
        public List<EventSponsor> Sponsors { get; set; }

        /// <summary>
        /// Same null-safe count test as HasOrganizations.
        /// </summary>
        public bool HasSponsors => (Sponsors?.Count > 0);
    }

    public class EventSponsor
    {
        public int? Id { get; set; }
        public string ImageUrl { get; set; }
    }

    public class EventPricingModel
    {
        public EventPricingModel()
        {
            InPersonPricings = new List<EventPricingItem>();
            VirtualPricings = new List<EventPricingItem>();
        }

        public List<EventPricingItem> InPersonPricings { get; set; }
        public List<EventPricingItem> VirtualPricings { get; set; }

        /// <summary>
        /// True only when the in-person list exists and holds at least one item.
        /// </summary>
        public bool ShowInPersonPricings => InPersonPricings != null && InPersonPricings.Any();
        public bool ShowVirtualPricings => InPersonPricings == null || !InPersonPricings.Any();
        /// <summary>
        /// True only when both pricing lists are non-null and non-empty.
        /// </summary>
        public bool ShowTabs => (InPersonPricings != null && InPersonPricings.Any()) &&
                    (VirtualPricings != null && VirtualPricings.Any());
    }

    public class EventPricingItem
    {
        public EventPricingItem()
        {
            this.Prices = new List<Price>();
        }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Empty without an end date; otherwise "Ends " plus the date in en-US as month
        /// abbreviation, unpadded day and four-digit year, whatever the device culture. For
        /// example, day 7 of June shows as "Jun 7" followed by the year.
        /// </summary>
        public string Subtitle 
        {
            get
            {
                if (!EndDate.HasValue)
                    return string.Empty;
                return "Ends " + EndDate.Value.ToString(
                    "MMM d, yyyy",
                    System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            }
        }
        /// <summary>
        /// Both bounds must be set and the current UTC time must lie strictly between them. A
        /// missing bound, or a time equal to a bound, gives false. The stored dates are compared
        /// without conversion.
        /// </summary>
        public bool IsCurrentPricing
        {
            get
            {
                if (StartDate.HasValue && StartDate.Value < DateTime.UtcNow &&
                    EndDate.HasValue && EndDate.Value > DateTime.UtcNow)
                    return true;
                return false;
            }
        }
        public List<Price> Prices { get; set; }
    }

    public class Price
    {
        public string ProductName { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Currency with zero decimals under a fixed en-US culture with user overrides turned off,
        /// so 1234.4 gives "$1,234" on any device.
        /// </summary>
        public string AmountFormatted => String.Format(new System.Globalization.CultureInfo("en-US", false), "{0:c0}", Amount);
    }

    /// <summary>
    /// State for the schedule tab: all schedules, those on the selected date, the dates, times and
    /// event types offered by pickers, and the selected date.
    /// </summary>
    public class EventScheduleModel : BindableBase
    {
        List<EventScheduleTime> _pickerScheduledTimes;

        public EventScheduleModel()
        {
            ScheduleDates = new List<DateTime>();
            SchedulesOnSelectedDate = new List<EventSchedule>();
            ScheduleDates = new List<DateTime>();
            PickerScheduledDates = new List<EventScheduleDate>();
            PickerScheduledTimes = new List<EventScheduleTime>();
        }

        public List<EventSchedule> Schedules { get; set; }
        public List<EventSchedule> SchedulesOnSelectedDate { get; set; }
        public List<DateTime> ScheduleDates { get; set; }
        public List<EventScheduleDate> PickerScheduledDates { get; set; }
        /// <summary>
        /// The only property here that raises PropertyChanged, so replacing the time list updates a
        /// bound picker; adding to or removing from the List itself does not notify.
        /// </summary>
        public List<EventScheduleTime> PickerScheduledTimes {
            get { return _pickerScheduledTimes; }
            set { SetProperty(ref _pickerScheduledTimes, value); }
        }

        public DateTime SelectedScheduleDate { get; set; }
        public EventScheduleDate PickerSelectedScheduleDate { get; set; }

        /// <summary>
        /// Full weekday name, month abbreviation, unpadded day and year in en-US; the short form
        /// below drops the weekday.
        /// </summary>
        public string SelectedScheduleDateFormattedLong => SelectedScheduleDate.ToString(
            "dddd, MMM d, yyyy",
            System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

        public string SelectedScheduleDateFormattedShort => SelectedScheduleDate.ToString(
            "MMM d, yyyy",
            System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

        public List<EventTypePicker> PickerEventTypes { get; set; }
    }

    public class EventScheduleDate
    {
        public DateTime Date { get; set; }

        /// <summary>
        /// Same two en-US layouts as EventScheduleModel, applied to this picker entry's own date.
        /// </summary>
        public string DateFormattedLong => Date.ToString(
            "dddd, MMM d, yyyy",
            System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

        public string DateFormattedShort => Date.ToString(
            "MMM d, yyyy",
            System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
    }

    public class EventScheduleTime
    {
        public TimeSpan Time { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// A default entry is a placeholder reading "Select Time". Otherwise Time is added to
        /// today's midnight only so it can be formatted as a clock time in the current culture;
        /// 13:05 gives "1:05 PM" under en-US. A span of a day or more rolls into the next day, and
        /// only the time part shows.
        /// </summary>
        public string ScheduleTimeFormatted
        {
            get {
                if (this.IsDefault)
                    return "Select Time";
                var today = DateTime.Today.Add(this.Time);
                return today.ToString("h:mm tt");
            }
        }
    }

    public class EventSchedule : BindableBase
    {
        ObservableCollection<EventSession> _sessions;

        public EventSchedule()
        {
            Sessions = new ObservableCollection<EventSession>();
        }

        public string Name { get; set; }
        public bool IsInPerson { get; set; }
        public bool IsVirtual { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public TimeSpan ScheduleStartTime { get; set; }
        public TimeSpan ScheduleEndTime { get; set; }
        /// <summary>
        /// Formats the start and end spans the same way as EventScheduleTime, without the
        /// placeholder case.
        /// </summary>
        public string ScheduleStartTimeFormatted {
            get {
                var today = DateTime.Today.Add(this.ScheduleStartTime);
                return today.ToString("h:mm tt");
            }
        }
        public string ScheduleEndTimeFormatted {
            get {
                var today = DateTime.Today.Add(this.ScheduleEndTime);
                return today.ToString("h:mm tt");
            }
        }
        /// <summary>
        /// A plain list held beside the observable Sessions; HasSessions looks only at Sessions.
        /// </summary>
        public List<EventSession> SessionsStore { get; set; }
        public ObservableCollection<EventSession> Sessions
        {
            get { return _sessions; }
            set { SetProperty(ref _sessions, value); }
        }
        public bool HasSessions => Sessions != null && Sessions.Any();
    }

    public class EventSession
    {
        public EventSession()
        {
            Classifications = new List<string>();
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public IEnumerable<EventSpeaker> Speakers { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsInPerson { get; set; }
        public bool IsVirtual { get; set; }
        public bool IsRepeat { get; set; }
        public IEnumerable<string> Classifications { get; set; }
        public string SpeakersFormatted
        {
            // Speaker names joined with ", "; a null Speakers sequence gives an empty string
            // instead of throwing.
            get { return string.Join(", ", Speakers?.Select(x => x.Name) ?? Enumerable.Empty<string>()); }
        }
    }

    public class EventTypePicker
    {
        /// <summary>
        /// Pairs an event type enum value with its display text for a picker.
        /// </summary>
        public Enums.EventTypePickerEnum EventType { get; set; }
        public string EventTypeFormatted { get; set; }
    }
    public class EventSpeakersModel
    {
        public EventSpeakersModel()
        {
            Speakers = new List<EventSpeaker>();
        }

        public List<EventSpeaker> Speakers { get; set; }
    }

    public class EventSpeaker
    {
        public string  Name { get; set; }
        public string  ImageUrl { get; set; }
    }
}
