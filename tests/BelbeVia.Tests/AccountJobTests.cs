using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using BelbeVia.Api;
using BelbeVia.Infrastructure;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using NativeMedia;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Instrumentation = Android.App.Instrumentation;

namespace BelbeVia.Tests
{
    /// <summary>The account jobs of the profile's Settings, each on a fresh account, from MainActivity's start.</summary>
    [Collection("Android start")]
    public class AccountJobTests : AppTestBase
    {
        public AccountJobTests(ApiServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Set only by OpenSettings. UnauthorizedCallLogsOut keeps its email in a local instead, so
        /// this field stays null there.
        /// </summary>
        string _email;

        // Signed in as a fresh account: the profile from the More menu, then its Settings button.
        SettingsPopup OpenSettings()
        {
            _email = SignInAsNewUser();
            Launch();
            WaitForTopPage<HomePage>();
            var profile = OpenFromMoreMenu("Profile");
            // The button is found by the command read from the profile's view model, so any button
            // or tap gesture bound to OpenSettingsCommand qualifies, whatever its text.
            Tap(profile, Vm<ProfilePageViewModel>(profile).OpenSettingsCommand);
            return WaitForTopPage<SettingsPopup>();
        }

        /// <summary>
        /// A plain cast: a page bound to another view model type throws InvalidCastException
        /// instead of giving null.
        /// </summary>
        static T Vm<T>(Page page) => (T)page.BindingContext;

        /// <summary>
        /// Checks the password in the Store under its gate, defaulting to _email and
        /// NewUserPassword. The tests read a null result as "this password no longer signs in",
        /// after a password change or a deletion.
        /// </summary>
        User Me(string email = null, string password = NewUserPassword) => OnServer(s => s.CheckPassword(email ?? _email, password));

        /// <summary>
        /// The text must equal a Label's Text exactly, and the label must be among the page's
        /// logical descendants. Otherwise the wait times out after the harness's 20 seconds with
        /// the message given here.
        /// </summary>
        static void WaitForText(Page page, string text) =>
            WaitUntil(() => Descendants(page).OfType<Label>().Any(l => l.Text == text), () => $"\"{text}\" is not shown on {page.GetType().Name}");

        [Fact]
        public void ChangePassword()
        {
            var settings = OpenSettings();
            Tap(settings, Vm<SettingsPopupViewModel>(settings).ChangePasswordCommand);
            var page = WaitForTopPage<ChangePasswordPage>();
            var vm = Vm<ChangePasswordPageViewModel>(page);

            // A new password without a symbol breaks a rule: its hint stays grey and Save stays off.
            EnterText(page, "Old Password", NewUserPassword);
            EnterText(page, "New Password", "Changed2024");
            Assert.False(vm.NewPassword.IsValid);
            // The expected grey is read from the app's resources rather than written out, so the
            // check follows whatever neutral5Color is.
            Assert.Equal((Color)Application.Current.Resources["neutral5Color"], vm.PasswordRuleTwoColor);
            Assert.False(vm.SaveCommand.CanExecute(null));

            // A wrong old password is refused by the server with its message; the page stays.
            EnterText(page, "Old Password", "Wrong#2024");
            EnterText(page, "New Password", "Changed#2024");
            // "Changed#2024" meets the rules, so Save is enabled and the request reaches the
            // server, where the old password fails.
            Tap(page, vm.SaveCommand);
            WaitForText(page, "Incorrect password.");
            // ShownPages()[0] is the top page, so this shows nothing was pushed or popped after
            // the refusal.
            Assert.Same(page, ShownPages()[0]);

            // Only the old password is corrected. The new one stays "Changed#2024" from the
            // previous entry.
            EnterText(page, "Old Password", NewUserPassword);
            Tap(page, vm.SaveCommand);

            WaitForTopPage<ProfilePage>();
            Assert.NotNull(Me(password: "Changed#2024"));
            // Me uses NewUserPassword by default, so null here means the old password no longer
            // signs in.
            Assert.Null(Me());
        }

        [Fact]
        public void LogOutFromSettings()
        {
            var settings = OpenSettings();
            // The id is read up front so the device rows can be counted by user after the logout.
            var userId = Me().Id;
            // Registered for push as a sign-in registers the device.
            WaitUntil(() => SecureStorage.GetAsync("device_token").Result != null);
            // Registering again must still leave exactly one row, so a repeated registration of
            // the same device does not add one.
            Assert.True(OnMain(() => Resolve<INotificationRegistrationService>().RegisterDeviceAsync()));
            Assert.Equal(1, OnServer(s => s.DeviceCount(userId)));

            Tap(settings, Vm<SettingsPopupViewModel>(settings).LogoutCommand);

            WaitForTopPage<LoginPage>();
            Assert.Null(SecureStorage.GetAsync("cm_token").Result);
            // Both the stored token and the server's device row are gone, so logout undoes the
            // registration as well as the session.
            Assert.Equal(0, OnServer(s => s.DeviceCount(userId)));
        }

        [Fact]
        public void DeleteAccount()
        {
            var settings = OpenSettings();
            Tap(settings, Vm<SettingsPopupViewModel>(settings).DeleteAccountCommand);
            var confirm = WaitForTopPage<HelpPopup>();
            // Only the warning part of the confirmation text is matched.
            Assert.Contains("CANNOT BE UNDONE", Vm<HelpPopupViewModel>(confirm).Text);

            Tap(confirm, Vm<HelpPopupViewModel>(confirm).ConfirmAction);

            // The notice is also a HelpPopup, and WaitForTopPage<HelpPopup> would already match
            // the confirmation. So this waits for any shown HelpPopup that is a different
            // instance.
            var notice = (HelpPopup)WaitForShownPage(p => p is HelpPopup h && h != confirm, "the deletion notice");
            Assert.Equal("You will be emailed once the account deletion process is completed!", Vm<HelpPopupViewModel>(notice).Text);
            // The main page under the notice is already the login page, so the notice is shown
            // over it.
            Assert.IsType<LoginPage>(Application.Current.MainPage);
            Assert.Null(SecureStorage.GetAsync("cm_token").Result);
            Assert.Null(Me());
        }

        [Fact]
        public void UnauthorizedCallLogsOut()
        {
            var email = SignInAsNewUser();
            Launch();
            var home = WaitForTopPage<HomePage>();
            // The account goes on the server while the app runs: its token is unknown there now.
            OnServer(s => { s.DeleteAccount(new Caller(s.CheckPassword(email, NewUserPassword), "")); return 0; });

            // Reload makes the app call the server with its now unknown token. The test expects
            // that refusal to sign the app out and drop cm_token.
            Instrumentation.RunOnMainSync(() => Vm<HomePageViewModel>(home).ReloadCommand.Execute(null));

            WaitForTopPage<LoginPage>();
            Assert.Null(SecureStorage.GetAsync("cm_token").Result);
        }

        [Fact]
        public void EditAccountInfo()
        {
            var settings = OpenSettings();
            Tap(settings, Vm<SettingsPopupViewModel>(settings).AccountInformationCommand);
            var popup = WaitForTopPage<AccountInfoPopup>();
            var vm = Vm<AccountInfoPopupPageViewModel>(popup);
            // The popup loads the account before it can be edited. The account was created with
            // first name "New" and this email.
            WaitUntil(() => vm.FirstName.Value == "New" && vm.Email.Value == _email);

            // An email without its domain is refused with its message and Save goes off.
            EnterText(popup, "Email", "renata.example");
            // "renata.example" has no @, so the client's email rule rejects it before anything is
            // sent.
            WaitForText(popup, "Enter a valid email address");
            Assert.False(vm.SaveCommand.CanExecute(null));

            // An email another account holds is refused by the server: the popup shows its message and stays open.
            EnterText(popup, "Email", "demo@example.org");
            Tap(popup, vm.SaveCommand);
            WaitForText(popup, "Email 'demo@example.org' is already taken.");
            // The same popup instance is still on top, so the refusal neither closed it nor opened
            // a new one.
            Assert.Same(popup, WaitForTopPage<AccountInfoPopup>());

            // The prefix keeps the domain of _email, so the address passes the email rule. It is
            // also unused, because _email has a random part.
            var email = "renata." + _email;
            EnterText(popup, "First Name", "Renata");
            EnterText(popup, "Last Name", "Edited");
            EnterText(popup, "Email", email);
            // A 40 by 30 bitmap encoded as JPEG at quality 80 gives a real image file under a
            // random name in the temp folder.
            var photo = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            using (var bitmap = new SKBitmap(40, 30))
            using (var image = SKImage.FromBitmap(bitmap))
                File.WriteAllBytes(photo, image.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            // The path is queued for the gallery pick that UploadPhotoCommand starts.
            MediaGallery.Queue.Enqueue(new[] { photo });
            Tap(popup, vm.UploadPhotoCommand);
            // StreamImageSource shows that the picked file reached the view model before Save.
            WaitUntil(() => vm.ProfilePhoto is StreamImageSource);
            Tap(popup, vm.SaveCommand);

            var profile = WaitForTopPage<ProfilePage>();
            var profileVm = Vm<ProfilePageViewModel>(profile);
            WaitUntil(() => profileVm.DisplayName == "Renata Edited", () => "the profile shows " + profileVm.DisplayName);
            var shown = ((UriImageSource)profileVm.ProfilePhoto).Uri;
            using (var http = new HttpClient())
                Assert.Equal(File.ReadAllBytes(photo), http.GetByteArrayAsync(shown).Result);
            // The account now signs in with the new email and the unchanged password.
            Assert.NotNull(Me(email));
            File.Delete(photo);
        }

        [Fact]
        public void ManageInterests()
        {
            var settings = OpenSettings();
            Tap(settings, Vm<SettingsPopupViewModel>(settings).ManageInterestsCommand);
            var popup = WaitForTopPage<ManageInterestsPopup>();
            var vm = Vm<ManageInterestsPopupViewModel>(popup);
            WaitUntil(() => vm.InterestGroups != null);
            // Two groups, in this order, are offered.
            Assert.Equal(new[] { "Topics", "Skills" }, vm.InterestGroups.Select(g => g.Name));

            Pick(popup, vm, "Topics", "Health", "Education");
            Pick(popup, vm, "Skills", "Leadership");
            Tap(popup, vm.SaveCommand);

            var profile = WaitForTopPage<ProfilePage>();
            // Three tag ids are saved, sorted before comparing so their stored order does not
            // matter.
            Assert.Equal(new[] { 11, 12, 21 }, Me().TagIds.OrderBy(i => i));
            // Opened again, the profile's tags come back picked.
            Tap(profile, Vm<ProfilePageViewModel>(profile).OpenSettingsCommand);
            settings = WaitForTopPage<SettingsPopup>();
            Tap(settings, Vm<SettingsPopupViewModel>(settings).ManageInterestsCommand);
            popup = WaitForTopPage<ManageInterestsPopup>();
            vm = Vm<ManageInterestsPopupViewModel>(popup);
            WaitUntil(() => vm.InterestGroups != null);
            // The selected interests come back in group order, then in the order listed within
            // each group.
            Assert.Equal(new[] { "Health", "Education", "Leadership" }, vm.InterestGroups.SelectMany(g => g.SelectedInterests).Select(i => i.Name));
        }

        // Opens the group's interests, taps each named card, and goes back to the groups.
        static void Pick(Page popup, ManageInterestsPopupViewModel vm, string group, params string[] interests)
        {
            // The group object is the command parameter, so Tap matches only the card bound to
            // that group.
            Tap(popup, vm.OpenInterestsSelectionCommand, vm.InterestGroups.Single(g => g.Name == group));
            // GroupsView false means the group's interests are showing.
            WaitUntil(() => !vm.GroupsView);
            Instrumentation.RunOnMainSync(() =>
            {
                // The cards are Frames bound to a named Interest that have a gesture. ToList takes
                // them before any tap, so taps that change the tree cannot disturb the
                // enumeration.
                foreach (var card in Descendants(popup).OfType<Frame>().Where(f => f.BindingContext is Interest i && interests.Contains(i.Name) && f.GestureRecognizers.Any()).ToList())
                    ((TapGestureRecognizer)card.GestureRecognizers[0]).SendTapped(card);
            });
            Tap(popup, vm.GoBackCommand);
            WaitUntil(() => vm.GroupsView);
        }

        [Fact]
        public void NotificationSettings()
        {
            var settings = OpenSettings();
            Tap(settings, Vm<SettingsPopupViewModel>(settings).NotificationsSettingsCommand);
            var popup = WaitForTopPage<NotificationsSettingsPopup>();
            var vm = Vm<NotificationSettingsPopupViewModel>(popup);
            WaitUntil(() => vm.Settings != null);
            Switch[] switches = null;
            // Switches are collected in logical-tree order, which the asserts take to be the order
            // of the server's settings.
            Instrumentation.RunOnMainSync(() => switches = Descendants(popup).OfType<Switch>().ToArray());
            // A new account starts with the first three switches on and the fourth off.
            Assert.Equal(new[] { true, true, true, false }, switches.Select(s => s.IsToggled));

            Instrumentation.RunOnMainSync(() =>
            {
                switches[1].IsToggled = false;
                switches[3].IsToggled = true;
            });
            // Nothing else saves the switches, so going back is what writes them to the server.
            Tap(popup, vm.GoBackCommand);

            WaitForTopPage<ProfilePage>();
            // The second setting is now off and the fourth on; the other two are unchanged.
            Assert.Equal(new[] { true, false, true, true }, Me().Settings.Select(s => s.PushEnabled));
        }
    }
}
