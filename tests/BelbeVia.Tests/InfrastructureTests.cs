/*
 * These tests run TaldeRexHttpClient, CmTusClient and NotificationActionService against in-process
 * fakes. ApiListener is a real HTTP server on a loopback port. It records each request and answers
 * from a scripted list or function, and RecordingNavigationService captures navigation calls
 * instead of showing pages. Each HTTP test points the app at the listener through environment
 * variables before building a client, then counts the recorded requests to check headers, bodies
 * and how many attempts were made. Environment variables, the stored token and App.GuestUser are
 * process-wide, so the assembly attribute below runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BelbeVia.Common;
using BelbeVia.Infrastructure;
using BelbeVia.Models.Infrastructure;
using Prism.Navigation;
using Xamarin.Essentials;
using Xunit;

// The tests share static state (environment variables, the stored token, App.GuestUser).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelbeVia.Tests
{
    /// <summary>
    /// TaldeRexHttpClient against a local HTTP listener: the app is pointed at it through
    /// BELBEVIA_(PROD_)API_ADDRESS, and its SecureStorage lives in a fresh BELBEVIA_DATA_DIR.
    /// </summary>
    public class TaldeRexHttpClientTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// folder name and its SecureStorage starts with no token.
        /// </summary>
        readonly string _dataDir = Path.Combine(Path.GetTempPath(), "belbevia-tests-" + Guid.NewGuid().ToString("N"));
        readonly RecordingNavigationService _navigation = new RecordingNavigationService();

        public TaldeRexHttpClientTests()
        {
            TestPlatform.Init();
            // Set before any client or SecureStorage call in the test, so stored tokens land in
            // this test's folder.
            Environment.SetEnvironmentVariable("BELBEVIA_DATA_DIR", _dataDir);
        }

        public void Dispose()
        {
            // Undoes the guest flag that UnauthorizedLogsOutOnlyASignedInUser sets, then removes
            // the folder and everything stored in it.
            App.GuestUser = false;
            Directory.Delete(_dataDir, true);
        }

        /// <summary>
        /// Both addresses are set so the client reaches the listener whichever one it reads. The
        /// client is built after they are set, which is why each new listener needs a new client.
        /// </summary>
        TaldeRexHttpClient ClientFor(ApiListener api)
        {
            Environment.SetEnvironmentVariable("BELBEVIA_API_ADDRESS", api.Address);
            Environment.SetEnvironmentVariable("BELBEVIA_PROD_API_ADDRESS", api.Address);
            return new TaldeRexHttpClient(_navigation);
        }

        /// <summary>
        /// Writes the JSON shape the client reads its token from. Only AccessToken is filled, and
        /// the value is inserted unescaped, so it must contain no quotes.
        /// </summary>
        static Task StoreToken(string accessToken) => SecureStorage.SetAsync("cm_token", "{\"AccessToken\":\"" + accessToken + "\"}");

        [Fact]
        public async Task AuthorizationComesFromTheStoredTokenAndIsLoadedOnce()
        {
            // One pair given, so every request gets 200 with an empty JSON object.
            using (var api = new ApiListener((200, "{}")))
            {
                var client = ClientFor(api);
                await StoreToken("first");

                // The third argument turns authentication off, which is why the first recorded
                // Authorization is null.
                await client.Get<object>("v1/tags", "", false);
                await client.Get<object>("v1/accounts", "/profile");
                // Storing a new token does not change the header on the next call, because the
                // client keeps the token it already loaded.
                await StoreToken("second");
                await client.Get<object>("v1/accounts", "/profile");
                // After DeAuthenticate the next authenticated call reads storage again and picks
                // up "second".
                client.DeAuthenticate();
                await client.Post<object>("v1/stories", "/1/views");

                Assert.Equal(new[] { "GET /v1/tags", "GET /v1/accounts/profile", "GET /v1/accounts/profile", "POST /v1/stories/1/views" },
                    api.Requests.Select(r => r.Method + " " + r.Path));
                // An anonymous call sends none; the token is read once and kept until DeAuthenticate.
                Assert.Equal(new[] { null, "Bearer first", "Bearer first", "Bearer second" }, api.Requests.Select(r => r.Authorization));
                // Every request, anonymous ones included, carries the community GUID for whichever
                // environment App.IsProd selects.
                var community = App.IsProd ? AppConfig.ProdCommunityGuid : AppConfig.CommunityGuid;
                Assert.All(api.Requests, r => Assert.Equal(community, r.Community));
            }
        }

        [Fact]
        public async Task FailedCallsAreRetriedUpToFourTimesButDeleteIsNot()
        {
            // Requests 1 and 2 get 500 and request 3 gets 200; any later request would also get
            // 200.
            using (var api = new ApiListener((500, "down"), (500, "down"), (200, "{\"AccessToken\":\"t\"}")))
            {
                var result = await ClientFor(api).Get<Models.Api.AuthTokenDto>("v1/accounts", "/cmtoken");

                Assert.True(result.IsSuccessful);
                Assert.Equal("t", result.Data.AccessToken);
                // Three requests means the two failures were retried and the third succeeded,
                // ending the loop.
                Assert.Equal(3, api.Requests.Count);
            }

            // Every request gets 404, so the attempt count shows the retry limit.
            using (var api = new ApiListener((404, "no such thing")))
            {
                var client = ClientFor(api);
                var result = await client.Get<object>("v1/contents", "/9");

                Assert.False(result.IsSuccessful);
                Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
                Assert.Equal("no such thing", result.ErrorMessage);
                // A persistent failure gives four requests in total, and the body text comes back
                // as ErrorMessage.
                Assert.Equal(4, api.Requests.Count);

                // Delete adds exactly one request, taking the count from 4 to 5, so it is not
                // retried.
                var deleted = await client.Delete("v1/stories", "/9");
                Assert.False(deleted.IsSuccessful);
                Assert.Equal(5, api.Requests.Count);
            }
        }

        [Fact]
        public async Task UnauthorizedLogsOutOnlyASignedInUser()
        {
            // Every request gets 401 with an empty body.
            using (var api = new ApiListener((401, "")))
            {
                // Guest: the failure comes back, the token stays and nothing navigates.
                App.GuestUser = true;
                await StoreToken("guest");
                var guest = await ClientFor(api).Get<object>("v1/accounts", "/profile");
                Assert.Equal(HttpStatusCode.Unauthorized, guest.StatusCode);
                Assert.NotNull(await SecureStorage.GetAsync("cm_token"));

                // No token sent: no logout either.
                App.GuestUser = false;
                // With no token stored the call sends no Authorization header. After this, two
                // requests have been made and no navigation has happened.
                SecureStorage.Remove("cm_token");
                await ClientFor(api).Get<object>("v1/accounts", "/profile");
                Assert.Empty(_navigation.Calls);
                Assert.Equal(2, api.Requests.Count);

                // Signed in: one attempt, the token is dropped and the app goes to a fresh login page.
                await StoreToken("expired");
                var client = ClientFor(api);
                var result = await client.Get<object>("v1/accounts", "/profile");
                // The logout navigation may complete after Get returns, so the test waits for the
                // first NavigateAsync. WaitAsync throws a TimeoutException if it has not happened
                // within five seconds.
                await _navigation.Navigated.Task.WaitAsync(TimeSpan.FromSeconds(5));

                Assert.False(result.IsSuccessful);
                // Three requests in total means the signed-in 401 got a single attempt.
                Assert.Equal(3, api.Requests.Count);
                Assert.Null(await SecureStorage.GetAsync("cm_token"));
                // Assert.Single also proves exactly one navigation happened, to the absolute path
                // of the login page.
                Assert.Equal("/" + Pages.LoginPage, Assert.Single(_navigation.Calls).Name);

                await StoreToken("fresh");
                await client.Get<object>("v1/accounts", "/profile");
                // The same client sends the newly stored token, so the logout also cleared the
                // token the client had kept. This is request 4.
                Assert.Equal("Bearer fresh", api.Requests.Last().Authorization);

                // A POST's 401 with an empty body keeps its status too: one attempt.
                var posted = await client.Post<object>("v1/stories", "/1/views");
                Assert.Equal(HttpStatusCode.Unauthorized, posted.StatusCode);
                // Request 5: a 401 on a POST is not retried either.
                Assert.Equal(5, api.Requests.Count);
            }
        }

        [Fact]
        public async Task ClientErrorOnPostIsReadAsErrorModel()
        {
            // Here the answer depends only on the path. "/v1/accounts" gets a ModelState error,
            // "/v1/accounts/password" gets a message-only error, and anything else gets a token.
            using (var api = new ApiListener((n, path) =>
                path == "/v1/accounts" ? (400, "{\"Message\":\"The request is invalid.\",\"ModelState\":{\"dto.Email\":[\"The email is taken.\",\"Second\"],\"dto.Name\":[\"Other\"]}}")
                : path == "/v1/accounts/password" ? (400, "{\"Message\":\"The request is invalid.\"}")
                : (200, "{\"AccessToken\":\"new\"}")))
            {
                var client = ClientFor(api);
                var content = new StringContent("{}", Encoding.UTF8, "application/json");

                // The expected ErrorMessage is the first message under the first ModelState key,
                // so "Second" and the dto.Name entry are ignored.
                var withModelState = await client.Post<object>(route: "v1/accounts", subroute: "", content: content, needAuth: false);
                var withMessage = await client.Post<object>("v1/accounts", "/password");
                // Form content with authentication off; its path "/token" falls through to the 200
                // answer.
                var ok = await client.Post<Models.Api.AuthTokenDto>("token", "", new StringContent("grant_type=password"), false);

                Assert.Equal(HttpStatusCode.BadRequest, withModelState.StatusCode);
                Assert.Equal("The email is taken.", withModelState.ErrorMessage);
                Assert.Equal("The request is invalid.", withMessage.ErrorMessage);
                // A 400 on this POST is retried to four attempts. Each attempt carries the body
                // "{}", so the same content is sent again on every retry.
                Assert.Equal(4, api.Requests.Count(r => r.Path == "/v1/accounts"));
                Assert.All(api.Requests.Where(r => r.Path == "/v1/accounts"), r => Assert.Equal("{}", r.Body));
                Assert.True(ok.IsSuccessful);
                Assert.Equal("new", ok.Data.AccessToken);
                // StringData holds the raw response text alongside the deserialized Data.
                Assert.Equal("{\"AccessToken\":\"new\"}", ok.StringData);
            }
        }
    }

    public class CmTusClientTests
    {
        [Fact]
        public async Task CreateGivesTheUploadAddressAndTheServersVideoId()
        {
            using (var api = new ApiListener((201, "")))
            {
                // Headers go out with every answer. The relative Location is resolved against the
                // listener, giving api.Address + "stream/v42", and the stream-media-id value
                // becomes the video id.
                api.Headers["Location"] = "/stream/v42";
                api.Headers["stream-media-id"] = "v42";
                ICmTusClient client = new CmTusClient();
                // The assertion below shows that AdditionalHeaders entries are sent on the create
                // POST.
                client.AdditionalHeaders.Add("Authorization", "Bearer cf");

                (var fileUrl, var videoId) = await client.CreateAsync(api.Address + "stream", 1234);

                Assert.Equal(api.Address + "stream/v42", fileUrl);
                Assert.Equal("v42", videoId);
                Assert.Equal(("POST", "/stream", "Bearer cf"), (api.Requests[0].Method, api.Requests[0].Path, api.Requests[0].Authorization));
            }
        }
    }

    public class NotificationActionServiceTests
    {
        /// <summary>
        /// Each row holds a notification type, the page it should open, and its parameters as
        /// "key=value" in order. ResourceId is 12 and GroupId is 5, so "=5" appears only for group
        /// and discussion routes.
        /// </summary>
        public static IEnumerable<object[]> Routes() => new[]
        {
            new object[] { "NewChallenge", Pages.ChallengeDetailsPage, new[] { Parameters.ChallengeId + "=12" } },
            new object[] { "ChallengePendingReminder", Pages.ChallengeDetailsPage, new[] { Parameters.ChallengeId + "=12" } },
            new object[] { "NewContentAvailable", Pages.ContentDetailsPage, new[] { Parameters.ContentId + "=12" } },
            new object[] { "ShareStoryReminder", Pages.AddStoryPage, new[] { Parameters.ChallengeId + "=12" } },
            new object[] { "NewComment", Pages.StoryDetailsPage, new[] { Parameters.StoryId + "=12" } },
            new object[] { "NewDiscussionAvailable", Pages.GroupDetailsPage, new[] { Parameters.GroupId + "=5" } },
            new object[] { "NewCommentOnDiscussion", Pages.DiscussionDetails, new[] { Parameters.DiscussionId + "=12", Parameters.GroupId + "=5" } },
            new object[] { "NewReply", Pages.DiscussionDetails, new[] { Parameters.DiscussionId + "=12", Parameters.GroupId + "=5" } },
        };

        [Theory]
        [MemberData(nameof(Routes))]
        public void EachNotificationTypeOpensItsPageModally(string type, string page, string[] parameters)
        {
            TestPlatform.Init();
            var navigation = new RecordingNavigationService();

            // The model carries both ids for every row, so the expected parameter lists also prove
            // which ids each route leaves out.
            new NotificationActionService(navigation).RouteNotification(new NotificationModel { NotificationType = type, ResourceId = "12", GroupId = "5" });

            var call = Assert.Single(navigation.Calls);
            Assert.Equal(page, call.Name);
            Assert.Equal(parameters, call.Parameters.Select(p => p.Key + "=" + p.Value));
            // Every listed route asks for modal navigation, not just a non-null flag.
            Assert.True(call.Modal);
        }

        [Fact]
        public void UnknownTypesGoNowhere()
        {
            TestPlatform.Init();
            var navigation = new RecordingNavigationService();
            var service = new NotificationActionService(navigation);

            // An unknown type and an all-default model must both return without navigating and
            // without throwing.
            service.RouteNotification(new NotificationModel { NotificationType = "Birthday", ResourceId = "1" });
            service.RouteNotification(new NotificationModel());

            Assert.Empty(navigation.Calls);
        }
    }

    /// <summary>Records each navigation it is asked for.</summary>
    class RecordingNavigationService : INavigationService
    {
        /// <summary>
        /// Null parameters are stored as an empty collection so tests can enumerate them. Modal
        /// stays null when the caller passes no flag.
        /// </summary>
        public List<(string Name, INavigationParameters Parameters, bool? Modal)> Calls { get; } = new List<(string, INavigationParameters, bool?)>();
        /// <summary>
        /// Completed by the first navigation; later TrySetResult calls do nothing, so it signals
        /// only the first call.
        /// </summary>
        public TaskCompletionSource<bool> Navigated { get; } = new TaskCompletionSource<bool>();

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            // Locked because a navigation may arrive from a thread other than the test's, as the
            // logout after a 401 can.
            lock (Calls) Calls.Add((name, parameters ?? new NavigationParameters(), useModalNavigation));
            Navigated.TrySetResult(true);
            return Task.FromResult<INavigationResult>(null);
        }

        /// <summary>
        /// Only forward navigation is recorded; a code path that goes back makes the test fail with
        /// NotSupportedException.
        /// </summary>
        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true) =>
            throw new NotSupportedException();

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null) => throw new NotSupportedException();
    }

    /// <summary>
    /// An HTTP server on a free 127.0.0.1 port that records every request and answers it with a
    /// (status, body) pair: chosen from the request's number and path, or the given pairs in
    /// order, repeating the last one.
    /// </summary>
    sealed class ApiListener : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Takes the 1-based number of the request and its path, and returns the status and body to
        /// send.
        /// </summary>
        readonly Func<int, string, (int Status, string Body)> _answer;

        public List<(string Method, string Path, string Authorization, string Community, string Body)> Requests { get; } =
            new List<(string, string, string, string, string)>();

        public string Address { get; }

        // Sent with every answer.
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Math.Min clamps to the last pair. With three answers, requests 1 to 3 get indexes 0 to
        /// 2, and request 5 gets index 2 again.
        /// </summary>
        public ApiListener(params (int Status, string Body)[] answers) : this((n, path) => answers[Math.Min(n, answers.Length) - 1])
        {
        }

        public ApiListener(Func<int, string, (int Status, string Body)> answer)
        {
            _answer = answer;
            // Binding port 0 makes the OS pick a free port. The probe is stopped so HttpListener
            // can then bind that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            // The serve loop runs in the background; Dispose ends it by closing the listener.
            _ = Task.Run(Serve);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose has closed the listener, which ends the
                // loop.
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }

                var request = context.Request;
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                (int Status, string Body) answer;
                // Adding the request and reading Count under one lock makes the number passed to
                // _answer that request's position, while tests read Requests from their own
                // thread.
                lock (Requests)
                {
                    Requests.Add((request.HttpMethod, request.Url.AbsolutePath, request.Headers["Authorization"], request.Headers["Community"], body));
                    answer = _answer(Requests.Count, request.Url.AbsolutePath);
                }

                var bytes = Encoding.UTF8.GetBytes(answer.Body);
                context.Response.StatusCode = answer.Status;
                foreach (var header in Headers)
                    context.Response.Headers[header.Key] = header.Value;
                context.Response.ContentType = "application/json";
                // The length is set before the body is written, and Close then completes the
                // response so the client stops waiting.
                context.Response.ContentLength64 = bytes.Length;
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Closing stops listening and makes the pending GetContextAsync in Serve fail, so the loop
        /// returns.
        /// </summary>
        public void Dispose() => _listener.Close();
    }
}
