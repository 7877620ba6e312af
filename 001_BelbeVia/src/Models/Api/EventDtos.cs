/*
 * Data-only shapes for events, with no logic: a list item (EventDto), a details form that inherits
 * it and adds per-user and per-section flags, and one shape for each section: overview with
 * sponsors, FAQ, exhibitors, speakers, pricing and schedule. Nesting runs from the schedule
 * through schedule items to sessions to speakers, and from pricing through pricing schedules to
 * products. EventSpeakerItemDto serves both the speakers list and each session's speakers, and
 * tags reuse TagDto.
 */
using System;
using System.Collections.Generic;

namespace BelbeVia.Models.Api
{
    public class EventDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string FeaturePhoto { get; set; }
        public string FeaturePhotoURL { get; set; }
        public int RegistrationCount { get; set; }
        public string Location { get; set; }
        public string DisplayShortDates { get; set; }
        public string Slug { get; set; }
        public bool IsPhysical { get; set; }
        public bool IsVirtual { get; set; }
        /// <summary>
        /// Nullable, so a missing open or close date is null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? VirtualSpaceOpenDateUtc { get; set; }
        public DateTime? VirtualSpaceCloseDateUtc { get; set; }
        public List<TagDto> Tags { get; set; }
        public bool CanRegisterAttendees { get; set; }
    }

    /// <summary>
    /// Derives from EventDto, so a details object carries every list field and can be used wherever
    /// an EventDto is expected.
    /// </summary>
    public class EventDetailsDto : EventDto
    {
        public bool IsCurrentUserRegistered { get; set; }
        public bool HasSessions { get; set; }
        public bool HasSpeakers { get; set; }
        public bool HasExhibitors { get; set; }
        public bool HasFaq { get; set; }
        public bool HasPricing { get; set; }
    }

    public class EventOverviewDto
    {
        public string Overview { get; set; }
        /// <summary>
        /// Kept beside Overview as a second form of the same text; the same pairing appears as
        /// AnswerCleaned, ExcerptCleaned and BioCleaned.
        /// </summary>
        public string OverviewCleaned { get; set; }
        public List<EventSponsorDto> Sponsors { get; set; }
    }

    public class EventSponsorDto
    {
        public string ImageUrl { get; set; }
        /// <summary>
        /// Nullable, so a sponsor can carry an image with no organization id.
        /// </summary>
        public int? OrganizationId { get; set; }
    }

    public class EventFaqDto
    {
        public List<EventFaqItemDto> Items { get; set; }
    }

    public class EventFaqItemDto
    {
        public string Question { get; set; }
        public string Answer { get; set; }
        public string AnswerCleaned { get; set; }
    }

    public class EventExhibitorsDto
    {
        public string ExhibitHallInfo { get; set; }
        public List<EventOrganizationDto> Organizations { get; set; }
    }

    public class EventOrganizationDto
    {
        public int OrganizationId { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// A list, so one organization can hold several booths.
        /// </summary>
        public List<string> Booths { get; set; }
    }

    public class EventSpeakersDto
    {
        public List<EventSpeakerItemDto> Speakers { get; set; }
    }

    public class EventSpeakerItemDto
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
    }

    public class EventPricingDto
    {
        /// <summary>
        /// In-person and virtual prices are kept in separate lists of pricing schedules.
        /// </summary>
        public List<EventPricingSchedule> InPersonPricings { get; set; }
        public List<EventPricingSchedule> VirtualPricings { get; set; }
    }

    /// <summary>
    /// One pricing period and the products sold in it.
    /// </summary>
    public class EventPricingSchedule
    {
        public string Name { get; set; }
        /// <summary>
        /// Nullable, so a period can lack a start or an end.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<EventSchedulePrice> Products { get; set; }
    }

    public class EventSchedulePrice
    {
        /// <summary>
        /// decimal keeps amounts free of the binary rounding that double would add.
        /// </summary>
        public decimal Amount { get; set; }
        public string ProductName { get; set; }
    }

    public class EventScheduleDto
    {
        public List<EventScheduleItemDto> Schedule { get; set; }
    }

    public class EventScheduleItemDto
    {
        public string Name { get; set; }
        public bool IsInPerson { get; set; }
        public bool IsVirtual { get; set; }
        /// <summary>
        /// Not nullable, unlike the pricing dates, so an absent value reads as DateTime.MinValue.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public List<EventSessionItemDto> Sessions { get; set; }
    }

    public class EventSessionItemDto
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public bool IsInPerson { get; set; }
        public bool IsVirtual { get; set; }
        public bool IsRepeat { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Same shape as the entries of EventSpeakersDto.Speakers.
        /// </summary>
        public List<EventSpeakerItemDto> Speakers { get; set; }
        public List<string> Classifications { get; set; }
    }
}
