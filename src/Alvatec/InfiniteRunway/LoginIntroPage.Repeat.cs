/*
 * Intro login page that offers three paths: log in as the user the cloud service already knows,
 * subscribe, or look up an existing subscription. On navigation, a user who is already logged in
 * is sent straight to the menu. The lookup path shows the wait grid and runs LookupAccount. If any
 * subscription is validated, the page rearranges itself into a confirm-account view; otherwise it
 * goes to the subscription page. The auto-login path asks for confirmation and then runs Login,
 * which calls AutoLogin and on Ok goes to the menu. The wait grid is looked up lazily, as on the
 * auth page.
 */
using RenleLix.DataTypes;
using System;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Social;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class LoginIntroPage : PageBase
    {
        private TextBlock accountFoundTextBlock = null;
        private Button introSubscribeButton = null;
        private Button introAutoLoginButton = null;
        private Button alreadyHaveASubButton = null;

        private Grid waitGrid = null;
        private TextBlock waitGridTextBlock = null;

        private Grid accountInfoGrid;
        private TextBlock titleTextBlock = null;
        private Grid subscriptionDefinitionGrid = null;
        private TextBlock foundAccountDescriptionTextBlock = null;

        private Grid layoutGrid = null;
        
        /// <summary>
        /// Set only by LookupAccount, and it holds only the user name copied from the cloud
        /// service.
        /// </summary>
        private UserInfo currentUser;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoginIntroPage()
        {
            Load("LoginIntroPage.json");
            InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializePage()
        {
            layoutGrid = FindElement<Grid>("layoutGrid");
            foundAccountDescriptionTextBlock = FindElement<TextBlock>("foundAccountDescriptionTextBlock");
            titleTextBlock = FindElement<TextBlock>("titleTextBlock");
            subscriptionDefinitionGrid = FindElement<Grid>("subscriptionDefinitionGrid");
            // Hide returns the element, so each field is stored and hidden in one step. These
            // three stay hidden until LookupAccount finds a validated subscription.
            accountFoundTextBlock = FindElement<TextBlock>("accountFoundTextBlock").Hide();
            introSubscribeButton = FindElement<Button>("introSubscribeButton").Hide();
            introAutoLoginButton = FindElement<Button>("introAutoLoginButton").Hide();
            alreadyHaveASubButton = FindElement<Button>("alreadyHaveASubButton");
            FindElement<Button>("backButton").ButtonClicked += BackButton_ButtonClicked;

            introSubscribeButton.ButtonClicked += IntroSubscribeButton_ButtonClicked;
            introAutoLoginButton.ButtonClicked += IntroAutoLoginButton_ButtonClicked;
            alreadyHaveASubButton.ButtonClicked += AlreadyHaveASubButton_ButtonClicked;
            // The label takes the cloud user's name at construction. LookupAccount later replaces
            // it with the "mmplrYesThisIsMe" text.
            introAutoLoginButton.Text(Lang.GetWithFormat("g_playAs", this.runway.CloudService.UserInfo.UserName));


            subscriptionDefinitionGrid.AddShadow(30, 10, 10, 1.0f, ColorHelper.FromRGBA(0, 0, 0, 0.6));

            accountInfoGrid = FindElement<Grid>("accountInfoGrid");
            // OfType filters the grid's Children collection directly. It gets a heavier shadow
            // (alpha 0.8) than the button images below.
            foreach (var image in accountInfoGrid.Children.OfType<GameImage>())
            {
                image.AddShadow(8, 2, 15, 1.0f, ColorHelper.FromRGBA(0, 0, 0, 0.8));
            }

            //Shadows for all buttons
            foreach (Button button in layoutGrid.Children.All<Button>())
            {
                foreach (var image in button.Children.All<GameImage>())
                {
                    image.AddShadow(-20, -2, 25, 1.0f, ColorHelper.FromRGBA(0, 0, 0, 0.6));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackButton_ButtonClicked(object sender, EventArgs e)
        {
            GoToPage(ApplicationPage.MainPage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnNavigatedTo()
        {
            // A logged-in user is tracked as on the menu screen and redirected there, so this page
            // is only seen while logged out.
            if (this.runway.CloudService.IsLoggedIn)
            {
                this.runway.TrackScreen("Menu");
                GoToPage(ApplicationPage.MenuPage);
            }
            else
            {
                this.runway.TrackScreen("Login");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IntroSubscribeButton_ButtonClicked(object sender, EventArgs e)
        {
            // The prompt's text is given as the key "miPopupSubscribe". Only a Yes answer opens
            // the subscription page.
            new ModalAlert(AlertStyle.YesNo, "miPopupSubscribe", (result) =>
            {
                if (result == ModalAlert.ModalAlertResult.Yes)
                {
                    GoToPage(ApplicationPage.LoginSubscriptionPage);
                }
            });
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AlreadyHaveASubButton_ButtonClicked(object sender, EventArgs e)
        {
            AnalyticsService.LogEvent("Checking existing subscription");
            // The wait screen goes up first. LookupAccount is async void and returns to this
            // handler at its first await.
            ShowWaitScreen("g_pleaseWait");            
            LookupAccount();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IntroAutoLoginButton_ButtonClicked(object sender, EventArgs e)
        {
            // The confirmation names the cloud user, and only Yes starts Login.
            new ModalAlert(AlertStyle.YesNo, Lang.GetWithFormat("miPopupLogIn", this.runway.CloudService.UserInfo.UserName), (result) =>
            {
                if (result == ModalAlert.ModalAlertResult.Yes)
                {
                    Login();
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void Login()
        {
            try
            {
                AnalyticsService.LogEvent("Login");
                // The wait text shows the user name through the "g_waitAs" format.
                ShowWaitScreen(Lang.GetWithFormat("g_waitAs", this.runway.CloudService.UserInfo.UserName));

                var response = await this.runway.CloudService.AutoLogin();

                switch (response.ResultCode)
                {
                    // Any result but Ok restores the layout before the alert shows the service's
                    // message, and login stops there.
                    case ResultCodes.Ok:
                        break;
                    default:
                        ShowMainScreen();
                        new ModalAlert(AlertStyle.Ok, "mmplrLoginProblemLoginErrorMessage", response.Message);
                        return;
                }
                
                // LastPage is cleared on the main thread before moving on to the menu.
                InvokeOnMainThread(() => this.runway.LastPage = null);
                AuthenticationSuccessful();
            }
            catch (Exception ex)
            {
                // If the exception came before ShowWaitScreen first looked up waitGrid, the field
                // is still null. ShowMainScreen's waitGrid.Hide would then throw inside the posted
                // action, so the restore is skipped.
                if (waitGrid != null)
                {
                    ShowMainScreen();
                }
                new ModalAlert(AlertStyle.Ok, "Exception: " + CommonNetworkTypes.FormatException(ex));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AuthenticationSuccessful()
        {
            // The menu is opened first, and the wait grid is then cleared on the main thread.
            GoToPage(ApplicationPage.MenuPage);
            ShowMainScreen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWaitScreen(string msg)
        {
            // Same lazy lookup as the auth page. Login and AlreadyHaveASubButton_ButtonClicked
            // both come through here before any ShowMainScreen.
            if (waitGrid == null)
            {
                waitGrid = FindElement<Grid>("waitGrid");
                waitGridTextBlock = FindElement<TextBlock>("waitGridTextBlock");
            }

            waitGridTextBlock.Text(msg);
            layoutGrid.Hide();
            waitGrid.Show();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowMainScreen()
        {
            // The swap is posted to the main thread because callers resume after awaits.
            InvokeOnMainThread(() =>
            {
                layoutGrid.Show();
                waitGrid.Hide();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void LookupAccount()
        {
            try
            {
                var response = await this.runway.CloudService.CheckExistingSubscription();

                // Writes the count before the result code is checked, e.g. "Found 2
                // subscriptions:".
                Log($"Found {response.Subscriptions.Count} subscriptions:");

                switch (response.ResultCode)
                {
                    // A non-Ok result restores the layout and shows the text that
                    // ResultCodeToString maps from the code.
                    case ResultCodes.Ok: break;
                    default:
                        ShowMainScreen();
                        new ModalAlert(AlertStyle.Ok, CommonNetworkTypes.ResultCodeToString(response.ResultCode));
                        return;
                }

                //If we found a matching account, show the information to the user
                if (response.Subscriptions.Any(sub => sub.LastValidated))
                {
                    //User found, so show the account information
                    ShowMainScreen();
                    
                    // Holds the cloud user's name for the description text below.
                    currentUser = new UserInfo
                    {
                        UserName = this.runway.CloudService.UserInfo.UserName,
                    };

                    // With no thumbnail URI this throws into the catch below, which calls
                    // ShowMainScreen again and shows the exception alert. The account view is then
                    // never built.
                    if (this.runway.CloudService.UserInfo.SubscriptionThumbnailUri == null)
                    {
                        throw new Exception("Null subscription thumbnail uri");
                    }

                    var contactFoundImage = FindElement<GameImage>("contactFoundImage");
                    contactFoundImage.TextureName("mmplr_alreadyASubscriber.png");
                    // The grids are also shown and hidden directly here, on the calling thread,
                    // besides the swap that ShowMainScreen posts.
                    accountInfoGrid.Show();
                    layoutGrid.Show();
                    waitGrid.Hide();
                    // The description names the user through the "mmplrAccountFoundDescription"
                    // format.
                    foundAccountDescriptionTextBlock.Text(Lang.GetWithFormat("mmplrAccountFoundDescription", currentUser.UserName));

                    titleTextBlock.Text("mmplrPossibleSubscriptionFoundTitle").Show();
                    // The intro texts and the lookup button are hidden, so the confirm view shows
                    // only the title, the account info and the two relabeled buttons.
                    accountFoundTextBlock.Hide();
                    subscriptionDefinitionGrid.Hide();
                    alreadyHaveASubButton.Hide();

                    // Only the label changes. The button keeps IntroSubscribeButton_ButtonClicked,
                    // so choosing a different account still opens the subscribe prompt.
                    introSubscribeButton.Text(Lang.GetWithFormat("mmplrChooseDifferentAccountButton"));
                    // Still wired to IntroAutoLoginButton_ButtonClicked, so confirming runs the
                    // same Login flow.
                    introAutoLoginButton.Text(Lang.GetWithFormat("mmplrYesThisIsMe"));
                    introAutoLoginButton.Show();
                    introSubscribeButton.Show();
                }
                
                //Otherwise if they don't have an account, show them the subscription page.
                else
                {
                    // No validated subscription, including an empty list, leads to the purchase
                    // options.
                    ShowMainScreen();
                    GoToPage(ApplicationPage.LoginSubscriptionPage);
                }
            }
            catch (Exception ex)
            {
                // This runs for both service errors and the thumbnail check above. It restores the
                // layout and shows the formatted exception.
                ShowMainScreen();
                new ModalAlert(AlertStyle.Ok, "Exception: " + CommonNetworkTypes.FormatException(ex));
            }
        }
    }
}
