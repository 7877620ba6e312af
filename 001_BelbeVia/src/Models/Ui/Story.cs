using System;
using System.Collections.Generic;
using System.Linq;
using BelbeVia.Enums;
using BelbeVia.Extensions;
using Prism.Mvvm;
using Xamarin.Forms;

namespace BelbeVia.Models.Ui
{
    public class Story : BindableBase
    {
        bool _isLiked;
        public int Id { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }

        public string Excerpt { get; set; }
        public string ExcerptCleaned { get; set; }
        public DateTime DatePosted { get; set; }
        public string FeaturePhoto { get; set; }

        public Stats StatsModel { get; set; }
        public Author Author { get; set; }

        public List<Interest> Tags { get; set; }

        public bool HasExcerptCleaned => !string.IsNullOrEmpty(ExcerptCleaned);
        public bool HasTags => Tags?.Any() ?? false;

        /// <summary>
        /// "Today" when the posted day equals today's UTC day, otherwise the short date, as for
        /// content cards.
        /// </summary>
        public string InfoText
        {
            get
            {
                return (DatePosted.Date == DateTime.UtcNow.Date) ? "Today" : DatePosted.ToShortDateString();
            }
        }

        /// <summary>
        /// Card colour picked from the id; it reads the app's storyColor resources.
        /// </summary>
        public Color StoryColor => Id.ToStoryColor();

        public bool IsLiked
        {
            get { return _isLiked; }
            set { SetProperty(ref _isLiked, value); }
        }
    }

    /// <summary>
    /// Full story, adding the text, gallery, video and any challenge it answers to the list item.
    /// </summary>
    public class StoryDetails : Story
    {
        public string Description { get; set; }
        public List<string> PhotoGallery { get; set; }
        public Challenge Challenge { get; set; }
        public string VideoUrl { get; set; }
        public StoryTypeEnum Type { get; set; }
        public int AuthorUserId { get; set; }
    }
}
