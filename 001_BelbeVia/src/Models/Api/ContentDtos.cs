/*
 * Data shapes for content items and challenges, plus the body for creating a challenge.
 * ContentDetailsDto extends the list item ContentDto with the article, media links and tags, and
 * can carry a ChallengeDto.
 */
using System;
using System.Collections.Generic;

namespace BelbeVia.Models.Api
{
    public class ContentDto
    {
        public int Id { get; set; }
        /// <summary>
        /// Authors is a list, so one item may name several authors.
        /// </summary>
        public List<AuthorDto> Authors { get; set; }
        public DateTime DatePosted { get; set; }
        public string Excerpt { get; set; }
        public string ExcerptCleaned { get; set; }
        public string FeaturePhoto { get; set; }
        public string Title { get; set; }
        public bool Liked { get; set; }
        public StatsDto StatsModel { get; set; }
    }

    public class ContentDetailsDto : ContentDto
    {
        public string Article { get; set; }
        /// <summary>
        /// DateAvailable and DateDue are nullable, so a missing value reads as null; DatePosted is
        /// not, and an absent value leaves DateTime.MinValue.
        /// </summary>
        public DateTime? DateAvailable { get; set; }
        public string ContentType { get; set; }
        public string VideoUrl { get; set; }
        public string VideoStreamingUrl { get; set; }
        public string Download { get; set; }
        public List<TagDto> Tags { get; set; }
        public ChallengeDto Challenge { get; set; }
    }

    public class ChallengeDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DescriptionCleaned { get; set; }
        public string Photo { get; set; }
        public string Video { get; set; }
        public string VideoStreamingUrl { get; set; }
        public List<TagDto> Tags { get; set; }
        /// <summary>
        /// Accepted and Completed are counts, kept apart from the three per-user flags below, which
        /// are independent booleans rather than one status value.
        /// </summary>
        public int Accepted { get; set; }
        public int Completed { get; set; }
        public bool AcceptedByUser { get; set; }
        public bool CompletedByUser { get; set; }
        public bool SkippedByUser { get; set; }
        public DateTime? DateDue { get; set; }
        public DateTime DatePosted { get; set; }
        public bool IsPersonal { get; set; }
        public bool Featured { get; set; }
    }

    public class CreateChallengeDto
    {
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Photo is a string and tags go as plain ids, not TagDto objects.
        /// </summary>
        public string Photo { get; set; }
        public List<int> TagIds { get; set; }
    }
}
