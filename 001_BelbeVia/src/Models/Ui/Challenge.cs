/*
 * Bindable model of a challenge. Its descriptive data (title, media, tags, dates, badge) are plain
 * auto-properties. The user's flags, the description texts and the completed and accepted counts
 * are backed by fields and set through Prism's SetProperty, so a bound view refreshes when they
 * change. InfoText builds a short due label from DateDue.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Challenge : BindableBase
    {
        bool _completedByUser;
        bool _acceptedByUser;
        string _description;
        string _descriptionCleaned;
        int _completed;
        int _accepted;
        bool _skippedByUser;

        public int Id { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }

        public string Video { get; set; }
        public string VideoStreamingUrl { get; set; }

        public List<Interest> Tags { get; set; }
        public DateTime DatePosted { get; set; }

        public DateTime? DateDue { get; set; }
        /// <summary>
        /// Empty without a due date, "Today" when the due date's calendar day equals the current
        /// UTC day. Otherwise it gives the month abbreviation and a two-digit day in the current
        /// culture, so day 5 of March reads "Mar 05" under en-US. DateDue is compared as stored,
        /// with no conversion to UTC.
        /// </summary>
        public string InfoText
        {
            get
            {
                if (DateDue == null)
                    return "";
                return (DateDue.Value.Date == DateTime.UtcNow.Date) ?
                    "Today" :
                    DateDue.Value.ToString("MMM dd");
            }
        }

        public bool Featured { get; set; }
        public bool BadgeVisible { get; set; }
        public string BadgeText { get; set; }

        public bool IsPersonalChallenge { get; set; }

        /// <summary>
        /// Like the other field-backed properties below, SetProperty assigns the value and raises
        /// PropertyChanged only when it differs from the stored one.
        /// </summary>
        public bool CompletedByUser
        {
            get { return _completedByUser; }
            set { SetProperty(ref _completedByUser, value); }
        }

        public bool AcceptedByUser {
            get { return _acceptedByUser; }
            set { SetProperty(ref _acceptedByUser, value); }
        }
       
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }


        public string DescriptionCleaned
        {
            get { return _descriptionCleaned; }
            set { SetProperty(ref _descriptionCleaned, value); }
        }

        /// <summary>
        /// Completed and Accepted are integer counts, separate from the per-user CompletedByUser
        /// and AcceptedByUser flags.
        /// </summary>
        public int Completed
        {
            get { return _completed; }
            set { SetProperty(ref _completed, value); }
        }

        public int Accepted
        {
            get { return _accepted; }
            set { SetProperty(ref _accepted, value); }
        }

        public bool SkippedByUser
        {
            get { return _skippedByUser; }
            set { SetProperty(ref _skippedByUser, value); }
        }
    }
}
