/*
 * Converts the API's transfer objects into the app's UI models through overloaded Map extension
 * methods, one per source type, with the overload chosen by the compile-time type of the receiver.
 * Composite mappings call the smaller ones for nested data: a content item pulls in its author,
 * stats, tags and challenge through their own Map calls, and each paged response maps every entry
 * of Results with the single-item overload. No state is kept between calls. Null input is handled
 * per method: most single-object maps return null, the tag list maps return an empty list, and
 * several wrapper maps need a non-null argument.
 */
using BelbeVia.Enums;
using BelbeVia.Models.Api;
using BelbeVia.Models.Ui;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelbeVia.Helpers
{
    /// <summary>
    /// Every member is a static extension method, so a Map overload can be called on a null
    /// receiver, such as dto.Authors.FirstOrDefault().Map() with no authors. It then returns
    /// through its own null guard instead of throwing.
    /// </summary>
    public static class Mapper
    {
        /// <summary>
        /// Maps tag groups to interest groups. The four For… flags are copied unchanged, and each
        /// group's tags become interests with one level of sub-interests.
        /// </summary>
        public static List<InterestGroup> Map(this List<TagGroupDto> dtos)
        {
            // A null list yields an empty list, so callers can enumerate the result without a null
            // check.
            if (dtos == null)
                return new List<Models.Ui.InterestGroup>();

            // Each group's Tags must be non-null because ConvertAll is called on it directly. A
            // tag whose SubTags is null gets null SubInterests rather than an empty list, and
            // sub-tags below the first level are not carried over.
            return dtos.Select(x => new Models.Ui.InterestGroup
            {
                Id = x.Id,
                Name = x.Name,
                Interests = x.Tags.ConvertAll(y => new Models.Ui.Interest
                {
                    Id = y.Id,
                    Name = y.Name,
                    SubInterests = y.SubTags?.Select(z => new Models.Ui.Interest
                    {
                        Id = z.Id,
                        Name = z.Name,
                    }).ToList()
                }),
                ForContentSearch = x.ForContentSearch,
                ForStorySearch = x.ForStorySearch,
                ForUserProfile = x.ForUserProfile,
                ForGroupSearch = x.ForGroupSearch
            }).ToList();
        }

        /// <summary>
        /// Copies the paging fields and maps each result through Map(ContentDto). Both the response
        /// and its Results are dereferenced directly, so both must be non-null. A null entry in
        /// Results maps to a null Content.
        /// </summary>
        public static ListResponse<Content> Map(this ListResponseDto<ContentDto> dto)
        {
            return new ListResponse<Content>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// Builds a list card for one content item. Author and StatsModel go through their own Map
        /// overloads, so a missing stats object gives a null StatsModel.
        /// </summary>
        public static Content Map(this ContentDto dto)
        {
            if (dto == null)
                return null;

            // Authors must be non-null, but an empty list is fine: FirstOrDefault gives null, and
            // Map(AuthorDto) returns null for it, leaving Author null. A blank FeaturePhoto is
            // replaced by one of three bundled backgrounds picked from the Id.
            return new Content
            {
                Id = dto.Id,
                Author = dto.Authors.FirstOrDefault().Map(),
                DatePosted = dto.DatePosted,
                Excerpt = dto.Excerpt,
                ExcerptCleaned = dto.ExcerptCleaned,
                FeaturePhoto = MapContentImage(dto.FeaturePhoto, dto.Id),
                Title = dto.Title,
                IsLiked = dto.Liked,
                StatsModel = dto.StatsModel.Map(),
            };
        }

        /// <summary>
        /// Carries the same fields as the content card plus the article body, content type, media
        /// URLs, download, tags and challenge.
        /// </summary>
        public static ContentDetails Map(this ContentDetailsDto dto)
        {
            if (dto == null)
                return null;

            // Here Authors may be null, because the ?. short-circuits the whole
            // FirstOrDefault().Map() chain and Author comes out null, just as with an empty list.
            // Tags always ends up as a list, empty when the DTO has none. Challenge and StatsModel
            // become null when absent.
            return new ContentDetails()
            {
                Id = dto.Id,
                Author = dto.Authors?.FirstOrDefault().Map(),
                DatePosted = dto.DatePosted,
                Excerpt = dto.Excerpt,
                ExcerptCleaned = dto.ExcerptCleaned,
                FeaturePhoto = MapContentImage(dto.FeaturePhoto, dto.Id),
                Title = dto.Title,
                Article = dto.Article,
                IsLiked = dto.Liked,
                DateAvailable = dto.DateAvailable,
                ContentType = dto.ContentType,
                VideoUrl = dto.VideoUrl,
                VideoStreamingUrl = dto.VideoStreamingUrl,
                Download = dto.Download,
                Tags = dto.Tags.Map(),
                StatsModel = dto.StatsModel.Map(),
                Challenge = dto.Challenge.Map()
            };
        }

        /// <summary>
        /// Returns the given photo when it has text. Otherwise it returns a placeholder background
        /// chosen by id modulo 3; for example, id 7 gives 7 % 3 = 1 and "content_bg2.png", and id 9
        /// gives 0 and "content_bg1.png". Both content mappings call it as a plain static method.
        /// </summary>
        public static string MapContentImage(this string featurePhoto, int id)
        {
            // Null and empty strings are treated alike and both get a placeholder.
            if (string.IsNullOrEmpty(featurePhoto))
                switch (id % 3)
                {
                    case 0:
                        return "content_bg1.png";
                    case 1:
                        return "content_bg2.png";
                    case 2:
                        return "content_bg3.png";
                    // In C# the remainder keeps the dividend's sign, so a negative id such as -4
                    // gives -1 and reaches this branch, which falls back to the first background.
                    default:
                        return "content_bg1.png";
                }

            // Any non-empty value passes through untouched, including a whitespace-only string.
            return featurePhoto;
        }

        /// <summary>
        /// Copies the four counters directly. Null in gives null out, which the content and
        /// discussion mappings pass along as a null stats property.
        /// </summary>
        public static Stats Map(this StatsDto dto)
        {
            if (dto == null)
                return null;

            return new Stats
            {
                ChallengesAccepted = dto.ChallengesAccepted,
                Comments = dto.Comments,
                Likes = dto.Likes,
                Views = dto.Views,
            };
        }

        /// <summary>
        /// Unlike the other paged overloads, this one turns a null response into a default
        /// ListResponse instead of throwing. When the response is present, its Results must still
        /// be non-null.
        /// </summary>
        public static ListResponse<Comment> Map(this ListResponseDto<CommentDto> dtos)
        {
            if (dtos == null)
                return new ListResponse<Comment>();

            return new ListResponse<Comment>
            {
                Page = dtos.Page,
                PageSize = dtos.PageSize,
                Total = dtos.Total,
                Results = dtos.Results.Select(x => x.Map()).ToList()
            };
        }

        /// <summary>
        /// Replies are mapped recursively with this same overload, so nested replies are converted
        /// to whatever depth the DTO holds.
        /// </summary>
        public static Comment Map(this CommentDto dto)
        {
            if (dto == null)
                return null;

            // Replies is always an ObservableCollection, empty when CommentReplies is null.
            // HasReplies compares the nullable result of ?.Any() with true, so it is false both
            // for a null list and for an empty one. PostedBy goes through Map(AuthorDto) and may
            // be null.
            return new Comment
            {
                Id = dto.Id,
                DateCreated = dto.DateCreated,
                Message = dto.Message,
                PostedBy = dto.PostedBy.Map(),
                Replies = new System.Collections.ObjectModel.ObservableCollection<Comment>(dto.CommentReplies?.Select(x => x.Map()) ?? new List<Comment>()),
                HasReplies = dto.CommentReplies?.Any() == true
            };
        }

        /// <summary>
        /// Keeps only the display name and image of the author.
        /// </summary>
        public static Author Map(this AuthorDto dto)
        {
            if (dto == null)
                return null;

            return new Author
            {
                DisplayName = dto.DisplayName,
                Image = dto.Image
            };
        }

        /// <summary>
        /// Maps tags to interests. A null list gives an empty list, and each tag's SubTags becomes
        /// SubInterests one level deep, or null when SubTags is null. The other mappings call this
        /// for their Tags or Interests, so those properties get an empty list rather than null when
        /// the DTO has none.
        /// </summary>
        public static List<Interest> Map(this List<TagDto> dtos)
        {
            if (dtos == null)
                return new List<Models.Ui.Interest>();

            return dtos.Select(x => new Models.Ui.Interest
            {
                Id = x.Id,
                Name = x.Name,
                SubInterests = x.SubTags?.Select(z => new Models.Ui.Interest
                {
                    Id = z.Id,
                    Name = z.Name,
                }).ToList()
            }).ToList();
        }

        /// <summary>
        /// Maps a paged response of stories. The response and its Results must be non-null, and
        /// each entry goes through Map(StoryDto).
        /// </summary>
        public static ListResponse<Story> Map(this ListResponseDto<StoryDto> dto)
        {
            return new ListResponse<Story>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// Builds a story card. FeaturePhoto is copied as-is, without the placeholder substitution
        /// used for content.
        /// </summary>
        public static Story Map(this StoryDto dto)
        {
            if (dto == null)
                return null;

            // StatsModel is built inline rather than through Map(StatsDto), so the DTO's
            // StatsModel must be non-null, as must Authors. Likes becomes 1 when the reported
            // count is 0 but Liked is true. For example, Likes 0 with Liked true shows 1, Likes 0
            // with Liked false stays 0, and Likes 5 stays 5 whatever Liked is.
            return new Story
            {
                Id = dto.Id,
                Author = dto.Authors.FirstOrDefault().Map(),
                DatePosted = dto.DatePosted,
                Excerpt = dto.Excerpt,
                ExcerptCleaned = dto.ExcerptCleaned,
                FeaturePhoto = dto.FeaturePhoto,
                Title = dto.Title,
                Status = dto.Status,
                Tags = dto.Tags.Map(),
                IsLiked = dto.Liked,
                StatsModel = new Stats
                {
                    Comments = dto.StatsModel.Comments,
                    ChallengesAccepted = dto.StatsModel.ChallengesAccepted,
                    Views = dto.StatsModel.Views,
                    Likes = (dto.StatsModel.Likes == 0 && dto.Liked ? 1 : dto.StatsModel.Likes)
                }
            };
        }

        /// <summary>
        /// Builds the story detail view with the same author, tag and like-count rules as the story
        /// card. It adds the description, photo gallery, challenge, story type and author user id.
        /// </summary>
        public static StoryDetails Map(this StoryDetailsDto dto)
        {
            if (dto == null)
                return null;

            // VideoUrl holds the streaming URL, and Type is derived from it: a null or empty
            // VideoStreamingUrl makes the story Text, and any other value makes it Video.
            // Challenge is null when the DTO has none.
            var result = new StoryDetails
            {
                Id = dto.Id,
                Author = dto.Authors.FirstOrDefault().Map(),
                DatePosted = dto.DatePosted,
                Excerpt = dto.Excerpt,
                FeaturePhoto = dto.FeaturePhoto,
                Status = dto.Status,
                Description = dto.Description,
                PhotoGallery = dto.PhotoGallery,
                IsLiked = dto.Liked,
                Title = dto.Title,
                Tags = dto.Tags.Map(),
                StatsModel = new Stats
                {
                    Comments = dto.StatsModel.Comments,
                    ChallengesAccepted = dto.StatsModel.ChallengesAccepted,
                    Views = dto.StatsModel.Views,
                    Likes = (dto.StatsModel.Likes == 0 && dto.Liked ? 1 : dto.StatsModel.Likes)
                },
                Challenge = dto.Challenge.Map(),
                VideoUrl = dto.VideoStreamingUrl,
                Type = string.IsNullOrEmpty(dto.VideoStreamingUrl) ? StoryTypeEnum.Text : StoryTypeEnum.Video,
                ExcerptCleaned = dto.ExcerptCleaned,
                AuthorUserId = dto.AuthorUserId
            };

            return result;
        }

        /// <summary>
        /// Maps a paged response of events. The response and its Results must be non-null.
        /// </summary>
        public static ListResponse<Event> Map(this ListResponseDto<EventDto> dto)
        {
            return new ListResponse<Event>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// Wraps a plain event list. Only Results is filled, so Page, PageSize and Total keep their
        /// defaults. The list itself must be non-null.
        /// </summary>
        public static ListResponse<Event> Map(this List<EventDto> dto)
        {
            return new ListResponse<Event>
            {
                Results = dto.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// Builds an event card. DisplayDate takes the DTO's short date text, and the virtual space
        /// open and close dates are copied unchanged. Tags become an empty list when absent.
        /// </summary>
        public static Event Map(this EventDto dto)
        {
            if (dto == null)
                return null;

            return new Event
            {
                Id = dto.Id,
                Title = dto.Title,
                FeaturePhoto = dto.FeaturePhoto,
                RegistrationCount = dto.RegistrationCount,
                Location = dto.Location,
                DisplayDate = dto.DisplayShortDates,
                Slug = dto.Slug,
                IsPhysical = dto.IsPhysical,
                IsVirtual = dto.IsVirtual,
                VirtualSpaceOpenDateUtc = dto.VirtualSpaceOpenDateUtc,
                VirtualSpaceCloseDateUtc = dto.VirtualSpaceCloseDateUtc,
                FeaturePhotoURL = dto.FeaturePhotoURL,
                Tags = dto.Tags.Map(),
                CanRegisterAttendees = dto.CanRegisterAttendees,
            };
        }

        /// <summary>
        /// Builds the event detail view: the card fields plus IsCurrentUserRegistered and the five
        /// Has… flags, all copied unchanged.
        /// </summary>
        public static EventDetails Map(this EventDetailsDto dto)
        {
            if (dto == null)
                return null;

            return new EventDetails
            {
                Id = dto.Id,
                Title = dto.Title,
                FeaturePhoto = dto.FeaturePhoto,
                RegistrationCount = dto.RegistrationCount,
                Location = dto.Location,
                DisplayDate = dto.DisplayShortDates,
                Slug = dto.Slug,
                IsPhysical = dto.IsPhysical,
                IsVirtual = dto.IsVirtual,
                FeaturePhotoURL = dto.FeaturePhotoURL,
                Tags = dto.Tags.Map(),
                VirtualSpaceOpenDateUtc = dto.VirtualSpaceOpenDateUtc,
                VirtualSpaceCloseDateUtc = dto.VirtualSpaceCloseDateUtc,
                IsCurrentUserRegistered = dto.IsCurrentUserRegistered,
                CanRegisterAttendees = dto.CanRegisterAttendees,
                HasSessions = dto.HasSessions,
                HasSpeakers = dto.HasSpeakers,
                HasExhibitors = dto.HasExhibitors,
                HasFaq = dto.HasFaq,
                HasPricing = dto.HasPricing,
            };
        }

        /// <summary>
        /// Items must be non-null. Each FAQ item maps through Map(EventFaqItemDto), and a null item
        /// stays null in the list.
        /// </summary>
        public static EventFAQModel Map(this EventFaqDto dto)
        {
            if (dto == null)
                return null;

            return new EventFAQModel
            {
                Items = dto.Items.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// Keeps the raw and the cleaned answer text side by side.
        /// </summary>
        public static EventFAQItem Map(this EventFaqItemDto dto)
        {
            if (dto == null)
                return null;

            return new EventFAQItem
            {
                Question = dto.Question,
                Answer = dto.Answer,
                AnswerCleaned = dto.AnswerCleaned,
            };
        }

        /// <summary>
        /// Sponsors must be non-null. Each sponsor maps through Map(EventSponsorDto), and the
        /// overview text is kept in both raw and cleaned form.
        /// </summary>
        public static EventOverviewModel Map(this EventOverviewDto dto)
        {
            if (dto == null)
                return null;

            return new EventOverviewModel
            {
                Overview = dto.Overview,
                OverviewCleaned = dto.OverviewCleaned,
                Sponsors = dto.Sponsors.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// Keeps only the image URL and the organization id, with the organization id stored as Id.
        /// </summary>
        public static EventSponsor Map(this EventSponsorDto dto)
        {
            if (dto == null)
                return null;

            return new EventSponsor
            {
                ImageUrl = dto.ImageUrl,
                Id = dto.OrganizationId,
            };
        }

        /// <summary>
        /// Organizations must be non-null and map one by one. Booths is passed through without
        /// conversion.
        /// </summary>
        public static EventExhibitorsModel Map(this EventExhibitorsDto dto)
        {
            if (dto == null)
                return null;

            return new EventExhibitorsModel
            {
                ExhibitHallInfo = dto.ExhibitHallInfo,
                Organizations = dto.Organizations.Select(x => x.Map()).ToList(),
            };
        }

        public static EventOrganization Map(this EventOrganizationDto dto)
        {
            if (dto == null)
                return null;

            return new EventOrganization
            {
                OrganizationId = dto.OrganizationId,
                Name = dto.Name,
                ImageUrl = dto.ImageUrl,
                Booths = dto.Booths,
            };
        }

        /// <summary>
        /// Speakers must be non-null. Each speaker keeps only a name and an image.
        /// </summary>
        public static EventSpeakersModel Map(this EventSpeakersDto dto)
        {
            if (dto == null)
                return null;

            return new EventSpeakersModel
            {
                Speakers = dto.Speakers.Select(x => x.Map()).ToList(),
            };
        }

        public static EventSpeaker Map(this EventSpeakerItemDto dto)
        {
            if (dto == null)
                return null;

            return new EventSpeaker
            {
                Name = dto.Name,
                ImageUrl = dto.ImageUrl,
            };
        }

        /// <summary>
        /// Both pricing lists use ?., so a missing list gives null rather than an empty list.
        /// Consumers must handle null for either one.
        /// </summary>
        public static EventPricingModel Map(this EventPricingDto dto)
        {
            if (dto == null)
                return null;


            return new EventPricingModel
            {
                InPersonPricings = dto.InPersonPricings?.Select(x => x.Map()).ToList(),
                VirtualPricings = dto.VirtualPricings?.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// The schedule's Name becomes Title. Prices is null when Products is null.
        /// </summary>
        public static EventPricingItem Map(this EventPricingSchedule dto)
        {
            if (dto == null)
                return null;

            return new EventPricingItem
            {
                Title = dto.Name,
                StartDate = dto.StartDate,
                EndDate = dto.EndDate,
                Prices = dto.Products?.Select(x => x.Map()).ToList(),
            };
        }

        public static Price Map(this EventSchedulePrice dto)
        {
            if (dto == null)
                return null;

            return new Price
            {
                Amount = dto.Amount,
                ProductName = dto.ProductName,
            };
        }

        /// <summary>
        /// Builds three views of Schedule, which must be non-null. ScheduleDates holds one start
        /// timestamp per item, duplicates included. PickerScheduledDates holds one entry per
        /// distinct calendar day, in order of first appearance, because GroupBy keeps source order.
        /// Schedules maps every item. For example, items starting at 09:00 and 14:00 on one day and
        /// 10:00 the next give three ScheduleDates and two picker dates.
        /// </summary>
        public static EventScheduleModel Map(this EventScheduleDto dto)
        {
            if (dto == null)
                return null;

            return new EventScheduleModel
            {
                ScheduleDates = dto.Schedule.Select(x => x.StartDate).ToList(),
                PickerScheduledDates =  dto.Schedule.GroupBy(x => x.StartDate.Date)
                        .Select(x => new EventScheduleDate { Date = x.First().StartDate.Date }).ToList(),
                Schedules = dto.Schedule.Select(x => x.Map()).ToList(),
            };
        }

        public static EventSchedule Map(this EventScheduleItemDto dto)
        {
            if (dto == null)
                return null;

            // Sessions and SessionsStore are filled by two separate Select/Map passes, so they
            // hold different EventSession objects with the same data, and changing an item in one
            // leaves the other untouched. When the DTO has no sessions, Sessions is empty but
            // SessionsStore is null. The start and end times are taken with TimeOfDay, which drops
            // the date part.
            return new EventSchedule
            {
                Name = dto.Name,
                IsInPerson = dto.IsInPerson,
                IsVirtual = dto.IsVirtual,
                StartDate = dto.StartDate,
                EndDate = dto.EndDate,
                ScheduleStartTime = dto.StartDate.TimeOfDay,
                ScheduleEndTime = dto.EndDate.TimeOfDay,
                Sessions = new System.Collections.ObjectModel.ObservableCollection<EventSession>(dto.Sessions?.Select(x => x.Map()) ?? new List<EventSession>()),
                SessionsStore = dto.Sessions?.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// Session speakers map through Map(EventSpeakerItemDto) and are null when the DTO list is
        /// null. Classifications is passed through unconverted.
        /// </summary>
        public static EventSession Map(this EventSessionItemDto dto)
        {
            if (dto == null)
                return null;

            return new EventSession
            {
                Name = dto.Name,
                Description = dto.Description,
                Location = dto.Location,
                IsInPerson = dto.IsInPerson,
                IsVirtual = dto.IsVirtual,
                IsRepeat = dto.IsRepeat,
                StartDate = dto.StartDate,
                EndDate = dto.EndDate,
                Speakers = dto.Speakers?.Select(x => x.Map()).ToList(),
                Classifications = dto.Classifications
            };
        }

        /// <summary>
        /// Maps a paged response of challenges. The response and its Results must be non-null.
        /// </summary>
        public static ListResponse<Challenge> Map(this ListResponseDto<ChallengeDto> dto)
        {
            return new ListResponse<Challenge>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// IsPersonalChallenge takes the DTO's IsPersonal. The acceptance, completion and skip
        /// flags are copied unchanged. Tags become an empty list when absent.
        /// </summary>
        public static Challenge Map(this ChallengeDto dto)
        {
            if (dto == null)
                return null;

            return new Challenge
            {
                Accepted = dto.Accepted,
                Completed = dto.Completed,
                CompletedByUser = dto.CompletedByUser,
                AcceptedByUser = dto.AcceptedByUser,
                SkippedByUser = dto.SkippedByUser,
                DateDue = dto.DateDue,
                DatePosted = dto.DatePosted,
                Description = dto.Description,
                DescriptionCleaned = dto.DescriptionCleaned,
                IsPersonalChallenge = dto.IsPersonal,
                Featured = dto.Featured,
                Id = dto.Id,
                Photo = dto.Photo,
                Tags = dto.Tags.Map(),
                Title = dto.Title,
                Video = dto.Video,
                VideoStreamingUrl = dto.VideoStreamingUrl,
            };
        }

        /// <summary>
        /// TagIds is assigned directly and does not go through the tag mappings.
        /// </summary>
        public static UserProfile Map(this UserProfileDto dto)
        {
            if (dto == null)
                return null;

            return new UserProfile
            {
                UserId = dto.UserId,
                FirstName = dto.FirstName,
                LastName = dto.LastName,
                Alias = dto.Alias,
                Image = dto.Image,
                TagIds = dto.TagIds,
                Email = dto.Email
            };
        }

        public static UserProfileStats Map(this UserProfileStatsDto dto)
        {
            if (dto == null)
                return null;

            return new UserProfileStats
            {
                ChallengesAccepted = dto.ChallengesAccepted,
                ChallengesCompleted = dto.ChallengesCompleted,
                StoriesShared = dto.StoriesShared,
            };
        }

        /// <summary>
        /// Settings go through the list overload below, so they stay null when the DTO has none.
        /// </summary>
        public static NotificationSettings Map(this NotificationSettingsDto dto)
        {
            if (dto == null)
                return null;

            return new NotificationSettings
            {
                OptedOutOfNotifications = dto.OptedOutOfNotifications,
                OptedOutOfPushNotifications = dto.OptedOutOfPushNotifications,
                Settings = dto.Settings.Map(),
            };
        }

        /// <summary>
        /// Unlike the tag list overload, a null settings list returns null rather than an empty
        /// list.
        /// </summary>
        public static List<Settings> Map(this List<SettingsDto> dto)
        {
            if (dto == null)
                return null;

            return dto.Select(x => new Settings
            {
             Description = x.Description,
             Name = x.Name,
             Type = x.Type,
             EmailEnabled = x.EmailEnabled,
             PushEnabled = x.PushEnabled,
            }).ToList();
        }

        /// <summary>
        /// Each entry goes through Map(OrganizationDto), the summary mapping, not the details one.
        /// The response and its Results must be non-null.
        /// </summary>
        public static ListResponse<Organization> Map(this ListResponseDto<OrganizationDto> dto)
        {
            return new ListResponse<Organization>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }

        public static OrganizationDetails Map(this OrganizationDetailsDto dto)
        {
            if (dto == null)
                return null;

            // Address is always a new object. When the DTO's Address is null, every address field
            // is null instead of the whole Address. Both LinkedInID and LinkedIn take the DTO's
            // LinkedIn value.
            return new OrganizationDetails
            {
                Abbr = dto.Abbr,
                Address = new Address
                {
                    City = dto.Address?.City,
                    State = dto.Address?.State,
                    AddressLine1 = dto.Address?.AddressLine1,
                    AddressLine2 = dto.Address?.AddressLine2,
                    Country = dto.Address?.Country,
                    Location = dto.Address?.Location,
                    Zip = dto.Address?.Zip,
                },
                Bio = dto.Bio,
                BioCleaned = dto.BioCleaned,
                Blog = dto.Blog,
                ContactEmail = dto.ContactEmail,
                ContactFirstName = dto.ContactFirstName,
                ContactLastName = dto.ContactLastName,
                ContactPhone = dto.ContactPhone,
                Email = dto.Email,
                Facebook = dto.Facebook,
                FeaturePhoto = dto.FeaturePhoto,
                GalleryUrls = dto.GalleryUrls,
                GooglePlus = dto.GooglePlus,
                GUID = dto.GUID,
                Id = dto.Id,
                Instagram = dto.Instagram,
                LinkedInID = dto.LinkedIn,
                LinkedIn = dto.LinkedIn,
                Name = dto.Name,
                Phone = dto.Phone,
                PhoneCountryCode = dto.PhoneCountryCode,
                Pinterest = dto.Pinterest,
                Tags = dto.Tags.Map(),
                Tagline = dto.Tagline,
                TikTok = dto.TikTok,
                Twitter = dto.Twitter,
                Vimeo = dto.Vimeo,
                Website = dto.Website,
                WelcomeVideo = dto.WelcomeVideo,
                WelcomeVideoEmbedURL = dto.WelcomeVideoEmbedURL,
                YouTube = dto.YouTube,
                Liked = dto.Liked,
            };
        }

        /// <summary>
        /// Builds the organization summary with the same address rule as the details mapping:
        /// Address is never null, only its fields may be.
        /// </summary>
        public static Organization Map(this OrganizationDto dto)
        {
            if (dto == null)
                return null;

            return new Organization
            {
                Id = dto.Id,
                FeaturePhoto = dto.FeaturePhoto,
                Name = dto.Name,
                Tags = dto.Tags.Map(),
                Address = new Address
                {
                    City = dto.Address?.City,
                    State = dto.Address?.State,
                    AddressLine1 = dto.Address?.AddressLine1,
                    AddressLine2 = dto.Address?.AddressLine2,
                    Country = dto.Address?.Country,
                    Location = dto.Address?.Location,
                    Zip = dto.Address?.Zip,
                },
            };
        }

        /// <summary>
        /// Wraps a plain membership list the same way as the event list overload. Only Results is
        /// set, and the list must be non-null.
        /// </summary>
        public static ListResponse<Membership> Map(this List<MembershipDto> dto)
        {
            return new ListResponse<Membership>
            {
                Results = dto.Select(x => x.Map()).ToList(),
            };
        }

        public static Membership Map(this MembershipDto dto)
        {
            if (dto == null)
                return null;

            return new Membership
            {
                Id = dto.Id,
                Name = dto.Name,
            };
        }

        /// <summary>
        /// Maps a paged response of groups. The response and its Results must be non-null.
        /// </summary>
        public static ListResponse<Group> Map(this ListResponseDto<GroupDto> dto)
        {
            return new ListResponse<Group>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }

        /// <summary>
        /// ImageSource comes from FeaturePhoto, and Interests from Tags, which is empty when the
        /// DTO has none. The count fields are copied unchanged.
        /// </summary>
        public static Group Map(this GroupDto dto)
        {
            if (dto == null)
                return null;

            return new Group
            {
                Id = dto.Id,
                Name = dto.Name,
                ImageSource = dto.FeaturePhoto,
                NotificationsEnabled = dto.NotificationsEnabled,
                Status = dto.Status,
                DiscussionsCount = dto.DiscussionCount,
                MembersCount = dto.MemberCount,
                PostsCount = dto.PostCount,
                Interests = dto.Tags.Map(),
                DiscussionsEnabled = dto.DiscussionsEnabled
            };
        }

        /// <summary>
        /// Maps a paged response of discussions. The response and its Results must be non-null.
        /// </summary>
        public static ListResponse<Discussion> Map(this ListResponseDto<DiscussionDto> dto)
        {
            return new ListResponse<Discussion>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }

        public static Discussion Map(this DiscussionDto dto)
        {
            if (dto == null)
                return null;

            // Each gallery URL is wrapped in a DiscussionGalleryImage that starts unselected, and
            // PhotoGallery is null when the DTO has no gallery. Stats may be null. Authors must be
            // non-null, but an empty list gives a null Author.
            return new Discussion
            {
                Id = dto.Id,
                Title = dto.Title,
                Excerpt = dto.Excerpt,
                ExcerptCleaned = dto.ExcerptCleaned,
                DatePosted = dto.DatePosted,
                FeaturePhoto = dto.FeaturePhoto,
                Liked = dto.Liked,
                NotificationsDisabled = dto.NotificationsDisabled,
                Description = dto.Description,
                CanDelete = dto.CanDelete,
                PhotoGallery = dto.PhotoGallery?.Select(x => new DiscussionGalleryImage
                {
                    Source = x,
                    IsSelected = false
                }).ToArray(),
                Stats = dto.StatsModel.Map(),
                Author = dto.Authors.FirstOrDefault().Map(),
                Tags = dto.Tags.Map(),
            };
        }

        public static GroupDetails Map(this GroupDetailsDto dto)
        {
            if (dto == null)
                return null;

            // Uses the group card fields plus the description, its visibility to non-members and
            // the privacy level.
            return new GroupDetails
            {
                Id = dto.Id,
                Name = dto.Name,
                ImageSource = dto.FeaturePhoto,
                Status = dto.Status,
                DiscussionsCount = dto.DiscussionCount,
                NotificationsEnabled = dto.NotificationsEnabled,
                MembersCount = dto.MemberCount,
                PostsCount = dto.PostCount,
                Interests = dto.Tags.Map(),
                Description = dto.Description,
                DiscussionsEnabled = dto.DiscussionsEnabled,
                DisplayDescriptionToNonMembers = dto.DisplayDescriptionToNonMembers,
                PrivacyLevel = dto.PrivacyLevel,
            };
        }

        public static Member Map(this MemberDto dto)
        {
            if (dto == null)
                return null;

            // Copies the member fields one to one, with no nested mapping.
            return new Member
            {
                UserCommunityAlias = dto.UserCommunityAlias,
                UserCommunityAvatarUrl = dto.UserCommunityAvatarUrl,
                UserEmail = dto.UserEmail,
                UserFacebookId = dto.UserFacebookId,
                UserFirstName = dto.UserFirstName,
                UserId = dto.UserId,
                UserLastName = dto.UserLastName,
                UserPrefix = dto.UserPrefix,
                UserProfilePic = dto.UserProfilePic,
                UserShortName = dto.UserShortName,
                CommunityAvatarUrl = dto.CommunityAvatarUrl,
                IsUserAnonymous = dto.IsUserAnonymous,
                MembershipName = dto.MembershipName,
                TitleAtOrganization = dto.TitleAtOrganization,
                DisplayImage = dto.DisplayImage,
            };
        }

        /// <summary>
        /// Maps a paged response of members. The response and its Results must be non-null.
        /// </summary>
        public static ListResponse<Member> Map(this ListResponseDto<MemberDto> dto)
        {
            return new ListResponse<Member>
            {
                Page = dto.Page,
                PageSize = dto.PageSize,
                Total = dto.Total,
                Results = dto.Results.Select(x => x.Map()).ToList(),
            };
        }
    }
}
