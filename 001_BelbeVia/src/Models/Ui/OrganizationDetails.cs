/*
 * Extends the Organization UI model with the full profile and derives display flags from it. The
 * welcome video address falls back from the embed form to the plain one. Each social network's
 * flag is true when its link is not empty, and HasAnySocials ORs eight of them. GooglePlus and
 * LinkedInID are held but have no flag of their own.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelbeVia.Models.Ui
{
    /// <summary>
    /// Full organization profile. The Has flags tell the tabs which parts to show; only Liked
    /// changes after loading, so only it raises change notifications.
    /// </summary>
    public class OrganizationDetails : Organization
    {
        bool _liked;

        public string GUID { get; set; }
        public string Abbr { get; set; }
        public string Tagline { get; set; }
        public string Bio { get; set; }
        public string BioCleaned { get; set; }
        public string Blog { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string PhoneCountryCode { get; set; }
        public string ContactEmail { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactLastName { get; set; }
        public string ContactPhone { get; set; }
        public List<string> GalleryUrls { get; set; }
        public string WelcomeVideo { get; set; }
        public string WelcomeVideoEmbedURL { get; set; }
        public string Facebook { get; set; }
        public string Instagram { get; set; }
        public string LinkedIn { get; set; }
        public string LinkedInID { get; set; }
        public string Twitter { get; set; }
        public string YouTube { get; set; }
        public string Vimeo { get; set; }
        public string Pinterest { get; set; }
        public string TikTok { get; set; }
        public string GooglePlus { get; set; }

        public bool Liked
        {
            get { return _liked; }
            set { SetProperty(ref _liked, value); }
        }

        /// <summary>
        /// The embeddable address when there is one, otherwise the plain video address.
        /// </summary>
        public string WelcomeVideoUrl => string.IsNullOrEmpty(WelcomeVideoEmbedURL) ? WelcomeVideo : WelcomeVideoEmbedURL;
        /// <summary>
        /// True when either address is not empty. For example, an empty embed address with
        /// WelcomeVideo set makes WelcomeVideoUrl equal WelcomeVideo, so this is true.
        /// </summary>
        public bool HasWelcomeVideo => !string.IsNullOrEmpty(WelcomeVideoUrl);
        /// <summary>
        /// A null list gives null through ?., and ?? turns it into false; an empty list also gives
        /// false.
        /// </summary>
        public bool HasPhotos => GalleryUrls?.Any() ?? false;

        public bool HasFacebook => !string.IsNullOrEmpty(Facebook);
        public bool HasInstagram => !string.IsNullOrEmpty(Instagram);
        public bool HasLinkedIn => !string.IsNullOrEmpty(LinkedIn);
        public bool HasTwitter => !string.IsNullOrEmpty(Twitter);
        public bool HasYouTube => !string.IsNullOrEmpty(YouTube);
        public bool HasVimeo => !string.IsNullOrEmpty(Vimeo);
        public bool HasPinterest => !string.IsNullOrEmpty(Pinterest);
        public bool HasTikTok => !string.IsNullOrEmpty(TikTok);
        /// <summary>
        /// GooglePlus is not counted, so a profile whose only link is GooglePlus reports no
        /// socials.
        /// </summary>
        public bool HasAnySocials => HasFacebook || HasInstagram || HasLinkedIn || HasTwitter || HasYouTube || HasVimeo || HasPinterest || HasTikTok;
    }

    /// <summary>
    /// The events tab of an organization.
    /// </summary>
    public class OrganizationEventsModel
    {
        public List<Event> Events { get; set; }
    }
}
