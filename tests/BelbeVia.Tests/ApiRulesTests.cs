using System;
using System.Linq;
using BelbeVia.Interfaces;
using BelbeVia.Models.Api;
using Xamarin.Essentials;
using Xunit;

namespace BelbeVia.Tests
{
    /// <summary>
    /// The backend stand-in's rules as the app meets them: through the services of the started app's container.
    /// </summary>
    [Collection("Android start")]
    public class ApiRulesTests : AppTestBase
    {
        public ApiRulesTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void APasswordIsCheckedAgainstItsOwnAccountAndTheTokenNamesTheUser()
        {
            // No SignIn here: the app starts with no token, and the service itself signs in.
            Launch();
            var auth = Resolve<IAuthenticationService>();

            // Another account's password is wrong for this one.
            var wrong = OnMain(() => auth.LoginWithEmailPassword("demo@example.org", "Maria#2024"));
            Assert.False(wrong.IsRequestSuccessful);
            Assert.Equal("The user name or password is incorrect.", wrong.ResponseMessage);
            // A refused login stores no token.
            Assert.Null(OnMain(() => SecureStorage.GetAsync("cm_token")));

            // The right password stores a token, and the profile read with it has the demo email.
            // So the token names the account it was issued for.
            Assert.True(OnMain(() => auth.LoginWithEmailPassword("demo@example.org", "Demo#2024")).IsRequestSuccessful);
            var profile = OnMain(() => Resolve<IAccountService>().GetUserProfile());
            Assert.Equal("demo@example.org", profile.Data.Email);
        }

        [Theory]
        [InlineData("story", 4)]
        [InlineData("content", 10)]
        public void ALikeCountsOnceAndToggles(string kind, int id)
        {
            SignIn();
            Launch();
            var stories = Resolve<IStoriesService>();
            var contents = Resolve<IContentService>();
            // like calls whichever service matches kind and returns only whether the request
            // succeeded. read returns the detail's IsLiked and its like count.
            Func<bool, bool> like = value => OnMain(() => kind == "story" ? stories.LikeStory(id, value) : contents.LikeContent(id, value)).IsRequestSuccessful;
            Func<(bool, int)> read = () => kind == "story"
                ? OnMain(() => stories.GetStoryDetails(id)).Data is var s ? (s.IsLiked, s.StatsModel.Likes) : default
                : OnMain(() => contents.GetContentDetails(id)).Data is var c ? (c.IsLiked, c.StatsModel.Likes) : default;

            // Other tests share the server: count from where it stands, and leave it so.
            var (likedBefore, likesBefore) = read();
            // For example, liked before with 5 likes gives others = 4. The own like then makes 5,
            // and an unlike makes 4.
            var others = likesBefore - (likedBefore ? 1 : 0);
            Assert.True(like(true));
            // A second like must not count twice, so the total stays at others + 1.
            Assert.True(like(true));
            Assert.Equal((true, others + 1), read());
            Assert.True(like(false));
            Assert.Equal((false, others), read());
            // This restores the starting state; its result is not checked.
            like(likedBefore);
        }

        [Fact]
        public void PagingReturnsTheNextPageInTheSortOrder()
        {
            SignIn();
            Launch();
            var challenges = Resolve<IChallengesService>();

            // Pages 1 and 2 of size 3, joined, must equal page 1 of size 6 title by title.
            var first = OnMain(() => challenges.GetChallenges(orderBy: "Alphabetical", page: 1, pageSize: 3)).Data;
            var second = OnMain(() => challenges.GetChallenges(orderBy: "Alphabetical", page: 2, pageSize: 3)).Data;
            var both = OnMain(() => challenges.GetChallenges(orderBy: "Alphabetical", page: 1, pageSize: 6)).Data;

            Assert.Equal(2, second.Page);
            Assert.Equal(first.Total, second.Total);
            // At least six results exist, so both pages of three are full and the comparison
            // covers six titles.
            Assert.True(second.Total >= 6);
            var titles = first.Results.Concat(second.Results).Select(c => c.Title).ToList();
            Assert.Equal(both.Results.Select(c => c.Title), titles);
            // Titles are ordered by ordinal comparison ignoring case, so "apple" comes before
            // "Banana".
            Assert.Equal(titles.OrderBy(t => t, StringComparer.OrdinalIgnoreCase), titles);
        }

        // A 4xx POST answers {"Message", "ModelState"}: the field's message when there is one, else the Message.
        [Fact]
        public void AFourHundredMessageReachesTheCaller()
        {
            SignIn();
            Launch();

            // Every field is valid except the email, which the seeded demo user already holds.
            var taken = OnMain(() => Resolve<IAccountService>().CreateAccount(new CreateUserDto
            {
                Email = "demo@example.org", Username = "another", Password = "Other#2024", AgreeToTerms = true, FirstName = "A", LastName = "B",
            }));
            Assert.False(taken.IsRequestSuccessful);
            Assert.Equal("Email 'demo@example.org' is already taken.", taken.ResponseMessage);

            // Group 2 is private and the demo user is not a member.
            var notMember = OnMain(() => Resolve<IGroupsService>().CreateDiscussion(2, new CreateDiscussionDto { Message = "Hello" }));
            Assert.False(notMember.IsRequestSuccessful);
            Assert.Equal("Only members of this group can start a discussion.", notMember.ResponseMessage);
        }
    }
}
