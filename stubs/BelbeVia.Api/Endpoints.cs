// Stands in for the app's backend: the routes the app's services call (v1 API), the web pages its web view opens and the test-only debug routes.
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;

namespace BelbeVia.Api;

public static class Endpoints
{
    private static Caller Me(HttpContext h) => (Caller)h.Items["caller"]!;

    private static IResult Json(object? value) => Results.Json(value);

    private static ListQuery Q(HttpContext h, string? mineKey = null, int pageSize = 10) => ListQuery.From(h.Request, mineKey, pageSize);

    private static bool Flag(HttpContext h, string key) =>
        bool.TryParse(h.Request.Query[key].ToString(), out var v) ? v : throw new ApiError(400, $"The {key} value must be True or False.", key);

    private static bool LikeValue(JsonObject b, string preferred) =>
        b.SingleBool(preferred) ?? throw new ApiError(400, $"The {preferred} value is required.", preferred);

    public static void MapApi(WebApplication app)
    {
        // ---------------------------------------------------------------- token and accounts
        app.MapPost("/token", async (HttpContext h, Store s) =>
        {
            var form = h.Request.HasFormContentType ? await h.Request.ReadFormAsync() : null;
            if (form == null || form["grant_type"] != "password")
                return TokenError("unsupported_grant_type", "The authorization grant type is not supported.");
            var user = s.CheckPassword(form["Username"], form["Password"]);
            return user == null ? TokenError("invalid_grant", "The user name or password is incorrect.") : Json(s.SignIn(user));
        });

        var accounts = app.MapGroup("/v1/accounts");
        accounts.MapGet("/profile", (HttpContext h, Store s) => Json(s.Profile(Me(h))));
        accounts.MapGet("/profile/stats", (HttpContext h, Store s) => Json(s.ProfileStats(Me(h))));
        accounts.MapGet("/usernames", (HttpContext h, Store s) => Json(s.UserNameAvailable(h.Request.Query["UserName"])));
        accounts.MapGet("/notificationsettings", (HttpContext h, Store s) => Json(s.NotificationSettings(Me(h))));
        accounts.MapGet("/cmtoken", (HttpContext h, Store s) => Json(s.WebToken(Me(h))));
        accounts.MapPost("", async (HttpContext h, Store s) => Json(s.CreateAccount(await JsonBody.Read(h.Request), Me(h).BaseUrl)));
        accounts.MapPost("/profile", async (HttpContext h, Store s) =>
        {
            s.UpdateAccount(Me(h), await JsonBody.Read(h.Request));
            return Results.Ok();
        });
        accounts.MapPost("/notificationsettings", async (HttpContext h, Store s) =>
        {
            s.SaveNotificationSettings(Me(h), await JsonBody.Read(h.Request));
            return Results.Ok();
        });
        accounts.MapDelete("", (HttpContext h, Store s) =>
        {
            s.DeleteAccount(Me(h));
            return Results.Ok();
        });
        accounts.MapPost("/password/forgot", async (HttpContext h, Store s) =>
        {
            s.ForgotPassword((await JsonBody.Read(h.Request)).Str("EmailAddress"));
            return Results.Ok();
        });
        accounts.MapPost("/password/code", async (HttpContext h, Store s) => Json(s.CheckResetCode((await JsonBody.Read(h.Request)).Str("Code"))));
        accounts.MapPost("/password/reset", async (HttpContext h, Store s) =>
        {
            var b = await JsonBody.Read(h.Request);
            return Json(s.ResetPassword(b.Str("Code"), b.Str("NewPassword")));
        });
        accounts.MapPost("/password", async (HttpContext h, Store s) =>
        {
            var b = await JsonBody.Read(h.Request);
            s.ChangePassword(Me(h), b.Str("OldPassword"), b.Str("NewPassword"));
            return Results.Ok();
        });
        accounts.MapPost("/login/facebook", async (HttpContext h, Store s) => Json(s.FacebookLogin((await JsonBody.Read(h.Request)).Str("FacebookId"))));
        accounts.MapPost("/login/apple", async (HttpContext h, Store s) =>
        {
            var b = await JsonBody.Read(h.Request);
            return Json(s.AppleLogin(b.Str("AppleId"), b.Str("Email"), b.Str("Name")));
        });
        accounts.MapPost("/registerdevice", async (HttpContext h, Store s) =>
        {
            s.RegisterDevice(Me(h), await JsonBody.Read(h.Request));
            return Results.Ok();
        });
        accounts.MapPost("/unregisterdevice", async (HttpContext h, Store s) =>
        {
            s.UnregisterDevice(Me(h), (await JsonBody.Read(h.Request)).Str("pns_handle"));
            return Results.Ok();
        });

        // ---------------------------------------------------------------- challenges
        var challenges = app.MapGroup("/v1/challenges");
        challenges.MapGet("", (HttpContext h, Store s) => Json(s.Challenges(Me(h), Q(h, "MyChallenges"))));
        challenges.MapGet("/{id:int}", (int id, HttpContext h, Store s) => Json(s.ChallengeDetails(Me(h), id)));
        challenges.MapGet("/{id:int}/contents", (int id, HttpContext h, Store s) => Json(s.ChallengeContents(Me(h), id, Q(h))));
        challenges.MapGet("/{id:int}/stories", (int id, HttpContext h, Store s) => Json(s.ChallengeStories(Me(h), id, Q(h))));
        foreach (var (action, flag) in new[] { ("accept", "accepted"), ("complete", "completed"), ("skip", "skipped") })
            challenges.MapPost($"/{{id:int}}/{action}", (int id, HttpContext h, Store s) =>
            {
                s.SetChallengeState(Me(h), id, action, Flag(h, flag));
                return Results.Ok();
            });
        challenges.MapPost("/{id:int}/views", (int id, HttpContext h, Store s) =>
        {
            s.ViewChallenge(Me(h), id);
            return Results.Ok();
        });
        challenges.MapPost("", async (HttpContext h, Store s) => Json(s.CreateChallenge(Me(h), await JsonBody.Read(h.Request))));

        // ---------------------------------------------------------------- content
        var contents = app.MapGroup("/v1/contents");
        contents.MapGet("", (HttpContext h, Store s) => Json(s.Contents(Me(h), Q(h))));
        contents.MapGet("/{id:int}", (int id, HttpContext h, Store s) => Json(s.ContentDetails(Me(h), id)));
        contents.MapGet("/{id:int}/contents", (int id, HttpContext h, Store s) => Json(s.RelatedContents(Me(h), id, Q(h))));
        contents.MapGet("/{id:int}/stories", (int id, HttpContext h, Store s) => Json(s.RelatedStories(Me(h), id, Q(h))));
        contents.MapGet("/{id:int}/comments", (int id, HttpContext h, Store s) => Json(s.CommentPage("content", id, Q(h, pageSize: 20))));
        contents.MapPost("/{id:int}/likes", async (int id, HttpContext h, Store s) =>
        {
            s.LikeContent(Me(h), id, LikeValue(await JsonBody.Read(h.Request), "Like"));
            return Results.Ok();
        });
        contents.MapPost("/{id:int}/views", (int id, Store s) =>
        {
            s.ViewContent(id);
            return Results.Ok();
        });
        contents.MapPost("/{id:int}/comments", async (int id, HttpContext h, Store s) =>
        {
            s.AddComment(Me(h), "content", id, (await JsonBody.Read(h.Request)).SingleString("Comment"));
            return Results.Ok();
        });

        // ---------------------------------------------------------------- events
        app.MapGet("/v1/upcomingevents", (HttpContext h, Store s) => Json(s.Events(Me(h), Q(h, "MyEvents", 8), upcoming: true)));
        app.MapGet("/v1/pastevents", (HttpContext h, Store s) => Json(s.Events(Me(h), Q(h, "MyEvents", 8), upcoming: false)));
        app.MapGet("/v1/featuredevent", (HttpContext h, Store s) => Json(s.FeaturedEvent(Me(h))));
        var events = app.MapGroup("/v1/events/{id:int}");
        events.MapGet("", (int id, HttpContext h, Store s) => Json(s.EventDetails(Me(h), id)));
        events.MapGet("/overview", (int id, Store s) => Json(s.EventOverview(id)));
        events.MapGet("/faq", (int id, Store s) => Json(s.EventFaq(id)));
        events.MapGet("/pricing", (int id, Store s) => Json(s.EventPricing(id)));
        events.MapGet("/schedule", (int id, Store s) => Json(s.EventSchedule(id)));
        events.MapGet("/exhibitors", (int id, Store s) => Json(s.EventExhibitors(id)));
        events.MapGet("/speakers", (int id, Store s) => Json(s.EventSpeakers(id)));

        // ---------------------------------------------------------------- groups
        var groups = app.MapGroup("/v1/groups");
        groups.MapGet("", (HttpContext h, Store s) => Json(s.Groups(Me(h), Q(h, "MyGroups"))));
        groups.MapGet("/{id:int}", (int id, HttpContext h, Store s) => Json(s.GroupDetails(Me(h), id)));
        groups.MapGet("/{id:int}/organizations", (int id, HttpContext h, Store s) => Json(s.GroupOrganizations(id, Q(h))));
        groups.MapGet("/{id:int}/members", (int id, HttpContext h, Store s) => Json(s.GroupMembers(id, Q(h))));
        groups.MapGet("/{id:int}/discussions", (int id, HttpContext h, Store s) => Json(s.GroupDiscussions(Me(h), id, Q(h))));
        groups.MapGet("/{id:int}/discussions/{did:int}", (int id, int did, HttpContext h, Store s) => Json(s.DiscussionDetails(Me(h), id, did)));
        groups.MapGet("/{id:int}/resources/{did:int}/comments", (int id, int did, HttpContext h, Store s) => Json(s.DiscussionComments(id, did, Q(h))));
        groups.MapPost("/{id:int}/resources/{did:int}/comments", async (int id, int did, HttpContext h, Store s) =>
        {
            var b = await JsonBody.Read(h.Request);
            // The app reads the new comment's id as a bare integer.
            return Json(s.CommentDiscussion(Me(h), id, did, b.Str("comment"), b.Int("parentCommentId")));
        });
        groups.MapPost("/{id:int}", (int id, Store s) =>
        {
            s.ViewGroup(id);
            return Results.Ok();
        });
        groups.MapPost("/{id:int}/join", (int id, HttpContext h, Store s) => Json(s.JoinGroup(Me(h), id)));
        groups.MapPost("/{id:int}/leave", (int id, HttpContext h, Store s) => Json(s.LeaveGroup(Me(h), id)));
        groups.MapPost("/{id:int}/like", (int id, HttpContext h, Store s) =>
        {
            s.LikeGroup(Me(h), id);
            return Results.Ok();
        });
        groups.MapPost("/{id:int}/discussions", async (int id, HttpContext h, Store s) => Json(s.CreateDiscussion(Me(h), id, await JsonBody.Read(h.Request))));
        groups.MapPost("/{id:int}/discussions/{did:int}/like", (int id, int did, HttpContext h, Store s) =>
        {
            s.LikeDiscussion(Me(h), id, did);
            return Results.Ok();
        });
        groups.MapPost("/{id:int}/discussions/{did:int}/togglenotifications", (int id, int did, HttpContext h, Store s) =>
        {
            s.ToggleDiscussionNotifications(Me(h), id, did);
            return Results.Ok();
        });
        groups.MapPost("/{id:int}/togglenotifications", (int id, HttpContext h, Store s) =>
        {
            s.ToggleGroupNotifications(Me(h), id);
            return Results.Ok();
        });
        groups.MapPost("/{id:int}/contactLeaders", async (int id, HttpContext h, Store s) =>
        {
            s.ContactLeaders(Me(h), id, (await JsonBody.Read(h.Request)).Str("message"));
            return Results.Ok();
        });
        groups.MapDelete("/{id:int}/discussions/{did:int}", (int id, int did, HttpContext h, Store s) =>
        {
            s.DeleteDiscussion(Me(h), id, did);
            return Results.Ok();
        });

        // ---------------------------------------------------------------- memberships and organizations
        app.MapGet("/v1/memberships", (Store s) => Json(s.Memberships()));
        var organizations = app.MapGroup("/v1/organizations");
        organizations.MapGet("", (HttpContext h, Store s) => Json(s.Organizations(Me(h), Q(h, "MyGroups"))));
        organizations.MapGet("/{id:int}", (int id, HttpContext h, Store s) => Json(s.OrganizationDetails(Me(h), id)));
        organizations.MapGet("/{id:int}/events", (int id, HttpContext h, Store s) => Json(s.OrganizationEvents(Me(h), id)));
        organizations.MapPost("/{id:int}/contact", async (int id, HttpContext h, Store s) =>
        {
            s.ContactOrganization(id, await JsonBody.Read(h.Request));
            return Results.Ok();
        });
        organizations.MapPost("/{id:int}/likes", async (int id, HttpContext h, Store s) =>
        {
            s.LikeOrganization(Me(h), id, LikeValue(await JsonBody.Read(h.Request), "liked"));
            return Results.Ok();
        });

        // ---------------------------------------------------------------- stories
        var stories = app.MapGroup("/v1/stories");
        stories.MapGet("", (HttpContext h, Store s) => Json(s.Stories(Me(h), Q(h, "MyStories"))));
        stories.MapGet("/{id:int}", (int id, HttpContext h, Store s) => Json(s.StoryDetails(Me(h), id)));
        stories.MapGet("/{id:int}/comments", (int id, HttpContext h, Store s) => Json(s.StoryComments(Me(h), id, Q(h, pageSize: 20))));
        stories.MapPost("/{id:int}/likes", async (int id, HttpContext h, Store s) =>
        {
            s.LikeStory(Me(h), id, LikeValue(await JsonBody.Read(h.Request), "like"));
            return Results.Ok();
        });
        stories.MapPost("/{id:int}/views", (int id, HttpContext h, Store s) =>
        {
            s.ViewStory(Me(h), id);
            return Results.Ok();
        });
        stories.MapPost("", async (HttpContext h, Store s, TusUploads tus) =>
            Json(s.CreateStory(Me(h), await JsonBody.Read(h.Request), uid => tus.VideoUrl(uid, Me(h).BaseUrl))));
        stories.MapPost("/{id:int}/comments", async (int id, HttpContext h, Store s) =>
        {
            s.CommentStory(Me(h), id, (await JsonBody.Read(h.Request)).SingleString("comment"));
            return Results.Ok();
        });
        stories.MapDelete("/{id:int}", (int id, HttpContext h, Store s) =>
        {
            s.DeleteStory(Me(h), id);
            return Results.Ok();
        });

        // ---------------------------------------------------------------- tags
        app.MapGet("/v1/tags", (Store s) => Json(s.Tags()));
        app.MapGet("/v1/organizationtags", (Store s) => Json(s.OrganizationTags()));
        app.MapPost("/v1/tags/usertags", async (HttpContext h, Store s) =>
        {
            s.SaveUserTags(Me(h), (await JsonBody.Read(h.Request)).Get("tagSetDtos") as JsonArray);
            return Results.Ok();
        });

        // ---------------------------------------------------------------- uploaded images and the seed's files
        app.MapGet("/media/{folder}/{name}", (string folder, string name, Store s) =>
            s.Media($"{folder}/{name}") is { } m ? Results.File(m.Data, m.ContentType) : Results.NotFound());
    }

    /// <summary>The OAuth error body, with Message too, which is what the app's ErrorModel shows.</summary>
    private static IResult TokenError(string error, string description) =>
        Results.Json(new Dictionary<string, string> { ["error"] = error, ["error_description"] = description, ["Message"] = description }, statusCode: 400);

    /// <summary>The two web pages the app opens in its web view (event registration and the live event).</summary>
    public static void MapWeb(WebApplication app)
    {
        // The event id is read from the return path's own query, where the registration page takes it.
        app.MapGet("/web/account/crosssiteauthenticate", (HttpContext h, Store s) =>
        {
            var user = s.UserForWebToken(h.Request.Query["accessToken"]);
            if (user == null)
                return Page("Sign-in failed", "This sign-in link is not valid.", 401);
            var returnUrl = h.Request.Query["returnUrl"].ToString();
            if (!int.TryParse(QueryHelpers.ParseQuery(returnUrl.Substring(returnUrl.IndexOf('?') + 1))["id"], out var eventId))
                return Page("Signed in", $"Signed in as {user.DisplayName}.");
            var e = s.RegisterForEvent(user, eventId);
            return Page("Registered", $"{user.DisplayName} is registered for {e.Title}.");
        });
        app.MapGet("/web/live/{slug}", (string slug, Store s) =>
            s.EventBySlug(slug) is { } e ? Page(e.Title ?? slug, $"{e.Title} is live.") : Page("Not found", "No such event.", 404));
    }

    private static IResult Page(string title, string text, int status = 200) =>
        Results.Content($"<!DOCTYPE html><html><head><meta name=\"viewport\" content=\"width=device-width\"><title>{WebUtility.HtmlEncode(title)}</title></head>" +
                        $"<body><h1>{WebUtility.HtmlEncode(title)}</h1><p>{WebUtility.HtmlEncode(text)}</p></body></html>", "text/html", null, status);

    /// <summary>Only with --debug or BELBEVIA_API_DEBUG=1: what tests need but the app never asks for.</summary>
    public static void MapDebug(WebApplication app)
    {
        app.MapGet("/debug/resetcode", (HttpContext h, Store s) =>
            s.ResetCodeFor(h.Request.Query["email"]) is { } code ? Json(code) : Results.NotFound());
        app.MapPost("/debug/stories/{id:int}/approve", (int id, Store s) => s.ApproveStory(id) ? Results.Ok() : Results.NotFound());
    }
}
