/*
 * Drives the app's start and sign-in screens from end to end on Android. Each test launches
 * MainActivity and waits for a given page to be on top. It then runs view-model commands or types
 * into entries, and checks what ended up in SecureStorage and in the account store of the API
 * server that the test base hosts. Helpers read the stored "cm_token" JSON, turn it into a server
 * account through OnServer, and wait for labels that are visible all the way up their parent
 * chain. Tests that change process-wide switches (environment variables, the notification flag,
 * the Prod/QA toggle) set them back in finally blocks, so later tests in the same collection start
 * from the defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using BelbeVia.Api;
using BelbeVia.Infrastructure;
using BelbeVia.Models.Api;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using NativeMedia;
using Newtonsoft.Json;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>The start and sign-in jobs, from MainActivity's start, as a user goes through them.</summary>
    [Collection("Android start")]
    public class SignInJobTests : AppTestBase
    {
        public SignInJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Casts the page's BindingContext to T. A page bound to any other view model throws
        /// InvalidCastException here, so each call also checks which view model the page received.
        /// </summary>
        static T Vm<T>(Page page) => (T)page.BindingContext;

        /// <summary>
        /// The read blocks on .Result. When nothing is stored, the "{}" fallback deserializes to a
        /// DTO whose AccessToken is null, so callers get null rather than an exception. A guest
        /// start stores "{}" as well (see ContinueAsGuest), which also gives null.
        /// </summary>
        static string StoredToken() =>
            JsonConvert.DeserializeObject<AuthTokenDto>(SecureStorage.GetAsync("cm_token").Result ?? "{}").AccessToken;

        // The account the stored token signs in at the backend, and whether this device is registered for its pushes.
        (User User, int Devices) SignedIn()
        {
            var token = StoredToken();
            // Returns (null, 0) when no server account matches the token, for example with no
            // token or a guest token, so tests can compare the whole pair in one assertion. The
            // device count is the number of push registrations the server holds for that user id.
            return OnServer(s => s.UserForToken(token) is User u ? (u, s.DeviceCount(u.Id)) : (null, 0));
        }

        // A message the page shows in a visible label (its own, or an error view's).
        static void WaitForShownText(Page page, string text) =>
            WaitUntil(() => Descendants(page).OfType<Label>().Any(l => l.Text == text && Shown(l)), () => $"\"{text}\" is not shown on {page.GetType().Name}");

        /// <summary>
        /// Walks up the parents until it reaches a Page, which counts as shown. Any invisible
        /// element on the way makes the result false. A detached element (null parent) is neither a
        /// Page nor a VisualElement, so it is also false. Example: a label whose own IsVisible is
        /// true, inside a hidden error layout, is not shown.
        /// </summary>
        static bool Shown(Element element) => element is Page || element is VisualElement v && v.IsVisible && Shown(v.Parent);

        // Past onboarding with no token: the login page.
        static LoginPage StartAtLogin()
        {
            // Setting the onboarding flag before Launch is what makes the start skip the
            // onboarding pages. With no "cm_token" stored, the start then lands on the login page.
            SecureStorage.SetAsync("onboarding", "yes").Wait();
            Launch();
            return WaitForTopPage<LoginPage>();
        }

        // Its LOG IN button: the email, Facebook and Apple sign-in page (modal).
        static UserLoginPage OpenUserLogin(LoginPage login)
        {
            Tap(login, Vm<LoginPageViewModel>(login).LoginCommand);
            return WaitForTopPage<UserLoginPage>();
        }

        /// <summary>
        /// With skip false, Next is tapped three times and four titles are collected: the first one
        /// before any tap. A fourth Next, on the last step, finishes onboarding. With skip true,
        /// one Next is tapped and then Skip. Both paths must end on the login page with the flag
        /// stored.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Onboarding(bool skip)
        {
            Launch();
            var page = WaitForTopPage<OnboardingFlowPage>();
            var vm = Vm<OnboardingFlowPageViewModel>(page);
            var titles = new List<string> { vm.Title };
            // The loop bound is 1 when skipping and 3 otherwise. Example: skip false gives steps
            // 1, 2 and 3, so titles holds four entries, which the assertion below compares.
            for (var step = 1; step <= (skip ? 1 : 3); step++)
            {
                Tap(page, vm.NextCommand);
                // The title is read only after SelectedIndex reaches this step, so it belongs to
                // that step and not to the one before.
                WaitUntil(() => vm.SelectedIndex == step);
                titles.Add(vm.Title);
            }
            if (skip)
            {
                Tap(page, vm.SkipOnboardingCommand);
            }
            else
            {
                // Titles are only checked on the full path; the skip path collects just two of
                // them.
                Assert.Equal(new[] { "What is One at a Time?", "Content", "Challenges", "Stories" }, titles);
                Assert.Equal("GET STARTED", vm.NextButtonText);
                Tap(page, vm.NextCommand);
            }

            WaitForTopPage<LoginPage>();
            Assert.Equal("yes", SecureStorage.GetAsync("onboarding").Result);
        }

        [Fact]
        public void ContinueAsGuest()
        {
            var login = StartAtLogin();
            Tap(login, Vm<LoginPageViewModel>(login).GuestLoginCommand);

            WaitForTopPage<HomePage>();
            // A guest start stores the literal "{}" (an empty JSON object) as its token, not
            // nothing at all.
            Assert.Equal("{}", SecureStorage.GetAsync("cm_token").Result);
            Assert.True(App.GuestUser);

            // The profile is for members: the guest sees the login message, and its button goes to the login page.
            var profile = OpenFromMoreMenu("Profile");
            var vm = Vm<ProfilePageViewModel>(profile);
            WaitForShownText(profile, "You need to log in to be able to see this page");

            Tap(profile, vm.GoToLoginCommand);
            WaitForTopPage<LoginPage>();
        }

        [Fact]
        public void SwitchEnvironment()
        {
            // Port 0 lets the operating system choose a free port. This second server plays the QA
            // backend, and its address is passed to the app through BELBEVIA_API_ADDRESS before
            // launch.
            using (var qa = ApiServer.Start(port: 0, debug: true))
            {
                Environment.SetEnvironmentVariable("BELBEVIA_API_ADDRESS", qa.BaseAddress);
                // Signed in on Prod, then signed out: the app's API client already exists.
                SignIn();
                Launch();
                WaitForTopPage<HomePage>();
                // Logout touches the UI, so it runs on the main thread. It returns the app to the
                // login page with the API client already created.
                Instrumentation.RunOnMainSync(() => Resolve<ITaldeRexHttpClient>().Logout());
                var login = WaitForTopPage<LoginPage>();
                var vm = Vm<LoginPageViewModel>(login);
                try
                {
                    // The logo, tapped five times, switches to QA.
                    for (var tap = 1; tap <= 4; tap++)
                        Tap(login, vm.SwitchEnvironment);
                    // Checking after the fourth tap pins the switch to exactly the fifth tap, not
                    // just to "five or more".
                    Assert.False(vm.IsQaEnv);
                    Tap(login, vm.SwitchEnvironment);
                    Assert.True(vm.IsQaEnv);
                    Assert.False(App.IsProd);

                    // Signing in now goes to the QA server.
                    var page = OpenUserLogin(login);
                    EnterText(page, "Email", "demo@example.org");
                    EnterText(page, "Password", "Demo#2024");
                    Tap(page, Vm<UserLoginPageViewModel>(page).LoginCommand);

                    WaitForTopPage<HomePage>();
                    var token = StoredToken();
                    var qaStore = (Store)qa.App.Services.GetService(typeof(Store));
                    // The Gate is taken around the lookup so it does not run at the same time as
                    // the server's own work on the Store. It is released in finally, so a failed
                    // assertion does not leave it held.
                    qaStore.Gate.Wait();
                    try { Assert.Equal("demo", qaStore.UserForToken(token)?.UserName); }
                    finally { qaStore.Gate.Release(); }
                    // The fixture's server does not know the same token, which shows the sign-in
                    // went only to the QA server.
                    Assert.Null(SignedIn().User);
                }
                finally
                {
                    // ToggleIsProd flips the setting, so it is called only when the app is not on
                    // Prod. Calling it unconditionally would switch a Prod app to QA for the tests
                    // that follow.
                    if (!App.IsProd)
                        App.ToggleIsProd();
                }
            }
        }

        [Fact]
        public void SignInWithEmailAndPassword()
        {
            // SignInAsNewUser leaves a server account with a known password. Removing the token
            // then lets the app start signed out while that account still exists.
            var email = SignInAsNewUser();
            SecureStorage.Remove("cm_token");
            var page = OpenUserLogin(StartAtLogin());
            var vm = Vm<UserLoginPageViewModel>(page);

            // A wrong password: the error shows and the page stays.
            EnterText(page, "Email", email);
            EnterText(page, "Password", "Wrong#2024");
            Tap(page, vm.LoginCommand);
            WaitForShownText(page, "Incorrect email or password.");
            // The user login page is still first among the shown pages, so the failed attempt did
            // not navigate.
            Assert.Same(page, ShownPages()[0]);
            Assert.Null(SecureStorage.GetAsync("cm_token").Result);

            EnterText(page, "Password", NewUserPassword);
            // Editing the password clears the error flag before the retry.
            Assert.False(vm.ErrorLogin);
            Tap(page, vm.LoginCommand);

            WaitForTopPage<HomePage>();
            var (user, devices) = SignedIn();
            // Compared as one tuple: the signed-in email, and exactly one push registration for
            // that account.
            Assert.Equal((email, 1), (user?.Email, devices));
        }

        [Fact]
        public void SignInWithFacebook()
        {
            // A fresh Facebook id per run makes the server create a new account, so the asserted
            // id cannot match a user left by an earlier test. The two variables set what the
            // Android Facebook service answers.
            var facebookId = "fb-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_ID", facebookId);
            Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_TOKEN", "fb-token");
            try
            {
                var page = OpenUserLogin(StartAtLogin());
                var vm = Vm<UserLoginPageViewModel>(page);

                // Apple sign-in is for iOS: on Android it returns at once.
                Tap(page, vm.SignInWithAppleCommand);
                // No navigation and no stored token show that the Apple command did nothing on
                // Android.
                Assert.Same(page, ShownPages()[0]);
                Assert.Null(SecureStorage.GetAsync("cm_token").Result);

                Tap(page, vm.SignInWithFacebookCommand);

                WaitForTopPage<HomePage>();
                var (user, devices) = SignedIn();
                Assert.Equal((facebookId, 1), (user?.FacebookId, devices));
            }
            finally
            {
                // Cleared in finally: with BELBEVIA_FACEBOOK_ID unset, later Facebook sign-ins
                // answer as cancelled.
                Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_ID", null);
                Environment.SetEnvironmentVariable("BELBEVIA_FACEBOOK_TOKEN", null);
            }
        }

        // With notifications on: a photo, then interests end the steps. With them off in the system settings: the photo
        // skipped, interests, then the last step telling so.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreateAccount(bool notificationsOn)
        {
            // A static switch that the notification settings read. It is reset to true at the end,
            // whatever the outcome of the test.
            Android.App.NotificationManager.AppNotificationsOn = notificationsOn;
            try
            {
                var login = StartAtLogin();
                Tap(login, Vm<LoginPageViewModel>(login).CreateAccountCommand);
                var page = WaitForTopPage<CreateAccountFlowPage>();
                var vm = Vm<CreateAccountFlowPageViewModel>(page);
                // Step 2 picks from InterestGroups, so the test waits until they have loaded
                // before it starts.
                WaitUntil(() => vm.InterestGroups != null);

                // Step 0: names, email and password (its rules light up). An email without its domain is refused with its message.
                var email = "ana" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@mail.belbevia.info";
                EnterText(page, "First Name", "Ana");
                EnterText(page, "Last Name", "Lopes");
                EnterText(page, "Email", "ana.belbevia.org");
                EnterText(page, "Password", "Start#2024");
                var lit = (Color)Application.Current.Resources["accentColor1"];
                // All three password rule colors must be accentColor1 for this password, meaning
                // every rule counts as met.
                Assert.Equal(new[] { lit, lit, lit }, new[] { vm.PasswordRuleOneColor, vm.PasswordRuleTwoColor, vm.PasswordRuleThreeColor });
                WaitForShownText(page, "Enter a valid email address");
                Tap(page, vm.NextCommand);
                // Next is refused while the email is invalid, so the step stays at 0.
                Assert.Equal(0, vm.AccountCreationStep);

                // Corrected (a subdomain and a four-letter top-level domain), with the keyboard's return key.
                EnterText(page, "Email", email);
                // SendCompleted through IEntryController acts as the keyboard's return key. It
                // runs on the main thread because it raises the entry's UI event.
                Instrumentation.RunOnMainSync(() => ((IEntryController)Descendants(page).OfType<Entry>().First(e => e.Placeholder == "Email")).SendCompleted());
                Tap(page, vm.NextCommand);
                WaitUntil(() => vm.AccountCreationStep == 1);

                // Step 1: a photo from the gallery, or later.
                if (notificationsOn)
                {
                    // One JPEG path is queued for MediaGallery before the upload command, so the
                    // gallery pick returns that file.
                    MediaGallery.Queue.Enqueue(new[] { Jpeg() });
                    Tap(page, vm.UploadPhotoCommand);
                    WaitUntil(() => vm.SelectedImage != null);
                    Tap(page, vm.NextCommand);
                }
                else
                {
                    Tap(page, vm.SkipStepCommand);
                }
                WaitUntil(() => vm.AccountCreationStep == 2);

                // Step 2: interests, picked on the group's own page.
                Tap(page, vm.OpenInterestsSelectionCommand, vm.InterestGroups.Single(g => g.Name == "Topics"));
                var selection = WaitForTopPage<InterestSelectionPage>();
                Instrumentation.RunOnMainSync(() =>
                {
                    // Only the frame bound to "Health" that carries a gesture recognizer is the
                    // card to tap. The tap is raised through the recognizer because the test
                    // cannot touch the screen.
                    var card = Descendants(selection).OfType<Frame>().First(f => f.BindingContext is Interest i && i.Name == "Health" && f.GestureRecognizers.Any());
                    ((TapGestureRecognizer)card.GestureRecognizers[0]).SendTapped(card);
                });
                Tap(selection, Vm<InterestSelectionPageViewModel>(selection).SaveInterestsSelection);
                WaitForTopPage<CreateAccountFlowPage>();
                // With notifications off there is an extra step 3 that shows the warning. With
                // them on, step 2 is already the last, and its button reads FINISH.
                if (!notificationsOn)
                {
                    Tap(page, vm.NextCommand);
                    WaitUntil(() => vm.AccountCreationStep == 3);
                    WaitForShownText(page, "Notifications are disabled!");
                }
                Assert.Equal("FINISH", vm.StepButtonText);
                Tap(page, vm.NextCommand);

                WaitForTopPage<HomePage>();
                var (user, devices) = SignedIn();
                Assert.Equal(email, user?.Email);
                Assert.Equal(("Ana", "Lopes"), (user.FirstName, user.LastName));
                // The account has an image only on the path that uploaded a photo.
                Assert.Equal(notificationsOn, user.Image != null);
                // The single interest picked arrives on the server as the account's only tag id.
                Assert.Equal(new[] { 11 }, user.TagIds);
                Assert.Equal(1, devices);
            }
            finally
            {
                Android.App.NotificationManager.AppNotificationsOn = true;
            }
        }

        /// <summary>
        /// Encodes a blank 40×40 bitmap as JPEG at quality 80 into a uniquely named temporary file
        /// and returns its path, since the gallery queue takes file paths.
        /// </summary>
        static string Jpeg()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            using (var bitmap = new SKBitmap(40, 40))
            using (var image = SKImage.FromBitmap(bitmap))
                File.WriteAllBytes(path, image.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            return path;
        }

        [Fact]
        public void ResetForgottenPassword()
        {
            var email = SignInAsNewUser();
            SecureStorage.Remove("cm_token");
            var page = OpenUserLogin(StartAtLogin());
            Tap(page, Vm<UserLoginPageViewModel>(page).ResetPasswordCommand);
            var flow = WaitForTopPage<ForgotPasswordFlowPage>();
            var vm = Vm<ForgotPasswordFlowPageViewModel>(flow);

            // The email: one without its domain is refused with its message.
            EnterText(flow, "Email", "renata.example");
            WaitForShownText(flow, "Enter a valid email address");
            Tap(flow, vm.ResetPasswordCommand);
            // The invalid email keeps the flow at step 0 even after the reset command.
            Assert.Equal(0, vm.PasswordResetStep);
            EnterText(flow, "Email", email);
            Tap(flow, vm.ResetPasswordCommand);
            WaitUntil(() => vm.PasswordResetStep == 1);

            // The code from the email, typed digit by digit: the last one sends it.
            string code;
            using (var http = new HttpClient())
                code = JsonConvert.DeserializeObject<string>(http.GetStringAsync(_fixture.Api.BaseAddress + "debug/resetcode?email=" + Uri.EscapeDataString(email)).Result);
            Instrumentation.RunOnMainSync(() =>
            {
                // Each CmDigitEntry wraps one Entry, and the i-th one gets the code's i-th
                // character. The code must have at least as many characters as there are digit
                // entries. Setting the last one submits the code, which moves the flow to step 2.
                var digits = Descendants(flow).OfType<BelbeVia.Controls.CmDigitEntry>().ToList();
                for (var i = 0; i < digits.Count; i++)
                    Descendants(digits[i]).OfType<Entry>().Single().Text = code[i].ToString();
            });
            WaitUntil(() => vm.PasswordResetStep == 2);

            EnterText(flow, "Password", "Renewed#2024");
            Tap(flow, vm.SaveNewPasswordCommand);

            WaitForTopPage<HomePage>();
            var (user, devices) = SignedIn();
            Assert.Equal((email, 1), (user?.Email, devices));
            // A non-null CheckPassword result shows the server now accepts the new password.
            Assert.NotNull(OnServer(s => s.CheckPassword(email, "Renewed#2024")));
        }
    }
}
