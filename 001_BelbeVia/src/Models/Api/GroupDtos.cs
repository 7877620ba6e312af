/*
 * Data shapes for groups: a group list item, a details form that inherits it and adds description,
 * visibility and privacy, the status returned by a join, discussion items, the body for creating a
 * discussion and a member entry. UserGroupStatus, from BelbeVia.Enums, is the type of both
 * GroupDto.Status and the join response, so the two hold values of the same kind. Discussions
 * reuse the story building blocks: StatsDto, AuthorDto, TagDto and StoryImageDto.
 */
using System;
using System.Collections.Generic;
using BelbeVia.Enums;

namespace BelbeVia.Models.Api
{
    public class GroupDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FeaturePhoto { get; set; }
        public bool NotificationsEnabled { get; set; }
        public UserGroupStatus Status { get; set; }
        public int DiscussionCount { get; set; }
        public int MemberCount { get; set; }
        public int PostCount { get; set; }
        public List<TagDto> Tags { get; set; }
        public bool DiscussionsEnabled { get; set; }
    }

    public class GroupDetailsDto : GroupDto
    {
        public string Description { get; set; }
        public bool DisplayDescriptionToNonMembers { get; set; }
        /// <summary>
        /// A plain string here, not an enum like Status.
        /// </summary>
        public string PrivacyLevel { get; set; }
    }

    public class JoinGroupResponseDto
    {
        public UserGroupStatus Status { get; set; }
    }

    public class DiscussionDto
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
        public List<string> PhotoGallery { get; set; }
        /// <summary>
        /// Same StatsDto type as StoryDto.StatsModel.
        /// </summary>
        public StatsDto StatsModel { get; set; }
        public List<AuthorDto> Authors { get; set; }
        public List<TagDto> Tags { get; set; }
    }

    public class CreateDiscussionDto
    {
        public string Message { get; set; }
        /// <summary>
        /// Images go inline as StoryImageDto, as when creating a story, but this body has no title,
        /// tags or challenge.
        /// </summary>
        public StoryImageDto CoverPhoto { get; set; }
        public List<StoryImageDto> PhotoGallery { get; set; }
    }

    public class MemberDto
    {
        public int UserId { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserEmail { get; set; }
        public string UserPrefix { get; set; }
        public string UserShortName { get; set; }
        public string UserProfilePic { get; set; }
        public string UserFacebookId { get; set; }
        public string UserCommunityAlias { get; set; }
        public string UserCommunityAvatarUrl { get; set; }
        public string CommunityAvatarUrl { get; set; }
        public bool IsUserAnonymous { get; set; }
        public string MembershipName { get; set; }
        public string TitleAtOrganization { get; set; }
        public string DisplayImage { get; set; }
    }
}
