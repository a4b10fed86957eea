using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.UI;
using Xunit;

namespace InfiniteRunway.Tests
{
    // The e-mail account pages against the cloud stand-in in the started game.
    [Collection("Game")]
    public class AccountPagesTests
    {
        readonly GameStart start;

        public AccountPagesTests(GameStart start)
        {
            this.start = start;
        }

        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                Thread.Sleep(50);
            }
        }

        // The login page's register button opens the registration: signing up creates the account and signs
        // in with it, back past both pages; the login page then shows who is signed in, and changes the username
        // to the one entered (the input dialog stand-in gives the settings' name), and its logout signs out. Signed
        // out, the login page signs in again with the e-mail and the password (as its boxes' bindings hold them) and
        // goes back.
        [Fact]
        public void ARegisteredAccountSignsInFromTheLoginPage()
        {
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var cloud = start.Game.CloudService;
                var username = ApplicationSettings.Instance.Username;
                cloud.LogOut();
                var below = container.CurrentPage;
                var login = new LoginPage();
                container.Navigate(login);

                PageNavigationTests.Tap(login.UIManager.FindControl("registerButton"));
                var registration = Assert.IsType<RegistrationPage>(container.CurrentPage);
                ((TextBlock)registration.UIManager.FindControl("emailTextBlock")).Text = "pilot@example.org";
                ((TextBlock)registration.UIManager.FindControl("usernameTextBlock")).Text = "newpilot";
                ((TextBlock)registration.UIManager.FindControl("passwordTextBlock")).Text = "secret";
                ((TextBlock)registration.UIManager.FindControl("confirmPasswordTextBlock")).Text = "secret";
                registration.Udpate(0);
                PageNavigationTests.Tap(registration.UIManager.FindControl("signUpButton"));
                WaitFor(() => container.CurrentPage == below);

                Assert.Same(below, container.CurrentPage);
                Assert.Equal("newpilot", cloud.User.Username);
                Guid user = cloud.User.Id;

                login = new LoginPage();
                container.Navigate(login);
                var loggedIn = (TextBlock)login.UIManager.FindControl("loggedInTextBlock");
                Assert.Equal("Logged in as newpilot", loggedIn.Text);
                ApplicationSettings.Instance.Username = "renamedpilot";
                PageNavigationTests.Tap(login.UIManager.FindControl("changeUsernameButton"));
                WaitFor(() => loggedIn.Text == "Logged in as renamedpilot");
                Assert.Equal("Logged in as renamedpilot", loggedIn.Text);
                PageNavigationTests.Tap(login.UIManager.FindControl("logoutButton"));
                Assert.False(cloud.IsAuthenticated);
                PageNavigationTests.Tap(login.UIManager.FindControl("closeButton"));

                login = new LoginPage();
                container.Navigate(login);
                ApplicationSettings.Instance.Email = "pilot@example.org";
                login.PasswordString = "secret";
                login.Udpate(0);
                PageNavigationTests.Tap(login.UIManager.FindControl("signInButton"));
                WaitFor(() => container.CurrentPage == below);

                Assert.Same(below, container.CurrentPage);
                Assert.Equal(user, cloud.User.Id);
                cloud.LogOut();
                ApplicationSettings.Instance.Username = username;
            });
        }

        // The account's sign-in: the subscription page's existing-account button opens the login page, whose legacy
        // sign-in opens the provider's page in the browser (the stand-in follows its redirect to the game's callback);
        // signed in, it goes back past both pages. A later sign-in, from a login page opened on the settings, goes back
        // once: the first login page took its handlers with it when it was left.
        [Fact]
        public void ASignInThroughTheBrowserGoesBackToWhereItWasOpened()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Browser")) + ":" + path);
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var auth = start.Game.AuthManager;
                auth.Logout();
                var settings = new SettingsPage(0);
                container.Navigate(settings);
                var subscription = new LoginSubscriptionPage();
                container.Navigate(subscription);
                PageNavigationTests.Tap(subscription.UIManager.FindControl("existingAccountButton"));
                var login = Assert.IsType<LoginAuthPage>(container.CurrentPage);

                PageNavigationTests.Tap(login.UIManager.FindControl("legacySignInButton"));
                WaitFor(() => container.CurrentPage == settings);
                Assert.Same(settings, container.CurrentPage);
                Assert.True(auth.Status.LoggedIn);

                login = new LoginAuthPage("", false, false);
                container.Navigate(login);
                bool signedIn = false;
                auth.AuthProviderLoginSucceeded += (sender, e) => signedIn = true;
                PageNavigationTests.Tap(login.UIManager.FindControl("renleLixSignInButton"));
                WaitFor(() => signedIn);
                Assert.True(auth.Status.LoggedIn);
                Assert.Same(settings, container.CurrentPage);
                container.GoBack();
            });
            Environment.SetEnvironmentVariable("PATH", path);
        }

        // The account's call sign: the call sign page offers the airlines of the server's manifest and the picked one's
        // suffixes; SELECT asks to agree to the disclaimer, and cancelling it keeps the call sign. Agreed, the call sign
        // is the account's, saved and on the server, which signs in with it again after a restart.
        [Fact]
        public void APickedCallSignIsTheAccountsAndACancelledDisclaimerKeepsIt()
        {
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                var auth = start.Game.AuthManager;
                auth.AuthenticateWithAuthProvider(AuthProvider.Discourse, "callsign-pilot").Wait();
                string callsign = auth.Status.User.Callsign;
                var below = container.CurrentPage;
                var page = new CallSignSelectionPage();
                container.Navigate(page);
                ListBox List(string name) => (ListBox)typeof(CallSignSelectionPage).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                var airlines = List("telephonyCodesListbox");
                var suffixes = List("suffixListbox");
                var select = (Button)typeof(CallSignSelectionPage).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);

                airlines.SelectedIndex = airlines.Items.Select(i => i.Text).ToList().IndexOf("SAMPLE");
                WaitFor(() => suffixes.Items.Count == 100);
                suffixes.SelectedIndex = 0;
                page.Udpate(0);
                Assert.True(select.IsEnabled);
                PageNavigationTests.Tap(select);
                Dispatcher.ExecuteInvokes();
                PageNavigationTests.Tap(page.UIManager.FindControl("secondaryActionButton"));
                Assert.Same(page, container.CurrentPage);
                Assert.Equal(callsign, auth.Status.User.Callsign);

                string refresh = auth.GetRefreshToken();
                Platform.SecureStorageRemove(auth.RefreshTokenKey);
                PageNavigationTests.Tap(select);
                Dispatcher.ExecuteInvokes();
                PageNavigationTests.Tap(page.UIManager.FindControl("mainActionButton"));
                Assert.Same(below, container.CurrentPage);
                Assert.Equal("SMP100", ApplicationSettings.Instance.CallSignForAirline);
                Assert.Equal("SMP100", auth.Status.User.Callsign);
                WaitFor(() => auth.GetRefreshToken() == refresh);

                start.Game.AuthManager = new AuthManager();
                start.Game.AuthManager.InitializeAuthentication().Wait();
                Assert.Equal("SMP100", start.Game.AuthManager.Status.User.Callsign);
            });
        }

        // An e-mail the cloud does not know: the login page stays and says so.
        [Fact]
        public void AnUnknownEmailStaysOnTheLoginPageWithItsMessage()
        {
            start.AsUIThread(() =>
            {
                var container = WindowContainer.Instance;
                start.Game.CloudService.LogOut();
                var login = new LoginPage();
                container.Navigate(login);
                ApplicationSettings.Instance.Email = "nobody@example.org";
                login.PasswordString = "secret";
                PageNavigationTests.Tap(login.UIManager.FindControl("signInButton"));

                TextBlock message = null;
                WaitFor(() => (message = login.UIManager.FindControl("message") as TextBlock) != null);

                Assert.Equal("Authentication failed: Unknown user", message.Text);
                Assert.Same(login, container.CurrentPage);
                Assert.False(login.UIManager.FindControl("waitGrid").Visibility);
                PageNavigationTests.Tap(login.UIManager.FindControl("actionButton"));
                container.GoBack();
            });
        }
    }
}
