// Stands in for the app's backend: the records it keeps (the seed catalogue from seed.json plus what users change in memory).
namespace BelbeVia.Api;

public sealed class SeedData
{
    public List<User> Users { get; set; } = new();
    public List<TagGroup> TagGroups { get; set; } = new();
    public List<int> OrganizationTagGroupIds { get; set; } = new();
    public List<Membership> Memberships { get; set; } = new();
    public List<Setting> NotificationSettings { get; set; } = new();
    public List<Organization> Organizations { get; set; } = new();
    public List<ContentItem> Contents { get; set; } = new();
    public List<Challenge> Challenges { get; set; } = new();
    public List<Story> Stories { get; set; } = new();
    public List<EventItem> Events { get; set; } = new();
    public List<Group> Groups { get; set; } = new();
    public List<Discussion> Discussions { get; set; } = new();
    public List<CommentItem> Comments { get; set; } = new();
    /// <summary>Files served at media/seed/{name} (name → base64), e.g. a content item's download.</summary>
    public Dictionary<string, string> Files { get; set; } = new();
}

public sealed class User
{
    public int Id { get; set; }
    public string? Email { get; set; }
    public string? UserName { get; set; }
    public string Password { get; set; } = "";
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? Alias { get; set; }
    public string? Image { get; set; }
    public string? Prefix { get; set; }
    public string? TitleAtOrganization { get; set; }
    public string? MembershipName { get; set; }
    public List<int> TagIds { get; set; } = new();
    public string? FacebookId { get; set; }
    public string? AppleId { get; set; }
    public bool OptedOutOfNotifications { get; set; }
    public bool OptedOutOfPushNotifications { get; set; }
    public List<Setting>? Settings { get; set; }
    public string DisplayName => string.IsNullOrWhiteSpace(Alias) ? $"{FirstName} {LastName}".Trim() : Alias!;
}

public sealed class Setting
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? Type { get; set; }
    public bool PushEnabled { get; set; }
    public bool EmailEnabled { get; set; }
}

public sealed class TagGroup
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public List<Tag> Tags { get; set; } = new();
    public bool ForContentSearch { get; set; }
    public bool ForStorySearch { get; set; }
    public bool ForUserProfile { get; set; }
    public bool ForGroupSearch { get; set; }
}

public sealed class Tag
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public List<Tag> SubTags { get; set; } = new();
}

public sealed class Membership
{
    public int Id { get; set; }
    public string? Name { get; set; }
}

public sealed class Address
{
    public string? City { get; set; }
    public string? State { get; set; }
    public string? AddressLine1 { get; set; }
    public string? AddressLine2 { get; set; }
    public string? Country { get; set; }
    public string? Location { get; set; }
    public string? Zip { get; set; }
}

public sealed class Author
{
    public string? DisplayName { get; set; }
    public string? Image { get; set; }
}

public sealed class Organization
{
    public int Id { get; set; }
    public string? GUID { get; set; }
    public string? Name { get; set; }
    public string? Abbr { get; set; }
    public string? Tagline { get; set; }
    public string? Bio { get; set; }
    public string? Blog { get; set; }
    public string? Website { get; set; }
    public string? Email { get; set; }
    public string? Phone { get; set; }
    public string? PhoneCountryCode { get; set; }
    public string? ContactEmail { get; set; }
    public string? ContactFirstName { get; set; }
    public string? ContactLastName { get; set; }
    public string? ContactPhone { get; set; }
    public string? FeaturePhoto { get; set; }
    public List<string> GalleryUrls { get; set; } = new();
    public string? WelcomeVideo { get; set; }
    public string? WelcomeVideoEmbedURL { get; set; }
    public string? Facebook { get; set; }
    public string? Instagram { get; set; }
    public string? LinkedIn { get; set; }
    public string? Twitter { get; set; }
    public string? YouTube { get; set; }
    public string? Vimeo { get; set; }
    public string? Pinterest { get; set; }
    public string? TikTok { get; set; }
    public string? GooglePlus { get; set; }
    public DateTime DatePosted { get; set; }
    public List<int> TagIds { get; set; } = new();
    public List<int> MembershipIds { get; set; } = new();
    public Address? Address { get; set; }
    public HashSet<int> LikedBy { get; set; } = new();
}

public sealed class ContentItem
{
    public int Id { get; set; }
    public string? Title { get; set; }
    public string? Excerpt { get; set; }
    public string? Article { get; set; }
    public string? ContentType { get; set; }
    public string? FeaturePhoto { get; set; }
    public string? VideoUrl { get; set; }
    public string? VideoStreamingUrl { get; set; }
    public string? Download { get; set; }
    public DateTime DatePosted { get; set; }
    public DateTime? DateAvailable { get; set; }
    public List<int> TagIds { get; set; } = new();
    public int? ChallengeId { get; set; }
    public Author? Author { get; set; }
    public HashSet<int> LikedBy { get; set; } = new();
    public int Views { get; set; }
}

public sealed class Challenge
{
    public int Id { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? Photo { get; set; }
    public string? Video { get; set; }
    public string? VideoStreamingUrl { get; set; }
    public List<int> TagIds { get; set; } = new();
    public DateTime DatePosted { get; set; }
    public DateTime? DateDue { get; set; }
    public bool Featured { get; set; }
    /// <summary>Set for a personal challenge: only its owner sees it.</summary>
    public int? OwnerUserId { get; set; }
    public HashSet<int> AcceptedBy { get; set; } = new();
    public HashSet<int> CompletedBy { get; set; } = new();
    public HashSet<int> SkippedBy { get; set; } = new();
    public int Views { get; set; }
}

public sealed class Story
{
    public int Id { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? FeaturePhoto { get; set; }
    public List<string> PhotoGallery { get; set; } = new();
    public List<int> TagIds { get; set; } = new();
    public int? ChallengeId { get; set; }
    public int AuthorUserId { get; set; }
    public DateTime DatePosted { get; set; }
    /// <summary>"Published" is listed for everyone; "Pending" (in review) and "Draft" only for the author.</summary>
    public string Status { get; set; } = "Published";
    public string? VideoStreamingUrl { get; set; }
    public string? CloudflareVideoUid { get; set; }
    public HashSet<int> LikedBy { get; set; } = new();
    public int Views { get; set; }
}

public sealed class EventItem
{
    public int Id { get; set; }
    public string? Title { get; set; }
    public string? Slug { get; set; }
    public string? FeaturePhoto { get; set; }
    public string? Location { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public bool IsPhysical { get; set; }
    public bool IsVirtual { get; set; }
    public DateTime? VirtualSpaceOpenDateUtc { get; set; }
    public DateTime? VirtualSpaceCloseDateUtc { get; set; }
    public bool CanRegisterAttendees { get; set; }
    public bool Featured { get; set; }
    public List<int> TagIds { get; set; } = new();
    public List<int> OrganizationIds { get; set; } = new();
    public int RegistrationCount { get; set; }
    public HashSet<int> RegisteredUserIds { get; set; } = new();
    public string? Overview { get; set; }
    public List<Sponsor> Sponsors { get; set; } = new();
    public List<FaqItem> Faq { get; set; } = new();
    public List<PricingSchedule>? InPersonPricings { get; set; }
    public List<PricingSchedule>? VirtualPricings { get; set; }
    public List<ScheduleItem> Schedule { get; set; } = new();
    public List<Speaker> Speakers { get; set; } = new();
    public string? ExhibitHallInfo { get; set; }
    public List<Exhibitor> Exhibitors { get; set; } = new();
}

public sealed class Sponsor
{
    public string? ImageUrl { get; set; }
    public int? OrganizationId { get; set; }
}

public sealed class FaqItem
{
    public string? Question { get; set; }
    public string? Answer { get; set; }
}

public sealed class PricingSchedule
{
    public string? Name { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public List<Product> Products { get; set; } = new();
}

public sealed class Product
{
    public decimal Amount { get; set; }
    public string? ProductName { get; set; }
}

public sealed class ScheduleItem
{
    public string? Name { get; set; }
    public bool IsInPerson { get; set; }
    public bool IsVirtual { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public List<Session> Sessions { get; set; } = new();
}

public sealed class Session
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? Location { get; set; }
    public bool IsInPerson { get; set; }
    public bool IsVirtual { get; set; }
    public bool IsRepeat { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public List<Speaker> Speakers { get; set; } = new();
    public List<string> Classifications { get; set; } = new();
}

public sealed class Speaker
{
    public string? Name { get; set; }
    public string? ImageUrl { get; set; }
}

public sealed class Exhibitor
{
    public int OrganizationId { get; set; }
    public List<string> Booths { get; set; } = new();
}

public sealed class Group
{
    public int Id { get; set; }
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? FeaturePhoto { get; set; }
    /// <summary>"Public" groups let people join at once; "Private" ones put them on WaitingApproval.</summary>
    public string PrivacyLevel { get; set; } = "Public";
    public bool DisplayDescriptionToNonMembers { get; set; } = true;
    public bool DiscussionsEnabled { get; set; } = true;
    public DateTime DatePosted { get; set; }
    public List<int> TagIds { get; set; } = new();
    public List<int> OrganizationIds { get; set; } = new();
    /// <summary>User id to UserGroupStatus (1 WaitingApproval, 2 Approved, 3 Declined, 4 Removed).</summary>
    public Dictionary<int, int> Members { get; set; } = new();
    public HashSet<int> MutedBy { get; set; } = new();
    public HashSet<int> LikedBy { get; set; } = new();
    public int Views { get; set; }
}

public sealed class Discussion
{
    public int Id { get; set; }
    public int GroupId { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    public string? FeaturePhoto { get; set; }
    public List<string> PhotoGallery { get; set; } = new();
    public int AuthorUserId { get; set; }
    public DateTime DatePosted { get; set; }
    public List<int> TagIds { get; set; } = new();
    public HashSet<int> LikedBy { get; set; } = new();
    public HashSet<int> MutedBy { get; set; } = new();
    public int Views { get; set; }
}

public sealed class CommentItem
{
    public int Id { get; set; }
    /// <summary>"content", "story" or "discussion".</summary>
    public string Kind { get; set; } = "";
    public int TargetId { get; set; }
    public int? ParentId { get; set; }
    public int UserId { get; set; }
    public string? Message { get; set; }
    public DateTime DateCreated { get; set; }
}
