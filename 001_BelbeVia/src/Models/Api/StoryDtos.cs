/*
 * Data shapes for stories: a list item, a details form that inherits it and adds text, gallery,
 * challenge, video address and author id, and the body for creating a story. In that body, images
 * travel inline as StoryImageDto and tags go as ids.
 */
using System;
using System.Collections.Generic;

namespace BelbeVia.Models.Api
{
    public class StoryDto
    {
        public int Id { get; set; }
        public List<AuthorDto> Authors { get; set; }
        public DateTime DatePosted { get; set; }
        public string Excerpt { get; set; }
        public string ExcerptCleaned { get; set; }
        public string FeaturePhoto { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public List<TagDto> Tags { get; set; }
        public bool Liked { get; set; }
        public StatsDto StatsModel { get; set; }
    }

    public class StoryDetailsDto : StoryDto
    {
        public string Description { get; set; }
        public List<string> PhotoGallery { get; set; }
        public ChallengeDto Challenge { get; set; }
        public string VideoStreamingUrl { get; set; }
        public int AuthorUserId { get; set; }
    }

    /// <summary>
    /// An image sent inline: the file as base64 text and its name.
    /// </summary>
    public class StoryImageDto
    {
        public string File { get; set; }
        public string FileName { get; set; }
    }

    public class CreateStoryDto
    {
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Ids only, unlike StoryDto.Tags, which holds full TagDto objects.
        /// </summary>
        public List<int> TagIds { get; set; }
        public bool PublishStory { get; set; }
        /// <summary>
        /// Nullable, so null means the story is tied to no challenge.
        /// </summary>
        public int? ChallengeId { get; set; }
        public StoryImageDto CoverPhoto { get; set; }
        public List<StoryImageDto> PhotoGallery { get; set; }
        public string CloudflareVideoUid { get; set; }
    }
}
