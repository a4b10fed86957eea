/*
 * Lets the user pick email, Google or Facebook sign-in, then authenticates with the cloud service
 * and routes to the next page by the outcome. Each button handler calls SignIn with its provider.
 * SignIn gets an access token and, only when the result is Ok, hands off to Authenticate, which
 * shows the wait grid and calls the cloud Authenticate. The answer goes to AuthenticationCompleted
 * or AuthenticationFailed, and both end in ShowMainScreen to restore the layout. The wait grid and
 * its text block are looked up on first use and kept in fields after that.
 */
using RenleLix.DataTypes;
using System;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Social;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class LoginAuthPage : PageBase
    {
        /// <summary>
        /// Stays null until ShowWaitScreen first runs. ShowMainScreen calls waitGrid.Hide. In this
        /// file it is reached only from Authenticate's paths, after ShowWaitScreen has set this
        /// field.
        /// </summary>
        private Grid waitGrid = null;
        private TextBlock waitGridTextBlock = null;

        private TextBlock messageTextblock = null;
        private Grid layoutGrid = null;
        private Button facebookSignInButton = null;
        private Button googleSignInButton = null;
        private Button emailSignInButton = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoginAuthPage(string messageToShow)
        {
            // The layout is loaded before InitializePage looks its elements up by name.
            Load("LoginAuthPage.json");
            InitializePage(messageToShow);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializePage(string messageToShow)
        {
            layoutGrid = FindElement<Grid>("layoutGrid");
            messageTextblock = FindElement<TextBlock>("messageTextBlock");

            // With a null message the text block is left as the layout defines it. Otherwise the
            // message is trimmed and shown: "  Try again \n" shows as "Try again". An empty string
            // still calls Show.
            if (messageToShow != null)
            {
                messageTextblock.Text(messageToShow.Trim()).Show();
            }

            FindElement<Button>("backButton").ButtonClicked += (sender, e) => GoToPage(ApplicationPage.LoginIntroPage);

            emailSignInButton = FindElement<Button>("emailSignInButton");
            emailSignInButton.ButtonClicked += EmailSignInButton_ButtonClicked;

            googleSignInButton = FindElement<Button>("googleSignInButton");
            googleSignInButton.ButtonClicked += googleSignInButton_ButtonClicked;

            facebookSignInButton = FindElement<Button>("facebookSignInButton");
            facebookSignInButton.ButtonClicked += facebookSignInButton_ButtonClicked;

            //Shadows for all buttons
            foreach (Button button in layoutGrid.Children.All<Button>())
            {
                // Every GameImage that All<GameImage> yields inside each button gets the same
                // shadow, black at alpha 0.5.
                foreach (var image in button.Children.All<GameImage>())
                {
                    image.AddShadow(-15, -2, 25, 1.0f, ColorHelper.FromRGBA(0, 0, 0, 0.5));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EmailSignInButton_ButtonClicked(object sender, EventArgs e)
        {
            SignIn(AuthProvider.Email);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void googleSignInButton_ButtonClicked(object sender, EventArgs e)
        {
            SignIn(AuthProvider.Google);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void facebookSignInButton_ButtonClicked(object sender, EventArgs e)
        {
            SignIn(AuthProvider.Facebook);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWaitScreen(string msg)
        {
            // The lookup runs once. Later calls only change the text and swap which grid is
            // visible.
            if (waitGrid == null)
            {
                waitGrid = FindElement<Grid>("waitGrid");
                waitGridTextBlock = FindElement<TextBlock>("waitGridTextBlock");
            }

            waitGridTextBlock.Text(msg);
            // The main layout is hidden and the wait grid shown, so only one of them is on screen.
            layoutGrid.Hide();
            waitGrid.Show();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMainScreen()
        {
            // Callers run after awaits, so the visibility swap is posted to the main thread.
            InvokeOnMainThread(() =>
            {
                layoutGrid.Show();
                waitGrid.Hide();
            });
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it. Every failure is turned into an
        /// alert by the catch below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal async void SignIn(AuthProvider authProvider)
        {
            try
            {
                // Logs the provider's enum name, e.g. "Login with Google".
                AnalyticsService.LogEvent("Login with " + authProvider.ToString());

                var response = await this.runway.CloudService.GetAccessToken(authProvider);

                // Only Ok goes on to Authenticate. Canceled returns without an alert. Any other
                // code shows the service's message. The wait screen has not been shown yet, so
                // nothing needs restoring.
                switch (response.ResultCode)
                {
                    case ResultCodes.Ok:
                        break;
                    case ResultCodes.Canceled:
                        return;
                    default:
                        new ModalAlert(AlertStyle.Ok, "Sorry, there was a problem logging you in.\n\n" + response.Message);
                        return;
                }
                
                // Authenticate is async void and is not awaited. Exceptions after its first await
                // are handled by its own catch, not by the catch here.
                Authenticate();
            }
            catch (Exception ex)
            {
                new ModalAlert(AlertStyle.Ok, "Exception: " + CommonNetworkTypes.FormatException(ex));
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void Authenticate()
        {
            // The wait screen stays up until AuthenticationCompleted, AuthenticationFailed or the
            // exception handler below calls ShowMainScreen.
            ShowWaitScreen("Please wait...");

            try
            {
                // Sends the agent version from Flurry and RenleLix.SimConnect.Keys.Version with
                // the request.
                var authResponse = await this.runway.CloudService.Authenticate(Flurry.GetAgentVersion(), RenleLix.SimConnect.Keys.Version);
                if (authResponse.ResultCode == ResultCodes.Ok)
                {
                    // A successful authentication still fails when the subscription cannot play.
                    // In that case AuthenticationFailed gets Result Ok, which falls to its default
                    // branch and goes back to the intro page.
                    if (this.runway.CloudService.Subscription.CanPlay())
                    {
                        AuthenticationCompleted(this, new AuthenticationEventArgs { Result = authResponse.ResultCode });
                    }
                    else
                    {
                        AuthenticationFailed(this, new AuthenticationEventArgs { Result = authResponse.ResultCode });
                    }
                }
                else
                {
                    AuthenticationFailed(this, new AuthenticationEventArgs { Result = authResponse.ResultCode });
                }
            }
            catch (Exception ex)
            {
                new ModalAlert(AlertStyle.Ok, "Exception: " + CommonNetworkTypes.FormatException(ex));
                ShowMainScreen();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AuthenticationCompleted(object sender, AuthenticationEventArgs e)
        {
            // The runway state is saved before leaving for the menu. ShowMainScreen then clears
            // the wait grid so the page is in its normal state if it is shown again.
            this.runway.Save();
            GoToPage(ApplicationPage.MenuPage);
            ShowMainScreen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AuthenticationFailed(object sender, AuthenticationEventArgs e)
        {
            // Pending_Length shows the trial-queue alert, signs the cloud service out and reopens
            // this page. Every other code, including Ok from a subscription that cannot play, goes
            // to the intro page.
            switch (e.Result)
            {
                case ResultCodes.Pending_Length:
                    new ModalAlert(AlertStyle.Ok, "Sorry, your account is still in line for a trial key. Please try logging in later.");
                    this.runway.CloudService.SignOut();
                    GoToPage(ApplicationPage.LoginAuthPage);
                    break;

                default:
                    GoToPage(ApplicationPage.LoginIntroPage);
                    break;
            }
            ShowMainScreen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy()
        {
            // The layout grid's children are detached before the base class tears down the page.
            layoutGrid.DetachAll();
            base.Destroy();
        }
    }
}
