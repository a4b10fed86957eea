/*
 * Runs a sign-in page where the user can start a login with one of two providers, switch the
 * stored account, or leave. Button clicks lead to SignIn, which swaps the layout for a wait panel
 * and asks the auth manager to start a provider login. The result arrives later through the auth
 * manager's succeeded and failed events, which the page subscribes to during setup and
 * unsubscribes from in Destroy. On success the page navigates according to which page came before
 * it. On failure it restores the main layout and, if a refresh token was captured, tries to resume
 * the earlier session with it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Resources;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class LoginAuthPage : PageBase
    {
        Grid waitGrid;
        TextBlock waitGridTextBlock;
        TextBlock messageTextblock;
        Grid layoutGrid;
        Button legacySignInButton;
        Button forumSignInButton;
        Button storeAccountButton;
        Button backButton;
        /// <summary>
        /// When true, SignIn keeps an existing login instead of logging out first.
        /// </summary>
        bool isLinking;
        /// <summary>
        /// When true, the back button logs out, reinitialises authentication and restarts at the
        /// splash screen instead of simply going back.
        /// </summary>
        bool isRefreshingSession;
        DateTime authDataUpdateTime = DateTime.MinValue;
        Guid currentUserId;
        /// <summary>
        /// Refresh token captured at construction and after each successful login. A failed login
        /// uses it to re-authenticate, and a null value skips that step.
        /// </summary>
        string currentRefreshToken;
    
        public LoginAuthPage(string messageToShow, bool isLinking, bool isRefreshingSession)
        {
            // The flags are set before InitializePage runs, and the back-button handler it
            // installs reads the isRefreshingSession field at click time.
            this.isLinking = isLinking;
            this.isRefreshingSession = isRefreshingSession;
            InitializePage(messageToShow);
            var authStatus = InfiniteRunwayGame.Instance.AuthManager.Status;
            authDataUpdateTime = InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated;
            if (InfiniteRunwayGame.Instance.AuthManager.Status.User?.Id != null)
            {
                currentUserId = InfiniteRunwayGame.Instance.AuthManager.Status.User.Id;
            }
            // Snapshot of the token for the session active when the page opens, so a failed
            // sign-in can fall back to it.
            currentRefreshToken = InfiniteRunwayGame.Instance.AuthManager.GetRefreshToken();
        }

        void InitializePage(string messageToShow)
        {
            // The XAML loads under Dpi scaling, and scaling is then switched back to Resolution.
            UIUtils.ScalingType = ScalingType.Dpi;
            LoadFromXaml("UI/Pages/LoginAuthPage.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            // Controls are looked up by their XAML names, so the names here, including
            // "logoutButton" for the store button, must match the markup. A missing control gives
            // null from the as cast and throws at its first use below.
            forumSignInButton = UIManager.FindControl("renleLixSignInButton") as Button;
            legacySignInButton = UIManager.FindControl("legacySignInButton") as Button;
            storeAccountButton = UIManager.FindControl("logoutButton") as Button;
            waitGrid = UIManager.FindControl("waitGrid") as Grid;
            waitGridTextBlock = UIManager.FindControl("waitGridTextBlock") as TextBlock;
            layoutGrid = UIManager.FindControl("layoutGrid") as Grid;

            var spinner = UIManager.FindControl("spinner") as Spinner;
            spinner.SetFontSize(Theme.TextSizes.ExtraLarge);
            waitGridTextBlock = UIManager.FindControl("waitGridTextBlock") as TextBlock;

            messageTextblock = UIManager.FindControl("messageTextblock") as TextBlock;
            messageTextblock.FontSize = Theme.TextSizes.Medium;
            messageTextblock.Text = messageToShow;

            forumSignInButton.ImageGlyph = "\uE80C";
            forumSignInButton.ImageGlyphFontSize = 20f;
            int Padding = 15;
            legacySignInButton.ShowOutline = false;
            legacySignInButton.TextAlignment = HorizontalAlignment.Center;
            legacySignInButton.VerticalAlignment = VerticalAlignment.Top;
            legacySignInButton.ShowBackground = false;
            legacySignInButton.FontSize = Theme.TextSizes.Small;

            forumSignInButton.ShowOutline = false;
            forumSignInButton.TextAlignment = HorizontalAlignment.Left;
            forumSignInButton.IconPadding = Padding;
            forumSignInButton.IconAlignment = Dock.Left;
            forumSignInButton.BackgroundColor = new Color(0,0,0); // RenleLix login button has to be black

            storeAccountButton.BackgroundColor = Theme.SecondaryButtonColor;
            storeAccountButton.ShowOutline = false;
            storeAccountButton.ImageGlyph = "\uE81A";
            storeAccountButton.IconAlignment = Dock.Left;
            storeAccountButton.FontSize = Theme.TextSizes.Medium;
            storeAccountButton.ImageGlyphFontSize = Theme.TextSizes.ExtraLarge;
            storeAccountButton.TextAlignment = HorizontalAlignment.Left;
            storeAccountButton.ButtonClicked += StoreAccountButton_ButtonClickedAsync;

            legacySignInButton.ButtonClicked += FacebookSignInButton_ButtonClicked;
            forumSignInButton.ButtonClicked += ForumSignInButton_ButtonClicked;

            legacySignInButton.Text = "Legacy Sign In (Google or Facebook)";
            forumSignInButton.Text = "Sign in with RenleLix";

            backButton = UIManager.FindControl("backButton") as Button;
            OverrideBackButtonBehaviour = true;
            backButton.ButtonClicked += (a, b) =>
            {
                // With a session refresh pending, leaving drops the old login. The page logs out,
                // blocks until authentication has reinitialised, and then restarts from the splash
                // screen.
                if (isRefreshingSession)
                {
                    InfiniteRunwayGame.Instance.AuthManager.Logout();
                    InfiniteRunwayGame.Instance.AuthManager.InitializeAuthentication().Wait();
                    WindowContainer.Instance.Navigate(new SplashScreenPage(), true);
                }
                else
                {
                    WindowContainer.Instance.GoBack(null);
                }
                
            };

            // Login results come as events from both the auth manager and its provider collection.
            // The failed handler is attached to both sources, and all three subscriptions are
            // removed in Destroy.
            InfiniteRunwayGame.Instance.AuthManager.AuthProviderLoginSucceeded += AuthManager_AuthProviderLoginSucceeded;
            InfiniteRunwayGame.Instance.AuthManager.AuthProviderLoginFailed += AuthManager_AuthProviderLoginFailed;
            InfiniteRunwayGame.Instance.AuthManager.AuthProviders.AuthProviderLoginFailed += AuthManager_AuthProviderLoginFailed;

            // The page starts on the main layout with the wait panel hidden.
            ShowMainScreen();
        }

        void StoreAccountButton_ButtonClickedAsync(object sender, EventArgs e)
        {
            // The wait panel hides the layout and the switch button before the background work
            // starts.
            ShowWaitScreen("Switching account...");

            Task.Run(async () =>
            {
                storeAccountButton.Visibility = false;
                backButton.Visibility = false;

                // Logout and reinitialisation run in order on a background task, so navigation
                // happens only after authentication has been reset.
                InfiniteRunwayGame.Instance.AuthManager.Logout();
                await InfiniteRunwayGame.Instance.AuthManager.InitializeAuthentication();
                    

                // When the previous page is LoginSubscriptionPage, two GoBack calls leave both
                // that page and this one. If FindPage found no SettingsPage beforehand, a
                // SettingsPage opened at the membership dashboard is pushed. Any other origin
                // takes a single GoBack.
                if (WindowContainer.Instance.PreviousPage == typeof(LoginSubscriptionPage) && WindowContainer.Instance.FindPage(typeof(SettingsPage)) == null)
                {
                    WindowContainer.Instance.GoBack(null);
                    WindowContainer.Instance.GoBack(null);
                    WindowContainer.Instance.Navigate(new SettingsPage(SettingsPage.Sections.Membership_ProDashboard));
                }
                else if (WindowContainer.Instance.PreviousPage == typeof(LoginSubscriptionPage))
                {
                    WindowContainer.Instance.GoBack(null);
                    WindowContainer.Instance.GoBack(null);
                }
                else
                {
                    WindowContainer.Instance.GoBack(null);
                }
            });
        }

        /// <summary>
        /// The legacy button starts the default social login, with authProvider left null.
        /// </summary>
        void FacebookSignInButton_ButtonClicked(object sender, EventArgs e)
        {
            SignIn();
        }

        void ForumSignInButton_ButtonClicked(object sender, EventArgs e)
        {
            SignIn(AuthProvider.Discourse);
        }

        /// <summary>
        /// ShowWaitScreen and ShowMainScreen toggle the same controls in opposite directions. While
        /// waiting, the switch button is hidden and back is disabled.
        /// </summary>
        void ShowWaitScreen(string msg)
        {
            waitGrid.Visibility = true;
            waitGridTextBlock.Text = msg;
            layoutGrid.Enabled = false;
            layoutGrid.Visibility = false;

            storeAccountButton.Visibility = false;
            backButton.Enabled = false;
        }

        void ShowMainScreen()
        {
            waitGrid.Visibility = false;
            layoutGrid.Enabled = true;
            layoutGrid.Visibility = true;
            storeAccountButton.Visibility = true;
            backButton.Enabled = true;
        }

        /// <summary>
        /// SignIn only starts the login. Its outcome comes back through the succeeded or failed
        /// events, not as a return value.
        /// </summary>
        internal void SignIn(AuthProvider? authProvider = null)
        {
            ShowWaitScreen(AppResources.Global_PleaseWait);

            // Without a network, the error is shown and the main layout returns without touching
            // the current login.
            if (!InfiniteRunwayGame.Instance.CloudService.CheckNetworkAvailability())
            {
                InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.NetworkError, false, null);
                ShowMainScreen();
                return;
            }

            // When linking, the current login is kept. Otherwise any existing login is dropped
            // before a new one starts.
            if (!isLinking && InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn)
                InfiniteRunwayGame.Instance.AuthManager.Logout();

            try
            {
                if (authProvider == AuthProvider.Discourse)
                    InfiniteRunwayGame.Instance.AuthManager.AuthProviders.DiscourseLogin();
                else
                    InfiniteRunwayGame.Instance.AuthManager.AuthProviders.SocialLogin();

                // The provider name is recorded. On the legacy path authProvider is null, and
                // ToString on an empty nullable yields an empty string.
                Analytics.TrackEvent(
                    Analytics.EventType.AuthStarted.ToString(),
                    new Dictionary<string, string> {
                        { "AuthProvider", authProvider.ToString() }
                    });
            }
            catch (Exception)
            {
                // A throwing provider call is reported as a provider failure. It is then handled
                // like a failed-login event, which restores the layout and may restore the old
                // session.
                InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.AuthProviderFailure, false, null);
                AuthManager_AuthProviderLoginFailed(this, null);
            }
        }

        void AuthManager_AuthProviderLoginSucceeded(object sender, EventArgs e)
        {
            // The token is updated here so that a later failure falls back to the newest session
            // rather than the one from page open.
            currentRefreshToken = InfiniteRunwayGame.Instance.AuthManager.GetRefreshToken();
            // Coming from the splash screen, a new splash page is opened with the second argument
            // true. The other origins follow the same navigation as the switch-account task.
            if (WindowContainer.Instance.PreviousPage == typeof(SplashScreenPage))
            {
                WindowContainer.Instance.Navigate(new SplashScreenPage(), true);
            }
            else if (WindowContainer.Instance.PreviousPage == typeof(LoginSubscriptionPage) && WindowContainer.Instance.FindPage(typeof(SettingsPage)) == null)
            {
                WindowContainer.Instance.GoBack(null);
                WindowContainer.Instance.GoBack(null);
                WindowContainer.Instance.Navigate(new SettingsPage(SettingsPage.Sections.Membership_ProDashboard));
            }
            else if (WindowContainer.Instance.PreviousPage == typeof(LoginSubscriptionPage))
            {
                WindowContainer.Instance.GoBack(null);
                WindowContainer.Instance.GoBack(null);
            }
            else
            {
                WindowContainer.Instance.GoBack(null);
            }
        }

        void AuthManager_AuthProviderLoginFailed(object sender, EventArgs e)
        {
            // With a captured token, re-authentication is queued on the dispatcher and not awaited
            // here, so the main layout returns at once.
            if (currentRefreshToken != null)
            {
                Dispatcher.BeginInvoke(async () =>
                {
                    await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithRefreshToken(currentRefreshToken);
                });
            }

            ShowMainScreen();
        }

        /// <summary>
        /// The page is left for good (its sign-in goes back or on): its sign-in handlers go with it,
        /// so a later sign-in on another page does not navigate for this one too.
        /// </summary>
        public override void OnNavigatedFrom(PageBase nextPage)
        {
            // The handlers are removed before the base navigation handling runs.
            Destroy();
            base.OnNavigatedFrom(nextPage);
        }

        public override void Destroy()
        {
            // One handler was attached to two failed events, so it must be removed from both.
            InfiniteRunwayGame.Instance.AuthManager.AuthProviderLoginSucceeded -= AuthManager_AuthProviderLoginSucceeded;
            InfiniteRunwayGame.Instance.AuthManager.AuthProviderLoginFailed -= AuthManager_AuthProviderLoginFailed;
            InfiniteRunwayGame.Instance.AuthManager.AuthProviders.AuthProviderLoginFailed -= AuthManager_AuthProviderLoginFailed;
            base.Destroy();
        }
    }
}
