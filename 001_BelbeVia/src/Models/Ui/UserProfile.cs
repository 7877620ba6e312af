/*
 * Two plain UI shapes: a user's profile, with names, alias, image, email and chosen tag ids, and
 * that user's counts of challenges accepted, challenges completed and stories shared.
 */
using System.Collections.Generic;

namespace BelbeVia.Models.Ui
{
    public class UserProfile
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Alias { get; set; }
        public string Image { get; set; }
        public List<int> TagIds { get; set; }
        public string Email { get; set; }
    }

    public class UserProfileStats
    {
        public int ChallengesAccepted { get; set; }
        public int ChallengesCompleted { get; set; }
        public int StoriesShared { get; set; }
    }
}
