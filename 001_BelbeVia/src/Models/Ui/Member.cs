/*
 * Plain data holder for a community member's name parts, alias, email, images, organization title
 * and membership name.
 */
using BelbeVia.Helpers;
using Plugin.Connectivity;
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class Member
    {
        public Member()
        {
        }

        public int UserId { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public bool IsUserAnonymous { get; set; }
        public string UserCommunityAlias { get; set; }
        public string UserEmail { get; set; }
        public string UserPrefix { get; set; }
        public string UserFacebookId { get; set; }
        public string UserProfilePic { get; set; }
        public string UserCommunityAvatarUrl { get; set; }

        public string CommunityAvatarUrl { get; set; }

        public string UserShortName { get; set; }
        public string MembershipName { get; set; }

        public bool MembershipNameExists
        {
            // False for both a null and an empty MembershipName.
            get { return !string.IsNullOrEmpty(MembershipName); }
        }

        public string TitleAtOrganization { get; set; }
        public string DisplayImage { get; set; }
        public string Name
        {
            // Joins first and last name with a space. Null parts concatenate as empty, so a member
            // with neither name gives a single space, and one with only a first name gets a
            // trailing space.
            get { return UserFirstName + " " + UserLastName; }
        }
    }
}
