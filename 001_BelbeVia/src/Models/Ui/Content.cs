/*
 * Bindable article summary with author, stats and tags. ContentDetails extends it with body,
 * video, download, availability and linked Challenge data. Only IsLiked raises change
 * notifications.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Content : BindableBase
    {
        bool _isLiked;
        public int Id { get; set; }
        public string Title { get; set; }

        public string Excerpt { get; set; }
        public string ExcerptCleaned { get; set; }
        public DateTime DatePosted { get; set; }
        public string FeaturePhoto { get; set; }

        public Stats StatsModel { get; set; }
        public Author Author { get; set; }

        public List<Interest> Tags { get; set; }

        public string DateText
        {
            get
            {
                // Compares the posted day with the current UTC day. Other days use
                // ToShortDateString, whose layout follows the current culture.
                return (DatePosted.Date == DateTime.UtcNow.Date) ? "Today" : DatePosted.ToShortDateString();
            }
        }

        public bool IsToday
        {
            get
            {
                // Same day test as DateText, exposed as a flag for bindings.
                return DatePosted.Date == DateTime.UtcNow.Date;
            }
        }
        public bool IsLiked
        {
            get { return _isLiked; }
            set { SetProperty(ref _isLiked, value); }
        }
    }

    public class ContentDetails : Content
    {
        public string Article { get; set; }
        public string VideoUrl { get; set; }
        public string VideoStreamingUrl { get; set; }
        public string ContentType { get; set; }
        public string Download { get; set; }
        public DateTime? DateAvailable { get; set; }
        public Challenge Challenge { get; set; }
    }
}
