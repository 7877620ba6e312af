/*
 * Data shapes for organizations: a list item with tags and an address, a full profile with
 * contact, media and social fields, and a membership entry. AddressDto is nested in both the list
 * item and the profile. The profile repeats the list fields instead of inheriting them.
 */
using System.Collections.Generic;

namespace BelbeVia.Models.Api
{
    public class OrganizationDto
    {
        public int Id { get; set; }
        public string FeaturePhoto { get; set; }
        public string Name { get; set; }
        public List<TagDto> Tags { get; set; }
        public AddressDto Address { get; set; }
    }

    public class AddressDto
    {
        public string City { get; set; }
        public string State { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string Country { get; set; }
        public string Location { get; set; }
        public string Zip { get; set; }
    }

    /// <summary>
    /// Does not derive from OrganizationDto; Id, Name, FeaturePhoto, Tags and Address are declared
    /// again here.
    /// </summary>
    public class OrganizationDetailsDto
    {
        public int Id { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public string Abbr { get; set; }
        public string Tagline { get; set; }
        public string Bio { get; set; }
        /// <summary>
        /// Second form of Bio, in the same raw and cleaned pairing used elsewhere.
        /// </summary>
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
        public string FeaturePhoto { get; set; }
        /// <summary>
        /// A list of addresses; the UI model's HasPhotos is false when it is null or empty.
        /// </summary>
        public List<string> GalleryUrls { get; set; }
        public string WelcomeVideo { get; set; }
        /// <summary>
        /// The UI model's WelcomeVideoUrl prefers this over WelcomeVideo when it is not empty.
        /// </summary>
        public string WelcomeVideoEmbedURL { get; set; }
        public string Facebook { get; set; }
        public string Instagram { get; set; }
        public string LinkedIn { get; set; }
        public string Twitter { get; set; }
        public string YouTube { get; set; }
        public string Vimeo { get; set; }
        public string Pinterest { get; set; }
        public string TikTok { get; set; }
        public string GooglePlus { get; set; }
        public List<TagDto> Tags { get; set; }
        public AddressDto Address { get; set; }
        public bool Liked { get; set; }
    }

    public class MembershipDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
