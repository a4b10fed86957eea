using System;
using System.Threading;
using Alvatec.InfiniteRunway;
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
