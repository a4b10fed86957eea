/*
 * Provides the account creation screen, which collects an email, username, password and password
 * confirmation, validates them, and asks the cloud service to create the user. When creation
 * succeeds and the service is not yet online, the page stores the email and a password hash in
 * application settings and signs in with them. A successful sign-in saves settings and goes back
 * twice. Udpate gates the sign-up button every frame, and each cloud event handler detaches its
 * pair of handlers before reporting a result.
 */
using System;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.Framework;
using Alvatec.Utils;
using LibNoise.Xna.Operator;

namespace Alvatec.InfiniteRunway
{
    using RenleLix = global::RenleLix;
    public class RegistrationPage : PageBase
    {
        /// <summary>
        /// The overlay is visible while creation or the follow-up sign-in is pending.
        /// </summary>
        private Grid waitGrid;
        private TextBlock confirmPasswordTextBlock;
        private TextBlock passwordTextBlock;
        private TextBlock emailTextBlock;
        private Button signUpButton;
        private TextBlock usernameTextBlock;

        /// <summary>
        /// These properties are the data context targets of the four text blocks set in CreatePage.
        /// </summary>
        public string Email { get; set; }
        public string Username { get; set; }
        public string RegistrationPasswordString { get; set; }
        public string ConfirmRegistrationPasswordString { get; set; }
            
        public RegistrationPage()
        {
            CreatePage();
        }

        private void CreatePage()
        {
            LoadFromXaml("UI/Pages/RegistrationPage.xml");

            emailTextBlock = this.UIManager.FindControl("emailTextBlock") as TextBlock;
            emailTextBlock.IsEditable = true;
            emailTextBlock.ShowPlaceHolderTextInEditBox = true;
            // "Tap to Set" is the placeholder meaning "no email entered". Both the click handler
            // and Udpate compare against this exact text.
            Email = "Tap to Set";
            passwordTextBlock = this.UIManager.FindControl("passwordTextBlock") as TextBlock;
            passwordTextBlock.IsEditable = true;
            passwordTextBlock.IsPassword = true;
            passwordTextBlock.ShowPlaceHolderTextInEditBox = true;
            confirmPasswordTextBlock = this.UIManager.FindControl("confirmPasswordTextBlock") as TextBlock;
            confirmPasswordTextBlock.IsEditable = true;
            confirmPasswordTextBlock.IsPassword = true;
            confirmPasswordTextBlock.ShowPlaceHolderTextInEditBox = true;
            usernameTextBlock = this.UIManager.FindControl("usernameTextBlock") as TextBlock;
            usernameTextBlock.IsEditable = true;
            usernameTextBlock.ShowPlaceHolderTextInEditBox = true;
            signUpButton = this.UIManager.FindControl("signUpButton") as Button;
            signUpButton.ButtonClicked += new EventHandler(CreateAccountButton_ButtonClicked);
            Button cancelButton = this.UIManager.FindControl("cancelButton") as Button;
            // The cancel button is a local variable because nothing else refers to it after its
            // handler is attached.
            cancelButton.ButtonClicked += (param0, param1) => WindowContainer.Instance.GoBack();
            emailTextBlock.DataContext = this;
            passwordTextBlock.DataContext = this;
            confirmPasswordTextBlock.DataContext = this;
            usernameTextBlock.DataContext = this;
            waitGrid = this.UIManager.FindControl("waitGrid") as Grid;
            waitGrid.Visibility = false;


        }



        private void CreateAccountButton_ButtonClicked(object sender, EventArgs e)
        {
            // Reads the text blocks directly. Sign-up requires non-empty password and confirmation
            // and an email other than the placeholder. The username is not checked here, but
            // Udpate keeps the button disabled while the username is empty.
            if (!string.IsNullOrEmpty(passwordTextBlock.Text) && !string.IsNullOrEmpty(confirmPasswordTextBlock.Text) && !string.IsNullOrEmpty(emailTextBlock.Text)  && emailTextBlock.Text != "Tap to Set")
            {
                // string.Compare is case-sensitive, so "Secret" and "secret" count as different
                // and trigger the "don't match" message.
                if (string.Compare(passwordTextBlock.Text, confirmPasswordTextBlock.Text) == 0)
                {

                    waitGrid.Visibility = true;
                    // Handlers are attached just before CreateUser, so its result reaches them.
                    // Both are removed again in whichever handler runs.
                    InfiniteRunwayGame.Instance.CloudService.UserCreationCompleted += CloudService_UserCreationCompleted;
                    InfiniteRunwayGame.Instance.CloudService.UserCreationFailed += CloudService_UserCreationFailed;
                    // CreateUser receives the password text as typed. Only the later Authenticate
                    // call uses the hash.
                    InfiniteRunwayGame.Instance.CloudService.CreateUser(emailTextBlock.Text,
                                                                        passwordTextBlock.Text, usernameTextBlock.Text);

                }
                else
                {
                    Guide.BeginShowMessageBox("RenleLix", "Passwords don't match", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
 
                    
                }
            }

        }


        private void CloudService_UserCreationFailed(object sender, AuthenticationEventArgs e)
        {
            waitGrid.Visibility = false;
            InfiniteRunwayGame.Instance.CloudService.UserCreationCompleted -= CloudService_UserCreationCompleted;
            InfiniteRunwayGame.Instance.CloudService.UserCreationFailed -= CloudService_UserCreationFailed;



            // Each status is tested separately, so a status not listed here only hides the
            // overlay.
            if (e.Status == RenleLix.DataTypes.ResponseMessage.EmailAlreadyInUse)
            {
                Guide.BeginShowMessageBox("RenleLix", "Account Creation Failed: Email already in Use - Try logging in with this email", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
            }
            
            if(e.Status == RenleLix.DataTypes.ResponseMessage.UsernameTaken)
            {
                Guide.BeginShowMessageBox("RenleLix", "Account Creation Failed: Username already in Use.", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
        
            }

            if (e.Status == RenleLix.DataTypes.ResponseMessage.ErrorInvalidName)
            {
                Guide.BeginShowMessageBox("RenleLix", "Account Creation Failed: Invalid name", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
        
            }

            if (e.Status == RenleLix.DataTypes.ResponseMessage.UnknownError)
            {
                Guide.BeginShowMessageBox("RenleLix", "Account Creation Failed: Check internet connection or try again later.", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
        
            }

            if (e.Status == RenleLix.DataTypes.ResponseMessage.ServerUnavailable)
            {
                Guide.BeginShowMessageBox("RenleLix", "Account Creation Failed: Server is down for maintenance, try again later", new string[] { "OK" }, 0, MessageBoxIcon.None, result => Guide.EndShowMessageBox(result), null);
            }
        }



        /// <summary>
        /// After creation, the page signs in automatically only when the service is not already
        /// Online. Otherwise nothing further happens and the overlay stays as it was.
        /// </summary>
        private void CloudService_UserCreationCompleted(object sender, EventArgs e)
        {
            InfiniteRunwayGame.Instance.CloudService.UserCreationCompleted -= CloudService_UserCreationCompleted;
            InfiniteRunwayGame.Instance.CloudService.UserCreationFailed -= CloudService_UserCreationFailed;
            
            if (InfiniteRunwayGame.Instance.CloudService.ConnectionStatus != ConnectionStatus.Online)
            {
                // Writes the credentials into the same settings that LoginPage reads, so the login
                // screen shows the new email afterwards.
                ApplicationSettings.Instance.Email = emailTextBlock.Text;
                ApplicationSettings.Instance.Password = Alvatec.Utils.CryptoHelper.GetHash(passwordTextBlock.Text);

                // The overlay is shown again because the sign-in is a second request that follows
                // the creation request.
                waitGrid.Visibility = true;
                
                InfiniteRunwayGame.Instance.CloudService.AuthenticationCompleted += CloudService_AuthenticationCompleted;
                InfiniteRunwayGame.Instance.CloudService.AuthenticationFailed += CloudService_AuthenticationFailed;
                InfiniteRunwayGame.Instance.CloudService.Authenticate(ApplicationSettings.Instance.Email,
                                                                      ApplicationSettings.Instance.Password);

            }
        }

        /// <summary>
        /// Mirrors the login page's success path. It saves settings and then calls GoBack twice.
        /// When this page was opened from the login page's register button, this leaves both pages.
        /// </summary>
        private void CloudService_AuthenticationCompleted(object sender, EventArgs e)
        {
            InfiniteRunwayGame.Instance.CloudService.AuthenticationCompleted -= CloudService_AuthenticationCompleted;
            InfiniteRunwayGame.Instance.CloudService.AuthenticationFailed -= CloudService_AuthenticationFailed;
            waitGrid.Visibility = false;
            InfiniteRunwayGame.Instance.SaveSettings();
            WindowContainer.Instance.GoBack();
            WindowContainer.Instance.GoBack();
        }

        /// <summary>
        /// Only three statuses produce a message here. Any other status just hides the overlay.
        /// </summary>
        private void CloudService_AuthenticationFailed(object sender, AuthenticationEventArgs e)
        {
            
            InfiniteRunwayGame.Instance.CloudService.AuthenticationCompleted -= CloudService_AuthenticationCompleted;
            InfiniteRunwayGame.Instance.CloudService.AuthenticationFailed -= CloudService_AuthenticationFailed;
            waitGrid.Visibility = false;
            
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

        }

        /// <summary>
        /// Runs every frame. Sign-up is enabled only when all four fields are non-empty and the
        /// email is not the "Tap to Set" placeholder.
        /// </summary>
        public override void Udpate(float dt)
        {
            if (!string.IsNullOrEmpty(usernameTextBlock.Text) && !string.IsNullOrEmpty(passwordTextBlock.Text) && !string.IsNullOrEmpty(confirmPasswordTextBlock.Text) && !string.IsNullOrEmpty(emailTextBlock.Text) && emailTextBlock.Text != "Tap to Set")
            {
                signUpButton.Enabled = true;
            }
            else
            {
                signUpButton.Enabled = false;
            }
            base.Udpate(dt);
        }
    }
}
