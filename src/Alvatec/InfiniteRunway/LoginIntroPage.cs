/*
 * Shows an intro screen that, while a wait overlay is up, restores the device's store purchases,
 * sends them to the cloud service and uses the reply to decide what to offer. When the reply code
 * is OK, a UserInfo is built from it and the page shows the account's name, callsign and
 * subscription state. It then offers either Login, for a valid subscription, or Continue, to
 * subscribe; any other reply shows the subscription pitch instead. Login copies that UserInfo into
 * the AuthManager, saves it and authenticates, and the page is left whatever the result. The
 * lookup starts from the constructor, so it runs once for each page instance.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Utils;
using Alvatec.InfiniteRunway.Core;
using System.Threading.Tasks;
using HorizontalAlignment = Alvatec.Framework.HorizontalAlignment;

namespace Alvatec.InfiniteRunway
{
    public class LoginIntroPage : PageBase
    {
        TextBlock accountFoundTextBlock;

        Button introSubscribeButton;
        Button introAutoLoginButton;
        Button alreadyHaveASubButton;
        Grid waitGrid;
        TextBlock waitGridTextBlock;
        Grid accountInfoGrid;
        TextBlock titleTextBlock;
        Grid subscriptionDefinitionGrid;
        TextBlock foundAccountDescriptionTextBlock;
        Grid layoutGrid;

        /// <summary>
        /// Set only by LookupAccount when the cloud reply code is OK and otherwise stays null,
        /// which makes the Login button do nothing.
        /// </summary>
        UserInfo currentUser;

        public LoginIntroPage()
        {
            InitializePage();
        }

        /// <summary>
        /// Every click handler and LookupAccount use the controls found here, so this must finish
        /// its lookups before they can run.
        /// </summary>
        void InitializePage()
        {
            // UIUtils.ScalingType is a shared static setting, so the XAML is parsed under DPI
            // scaling and the setting is then left at Resolution for whatever loads after this
            // page.
            UIUtils.ScalingType = ScalingType.Dpi;
            LoadFromXaml("UI/Pages/LoginIntroPage.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            // Controls are found by their XAML names and cast with as. A missing or renamed
            // control gives null, and the first member access on it below throws a
            // NullReferenceException.
            accountFoundTextBlock = this.UIManager.FindControl("accountFoundTextBlock") as TextBlock;
            introSubscribeButton = this.UIManager.FindControl("introSubscribeButton") as Button;
            introAutoLoginButton = this.UIManager.FindControl("introAutoLoginButton") as Button;
            alreadyHaveASubButton = this.UIManager.FindControl("alreadyHaveASubButton") as Button;
            waitGrid = this.UIManager.FindControl("waitGrid") as Grid;
            waitGridTextBlock = this.UIManager.FindControl("waitGridTextBlock") as TextBlock;
            waitGridTextBlock.FontSize = Theme.TextSizes.Normal;
            accountInfoGrid = this.UIManager.FindControl("accountInfoGrid") as Grid;
            titleTextBlock = this.UIManager.FindControl("titleTextBlock") as TextBlock;

            var spinner = this.UIManager.FindControl("spinner") as Spinner;
            spinner.SetFontSize(Theme.TextSizes.ExtraLarge);
            subscriptionDefinitionGrid = this.UIManager.FindControl("subscriptionDefinitionGrid") as Grid;
            foundAccountDescriptionTextBlock = this.UIManager.FindControl("foundAccountDescriptionTextBlock") as TextBlock;
            foundAccountDescriptionTextBlock.TextAlignment = HorizontalAlignment.Center;
            foundAccountDescriptionTextBlock.FontSize = Theme.TextSizes.Large;
            foundAccountDescriptionTextBlock.TextWrapping = TextWrapping.Wrap;
            layoutGrid = this.UIManager.FindControl("layoutGrid") as Grid;

            introSubscribeButton.ShowOutline = false;
            introSubscribeButton.BackgroundColor = new Color(87, 184, 251);
            introSubscribeButton.TextAlignment = HorizontalAlignment.Center;
            introSubscribeButton.Text = "CONTINUE";
            introAutoLoginButton.ShowOutline = false;
            introAutoLoginButton.TextAlignment = HorizontalAlignment.Center;
            introAutoLoginButton.BackgroundColor = new Color(87, 184, 251);
            alreadyHaveASubButton.ShowOutline = false;
            alreadyHaveASubButton.TextAlignment = HorizontalAlignment.Center;
            alreadyHaveASubButton.BackgroundColor = new Color(34, 34, 34);

            introAutoLoginButton.ButtonClicked += IntroAutoLoginButton_ButtonClicked;
            alreadyHaveASubButton.ButtonClicked += AlreadyHaveASubButton_ButtonClicked;
            introSubscribeButton.ButtonClicked += IntroSubscribeButton_ButtonClicked;

            accountFoundTextBlock.FontSize = Theme.TextSizes.Large;
            accountFoundTextBlock.TextAlignment = HorizontalAlignment.Left;
            accountFoundTextBlock.TextWrapping = TextWrapping.Wrap;
            titleTextBlock.TextAlignment = HorizontalAlignment.Center;
            titleTextBlock.FontSize = Theme.TextSizes.ExtraLarge;

            var textbox1 = this.UIManager.FindControl("textbox1") as TextBlock;
            var textbox2 = this.UIManager.FindControl("textbox2") as TextBlock;
            var textbox3 = this.UIManager.FindControl("textbox3") as TextBlock;
            var textbox4 = this.UIManager.FindControl("textbox4") as TextBlock;
            textbox1.TextWrapping = TextWrapping.Wrap;
            textbox2.TextWrapping = TextWrapping.Wrap;
            textbox3.TextWrapping = TextWrapping.Wrap;
            textbox4.TextWrapping = TextWrapping.Wrap;

            textbox1.FontSize = Theme.TextSizes.Medium;
            textbox2.FontSize = Theme.TextSizes.Medium;
            textbox3.FontSize = Theme.TextSizes.Medium;
            textbox4.FontSize = Theme.TextSizes.Medium;

            // Each icon glyph is sized from this base of 25, passed through
            // UIUtils.ScaleForCurrentDPI so it follows the screen DPI rather than the Resolution
            // scaling set above.
            var iconSize = 25;
            var icon1 = this.UIManager.FindControl("icon1") as TextBlock;
            icon1.FontFamily = "RenleLix";
            icon1.FontSize = UIUtils.ScaleForCurrentDPI(iconSize);
            icon1.Text = "\uE80E";
            icon1.TextAlignment = HorizontalAlignment.Center;
            var icon2 = this.UIManager.FindControl("icon2") as TextBlock;
            icon2.FontFamily = "RenleLix";
            icon2.FontSize = UIUtils.ScaleForCurrentDPI(iconSize);
            icon2.Text = "\uE855";
            icon2.TextAlignment = HorizontalAlignment.Center;
            var icon3 = this.UIManager.FindControl("icon3") as TextBlock;
            icon3.FontFamily = "RenleLix";
            icon3.FontSize = UIUtils.ScaleForCurrentDPI(iconSize);
            icon3.Text = "\uE807";
            icon3.TextAlignment = HorizontalAlignment.Center;
            var icon4 = this.UIManager.FindControl("icon4") as TextBlock;
            icon4.FontFamily = "RenleLix";
            icon4.FontSize = UIUtils.ScaleForCurrentDPI(iconSize);
            icon4.Text = "\uE827";
            icon4.TextAlignment = HorizontalAlignment.Center;

            // LookupAccount is async void: it shows the wait screen and returns here at its first
            // await, so the back button below is wired while the lookup is still running.
            LookupAccount();

            var backButton = this.UIManager.FindControl("backButton") as Button;
            backButton.ButtonClicked += BackButton_ButtonClicked;
            OverrideBackButtonBehaviour = true;
        }

        /// <summary>
        /// With no signed-in user and the game on the main menu, back returns to IntroPage. In any
        /// other case GoBack gets null, so no target page type is named.
        /// </summary>
        void BackButton_ButtonClicked(object sender, EventArgs e)
        {
            if ((InfiniteRunwayGame.Instance.AuthManager.CurrentUser == null)
                && (Core.InfiniteRunwayCore.Instance.GameState == Core.GameState.MainMenu))
            {
                WindowContainer.Instance.GoBack(typeof(IntroPage));
            }
            else
            {
                WindowContainer.Instance.GoBack(null);
            }
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
        }

        /// <summary>
        /// Only visible when no account was found or the found account has no valid subscription.
        /// </summary>
        void IntroSubscribeButton_ButtonClicked(object sender, EventArgs e)
        {
            WindowContainer.Instance.Navigate(new LoginSubscriptionPage(), false);
        }

        /// <summary>
        /// Logs out first so the provider page starts with no current user, then opens
        /// LoginAuthPage with its prompt text and both flags false.
        /// </summary>
        void AlreadyHaveASubButton_ButtonClicked(object sender, EventArgs e)
        {
            var gameInstance = InfiniteRunwayGame.Instance;
            gameInstance.AuthManager.Logout();
            WindowContainer.Instance.Navigate(new LoginAuthPage("Select a provider below to login", false, false), false);
        }

        void IntroAutoLoginButton_ButtonClicked(object sender, EventArgs e)
        {
            Login();
        }

        /// <summary>
        /// Does nothing unless LookupAccount found an account. The found user is made current and
        /// saved before Authenticate(true) runs, so it is already stored when authentication is
        /// attempted. Either outcome leaves the page through GoBack(null), and the wait screen is
        /// not hidden first.
        /// </summary>
        async void Login()
        {
            if (currentUser != null)
            {
                var gameInstance = InfiniteRunwayGame.Instance;
                gameInstance.AuthManager.CurrentUser = currentUser;
                gameInstance.AuthManager.SaveAuthentication();

                this.ShowWaitScreen("Logging in...");

                var authResult = await InfiniteRunwayGame.Instance.AuthManager.Authenticate(true);
                if (authResult == AuthManagerResult.OK)
                {
                    AuthenticationSuccessful();
                }
                else
                {
                    WindowContainer.Instance.GoBack(null);
                }
            }
        }

        /// <summary>
        /// Success path of Login. It leaves the page the same way as the failure path.
        /// </summary>
        void AuthenticationSuccessful()
        {
            WindowContainer.Instance.GoBack(null);
        }

        /// <summary>
        /// Hides and disables layoutGrid so its buttons take no input while the message is up.
        /// ShowMainScreen undoes exactly these changes.
        /// </summary>
        void ShowWaitScreen(string msg)
        {
            this.waitGrid.Visibility = true;
            waitGridTextBlock.Text = msg;
            layoutGrid.Enabled = false;
            layoutGrid.Visibility = false;
        }

        void ShowMainScreen()
        {
            waitGrid.Visibility = false;
            layoutGrid.Enabled = true;
            layoutGrid.Visibility = true;
        }

        /// <summary>
        /// The wait screen stays up until the end of this method. If the store or the cloud
        /// throws, the error is shown and the page goes on as with no account found.
        /// </summary>
        async void LookupAccount()
        {
            ShowWaitScreen("Looking up account, please wait...");

            // Half-second pause after the overlay appears, before any store or cloud call is made.
            await Task.Delay(500);

            // Update purchase list
            var purchaseManager = Core.InfiniteRunwayCore.Instance.InAppPurchaseManager as PlayStoreManager;
            // The as cast gives null when the purchase manager is not a PlayStoreManager. The call
            // on it then throws inside the try and ends in the catch. This result stays null after
            // any exception.
            CheckSubscriptionExLoginResponse registerSubResult = null;
            try
            {
                await purchaseManager.RestorePurchasedProducts();

                // Purchases are gathered for the signed-in user's ID, or for null when nobody is
                // signed in.
                var purchases = purchaseManager.GetAllPurchases(InfiniteRunwayGame.Instance.AuthManager.CurrentUser != null ? InfiniteRunwayGame.Instance.AuthManager.CurrentUser.UserID : null);
                registerSubResult = await InfiniteRunwayGame.Instance.CloudService.RegisterPurchaseEx(purchases);
            }
            catch (Exception)
            {
                InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.NetworkError, false, null);
            }

            // Starts as UnknownError so that a null result takes the no-account branch. Any code
            // other than OK takes that branch too.
            var responseCode = PurchaseRegistrationResponseCode.UnknownError;
            if (registerSubResult != null)
            {
                responseCode = (PurchaseRegistrationResponseCode)registerSubResult.Code;
            }
            if (responseCode == PurchaseRegistrationResponseCode.OK)
            {
                accountFoundTextBlock.Visibility = true;
                currentUser = new UserInfo();
                currentUser.AuthenticationToken = registerSubResult.AuthToken;
                currentUser.CallSign = registerSubResult.Callsign;
                currentUser.DisplayName = registerSubResult.DisplayName;
                currentUser.UserID = registerSubResult.UserID;

                // Provider comes from a case-insensitive substring test on LoginID, tried in the
                // order facebook, google, renlelix, and the first match wins. For example, a
                // LoginID containing both "google" and "facebook" gives Facebook. A non-empty
                // LoginID that matches none leaves Provider at whatever UserInfo sets by default.
                if (string.IsNullOrEmpty(registerSubResult.LoginID))
                {
                    currentUser.Provider = AuthProvider.None;
                }
                else if (registerSubResult.LoginID.ToLower().Contains("facebook"))
                {
                    currentUser.Provider = AuthProvider.Facebook;
                }
                else if (registerSubResult.LoginID.ToLower().Contains("google"))
                {
                    currentUser.Provider = AuthProvider.Google;
                }
                else if (registerSubResult.LoginID.ToLower().Contains("renlelix"))
                {
                    currentUser.Provider = AuthProvider.RenleLix;
                }
                currentUser.LoginID = registerSubResult.LoginID;

                var stringbuilder = new StringBuilder();
                // The text starts with two lines, display name and then callsign. Exactly one of
                // the subscription lines below is appended after them.
                stringbuilder.AppendFormat("{0}\n{1}\n", currentUser.DisplayName, currentUser.CallSign);

                titleTextBlock.Text = "RENLELIX PRO";
                if (registerSubResult.Subscriptions != null && registerSubResult.Subscriptions.Any())
                {
                    // Subscriptions with IsValid false are dropped, and of the rest the one with
                    // the latest ExpirationDate is used. When none is valid the result is null,
                    // and the account is shown as having no subscription, the same as a null or
                    // empty list.
                    var latestSubscription = registerSubResult.Subscriptions.Where(x => x.IsValid).OrderByDescending(x => x.ExpirationDate).FirstOrDefault();
                    if (latestSubscription != null)
                    {
                        Guid.Parse(latestSubscription.ProductID.Replace("item", String.Empty));
                        // The date is written as full month name, two-digit day and four-digit
                        // year, using the current culture's month names.
                        stringbuilder.AppendFormat("Subscription valid until\n{0}", latestSubscription.ExpirationDate.ToString("MMMM dd, yyyy"));
                        // With a valid subscription only Login and the other-account button are
                        // offered, and Login goes through the Login method with the currentUser
                        // built above.
                        introAutoLoginButton.Text = "Login";
                        introAutoLoginButton.Visibility = true;
                        introSubscribeButton.Visibility = false;
                        foundAccountDescriptionTextBlock.Text = "We found an account associated with this device. Tap Login to continue with this account";
                    }
                    else
                    {
                        stringbuilder.Append("No Active Subscription");
                        foundAccountDescriptionTextBlock.Text = "We found an account associated with this device but it currently has no active subscription. Tap Continue to renew your subscription";
                        introAutoLoginButton.Visibility = false;
                        introSubscribeButton.Visibility = true;
                    }
                }
                else
                {
                    stringbuilder.Append("No Active Subscription");
                    foundAccountDescriptionTextBlock.Text = "We found an account associated with this device but it currently has no active subscription. Tap Continue to renew your subscription";
                    introAutoLoginButton.Visibility = false;
                    introSubscribeButton.Visibility = true;
                }

                // Reached for every found account, whatever its subscription state.
                accountFoundTextBlock.TextAlignment = HorizontalAlignment.Center;
                accountFoundTextBlock.Text = stringbuilder.ToString();

                alreadyHaveASubButton.Text = "Use another account";
                // The found-account description takes the place of the subscription definition
                // grid.
                subscriptionDefinitionGrid.Visibility = false;
                foundAccountDescriptionTextBlock.Visibility = true;
            }
            else
            {
                // Reached when no account was found, the code was not OK or the lookup failed. The
                // subscription pitch is shown, only Continue and the other-account button remain,
                // and currentUser stays null.
                subscriptionDefinitionGrid.Visibility = true;
                foundAccountDescriptionTextBlock.Visibility = false;
                titleTextBlock.Text = "RENLELIX PRO";
                accountFoundTextBlock.TextAlignment = HorizontalAlignment.Center;
                accountFoundTextBlock.Text = "Tap continue to subscribe to RenleLix Pro and enjoy all its benefits";
                introAutoLoginButton.Visibility = false;
                introSubscribeButton.Visibility = true;
                alreadyHaveASubButton.Text = "I already have an account";
            }

            // Runs at the end of both branches and removes the wait overlay shown at the start.
            ShowMainScreen();
        }
    }
}
