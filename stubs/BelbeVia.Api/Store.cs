// Stands in for the app's backend: the in-memory state and the rules the app reads (sign-in, likes, joins, challenge states, comments, paging, sort, filters).
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace BelbeVia.Api;

/// <summary>One request's view of the caller: the signed-in user (null = anonymous) and the address it used.</summary>
public sealed record Caller(User? User, string BaseUrl)
{
    public User Need() => User ?? throw new ApiError(401, "Authorization has been denied for this request.");
}

public sealed class Store
{
    private const int TokenLifetimeSeconds = 1209599;
    private readonly SeedData _d;
    private readonly Dictionary<string, int> _tokens = new();
    private readonly Dictionary<string, int> _webTokens = new();
    private readonly Dictionary<string, (int UserId, DateTime Expires)> _resetCodes = new();
    private readonly Dictionary<string, (int UserId, JsonObject Installation)> _devices = new();
    private readonly Dictionary<string, (byte[] Data, string ContentType)> _media = new();
    private readonly List<JsonObject> _messages = new();
    private readonly Dictionary<int, Tag> _tagById = new();
    private readonly Dictionary<int, int> _parentTag = new();
    private readonly Dictionary<int, int> _tagGroupOfTag = new();
    private readonly Dictionary<Type, int> _lastIds = new();
    private int _nextMedia = 1;

    public Store(SeedData seed)
    {
        _d = seed;
        foreach (var (type, ids) in new (Type, IEnumerable<int>)[]
                 {
                     (typeof(User), _d.Users.Select(x => x.Id)), (typeof(CommentItem), _d.Comments.Select(x => x.Id)),
                     (typeof(Challenge), _d.Challenges.Select(x => x.Id)), (typeof(Story), _d.Stories.Select(x => x.Id)),
                     (typeof(Discussion), _d.Discussions.Select(x => x.Id)),
                 })
            _lastIds[type] = ids.DefaultIfEmpty(0).Max();
        foreach (var (name, base64) in _d.Files)
            _media[$"seed/{name}"] = (Convert.FromBase64String(base64), ContentTypeOf(name));
        foreach (var g in _d.TagGroups)
            foreach (var t in g.Tags)
            {
                _tagById[t.Id] = t;
                _tagGroupOfTag[t.Id] = g.Id;
                foreach (var s in t.SubTags)
                {
                    _tagById[s.Id] = s;
                    _parentTag[s.Id] = t.Id;
                    _tagGroupOfTag[s.Id] = g.Id;
                }
            }
    }

    /// <summary>The seed's media and stream addresses are relative; they get the server's own address.</summary>
    public static Store Load(string path, string baseUrl) =>
        new(JsonSerializer.Deserialize<SeedData>(Regex.Replace(File.ReadAllText(path), "\"(media|stream)/", "\"" + baseUrl + "$1/"),
                new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
            ?? throw new InvalidOperationException($"Empty seed file {path}"));

    /// <summary>Serialises every API call (the app fires several at once); the store itself is not thread-safe.</summary>
    public SemaphoreSlim Gate { get; } = new(1, 1);

    // ------------------------------------------------------------------ accounts

    public User? UserForToken(string token) =>
        _tokens.TryGetValue(token, out var id) ? _d.Users.FirstOrDefault(u => u.Id == id) : null;

    public User? CheckPassword(string? userName, string? password)
    {
        var user = FindByLogin(userName);
        return user != null && password != null && user.Password == password ? user : null;
    }

    private User? FindByLogin(string? login) => string.IsNullOrWhiteSpace(login) ? null :
        _d.Users.FirstOrDefault(u => Same(u.Email, login) || Same(u.UserName, login));

    public object SignIn(User user)
    {
        var token = NewSecret(32);
        _tokens[token] = user.Id;
        // The OAuth names and the app's own PascalCase names, so whichever the app's AuthTokenDto maps finds the token.
        return new Dictionary<string, object?>
        {
            ["access_token"] = token,
            ["token_type"] = "bearer",
            ["expires_in"] = TokenLifetimeSeconds,
            ["AccessToken"] = token,
            ["ExpiresIn"] = TokenLifetimeSeconds,
            ["UserName"] = user.UserName ?? user.Email,
            ["Result"] = 0,
            ["ErrorMessage"] = null,
        };
    }

    public object Profile(Caller c)
    {
        var u = c.Need();
        return new { UserId = u.Id, u.FirstName, u.LastName, u.Alias, u.Image, TagIds = u.TagIds.ToList(), u.Email };
    }

    public object ProfileStats(Caller c)
    {
        var u = c.Need();
        return new
        {
            ChallengesAccepted = _d.Challenges.Count(x => x.AcceptedBy.Contains(u.Id) || x.CompletedBy.Contains(u.Id)),
            ChallengesCompleted = _d.Challenges.Count(x => x.CompletedBy.Contains(u.Id)),
            StoriesShared = _d.Stories.Count(x => x.AuthorUserId == u.Id),
        };
    }

    public object UserNameAvailable(string? userName) => new
    {
        IsAvailable = !string.IsNullOrWhiteSpace(userName) && !_d.Users.Any(u => Same(u.UserName, userName)),
    };

    public object NotificationSettings(Caller c)
    {
        var u = c.Need();
        u.Settings ??= _d.NotificationSettings.Select(Clone).ToList();
        return new { u.OptedOutOfNotifications, u.OptedOutOfPushNotifications, Settings = u.Settings };
    }

    public void SaveNotificationSettings(Caller c, JsonObject b)
    {
        var u = c.Need();
        u.OptedOutOfNotifications = b.Bool("OptedOutOfNotifications") ?? u.OptedOutOfNotifications;
        u.OptedOutOfPushNotifications = b.Bool("OptedOutOfPushNotifications") ?? u.OptedOutOfPushNotifications;
        if (b.Get("Settings") is JsonArray settings)
            u.Settings = settings.OfType<JsonObject>().Select(s => new Setting
            {
                Name = s.Str("Name"), Description = s.Str("Description"), Type = s.Str("Type"),
                PushEnabled = s.Bool("PushEnabled") ?? false, EmailEnabled = s.Bool("EmailEnabled") ?? false,
            }).ToList();
    }

    public object CreateAccount(JsonObject b, string baseUrl)
    {
        var email = b.Str("Email")?.Trim();
        var password = b.Str("Password");
        var userName = b.Str("Username")?.Trim();
        if (string.IsNullOrWhiteSpace(email) || !email.Contains('@'))
            throw new ApiError(400, "A valid email address is required.", "Email");
        if (_d.Users.Any(u => Same(u.Email, email)))
            throw new ApiError(400, $"Email '{email}' is already taken.", "Email");
        CheckNewPassword(password, "Password");
        if (string.IsNullOrWhiteSpace(userName))
            userName = email;
        else if (_d.Users.Any(u => Same(u.UserName, userName)))
            throw new ApiError(400, $"Name '{userName}' is already taken.", "Username");
        if (b.Bool("AgreeToTerms") == false)
            throw new ApiError(400, "You must agree to the terms.", "AgreeToTerms");

        var user = new User
        {
            Id = NextId(_d.Users, x => x.Id), Email = email, UserName = userName, Password = password!,
            FirstName = b.Str("FirstName"), LastName = b.Str("LastName"),
        };
        var image = b.Str("ProfileImage");
        if (!string.IsNullOrEmpty(image))
            user.Image = SaveMedia(image, "profile.jpg", baseUrl, "ProfileImage");
        if (b.Get("TagSets") is JsonArray sets)
            SetUserTags(user, sets);
        _d.Users.Add(user);
        return SignIn(user);
    }

    public void UpdateAccount(Caller c, JsonObject b)
    {
        var u = c.Need();
        var email = b.Str("Email")?.Trim();
        if (!string.IsNullOrWhiteSpace(email) && !Same(email, u.Email))
        {
            if (!email.Contains('@'))
                throw new ApiError(400, "A valid email address is required.", "Email");
            if (_d.Users.Any(x => x.Id != u.Id && Same(x.Email, email)))
                throw new ApiError(400, $"Email '{email}' is already taken.", "Email");
            u.Email = email;
        }
        u.FirstName = b.Str("FirstName") ?? u.FirstName;
        u.LastName = b.Str("LastName") ?? u.LastName;
        var image = b.Str("ProfileImage");
        if (!string.IsNullOrEmpty(image))
            u.Image = SaveMedia(image, "profile.jpg", c.BaseUrl, "ProfileImage");
    }

    public string WebToken(Caller c)
    {
        var u = c.Need();
        var token = NewSecret(16);
        _webTokens[token] = u.Id;
        return token;
    }

    public User? UserForWebToken(string? token) =>
        token != null && _webTokens.TryGetValue(token, out var id) ? _d.Users.FirstOrDefault(u => u.Id == id) : null;

    public void DeleteAccount(Caller c)
    {
        var u = c.Need();
        _d.Users.Remove(u);
        foreach (var t in _tokens.Where(x => x.Value == u.Id).Select(x => x.Key).ToList()) _tokens.Remove(t);
        foreach (var t in _webTokens.Where(x => x.Value == u.Id).Select(x => x.Key).ToList()) _webTokens.Remove(t);
        foreach (var t in _devices.Where(x => x.Value.UserId == u.Id).Select(x => x.Key).ToList()) _devices.Remove(t);
        foreach (var g in _d.Groups) g.Members.Remove(u.Id);
    }

    /// <summary>Makes a 6-digit code for the account (if there is one) and prints it to the console; the response never carries it.</summary>
    public void ForgotPassword(string? email)
    {
        if (string.IsNullOrWhiteSpace(email))
            throw new ApiError(400, "The EmailAddress field is required.", "EmailAddress");
        var user = _d.Users.FirstOrDefault(u => Same(u.Email, email));
        if (user == null)
            return;
        foreach (var old in _resetCodes.Where(x => x.Value.UserId == user.Id).Select(x => x.Key).ToList()) _resetCodes.Remove(old);
        var code = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
        _resetCodes[code] = (user.Id, DateTime.UtcNow.AddHours(1));
        Console.WriteLine($"[BelbeVia.Api] password reset code for {user.Email}: {code}");
    }

    public string? ResetCodeFor(string? email)
    {
        var user = _d.Users.FirstOrDefault(u => Same(u.Email, email));
        return user == null ? null : _resetCodes.Where(x => x.Value.UserId == user.Id).Select(x => x.Key).FirstOrDefault();
    }

    public object CheckResetCode(string? code) => new { IsValid = ResetCodeUser(code) != null };

    private User? ResetCodeUser(string? code) =>
        code != null && _resetCodes.TryGetValue(code.Trim(), out var v) && v.Expires > DateTime.UtcNow
            ? _d.Users.FirstOrDefault(u => u.Id == v.UserId) : null;

    public object ResetPassword(string? code, string? newPassword)
    {
        var user = ResetCodeUser(code) ?? throw new ApiError(400, "The code is invalid or has expired.", "Code");
        CheckNewPassword(newPassword, "NewPassword");
        user.Password = newPassword!;
        _resetCodes.Remove(code!.Trim());
        return SignIn(user);
    }

    public void ChangePassword(Caller c, string? oldPassword, string? newPassword)
    {
        var u = c.Need();
        if (oldPassword != u.Password)
            throw new ApiError(400, "Incorrect password.", "OldPassword");
        CheckNewPassword(newPassword, "NewPassword");
        u.Password = newPassword!;
    }

    private static void CheckNewPassword(string? password, string field)
    {
        if (string.IsNullOrEmpty(password) || password.Length < 6)
            throw new ApiError(400, "Passwords must be at least 6 characters.", field);
    }

    /// <summary>The Facebook access token is not checked (no Facebook here); the FacebookId finds or makes the account.</summary>
    public object FacebookLogin(string? facebookId)
    {
        if (string.IsNullOrWhiteSpace(facebookId))
            throw new ApiError(400, "The FacebookId field is required.", "FacebookId");
        var user = _d.Users.FirstOrDefault(u => u.FacebookId == facebookId);
        if (user == null)
        {
            user = new User
            {
                Id = NextId(_d.Users, x => x.Id), FacebookId = facebookId, UserName = $"fb_{facebookId}",
                FirstName = "Facebook", LastName = "User", Password = NewSecret(16),
            };
            _d.Users.Add(user);
        }
        return SignIn(user);
    }

    public object AppleLogin(string? appleId, string? email, string? name)
    {
        if (string.IsNullOrWhiteSpace(appleId))
            throw new ApiError(400, "The AppleId field is required.", "AppleId");
        var user = _d.Users.FirstOrDefault(u => u.AppleId == appleId)
                   ?? (string.IsNullOrWhiteSpace(email) ? null : _d.Users.FirstOrDefault(u => Same(u.Email, email)));
        if (user == null)
        {
            var names = (name ?? "").Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            user = new User
            {
                Id = NextId(_d.Users, x => x.Id), Email = email, UserName = email ?? $"apple_{appleId}",
                FirstName = names.ElementAtOrDefault(0), LastName = names.ElementAtOrDefault(1), Password = NewSecret(16),
            };
            _d.Users.Add(user);
        }
        user.AppleId = appleId;
        return SignIn(user);
    }

    public void RegisterDevice(Caller c, JsonObject installation)
    {
        var u = c.Need();
        var key = installation.Str("InstallationId") ?? installation.Str("PushChannel")
                  ?? throw new ApiError(400, "The InstallationId field is required.", "InstallationId");
        _devices[key] = (u.Id, installation);
    }

    public void UnregisterDevice(Caller c, string? pnsHandle)
    {
        var u = c.Need();
        if (string.IsNullOrWhiteSpace(pnsHandle))
            throw new ApiError(400, "The pns_handle field is required.", "pns_handle");
        foreach (var key in _devices.Where(x => x.Value.UserId == u.Id &&
                     (x.Key == pnsHandle || x.Value.Installation.Str("PushChannel") == pnsHandle)).Select(x => x.Key).ToList())
            _devices.Remove(key);
    }

    public int DeviceCount(int userId) => _devices.Count(x => x.Value.UserId == userId);

    /// <summary>The messages sent to organizations and group leaders, oldest first.</summary>
    public IReadOnlyList<JsonObject> Messages => _messages;

    // ------------------------------------------------------------------ tags and memberships

    public object Tags() => _d.TagGroups;

    public object OrganizationTags() => _d.TagGroups.Where(g => _d.OrganizationTagGroupIds.Contains(g.Id)).ToList();

    /// <summary>Each tag set replaces the user's tags of that tag group; tags of other groups stay.</summary>
    public void SaveUserTags(Caller c, JsonArray? sets)
    {
        var u = c.Need();
        SetUserTags(u, sets ?? throw new ApiError(400, "The tagSetDtos field is required.", "tagSetDtos"));
    }

    private void SetUserTags(User u, JsonArray sets)
    {
        foreach (var set in sets.OfType<JsonObject>())
        {
            var groupId = set.Int("TagSetId");
            var ids = set.Ints("TagIds");
            var unknown = ids.FirstOrDefault(id => !_tagById.ContainsKey(id));
            if (unknown != 0)
                throw new ApiError(400, $"Unknown tag {unknown}.", "TagIds");
            u.TagIds.RemoveAll(id => _tagGroupOfTag.TryGetValue(id, out var g) && g == groupId);
            u.TagIds.AddRange(ids.Where(id => !u.TagIds.Contains(id)));
        }
    }

    public object Memberships() => _d.Memberships;

    // ------------------------------------------------------------------ content

    public object Contents(Caller c, ListQuery q) =>
        Page(Sort(Filter(_d.Contents, q, x => x.TagIds, x => $"{x.Title} {x.Excerpt} {x.Article}"), q.Sort, c.User,
                x => x.DatePosted, x => x.Title, x => x.LikedBy.Count * 1000 + x.Views, x => x.TagIds)
            .Select(x => ContentDto(x, c)), q);

    public object RelatedContents(Caller c, int id, ListQuery q)
    {
        var item = Content(id);
        var tags = Expand(item.TagIds);
        return Page(_d.Contents.Where(x => x.Id != id && Expand(x.TagIds).Overlaps(tags))
            .OrderByDescending(x => x.DatePosted).Select(x => ContentDto(x, c)), q);
    }

    public object RelatedStories(Caller c, int id, ListQuery q)
    {
        var item = Content(id);
        var tags = Expand(item.TagIds);
        return Page(_d.Stories.Where(s => s.Status == "Published" &&
                ((item.ChallengeId != null && s.ChallengeId == item.ChallengeId) || Expand(s.TagIds).Overlaps(tags)))
            .OrderByDescending(x => x.DatePosted).Select(x => StoryDto(x, c)), q);
    }

    public object ContentDetails(Caller c, int id)
    {
        var x = Content(id);
        var challenge = x.ChallengeId is int cid ? _d.Challenges.FirstOrDefault(ch => ch.Id == cid && Visible(ch, c.User)) : null;
        return new
        {
            x.Id, Authors = Authors(x.Author), x.DatePosted, x.Excerpt, ExcerptCleaned = Clean(x.Excerpt), x.FeaturePhoto, x.Title,
            Liked = Liked(x.LikedBy, c), StatsModel = Stats(x.LikedBy.Count, x.Views, Comments("content", x.Id), AcceptedCount(challenge)),
            x.Article, x.DateAvailable, x.ContentType, x.VideoUrl, x.VideoStreamingUrl,
            // A relative download (a seed file) is under this server's own address.
            Download = x.Download == null || x.Download.Contains("://") ? x.Download : c.BaseUrl + x.Download, Tags = TagDtos(x.TagIds),
            Challenge = challenge == null ? null : ChallengeDto(challenge, c),
        };
    }

    public void LikeContent(Caller c, int id, bool like) => SetLike(Content(id).LikedBy, c.Need(), like);

    public void ViewContent(int id) => Content(id).Views++;

    private ContentItem Content(int id) => _d.Contents.FirstOrDefault(x => x.Id == id) ?? throw NotFound("Content");

    private object ContentDto(ContentItem x, Caller c)
    {
        var challenge = x.ChallengeId is int cid ? _d.Challenges.FirstOrDefault(ch => ch.Id == cid) : null;
        return new
        {
            x.Id, Authors = Authors(x.Author), x.DatePosted, x.Excerpt, ExcerptCleaned = Clean(x.Excerpt), x.FeaturePhoto, x.Title,
            Liked = Liked(x.LikedBy, c), StatsModel = Stats(x.LikedBy.Count, x.Views, Comments("content", x.Id), AcceptedCount(challenge)),
        };
    }

    // ------------------------------------------------------------------ comments (content, stories, group discussions)

    public object CommentPage(string kind, int targetId, ListQuery q)
    {
        EnsureTarget(kind, targetId);
        var all = _d.Comments.Where(x => x.Kind == kind && x.TargetId == targetId).ToList();
        return Page(all.Where(x => x.ParentId == null).OrderByDescending(x => x.DateCreated).ThenByDescending(x => x.Id)
            .Select(x => CommentDto(x, all)), q);
    }

    public int AddComment(Caller c, string kind, int targetId, string? message, int? parentId = null)
    {
        var u = c.Need();
        EnsureTarget(kind, targetId);
        if (string.IsNullOrWhiteSpace(message))
            throw new ApiError(400, "The comment cannot be empty.", "Comment");
        if (parentId != null && !_d.Comments.Any(x => x.Id == parentId && x.Kind == kind && x.TargetId == targetId))
            throw new ApiError(400, "The comment to reply to does not exist.", "ParentCommentId");
        var comment = new CommentItem
        {
            Id = NextId(_d.Comments, x => x.Id), Kind = kind, TargetId = targetId, ParentId = parentId,
            UserId = u.Id, Message = message.Trim(), DateCreated = DateTime.UtcNow,
        };
        _d.Comments.Add(comment);
        return comment.Id;
    }

    private void EnsureTarget(string kind, int id)
    {
        switch (kind)
        {
            case "content": Content(id); break;
            case "story": if (!_d.Stories.Any(x => x.Id == id)) throw NotFound("Story"); break;
            case "discussion": if (!_d.Discussions.Any(x => x.Id == id)) throw NotFound("Discussion"); break;
        }
    }

    private object CommentDto(CommentItem x, List<CommentItem> all) => new
    {
        x.Id, x.DateCreated, x.Message, PostedBy = AuthorOf(x.UserId),
        CommentReplies = all.Where(r => r.ParentId == x.Id).OrderByDescending(r => r.DateCreated).ThenByDescending(r => r.Id)
            .Select(r => CommentDto(r, all)).ToList(),
    };

    private int Comments(string kind, int id) => _d.Comments.Count(x => x.Kind == kind && x.TargetId == id);

    // ------------------------------------------------------------------ challenges

    public object Challenges(Caller c, ListQuery q)
    {
        var items = _d.Challenges.Where(x => Visible(x, c.User));
        if (q.Mine == true)
            items = c.User is { } u
                ? items.Where(x => x.OwnerUserId == u.Id || x.AcceptedBy.Contains(u.Id) || x.CompletedBy.Contains(u.Id) || x.SkippedBy.Contains(u.Id))
                : Enumerable.Empty<Challenge>();
        return Page(Sort(Filter(items, q, x => x.TagIds, x => $"{x.Title} {x.Description}"), q.Sort, c.User,
                x => x.DatePosted, x => x.Title, x => AcceptedCount(x) * 1000 + x.Views, x => x.TagIds)
            .Select(x => ChallengeDto(x, c)), q);
    }

    public object ChallengeDetails(Caller c, int id) => ChallengeDto(Challenge(id, c), c);

    public object ChallengeContents(Caller c, int id, ListQuery q)
    {
        Challenge(id, c);
        return Page(_d.Contents.Where(x => x.ChallengeId == id).OrderByDescending(x => x.DatePosted).Select(x => ContentDto(x, c)), q);
    }

    public object ChallengeStories(Caller c, int id, ListQuery q)
    {
        Challenge(id, c);
        return Page(_d.Stories.Where(x => x.ChallengeId == id && x.Status == "Published").OrderByDescending(x => x.DatePosted)
            .Select(x => StoryDto(x, c)), q);
    }

    /// <summary>accept/complete/skip each set or clear the caller's flag; completing also counts as accepting.</summary>
    public void SetChallengeState(Caller c, int id, string action, bool on)
    {
        var u = c.Need();
        var x = Challenge(id, c);
        switch (action)
        {
            case "accept": Toggle(x.AcceptedBy, u.Id, on); break;
            case "complete": Toggle(x.CompletedBy, u.Id, on); if (on) x.AcceptedBy.Add(u.Id); break;
            case "skip": Toggle(x.SkippedBy, u.Id, on); break;
        }
    }

    public void ViewChallenge(Caller c, int id) => Challenge(id, c).Views++;

    public object CreateChallenge(Caller c, JsonObject b)
    {
        var u = c.Need();
        var title = b.Str("Title");
        if (string.IsNullOrWhiteSpace(title))
            throw new ApiError(400, "The Title field is required.", "Title");
        var x = new Challenge
        {
            Id = NextId(_d.Challenges, ch => ch.Id), Title = title.Trim(), Description = b.Str("Description"),
            TagIds = KnownTags(b.Ints("TagIds")), DatePosted = DateTime.UtcNow, OwnerUserId = u.Id,
        };
        var photo = b.Str("Photo");
        if (!string.IsNullOrEmpty(photo))
            x.Photo = SaveMedia(photo, "challenge.jpg", c.BaseUrl, "Photo");
        x.AcceptedBy.Add(u.Id);
        _d.Challenges.Add(x);
        return ChallengeDto(x, c);
    }

    private Challenge Challenge(int id, Caller c) =>
        _d.Challenges.FirstOrDefault(x => x.Id == id && Visible(x, c.User)) ?? throw NotFound("Challenge");

    private static bool Visible(Challenge x, User? u) => x.OwnerUserId == null || x.OwnerUserId == u?.Id;

    private static int AcceptedCount(Challenge? x) => x == null ? 0 : x.AcceptedBy.Union(x.CompletedBy).Count();

    private object ChallengeDto(Challenge x, Caller c)
    {
        var uid = c.User?.Id ?? -1;
        return new
        {
            x.Id, x.Title, x.Description, DescriptionCleaned = Clean(x.Description), x.Photo, x.Video, x.VideoStreamingUrl,
            Tags = TagDtos(x.TagIds), Accepted = AcceptedCount(x), Completed = x.CompletedBy.Count,
            AcceptedByUser = x.AcceptedBy.Contains(uid) || x.CompletedBy.Contains(uid), CompletedByUser = x.CompletedBy.Contains(uid),
            SkippedByUser = x.SkippedBy.Contains(uid), x.DateDue, x.DatePosted, IsPersonal = x.OwnerUserId != null, x.Featured,
        };
    }

    // ------------------------------------------------------------------ stories

    public object Stories(Caller c, ListQuery q)
    {
        var items = q.Mine == true
            ? (c.User is { } u ? _d.Stories.Where(x => x.AuthorUserId == u.Id) : Enumerable.Empty<Story>())
            : _d.Stories.Where(x => x.Status == "Published");
        return Page(Sort(Filter(items, q, x => x.TagIds, x => $"{x.Title} {x.Description}"), q.Sort, c.User,
                x => x.DatePosted, x => x.Title, x => x.LikedBy.Count * 1000 + x.Views, x => x.TagIds)
            .Select(x => StoryDto(x, c)), q);
    }

    public object StoryDetails(Caller c, int id)
    {
        var x = Story(id, c);
        var challenge = x.ChallengeId is int cid ? _d.Challenges.FirstOrDefault(ch => ch.Id == cid && Visible(ch, c.User)) : null;
        return new
        {
            x.Id, Authors = Authors(AuthorOf(x.AuthorUserId)), x.DatePosted, Excerpt = Excerpt(x.Description), ExcerptCleaned = Excerpt(x.Description),
            x.FeaturePhoto, x.Title, x.Status, Tags = TagDtos(x.TagIds), Liked = Liked(x.LikedBy, c),
            StatsModel = Stats(x.LikedBy.Count, x.Views, Comments("story", x.Id), AcceptedCount(challenge)),
            x.Description, PhotoGallery = x.PhotoGallery.ToList(), Challenge = challenge == null ? null : ChallengeDto(challenge, c),
            x.VideoStreamingUrl, x.AuthorUserId,
        };
    }

    public void LikeStory(Caller c, int id, bool like) => SetLike(Story(id, c).LikedBy, c.Need(), like);

    public void ViewStory(Caller c, int id) => Story(id, c).Views++;

    public object StoryComments(Caller c, int id, ListQuery q)
    {
        Story(id, c);
        return CommentPage("story", id, q);
    }

    public void CommentStory(Caller c, int id, string? message)
    {
        Story(id, c);
        AddComment(c, "story", id, message);
    }

    /// <summary>A new story waits for the moderators ("Pending", or "Draft" when not published); the author sees it in MyStories.</summary>
    public object CreateStory(Caller c, JsonObject b, Func<string, string?> videoUrlForUid)
    {
        var u = c.Need();
        var title = b.Str("Title");
        if (string.IsNullOrWhiteSpace(title))
            throw new ApiError(400, "The Title field is required.", "Title");
        var challengeId = b.Int("ChallengeId");
        if (challengeId is > 0 && !_d.Challenges.Any(x => x.Id == challengeId && Visible(x, u)))
            throw new ApiError(400, $"Challenge {challengeId} does not exist.", "ChallengeId");
        var uid = b.Str("CloudflareVideoUid");
        string? videoUrl = null;
        if (!string.IsNullOrEmpty(uid))
            videoUrl = videoUrlForUid(uid) ?? throw new ApiError(400, $"No uploaded video has the id {uid}.", "CloudflareVideoUid");
        var story = new Story
        {
            Id = NextId(_d.Stories, x => x.Id), Title = title.Trim(), Description = b.Str("Description"),
            TagIds = KnownTags(b.Ints("TagIds")), ChallengeId = challengeId is > 0 ? challengeId : null, AuthorUserId = u.Id,
            DatePosted = DateTime.UtcNow, Status = b.Bool("PublishStory") == false ? "Draft" : "Pending",
            CloudflareVideoUid = string.IsNullOrEmpty(uid) ? null : uid, VideoStreamingUrl = videoUrl,
        };
        if (b.Get("CoverPhoto") is JsonObject cover && !string.IsNullOrEmpty(cover.Str("File")))
            story.FeaturePhoto = SaveMedia(cover.Str("File")!, cover.Str("FileName") ?? "cover.jpg", c.BaseUrl, "CoverPhoto");
        if (b.Get("PhotoGallery") is JsonArray gallery)
            foreach (var p in gallery.OfType<JsonObject>().Where(p => !string.IsNullOrEmpty(p.Str("File"))))
                story.PhotoGallery.Add(SaveMedia(p.Str("File")!, p.Str("FileName") ?? "photo.jpg", c.BaseUrl, "PhotoGallery"));
        story.FeaturePhoto ??= story.PhotoGallery.FirstOrDefault();
        _d.Stories.Add(story);
        return StoryDetails(c, story.Id);
    }

    public void DeleteStory(Caller c, int id)
    {
        var u = c.Need();
        var x = Story(id, c);
        if (x.AuthorUserId != u.Id)
            throw new ApiError(403, "Only the author can delete this story.");
        _d.Stories.Remove(x);
        _d.Comments.RemoveAll(cm => cm.Kind == "story" && cm.TargetId == id);
    }

    public bool ApproveStory(int id)
    {
        var x = _d.Stories.FirstOrDefault(s => s.Id == id);
        if (x == null) return false;
        x.Status = "Published";
        return true;
    }

    private Story Story(int id, Caller c) =>
        _d.Stories.FirstOrDefault(x => x.Id == id && (x.Status == "Published" || x.AuthorUserId == c.User?.Id)) ?? throw NotFound("Story");

    private object StoryDto(Story x, Caller c)
    {
        var challenge = x.ChallengeId is int cid ? _d.Challenges.FirstOrDefault(ch => ch.Id == cid) : null;
        return new
        {
            x.Id, Authors = Authors(AuthorOf(x.AuthorUserId)), x.DatePosted, Excerpt = Excerpt(x.Description), ExcerptCleaned = Excerpt(x.Description),
            x.FeaturePhoto, x.Title, x.Status, Tags = TagDtos(x.TagIds), Liked = Liked(x.LikedBy, c),
            StatsModel = Stats(x.LikedBy.Count, x.Views, Comments("story", x.Id), AcceptedCount(challenge)),
        };
    }

    // ------------------------------------------------------------------ events

    /// <summary>Upcoming events run soonest first for Newest/Relevant, past events latest first; Oldest reverses either.</summary>
    public object Events(Caller c, ListQuery q, bool upcoming)
    {
        var now = DateTime.UtcNow;
        var items = _d.Events.Where(x => upcoming ? x.EndDate >= now : x.EndDate < now);
        if (q.Mine == true)
            items = c.User is { } u ? items.Where(x => x.RegisteredUserIds.Contains(u.Id)) : Enumerable.Empty<EventItem>();
        items = Filter(items, q, x => x.TagIds, x => $"{x.Title} {x.Location} {x.Overview}");
        var sort = (q.Sort ?? "").ToLowerInvariant();
        items = sort switch
        {
            "alphabetical" => items.OrderBy(x => x.Title, StringComparer.OrdinalIgnoreCase),
            "popular" => items.OrderByDescending(x => Registrations(x)).ThenBy(x => x.StartDate),
            "oldest" => upcoming ? items.OrderByDescending(x => x.StartDate) : items.OrderBy(x => x.StartDate),
            _ => upcoming ? items.OrderBy(x => x.StartDate) : items.OrderByDescending(x => x.StartDate),
        };
        return Page(items.Select(x => EventDto(x, c)), q);
    }

    public object FeaturedEvent(Caller c)
    {
        var upcoming = _d.Events.Where(x => x.EndDate >= DateTime.UtcNow).OrderBy(x => x.StartDate).ToList();
        var x = upcoming.FirstOrDefault(e => e.Featured) ?? upcoming.FirstOrDefault() ?? throw NotFound("Featured event");
        return EventDto(x, c);
    }

    public object EventDetails(Caller c, int id)
    {
        var x = Event(id);
        return new
        {
            x.Id, x.Title, x.FeaturePhoto, FeaturePhotoURL = x.FeaturePhoto, RegistrationCount = Registrations(x), x.Location,
            DisplayShortDates = ShortDates(x.StartDate, x.EndDate), x.Slug, x.IsPhysical, x.IsVirtual,
            x.VirtualSpaceOpenDateUtc, x.VirtualSpaceCloseDateUtc, Tags = TagDtos(x.TagIds), x.CanRegisterAttendees,
            IsCurrentUserRegistered = c.User != null && x.RegisteredUserIds.Contains(c.User.Id),
            HasSessions = x.Schedule.Any(s => s.Sessions.Count > 0), HasSpeakers = x.Speakers.Count > 0,
            HasExhibitors = x.Exhibitors.Count > 0, HasFaq = x.Faq.Count > 0,
            HasPricing = (x.InPersonPricings?.Count ?? 0) + (x.VirtualPricings?.Count ?? 0) > 0,
        };
    }

    public object EventOverview(int id)
    {
        var x = Event(id);
        return new { x.Overview, OverviewCleaned = Clean(x.Overview), Sponsors = x.Sponsors };
    }

    public object EventFaq(int id) =>
        new { Items = Event(id).Faq.Select(f => new { f.Question, f.Answer, AnswerCleaned = Clean(f.Answer) }).ToList() };

    public object EventPricing(int id)
    {
        var x = Event(id);
        return new { x.InPersonPricings, x.VirtualPricings };
    }

    public object EventSchedule(int id) => new { Schedule = Event(id).Schedule };

    public object EventSpeakers(int id) => new { Speakers = Event(id).Speakers };

    public object EventExhibitors(int id)
    {
        var x = Event(id);
        return new
        {
            x.ExhibitHallInfo,
            Organizations = x.Exhibitors.Select(e =>
            {
                var org = _d.Organizations.FirstOrDefault(o => o.Id == e.OrganizationId);
                return new { e.OrganizationId, org?.Name, ImageUrl = org?.FeaturePhoto, e.Booths };
            }).ToList(),
        };
    }

    /// <summary>What the web registration page does: the signed-in web user is registered for the event.</summary>
    public EventItem RegisterForEvent(User u, int id)
    {
        var x = Event(id);
        x.RegisteredUserIds.Add(u.Id);
        return x;
    }

    public EventItem? EventBySlug(string slug) => _d.Events.FirstOrDefault(x => Same(x.Slug, slug));

    private EventItem Event(int id) => _d.Events.FirstOrDefault(x => x.Id == id) ?? throw NotFound("Event");

    private static int Registrations(EventItem x) => x.RegistrationCount + x.RegisteredUserIds.Count;

    private object EventDto(EventItem x, Caller c) => new
    {
        x.Id, x.Title, x.FeaturePhoto, FeaturePhotoURL = x.FeaturePhoto, RegistrationCount = Registrations(x), x.Location,
        DisplayShortDates = ShortDates(x.StartDate, x.EndDate), x.Slug, x.IsPhysical, x.IsVirtual,
        x.VirtualSpaceOpenDateUtc, x.VirtualSpaceCloseDateUtc, Tags = TagDtos(x.TagIds), x.CanRegisterAttendees,
    };

    private static string ShortDates(DateTime start, DateTime end) =>
        start.Date == end.Date ? start.ToString("MMM d, yyyy")
        : start.Year != end.Year ? $"{start:MMM d, yyyy} - {end:MMM d, yyyy}"
        : start.Month == end.Month ? $"{start:MMM d} - {end:%d}, {end:yyyy}"
        : $"{start:MMM d} - {end:MMM d}, {end:yyyy}";

    // ------------------------------------------------------------------ organizations

    public object Organizations(Caller c, ListQuery q)
    {
        var items = _d.Organizations.AsEnumerable();
        if (q.MembershipIds.Count > 0)
            items = items.Where(x => x.MembershipIds.Any(q.MembershipIds.Contains));
        if (q.Mine == true)
        {
            var mine = c.User is { } u
                ? _d.Groups.Where(g => g.Members.TryGetValue(u.Id, out var s) && s == 2).SelectMany(g => g.OrganizationIds).ToHashSet()
                : new HashSet<int>();
            items = items.Where(x => mine.Contains(x.Id));
        }
        return Page(Sort(Filter(items, q, x => x.TagIds, x => $"{x.Name} {x.Abbr} {x.Tagline} {x.Bio}"), q.Sort, c.User,
                x => x.DatePosted, x => x.Name, x => x.LikedBy.Count, x => x.TagIds)
            .Select(OrganizationDto), q);
    }

    public object OrganizationDetails(Caller c, int id)
    {
        var x = Organization(id);
        return new
        {
            x.Id, x.GUID, x.Name, x.Abbr, x.Tagline, x.Bio, BioCleaned = Clean(x.Bio), x.Blog, x.Website, x.Email, x.Phone,
            x.PhoneCountryCode, x.ContactEmail, x.ContactFirstName, x.ContactLastName, x.ContactPhone, x.FeaturePhoto,
            GalleryUrls = x.GalleryUrls.ToList(), x.WelcomeVideo, x.WelcomeVideoEmbedURL, x.Facebook, x.Instagram, x.LinkedIn,
            x.Twitter, x.YouTube, x.Vimeo, x.Pinterest, x.TikTok, x.GooglePlus, Tags = TagDtos(x.TagIds), x.Address,
            Liked = Liked(x.LikedBy, c),
        };
    }

    public object OrganizationEvents(Caller c, int id)
    {
        Organization(id);
        var now = DateTime.UtcNow;
        return _d.Events.Where(x => x.OrganizationIds.Contains(id))
            .OrderBy(x => x.EndDate < now).ThenBy(x => x.EndDate < now ? -x.StartDate.Ticks : x.StartDate.Ticks)
            .Select(x => EventDto(x, c)).ToList();
    }

    public void ContactOrganization(int id, JsonObject b)
    {
        Organization(id);
        foreach (var field in new[] { "firstname", "lastName", "email", "comment" })
            if (string.IsNullOrWhiteSpace(b.Str(field)))
                throw new ApiError(400, $"The {field} field is required.", field);
        if (!b.Str("email")!.Contains('@'))
            throw new ApiError(400, "A valid email address is required.", "email");
        _messages.Add(new JsonObject { ["to"] = $"organization/{id}", ["body"] = b.DeepClone() });
    }

    public void LikeOrganization(Caller c, int id, bool like) => SetLike(Organization(id).LikedBy, c.Need(), like);

    private Organization Organization(int id) => _d.Organizations.FirstOrDefault(x => x.Id == id) ?? throw NotFound("Organization");

    private object OrganizationDto(Organization x) => new { x.Id, x.FeaturePhoto, x.Name, Tags = TagDtos(x.TagIds), x.Address };

    // ------------------------------------------------------------------ groups

    public object Groups(Caller c, ListQuery q)
    {
        var items = _d.Groups.AsEnumerable();
        if (q.Mine == true)
            items = c.User is { } u ? items.Where(g => Status(g, u) == 2) : Enumerable.Empty<Group>();
        return Page(Sort(Filter(items, q, x => x.TagIds, x => $"{x.Name} {x.Description}"), q.Sort, c.User,
                x => x.DatePosted, x => x.Name, x => x.Members.Count(m => m.Value == 2), x => x.TagIds)
            .Select(x => GroupDto(x, c)), q);
    }

    public object GroupDetails(Caller c, int id)
    {
        var x = Group(id);
        return new
        {
            x.Id, x.Name, x.FeaturePhoto, NotificationsEnabled = NotificationsOn(x, c), Status = Status(x, c.User),
            DiscussionCount = DiscussionsOf(x).Count(), MemberCount = x.Members.Count(m => m.Value == 2), PostCount = PostCount(x),
            Tags = TagDtos(x.TagIds), x.DiscussionsEnabled, x.Description, x.DisplayDescriptionToNonMembers, x.PrivacyLevel,
        };
    }

    public object GroupOrganizations(int id, ListQuery q) =>
        Page(Group(id).OrganizationIds.Select(oid => _d.Organizations.FirstOrDefault(o => o.Id == oid)).OfType<Organization>()
            .Select(OrganizationDto), q with { PageSize = Math.Max(q.PageSize, 100) });

    public object GroupMembers(int id, ListQuery q) =>
        Page(Group(id).Members.Where(m => m.Value == 2).Select(m => _d.Users.FirstOrDefault(u => u.Id == m.Key)).OfType<User>()
            .OrderBy(u => u.FirstName).ThenBy(u => u.LastName).Select(u => (object)new
            {
                UserId = u.Id, UserFirstName = u.FirstName, UserLastName = u.LastName, UserEmail = u.Email, UserPrefix = u.Prefix,
                UserShortName = u.DisplayName, UserProfilePic = u.Image, UserFacebookId = u.FacebookId, UserCommunityAlias = u.Alias,
                UserCommunityAvatarUrl = u.Image, CommunityAvatarUrl = u.Image, IsUserAnonymous = false, u.MembershipName,
                u.TitleAtOrganization, DisplayImage = u.Image,
            }), q);

    public object GroupDiscussions(Caller c, int id, ListQuery q) =>
        Page(DiscussionsOf(Group(id)).OrderByDescending(d => d.DatePosted).ThenByDescending(d => d.Id).Select(d => DiscussionDto(d, c)), q);

    public object DiscussionDetails(Caller c, int id, int discussionId)
    {
        var d = Discussion(id, discussionId);
        d.Views++;
        return DiscussionDto(d, c);
    }

    public object DiscussionComments(int id, int discussionId, ListQuery q)
    {
        Discussion(id, discussionId);
        return CommentPage("discussion", discussionId, q);
    }

    public int CommentDiscussion(Caller c, int id, int discussionId, string? message, int? parentId)
    {
        Discussion(id, discussionId);
        return AddComment(c, "discussion", discussionId, message, parentId);
    }

    public void ViewGroup(int id) => Group(id).Views++;

    /// <summary>Public groups admit at once (Approved = 2); private ones wait for approval (1). Returns the new status.</summary>
    public object JoinGroup(Caller c, int id)
    {
        var u = c.Need();
        var g = Group(id);
        if (Status(g, u) is not (1 or 2))
            g.Members[u.Id] = Same(g.PrivacyLevel, "Private") ? 1 : 2;
        return new { Status = Status(g, u) };
    }

    public object LeaveGroup(Caller c, int id)
    {
        var u = c.Need();
        var g = Group(id);
        g.Members.Remove(u.Id);
        g.MutedBy.Remove(u.Id);
        return new { Status = Status(g, u) };
    }

    public void LikeGroup(Caller c, int id) => ToggleIn(Group(id).LikedBy, c.Need().Id);

    public object CreateDiscussion(Caller c, int id, JsonObject b)
    {
        var u = c.Need();
        var g = Group(id);
        if (Status(g, u) != 2)
            throw new ApiError(400, "Only members of this group can start a discussion.");
        if (!g.DiscussionsEnabled)
            throw new ApiError(400, "Discussions are turned off in this group.");
        var message = b.Str("Message");
        if (string.IsNullOrWhiteSpace(message))
            throw new ApiError(400, "The Message field is required.", "Message");
        var text = Clean(message)!;
        var d = new Discussion
        {
            Id = NextId(_d.Discussions, x => x.Id), GroupId = id, Description = message.Trim(),
            Title = text.Length > 60 ? text[..60].TrimEnd() + "…" : text, AuthorUserId = u.Id, DatePosted = DateTime.UtcNow,
            TagIds = g.TagIds.ToList(),
        };
        if (b.Get("CoverPhoto") is JsonObject cover && !string.IsNullOrEmpty(cover.Str("File")))
            d.FeaturePhoto = SaveMedia(cover.Str("File")!, cover.Str("FileName") ?? "cover.jpg", c.BaseUrl, "CoverPhoto");
        if (b.Get("PhotoGallery") is JsonArray gallery)
            foreach (var p in gallery.OfType<JsonObject>().Where(p => !string.IsNullOrEmpty(p.Str("File"))))
                d.PhotoGallery.Add(SaveMedia(p.Str("File")!, p.Str("FileName") ?? "photo.jpg", c.BaseUrl, "PhotoGallery"));
        d.FeaturePhoto ??= d.PhotoGallery.FirstOrDefault();
        _d.Discussions.Add(d);
        return DiscussionDto(d, c);
    }

    public void LikeDiscussion(Caller c, int id, int discussionId) => ToggleIn(Discussion(id, discussionId).LikedBy, c.Need().Id);

    public void ToggleDiscussionNotifications(Caller c, int id, int discussionId) =>
        ToggleIn(Discussion(id, discussionId).MutedBy, c.Need().Id);

    public void ToggleGroupNotifications(Caller c, int id) => ToggleIn(Group(id).MutedBy, c.Need().Id);

    public void ContactLeaders(Caller c, int id, string? message)
    {
        var u = c.Need();
        Group(id);
        if (string.IsNullOrWhiteSpace(message))
            throw new ApiError(400, "The message field is required.", "message");
        _messages.Add(new JsonObject { ["to"] = $"group/{id}/leaders", ["from"] = u.Id, ["message"] = message });
    }

    public void DeleteDiscussion(Caller c, int id, int discussionId)
    {
        var u = c.Need();
        var d = Discussion(id, discussionId);
        if (d.AuthorUserId != u.Id)
            throw new ApiError(403, "Only the author can delete this discussion.");
        _d.Discussions.Remove(d);
        _d.Comments.RemoveAll(x => x.Kind == "discussion" && x.TargetId == discussionId);
    }

    private Group Group(int id) => _d.Groups.FirstOrDefault(x => x.Id == id) ?? throw NotFound("Group");

    private Discussion Discussion(int id, int discussionId)
    {
        Group(id);
        return _d.Discussions.FirstOrDefault(x => x.Id == discussionId && x.GroupId == id) ?? throw NotFound("Discussion");
    }

    private IEnumerable<Discussion> DiscussionsOf(Group g) => _d.Discussions.Where(d => d.GroupId == g.Id);

    private int PostCount(Group g) => DiscussionsOf(g).Sum(d => 1 + Comments("discussion", d.Id));

    private static int Status(Group g, User? u) => u != null && g.Members.TryGetValue(u.Id, out var s) ? s : 0;

    private static bool NotificationsOn(Group g, Caller c) => Status(g, c.User) == 2 && !g.MutedBy.Contains(c.User!.Id);

    private object GroupDto(Group x, Caller c) => new
    {
        x.Id, x.Name, x.FeaturePhoto, NotificationsEnabled = NotificationsOn(x, c), Status = Status(x, c.User),
        DiscussionCount = DiscussionsOf(x).Count(), MemberCount = x.Members.Count(m => m.Value == 2), PostCount = PostCount(x),
        Tags = TagDtos(x.TagIds), x.DiscussionsEnabled,
    };

    private object DiscussionDto(Discussion d, Caller c) => new
    {
        d.Id, d.Title, Excerpt = Excerpt(d.Description), ExcerptCleaned = Excerpt(d.Description), d.DatePosted, d.FeaturePhoto,
        Liked = Liked(d.LikedBy, c), NotificationsDisabled = c.User != null && d.MutedBy.Contains(c.User.Id), d.Description,
        CanDelete = c.User != null && d.AuthorUserId == c.User.Id, PhotoGallery = d.PhotoGallery.ToList(),
        StatsModel = Stats(d.LikedBy.Count, d.Views, Comments("discussion", d.Id), 0), Authors = Authors(AuthorOf(d.AuthorUserId)),
        Tags = TagDtos(d.TagIds),
    };

    // ------------------------------------------------------------------ media (uploaded images, served back at /media)

    public string SaveMedia(string base64, string fileName, string baseUrl, string field)
    {
        var comma = base64.IndexOf(',');
        if (base64.StartsWith("data:") && comma > 0)
            base64 = base64[(comma + 1)..];
        byte[] bytes;
        try { bytes = Convert.FromBase64String(base64); }
        catch (FormatException) { throw new ApiError(400, "The file is not valid base64.", field); }
        var name = Regex.Replace(Path.GetFileName(fileName), "[^A-Za-z0-9._-]", "_");
        var key = $"{_nextMedia++}/{(string.IsNullOrEmpty(name) ? "file" : name)}";
        _media[key] = (bytes, ContentTypeOf(name));
        return $"{baseUrl}media/{key}";
    }

    public (byte[] Data, string ContentType)? Media(string key) => _media.TryGetValue(key, out var m) ? m : null;

    public static string ContentTypeOf(string name) => Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".jpg" or ".jpeg" => "image/jpeg", ".png" => "image/png", ".gif" => "image/gif", ".webp" => "image/webp",
        ".mp4" => "video/mp4", ".mov" => "video/quicktime", ".pdf" => "application/pdf", _ => "application/octet-stream",
    };

    // ------------------------------------------------------------------ shared rules

    private IEnumerable<T> Filter<T>(IEnumerable<T> items, ListQuery q, Func<T, List<int>> tags, Func<T, string> text)
    {
        if (q.TagIds.Count > 0)
            items = items.Where(x => Expand(tags(x)).Overlaps(q.TagIds));
        if (!string.IsNullOrWhiteSpace(q.Keyword))
            items = items.Where(x => Clean(text(x))!.Contains(q.Keyword.Trim(), StringComparison.OrdinalIgnoreCase));
        return items;
    }

    /// <summary>
    /// Newest (also All and the default): latest first. Oldest: earliest first. Popular: the popularity score, then latest.
    /// Alphabetical: by title/name. Relevant: most tags shared with the caller's interests, then latest. ThisWeek: the last
    /// 7 days, latest first. Sort values are matched without case (the app sends "NEWEST" too).
    /// </summary>
    private IEnumerable<T> Sort<T>(IEnumerable<T> items, string? sort, User? me, Func<T, DateTime> date, Func<T, string?> title,
        Func<T, int> popularity, Func<T, List<int>> tags)
    {
        switch ((sort ?? "").ToLowerInvariant())
        {
            case "oldest": return items.OrderBy(date);
            case "popular": return items.OrderByDescending(popularity).ThenByDescending(date);
            case "alphabetical": return items.OrderBy(x => title(x) ?? "", StringComparer.OrdinalIgnoreCase);
            case "thisweek": return items.Where(x => date(x) >= DateTime.UtcNow.AddDays(-7)).OrderByDescending(date);
            case "relevant":
                var mine = me == null ? new HashSet<int>() : Expand(me.TagIds);
                return items.OrderByDescending(x => Expand(tags(x)).Count(mine.Contains)).ThenByDescending(date);
            default: return items.OrderByDescending(date);
        }
    }

    private static object Page(IEnumerable<object> items, ListQuery q)
    {
        var all = items.ToList();
        return new { Page = q.Page, PageSize = q.PageSize, Total = all.Count, Results = all.Skip((q.Page - 1) * q.PageSize).Take(q.PageSize).ToList() };
    }

    /// <summary>A sub-tag also counts as its parent tag.</summary>
    private HashSet<int> Expand(IEnumerable<int> ids)
    {
        var set = new HashSet<int>(ids);
        foreach (var id in set.ToList())
            if (_parentTag.TryGetValue(id, out var parent)) set.Add(parent);
        return set;
    }

    private List<int> KnownTags(List<int> ids)
    {
        var unknown = ids.FirstOrDefault(id => !_tagById.ContainsKey(id));
        if (unknown != 0)
            throw new ApiError(400, $"Unknown tag {unknown}.", "TagIds");
        return ids.Distinct().ToList();
    }

    private List<object> TagDtos(IEnumerable<int> ids) =>
        ids.Where(_tagById.ContainsKey).Select(id => (object)new { Id = id, _tagById[id].Name, SubTags = new List<object>() }).ToList();

    private static object Stats(int likes, int views, int comments, int accepted) =>
        new { ChallengesAccepted = accepted, Comments = comments, Likes = likes, Views = views };

    private static bool Liked(HashSet<int> likedBy, Caller c) => c.User != null && likedBy.Contains(c.User.Id);

    private static void SetLike(HashSet<int> likedBy, User u, bool like) => Toggle(likedBy, u.Id, like);

    private static void Toggle(HashSet<int> set, int id, bool on)
    {
        if (on) set.Add(id); else set.Remove(id);
    }

    private static void ToggleIn(HashSet<int> set, int id)
    {
        if (!set.Remove(id)) set.Add(id);
    }

    private Author AuthorOf(int userId)
    {
        var u = _d.Users.FirstOrDefault(x => x.Id == userId);
        return new Author { DisplayName = u?.DisplayName ?? "Former member", Image = u?.Image };
    }

    private static List<Author> Authors(Author? a) => a == null ? new List<Author>() : new List<Author> { a };

    private static string? Clean(string? html) =>
        html == null ? null
            : Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), @"\s+([.,;:!?])|\s+", m => m.Groups[1].Success ? m.Groups[1].Value : " ").Trim();

    private static string? Excerpt(string? html)
    {
        var text = Clean(html);
        return text == null || text.Length <= 160 ? text : text[..160].TrimEnd() + "…";
    }

    private static ApiError NotFound(string what) => new(404, $"{what} not found.");

    private static bool Same(string? a, string? b) => a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>Ids only grow, so a deleted record's id never comes back for a new one.</summary>
    private int NextId<T>(List<T> items, Func<T, int> id)
    {
        var next = Math.Max(_lastIds[typeof(T)], items.Select(id).DefaultIfEmpty(0).Max()) + 1;
        _lastIds[typeof(T)] = next;
        return next;
    }

    private static string NewSecret(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    private static Setting Clone(Setting s) =>
        new() { Name = s.Name, Description = s.Description, Type = s.Type, PushEnabled = s.PushEnabled, EmailEnabled = s.EmailEnabled };
}

/// <summary>The list query the app sends: Page, PageSize, Sort, TagIds (repeated), Keyword, a "mine" flag, Memberships.</summary>
public sealed record ListQuery(int Page, int PageSize, string? Sort, List<int> TagIds, string? Keyword, bool? Mine, List<int> MembershipIds)
{
    public static ListQuery From(HttpRequest r, string? mineKey = null, int defaultPageSize = 10)
    {
        int Int(string key, int fallback) => int.TryParse(r.Query[key].ToString(), out var v) ? v : fallback;
        List<int> Ints(string key) => r.Query[key].Select(v => int.TryParse(v, out var i) ? i : (int?)null).OfType<int>().ToList();
        bool? mine = mineKey != null && bool.TryParse(r.Query[mineKey].ToString(), out var m) ? m : null;
        var keyword = r.Query["Keyword"].ToString();
        return new ListQuery(Math.Max(1, Int("Page", 1)), Math.Clamp(Int("PageSize", defaultPageSize), 1, 100), r.Query["Sort"].ToString(),
            Ints("TagIds"), string.IsNullOrWhiteSpace(keyword) ? null : keyword, mine, Ints("Memberships"));
    }
}
