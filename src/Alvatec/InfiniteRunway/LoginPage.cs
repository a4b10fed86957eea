/*
 * Provides the sign-in screen, which switches between a logged-out layout (email, password,
 * sign-in, register and recovery controls) and a logged-in layout (user name, logout and
 * change-username controls) depending on the cloud service's connection status. CreatePage wires
 * up controls from the page layout, and UpdateControlStates decides which controls are visible.
 * Udpate runs every frame and enables sign-in once a password and a real email are present.
 * Sign-in and username-change results arrive through cloud service events. The handlers for those
 * events hide the wait overlay, refresh the layout, save settings or go back.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    using RenleLix = global::RenleLix;
    public class LoginPage : PageBase
    {
        /// <summary>
        /// Busy overlay shown while a cloud request is pending. It is looked up after the first
        /// UpdateControlStates call, which does not touch it.
        /// </summary>
        private Grid waitGrid;
        private TextBlock loginEmailTextBlock;
        private TextBlock loginPasswordTextBlock;
        private Button signInButton;
        private Button changeUsernameButton;

        /// <summary>
        /// Udpate reads this value, not the password text block, to decide whether sign-in is
        /// allowed. signInButton_ButtonClicked hashes it unless it holds the "dummy" sentinel.
        /// </summary>
        public string PasswordString { get; set; }
        public string Email { get; set; }
        
        private Grid loggedInGrid;
        private Button logoutButton;
        private TextBlock loggedInTextBlock;
        private Button passwordRecoveryButton;
        private Button registerButton;
        
        private Grid loggedOutGrid;
        private Button closeButton;

        public LoginPage()
        {
            CreatePage();
            
        }

        private void CreatePage()
        {
            // LoadFromXaml must run before any FindControl call, because the lookups search the
            // controls it creates. Each lookup uses 'as', so a missing or mistyped control name
            // yields null, and the next member access on it throws.
            LoadFromXaml("UI/Pages/LoginPage.xml");

            loggedInGrid = this.UIManager.FindControl("loggedInGrid") as Grid;
            loggedOutGrid = this.UIManager.FindControl("loggedOutGrid") as Grid;
            logoutButton = this.UIManager.FindControl("logoutButton") as Button;
            logoutButton.ButtonClicked += new EventHandler(logoutButton_ButtonClicked);
            changeUsernameButton = this.UIManager.FindControl("changeUsernameButton") as Button;
            changeUsernameButton.ButtonClicked += new EventHandler(changeUsername_ButtonClicked);
            closeButton = this.UIManager.FindControl("closeButton") as Button;
            closeButton.ButtonClicked += (param0, param1) => WindowContainer.Instance.GoBack();
            registerButton = this.UIManager.FindControl("registerButton") as Button;
            registerButton.ButtonClicked += new EventHandler(registerButton_ButtonClicked);
            loggedInTextBlock = this.UIManager.FindControl("loggedInTextBlock") as TextBlock;
            passwordRecoveryButton = this.UIManager.FindControl("passwordRecoveryButton") as Button;
            // The two text blocks are made editable in place with placeholder text. The password
            // one is also masked.
            passwordRecoveryButton.ButtonClicked += (param0, param1) =>
                                                    {
                                                    };
            signInButton = this.UIManager.FindControl("signInButton") as Button;
            signInButton.ButtonClicked += new EventHandler(signInButton_ButtonClicked);
            loginEmailTextBlock = this.UIManager.FindControl("loginEmailTextBlock") as TextBlock;
            loginEmailTextBlock.IsEditable = true;
            loginEmailTextBlock.ShowPlaceHolderTextInEditBox = true;
            loginPasswordTextBlock = this.UIManager.FindControl("loginPasswordTextBlock") as TextBlock;
            loginPasswordTextBlock.IsEditable = true;
            loginPasswordTextBlock.IsPassword = true;
            loginPasswordTextBlock.ShowPlaceHolderTextInEditBox = true;

            // The email field's context is the shared settings object, and sign-in reads the email
            // from ApplicationSettings.Instance.Email. The password field's context is this page.
            loginEmailTextBlock.DataContext = ApplicationSettings.Instance;
            loginPasswordTextBlock.DataContext = this;
            
            if (ApplicationSettings.Instance.Password != null) 
            {   //dummy code to prevent the login button from being deactivated if the user has yet to type his password - since it's already stored
                // signInButton_ButtonClicked matches this exact text and then sends the stored
                // hash unchanged instead of hashing it.
                PasswordString = "dummy";
            }
            passwordRecoveryButton.Visibility = true;
            signInButton.Content = "Log In";

            // Sets the initial layout from the current connection status, so a page opened while
            // online shows the logged-in view straight away.
            UpdateControlStates();

            waitGrid = this.UIManager.FindControl("waitGrid") as Grid;
            waitGrid.Visibility = false;
        }


        public override void OnNavigatedTo()
        {
            // The page listens only while it is displayed, and OnNavigatedFrom removes the same
            // three handlers. Removing with a new delegate works because delegates to the same
            // method on the same instance compare equal.
            InfiniteRunwayGame.Instance.CloudService.UsernameChangeStarted +=  new EventHandler(UsernameChangeStarted);
            InfiniteRunwayGame.Instance.CloudService.UsernameChangedFailed +=  new EventHandler<UsernameChangedEventArgs>(UsernameChangedFailed);
            InfiniteRunwayGame.Instance.CloudService.UsernameChangedSuccessfully +=  new EventHandler(UsernameChangedSuccessfully);                                       
            base.OnNavigatedTo();
        }

        public override void OnNavigatedFrom()
        {
            InfiniteRunwayGame.Instance.CloudService.UsernameChangeStarted -= new EventHandler(UsernameChangeStarted);
            InfiniteRunwayGame.Instance.CloudService.UsernameChangedFailed -= new EventHandler<UsernameChangedEventArgs>(UsernameChangedFailed);
            InfiniteRunwayGame.Instance.CloudService.UsernameChangedSuccessfully -= new EventHandler(UsernameChangedSuccessfully);
            base.OnNavigatedFrom();
        }

        /// <summary>
        /// Shows the overlay when a username change starts. Both outcome handlers hide it and call
        /// UpdateControlStates, so the "Logged in as" text picks up the new name after a success.
        /// </summary>
        private void UsernameChangeStarted(object sender, EventArgs e)
        {
            waitGrid.Visibility = true;
            UpdateControlStates();
        }

        private void UsernameChangedFailed(object sender, EventArgs e)
        {
            waitGrid.Visibility = false;
            UpdateControlStates();
        }
        private void UsernameChangedSuccessfully(object sender, EventArgs e)
        {
            waitGrid.Visibility = false;
            UpdateControlStates();
        }


        private void registerButton_ButtonClicked(object sender, EventArgs e)
        {
            WindowContainer.Instance.Navigate(new RegistrationPage());
        }

        /// <summary>
        /// Chooses one of two layouts from ConnectionStatus alone. For example, when Online with
        /// user "Pat", the text reads "Logged in as Pat" and only logout, close and change-username
        /// stay visible. In every other status the logged-out controls appear. The close button is
        /// visible in both cases.
        /// </summary>
        private void UpdateControlStates()
        {

            if (InfiniteRunwayGame.Instance.CloudService.ConnectionStatus == ConnectionStatus.Online)
            {

                loggedInTextBlock.Text = string.Format("Logged in as {0}", InfiniteRunwayGame.Instance.CloudService.User.Username);
                loggedInGrid.Visibility = true;
                loggedOutGrid.Visibility = false;
                logoutButton.Visibility = true;
                closeButton.Visibility = true;
                signInButton.Visibility = false;
                passwordRecoveryButton.Visibility = false;
                registerButton.Visibility = false;
                changeUsernameButton.Visibility = true;


            }

            else
            {
                loggedInGrid.Visibility = false;
                logoutButton.Visibility = false;
                loggedOutGrid.Visibility = true;
                changeUsernameButton.Visibility = false;
                closeButton.Visibility = true;
                signInButton.Visibility = true;
                passwordRecoveryButton.Visibility = true;
                registerButton.Visibility = true;
            }
           

        }

        private void changeUsername_ButtonClicked(object sender, EventArgs e)
        {
            // Checks IsAuthenticated rather than ConnectionStatus, so the dialog opens only for an
            // authenticated user even though the button is shown based on the online status.
            if (InfiniteRunwayGame.Instance.CloudService.IsAuthenticated)
                IdentityHelper.ShowUsernameDialog();
            else
            {
                // A message box with a single OK button. The callback only ends the box and
                // ignores which button was pressed.
                Guide.BeginShowMessageBox("RenleLix" , "Login before changing your username", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
            }

        }

        private void logoutButton_ButtonClicked(object sender, EventArgs e)
        {
            // Clears the stored credentials to placeholder values before calling LogOut. Email
            // becomes "Tap to Set", which Udpate treats as "no email", so sign-in stays disabled
            // until a new one is entered.
            waitGrid.Visibility = true;
            signInButton.Content = "Log In";
            ApplicationSettings.Instance.Email = "Tap to Set";
            ApplicationSettings.Instance.Password = null;
            ApplicationSettings.Instance.Username = "Anonymous";
            PasswordString = string.Empty;
            passwordRecoveryButton.Visibility = true;
            InfiniteRunwayGame.Instance.SaveSettings();
            InfiniteRunwayGame.Instance.CloudService.LogOut();

            
            // The layout refresh and overlay removal are deferred through the Dispatcher with a
            // delay argument of 200, rather than waiting for a LogOut completion event.
            Dispatcher.BeginInvoke(() =>
                                       {
                                           UpdateControlStates();
                                           waitGrid.Visibility = false;
                                       }, 200);
        }

        private void signInButton_ButtonClicked(object sender, EventArgs e)
        {
            // Acts only when not already Online, so a click while online does nothing here.
            if (InfiniteRunwayGame.Instance.CloudService.ConnectionStatus !=  ConnectionStatus.Online)
            {
                if (PasswordString != "dummy")
                {
                    // Only a hash of the typed password is stored in settings and sent to
                    // Authenticate.
                    ApplicationSettings.Instance.Password = Alvatec.Utils.CryptoHelper.GetHash(PasswordString);
                }
                waitGrid.Visibility = true;
                // Handlers are attached just before Authenticate is called, so any result raised
                // during or after the call reaches them.
                InfiniteRunwayGame.Instance.CloudService.AuthenticationCompleted += CloudService_AuthenticationCompleted;
                InfiniteRunwayGame.Instance.CloudService.AuthenticationFailed += CloudService_AuthenticationFailed;
                InfiniteRunwayGame.Instance.CloudService.Authenticate(ApplicationSettings.Instance.Email, ApplicationSettings.Instance.Password);

            }
        }

        private void CloudService_AuthenticationCompleted(object sender, EventArgs e)
        {
            // Each result handler detaches both handlers. This means a finished attempt leaves
            // nothing subscribed, and the next click does not stack duplicate handlers.
            InfiniteRunwayGame.Instance.CloudService.AuthenticationCompleted -= CloudService_AuthenticationCompleted;
            InfiniteRunwayGame.Instance.CloudService.AuthenticationFailed -= CloudService_AuthenticationFailed;
            signInButton.Content = "Log Out";
            waitGrid.Visibility = false;
            // Saves the email and password hash that succeeded, then returns to the previous page.
            InfiniteRunwayGame.Instance.SaveSettings();
            WindowContainer.Instance.GoBack();
        }

        private void CloudService_AuthenticationFailed(object sender, AuthenticationEventArgs e)
        {
            InfiniteRunwayGame.Instance.CloudService.AuthenticationCompleted -= CloudService_AuthenticationCompleted;
            InfiniteRunwayGame.Instance.CloudService.AuthenticationFailed -= CloudService_AuthenticationFailed;
            waitGrid.Visibility = false;

            // Each status is tested separately. Any status not listed here just hides the overlay
            // and shows no message.
            if (e.Status == RenleLix.DataTypes.ResponseMessage.UnknownUser)
            {

                Guide.BeginShowMessageBox("RenleLix", "Authentication failed: Unknown user", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null); 
            }

            if (e.Status == RenleLix.DataTypes.ResponseMessage.IncorrectPassword)
            {
                Guide.BeginShowMessageBox("RenleLix", "Authentication failed: Incorrect password", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
            
            }

            if (e.Status == RenleLix.DataTypes.ResponseMessage.UnknownError)
            {
                Guide.BeginShowMessageBox("RenleLix", "Authentication failed: Check internet connection", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
        
            }

            if (e.Status == RenleLix.DataTypes.ResponseMessage.ServerUnavailable)
            {
                Guide.BeginShowMessageBox("RenleLix", "Authentication failed: Server is down for maintenance, try again later", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
            }

        }



        /// <summary>
        /// Runs every frame and enables sign-in only when PasswordString is non-empty and the email
        /// field is not the "Tap to Set" placeholder. For example, a stored "dummy" password plus a
        /// saved email enables it without any typing.
        /// </summary>
        public override void Udpate(float dt)
        {
            if (!string.IsNullOrEmpty(PasswordString) && loginEmailTextBlock.Text != "Tap to Set")
            {
                signInButton.Enabled = true;
            }
            else
            {
                signInButton.Enabled = false;
            }
            base.Udpate(dt);
        }
    }
}
