namespace Alvatec.InfiniteRunway
{
    using System;
    using System.Diagnostics;
		using Foundation;
		using Alvatec.InfiniteRunway.Cloud;
		using Xamarin.Essentials;
    using UIKit;
		using Microsoft.Xna.Framework;
		using Alvatec.Utilities;

		/// <summary>
		/// Defines the <see cref="LoginAuthPage" />.
		/// </summary>
		public class LoginAuthPage : PageBase
    {
				Grid waitGrid;
				TextBlock waitGridTextBlock;
				TextBlock messageTextblock;
				Grid layoutGrid;

        /// <summary>
        /// Defines the facebookSignInButton.
        /// </summary>
        private Button facebookSignInButton;

        /// <summary>
        /// Defines the googleSignInButton.
        /// </summary>
        private Button googleSignInButton;

        /// <summary>
        /// Defines the forumSignInButton.
        /// </summary>
        private Button forumSignInButton;

        /// <summary>
        /// Defines the storeAccountButton.
        /// </summary>
        private Button storeAccountButton;

        /// <summary>
        /// Defines the backButton.
        /// </summary>
        private Button backButton;

        /// <summary>
        /// Defines the isLinking.
        /// </summary>
        private bool isLinking;

        /// <summary>
        /// Defines the isRefreshingSession.
        /// </summary>
        private bool isRefreshingSession;

				string currentRefreshToken;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginAuthPage"/> class.
        /// </summary>
        /// <param name="messageToShow">The messageToShow<see cref="string"/>.</param>
        /// <param name="isLinking">The isLinking<see cref="bool"/>.</param>
        /// <param name="isRefreshingSession">The isRefreshingSession<see cref="bool"/>.</param>
        public LoginAuthPage(string messageToShow, bool isLinking, bool isRefreshingSession)
        {
            // Exactly one analytics page is recorded; linking takes precedence when both flags are
            // set.
            if (isLinking)
                Analytics.TrackPage(AnalyticsPages.LinkAccountPage);
            else if (isRefreshingSession)
                Analytics.TrackPage(AnalyticsPages.RefreshSessionPage);
            else
                Analytics.TrackPage(AnalyticsPages.LoginAuthPage);

            this.isLinking = isLinking;
            this.isRefreshingSession = isRefreshingSession;
            file = "Pages/LoginAuthPage.xml";

            // Initialize must run before any GetElementById call, because it loads the page file
            // set just above.
            Initialize();

						// Grab UI Elements
						waitGrid = ((Grid)GetElementById("WaitGrid"));
						waitGridTextBlock = ((TextBlock)GetElementById("WaitGridTextBlock"));
						layoutGrid = ((Grid)GetElementById("LayoutGrid"));
						messageTextblock = ((TextBlock)GetElementById("MessageTextblock"));
						
						InitializePage(messageToShow);
						// The main layout is shown first; the wait grid appears only once a
						// provider button is pressed.
						ShowMainScreen();

            // These are static events, so each instance unsubscribes from them in Destroy.
            AuthManager.AuthProviderLoginSucceeded += AuthManager_AuthProviderLoginSucceeded;
            AuthManager.AuthProviderLoginFailed += AuthManager_AuthProviderLoginFailed;
        }

				void InitializePage(string messageToShow)
				{
						///////////////////////////////////////////////////////////////////////
						// Get button handles
						///////////////////////////////////////////////////////////////////////
						storeAccountButton = (Button)GetElementById("StoreAccountButton");
						facebookSignInButton = (Button)GetElementById("FacebookSignInButton");
						googleSignInButton = (Button)GetElementById("GoogleSignInButton");
						forumSignInButton = (Button)GetElementById("ForumSignInButton");
						backButton = (Button)GetElementById("BackButton");

						///////////////////////////////////////////////////////////////////////
						// Look if the user is signed in already.  If so, hide the buttons
						// and show a label saying the user is already logged in
						///////////////////////////////////////////////////////////////////////
						if (string.IsNullOrEmpty(messageToShow))
						{
								// Is the activity for linking accounts ?
								if (isLinking)
								{
										// The stored username decides whether the forum button is
										// offered when linking.
										NSUserDefaults defaults = new NSUserDefaults();

										string userName = defaults.StringForKey("Username");
										if (!string.IsNullOrEmpty(userName))
										{
												messageTextblock.Text = userName;

												// Hide the buttons we don't need
												forumSignInButton.Hidden = true;
												// Hiding alone keeps the button's slot in the
												// layout, so it is also removed from the grid.
												layoutGrid.RemoveChild(forumSignInButton);
										}
										else
										{
												messageTextblock.Text = Utilities.Language.Instance.GetTag("linkAccountTitleTag");
										}
								}
								else
								{
										// No token and no current user both give an empty message
										// and keep every sign-in button.
										if (Game.CloudService.Token == null)
										{
												messageTextblock.Text = "";
										}
										else if (Game.CloudService.CurrentUser == null)
										{
												messageTextblock.Text = "";
										}
										else
										{
												// Hide the buttons we don't need
												storeAccountButton.Hidden = true;
												facebookSignInButton.Hidden = true;
												googleSignInButton.Hidden = true;

												layoutGrid.RemoveChild(storeAccountButton);
												layoutGrid.RemoveChild(facebookSignInButton);
												layoutGrid.RemoveChild(googleSignInButton);
										}
								}
						}
						else
						{
								// Message was passed in.  Show it.
								if (isRefreshingSession)
										messageTextblock.Text = Language.Instance.GetTag("refreshingYourSessionTag");
								else
										messageTextblock.Text = messageToShow;
						}

						storeAccountButton.ButtonClicked += StoreAccountButton_ButtonClickedAsync;
						facebookSignInButton.ButtonClicked += FacebookSignInButton_ButtonClicked;
						googleSignInButton.ButtonClicked += GoogleSignInButton_ButtonClicked;
						forumSignInButton.ButtonClicked += ForumSignInButton_ButtonClicked;

						// Back leaves through the navigator's own stack, not the parent page.
						backButton.ButtonClicked += (sender, e) =>
						{
								AlvatecNavigator.NavigateBackwards();
						};
				}

        private void StoreAccountButton_ButtonClickedAsync(object sender, EventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("StoreAccount Button clicked");
            // The wait screen is shown before SignIn, so the buttons cannot be pressed again while
            // the provider runs.
            ShowWaitScreen(Language.Instance.GetTag("leaveScreenAnonymousTag"));
            SignIn(AuthProvider.MiroRia);
            Analytics.TrackEvent(NewUserSignInSelectionEvent, "button_choice", "storeAccount");
        }

				private void GoogleSignInButton_ButtonClicked(object sender, EventArgs e)
				{
						Analytics.TrackEvent(NewUserSignInSelectionEvent, "button_choice", GoogleProvider);
						System.Diagnostics.Debug.WriteLine("googleSignInButton Button clicked");
						ShowWaitScreen(Language.Instance.GetTag("leaveScreenDesiredKeepAccountTag"));
						SignIn(AuthProvider.Google);
				}

				private void FacebookSignInButton_ButtonClicked(object sender, EventArgs e)
				{
						Analytics.TrackEvent(NewUserSignInSelectionEvent, "button_choice", FacebookProvider);
						System.Diagnostics.Debug.WriteLine("Facebook Button clicked");
						ShowWaitScreen(Language.Instance.GetTag("leaveScreenDesiredKeepAccountTag"));
						SignIn(AuthProvider.Facebook);
				}

				/// <summary>
				/// No button in InitializePage is wired to this handler.
				/// </summary>
				private void AppleSignInButton_ButtonClicked(object sender, EventArgs e)
				{
						Analytics.TrackEvent(NewUserSignInSelectionEvent, "button_choice", AppleProvider);
						System.Diagnostics.Debug.WriteLine("AppleSignIn Button clicked");
						ShowWaitScreen(Language.Instance.GetTag("leaveScreenDesiredKeepAccountTag"));
						SignIn(AuthProvider.Apple);
				}

				private void ForumSignInButton_ButtonClicked(object sender, EventArgs e)
				{
						System.Diagnostics.Debug.WriteLine("ForumSignInButton Button clicked");
						// Forum login is a separate page and bypasses AuthManager and the wait
						// screen.
						var login = new LoginPage();
						AlvatecNavigator.NavigateForwards(login);
				}

				private void ShowWaitScreen(string msg)
				{
						layoutGrid.Hide();
						waitGrid.Show();

						waitGridTextBlock.Text = msg;
				}
				
				private void ShowMainScreen()
				{
						waitGrid.Hide();
						layoutGrid.Show();
				}

        /// <summary>
        /// Signs in using the given auth provider.
        /// </summary>
        /// <param name="authProvider">The authProvider<see cref="AuthProvider"/>.</param>
        internal void SignIn(AuthProvider authProvider)
        {
            NSUserDefaults defaults = new NSUserDefaults();

            // The stored refresh token is read only when refreshing a session; otherwise any
            // earlier value is cleared.
            if (isRefreshingSession)
                currentRefreshToken = defaults.StringForKey("RefreshToken");
            else
                currentRefreshToken = null;

            // Call the sign in method
						AuthManager.SignIn(authProvider);
        }

				private void AuthManager_AuthProviderLoginSucceeded(object sender, EventArgs e)
				{
						System.Diagnostics.Debug.WriteLine("AuthManager_AuthProviderLoginSucceeded");
						// CurrentUser is read without a null check, so it must already be set when
						// the event is raised.
						GoogleAnalyticsIOS.TrackEvent(AuthLoginEvent, "loginSucceeded", Game.CloudService.CurrentUser.NetworkIdType, Game.CloudService.CurrentUser.Callsign);

						// If we're linking accounts, we want to take the user back to the setting screen.
						if (isLinking)
						{
								// Linking returns to the previous screen right away and skips the
								// main-thread dispatch used below.
								AlvatecNavigator.NavigateBackwards();
								return;
						}

						InvokeOnMainThread(()=>
						{
								// Coming from settings, success leads on to the multiplayer menu
								// instead of back.
								if (ParentPage.Page == "SettingsPage")
								{
										Game.ShowMultiplayerMenuPage();
								}
								else
								{
										AlvatecNavigator.NavigateBackwards();
								}
						});

				}

				private void AuthManager_AuthProviderLoginFailed(object sender, EventArgs e)
				{
						System.Diagnostics.Debug.WriteLine("AuthManager_AuthProviderLoginFailed");
						// CurrentUser may be missing when the login failed, so it is tracked only
						// when present.
						if (Game.CloudService.CurrentUser != null)
								GoogleAnalyticsIOS.TrackEvent(AuthLoginEvent, "loginFailed",
										Game.CloudService.CurrentUser.NetworkIdType, Game.CloudService.CurrentUser.Callsign);

						 
						waitGridTextBlock.InvokeOnMainThread(() =>
						{
								// With platform info present the error text is shown as well; in
								// both cases the buttons return.
								if (Platform.AlvatecPlatformInfo != null)
								{
										messageTextblock.Text = AuthManager.ErrorMessage;
										ShowMainScreen();
								}
								else
								{
										ShowMainScreen();
								}
						});
				}

				public override void Destroy()
				{
						AuthManager.AuthProviderLoginSucceeded -= AuthManager_AuthProviderLoginSucceeded;
						AuthManager.AuthProviderLoginFailed -= AuthManager_AuthProviderLoginFailed;
						base.Destroy();
				}
		}
}
