/*
 * Checks the conversion layer end to end: JSON text shaped like server replies is read into the
 * API DTOs with Newtonsoft and turned into UI models by the Map extensions, and the form
 * validation rules are tried against sample inputs. The mapper tests pin down derived values as
 * well as plain copies: a fallback feature photo, a like count that includes the user's own like,
 * a text or video story type, and empty collections for null tags. The validation tests cover
 * single rules and Validatable, which collects each failing rule's message in the order the rules
 * were added.
 */
using System;
using System.Collections.Generic;
using BelbeVia.Enums;
using BelbeVia.Helpers;
using BelbeVia.Models.Api;
using Newtonsoft.Json;
using Xunit;

namespace BelbeVia.Tests
{
    public class MapperTests
    {
        // The services read the server's JSON into the DTOs with Newtonsoft and map them with Mapper.
        static T Parse<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        [Fact]
        public void ServerPagesMapToUiModels()
        {
            // The verbatim string doubles its quotes; the second item leaves out Excerpt,
            // DatePosted and Liked, so mapping with missing fields is exercised too.
            var contents = Parse<ListResponseDto<ContentDto>>(@"{
                ""Page"": 2, ""PageSize"": 10, ""Total"": 12,
                ""Results"": [
                  { ""Id"": 7, ""Title"": ""Water"", ""Excerpt"": ""<p>Clean</p>"", ""ExcerptCleaned"": ""Clean"",
                    ""DatePosted"": ""2024-03-05T10:00:00"", ""FeaturePhoto"": """", ""Liked"": true,
                    ""Authors"": [ { ""DisplayName"": ""Ana"", ""Image"": ""ana.png"" } ],
                    ""StatsModel"": { ""ChallengesAccepted"": 1, ""Comments"": 2, ""Likes"": 3, ""Views"": 4 } },
                  { ""Id"": 8, ""Title"": ""Trees"", ""FeaturePhoto"": ""http://x/trees.jpg"", ""Authors"": [],
                    ""StatsModel"": { ""Likes"": 0 } }
                ] }");

            var content = contents.Map();

            // Page number, page size and total pass through unchanged from the list envelope.
            Assert.Equal((2, 10, 12), (content.Page, content.PageSize, content.Total));
            var water = content.Results[0];
            Assert.Equal(7, water.Id);
            Assert.Equal("Water", water.Title);
            Assert.Equal("Clean", water.ExcerptCleaned);
            // The date carries no offset, so it is expected as the same clock time.
            Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), water.DatePosted);
            Assert.True(water.IsLiked);
            // With one entry in Authors, Author takes that entry.
            Assert.Equal("Ana", water.Author.DisplayName);
            Assert.Equal("ana.png", water.Author.Image);
            Assert.Equal((1, 2, 3, 4), (water.StatsModel.ChallengesAccepted, water.StatsModel.Comments, water.StatsModel.Likes, water.StatsModel.Views));
            Assert.Equal("content_bg2.png", water.FeaturePhoto); // no photo: picked by id (7 % 3 = 1)
            // An empty Authors array gives a null Author rather than an exception.
            Assert.Null(content.Results[1].Author);
            // A non-empty FeaturePhoto is kept as sent, so the id-based fallback applies only when
            // it is empty.
            Assert.Equal("http://x/trees.jpg", content.Results[1].FeaturePhoto);

            var stories = Parse<ListResponseDto<StoryDto>>(@"{
                ""Page"": 1, ""PageSize"": 20, ""Total"": 1,
                ""Results"": [
                  { ""Id"": 3, ""Title"": ""My walk"", ""Status"": ""Published"", ""Liked"": true,
                    ""Authors"": [ { ""DisplayName"": ""Bo"" } ],
                    ""Tags"": [ { ""Id"": 5, ""Name"": ""Outdoors"", ""SubTags"": [ { ""Id"": 6, ""Name"": ""Hiking"" } ] } ],
                    ""StatsModel"": { ""Comments"": 1, ""Likes"": 0, ""Views"": 9 } } ] }").Map();

            // Assert.Single checks there is exactly one result and returns it.
            var story = Assert.Single(stories.Results);
            Assert.Equal("My walk", story.Title);
            Assert.Equal("Published", story.Status);
            Assert.Equal("Bo", story.Author.DisplayName);
            Assert.Equal(1, story.StatsModel.Likes); // liked by the user but not yet counted by the server
            Assert.Equal(9, story.StatsModel.Views);
            var tag = Assert.Single(story.Tags);
            Assert.Equal((5, "Outdoors"), (tag.Id, tag.Name));
            // The DTO's SubTags come out on the UI tag as SubInterests.
            Assert.Equal("Hiking", Assert.Single(tag.SubInterests).Name);
            // HasTags is true because one tag came through.
            Assert.True(story.HasTags);

            var challenges = Parse<ListResponseDto<ChallengeDto>>(@"{
                ""Page"": 1, ""PageSize"": 10, ""Total"": 1,
                ""Results"": [
                  { ""Id"": 11, ""Title"": ""Plant a tree"", ""Description"": ""<b>Go</b>"", ""DescriptionCleaned"": ""Go"",
                    ""Photo"": ""tree.jpg"", ""Accepted"": 40, ""Completed"": 12, ""AcceptedByUser"": true,
                    ""IsPersonal"": true, ""Featured"": true, ""DateDue"": null, ""Tags"": null } ] }").Map();

            var challenge = Assert.Single(challenges.Results);
            Assert.Equal("Plant a tree", challenge.Title);
            Assert.Equal("Go", challenge.DescriptionCleaned);
            Assert.Equal((40, 12), (challenge.Accepted, challenge.Completed));
            Assert.True(challenge.AcceptedByUser);
            // CompletedByUser is absent from the JSON, so it keeps its default of false.
            Assert.False(challenge.CompletedByUser);
            Assert.True(challenge.IsPersonalChallenge);
            // With DateDue null, InfoText is an empty string, not null.
            Assert.Equal("", challenge.InfoText);
            // A null Tags array maps to an empty collection, so views can bind to it without null
            // checks.
            Assert.Empty(challenge.Tags);
        }

        [Fact]
        public void StoryDetailsTellPhotoFromVideoStories()
        {
            // Local builder where only VideoStreamingUrl varies; the empty Authors list and
            // default StatsDto keep Map from meeting nulls.
            StoryDetailsDto Dto(string video) => new StoryDetailsDto
            {
                Id = 1, Authors = new List<AuthorDto>(), StatsModel = new StatsDto(), VideoStreamingUrl = video, AuthorUserId = 42
            };

            // No streaming URL means the story is typed as Text.
            Assert.Equal(StoryTypeEnum.Text, Dto(null).Map().Type);
            var video = Dto("http://stream/1").Map();
            Assert.Equal(StoryTypeEnum.Video, video.Type);
            Assert.Equal("http://stream/1", video.VideoUrl);
            Assert.Equal(42, video.AuthorUserId);
        }

        [Fact]
        public void StoredLoginResultReadsBackAsAuthToken()
        {
            // Account creation stores a LoginResultDto under "cm_token"; the HTTP client reads it back as AuthTokenDto.
            var stored = JsonConvert.SerializeObject(new LoginResultDto { AccessToken = "abc", UserName = "ana", Result = LoginResult.Success });

            // Only the AccessToken name has to match between the two classes; UserName and Result
            // have no counterpart in AuthTokenDto, and Newtonsoft ignores unknown members by
            // default.
            Assert.Equal("abc", JsonConvert.DeserializeObject<AuthTokenDto>(stored).AccessToken);
        }
    }

    public class ValidationTests
    {
        [Theory]
        [InlineData("ana@example.com", true)]
        [InlineData("ana.b+news@mail-box.co.uk", true)]
        [InlineData("ana@example", false)]
        [InlineData("ana example.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void EmailRule(string value, bool passes)
        {
            // Plus signs, dots and hyphens pass; a domain without a dot, a space, empty and null
            // all fail.
            Assert.Equal(passes, new Validation.EmailValidation().Check(value));
        }

        [Theory]
        [InlineData("abc1234!", true)]
        [InlineData("Longer-pass9", true)]
        [InlineData("abc12345", false)]  // no symbol
        [InlineData("abcdefg!", false)]  // no digit
        [InlineData("ab1!", false)]      // too short
        [InlineData("abc 123!", false)]  // space
        [InlineData(null, false)]
        public void PasswordRule(string value, bool passes)
        {
            // The passing cases are at least eight characters with a letter, a digit and a symbol
            // and no space.
            Assert.Equal(passes, new Validation.PasswordValidation().Check(value));
        }

        [Theory]
        [InlineData("x", true)]
        [InlineData(" ", true)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void RequiredRule(string value, bool passes)
        {
            // Only null and empty fail; a single space counts as filled.
            Assert.Equal(passes, new Validation.RequiredValidation().Check(value));
        }

        [Fact]
        public void ValidatableReportsFailedRulesInOrder()
        {
            var email = new Validation.Validatable<string>();
            email.Validations.Add(new Validation.RequiredValidation("Email is required"));
            email.Validations.Add(new Validation.EmailValidation("Email is not valid"));
            // Before Value is first set, IsValid is true, so a blank form shows no errors yet.
            Assert.True(email.IsValid); // untouched field shows no error

            email.Value = "";
            Assert.False(email.IsValid);
            // An empty string fails both rules, and Errors lists their messages in the order the
            // validations were added; FirstError is the first of them.
            Assert.Equal(new[] { "Email is required", "Email is not valid" }, email.Errors);
            Assert.Equal("Email is required", email.FirstError);

            email.Value = "ana@";
            // "ana@" is not empty, so only the email rule fails and its message moves to the
            // front.
            Assert.Equal("Email is not valid", email.FirstError);

            email.Value = "ana@example.com";
            Assert.True(email.IsValid);
            // With no failures FirstError is null rather than an empty string.
            Assert.Null(email.FirstError);
        }
    }
}
