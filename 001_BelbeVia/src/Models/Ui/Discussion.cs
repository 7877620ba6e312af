/*
 * Plain data holder for a discussion with its author, stats, tags and an optional photo gallery.
 * The computed flags let a view hide sections without doing its own null checks.
 */
using System;
using System.Collections.Generic;

namespace BelbeVia.Models.Ui
{
    public class Discussion
    {
        public int Id { get; set; }
        public string Title { get; set; }

        public string Excerpt { get; set; }
        public string ExcerptCleaned { get; set; }
        public DateTime DatePosted { get; set; }
        public string FeaturePhoto { get; set; }
        public bool Liked { get; set; }
        public bool NotificationsDisabled { get; set; }


        public string Description { get; set; }
        public bool CanDelete { get; set; }
        public DiscussionGalleryImage[] PhotoGallery { get; set; }

        public List<Interest> Tags { get; set; }

        public Author Author { get; set; }
        public Stats Stats { get; set; }

        public int PhotoGalleryCount
        {
            // A null gallery counts as zero images.
            get { return PhotoGallery?.Length ?? 0; }
        }

        public bool HasDescription
        {
            get { return !string.IsNullOrEmpty(Description); }
        }

        public bool HasPhotoGallery
        {
            // False for both a null and an empty gallery array.
            get { return PhotoGallery != null && PhotoGallery.Length > 0; }
        }

        public bool HasComments
        {
            // False when Stats is null or its comment count is not above zero.
            get { return Stats != null && Stats.Comments > 0; }
        }
    }
}
