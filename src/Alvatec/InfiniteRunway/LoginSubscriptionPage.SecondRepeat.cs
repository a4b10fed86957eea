/*
 * Offers three subscription options and drives the purchase through the cloud service. The
 * constructor loads the layout, wires the buttons and starts loading store content, then attaches
 * three purchase events. Those events swap between a wait screen and the option layout, and a
 * completed purchase moves on to a login page. Choosing an option records analytics and runs
 * RegisterPurchase, which refreshes the session twice before choosing between success and a retry
 * path. The purchase handlers are detached in OnNavigatedFrom.
 */
using System;
using System.Threading.Tasks;
using UIKit;
using Alvatec.InfiniteRunway.Cloud;
using Foundation;
using Microsoft.Xna.Framework;
using Xamarin.Essentials;

namespace Alvatec.InfiniteRunway
{
    public class LoginSubscriptionPage : PageBase
    {
				Grid waitGrid;
				TextBlock waitGridTextBlock;

				Grid layoutGrid;

				TextBlock option1Pricing;
        TextBlock option2Pricing;
				TextBlock option3Pricing;

				Button option1Button;
				Button option2Button;
				Button option3Button;
        Button backButton;
				Button existingAccountButton;
        const string notAvailableText = "Not available";
				const string moreInfoText = "More Info";

        public LoginSubscriptionPage()
        {
            file = "Pages/LoginSubscriptionPage.xml";
            Initialize();

						InitializePage();

            CloudService.GameItemPurchaseStarted += CloudService_GameItemPurchaseStarted;
            CloudService.GameItemPurchaseFailed += CloudService_GameItemPurchaseFailed;
            CloudService.GameItemPurchaseCompleted += CloudService_GameItemPurchaseCompleted;
        }

				void InitializePage()
				{
						waitGrid = ((Grid)GetElementById("WaitGrid"));
						waitGridTextBlock = ((TextBlock)GetElementById("WaitGridTextBlock"));
						layoutGrid = ((Grid)GetElementById("LayoutGrid"));

						backButton = (Button)GetElementById("BackButton");
						existingAccountButton = (Button)GetElementById("ExistingAccountButton");
						option1Pricing = ((TextBlock)GetElementById("MonthPrice"));
						option2Pricing = ((TextBlock)GetElementById("OnYearPrice"));
						option3Pricing = ((TextBlock)GetElementById("OnYearPlusPrice"));
						
						option1Button = ((Button)GetElementById("SignInMonthlyButton"));
						option2Button = ((Button)GetElementById("SignInOneYearButton"));
						option3Button = ((Button)GetElementById("SignInOneYearPlusButton"));

						// Each option handler records a button_choice event and then runs
						// RegisterPurchase. The handlers differ only in the label, where nameof
						// yields the field name, such as "option1Pricing", not the displayed
						// price.
						option1Button.ButtonClicked += monthlyButton_ButtonClicked;
						option2Button.ButtonClicked += yearlyButton_ButtonClicked;
						option3Button.ButtonClicked += sixMonthButton_ButtonClicked;

						backButton.ButtonClicked += (sender, e) =>
						{
							AlvatecNavigator.NavigateBackwards();	
						};

						existingAccountButton.ButtonClicked += (sender, e) =>
						{
							// The wait screen is shown before the login page is pushed; in this
							// class, only a failed purchase event switches back to the option
							// layout.
							ShowWaitScreen(Language.Instance.GetTag("leaveScreenSignInTag"));

							var loginPage = new LoginAuthPage("", false, false);
							AlvatecNavigator.NavigateForwards(loginPage);
						};
						
						// Runs last, once every element and handler above has been set up.
						GetStoreContent();
				}
				
				/// <summary>
				/// The wait grid and the layout grid are shown one at a time, and these two methods
				/// are the only switches between them here.
				/// </summary>
				void ShowWaitScreen(string msg)
				{
						layoutGrid.Hide();
						waitGrid.Show();

						waitGridTextBlock.Text = msg;
				}

				void ShowPurchaseScreen()
				{
						waitGrid.Hide();
						layoutGrid.Show();
				}

				void monthlyButton_ButtonClicked(object sender, EventArgs e)
				{
						Analytics.TrackEvent(NewUserSignInSelectionEvent, "button_choice", nameof(option1Pricing));
						RegisterPurchase();
				}

				void sixMonthButton_ButtonClicked(object sender, EventArgs e)
				{
						Analytics.TrackEvent(NewUserSignInSelectionEvent, "button_choice", nameof(option2Pricing));
						RegisterPurchase();
				}

				void yearlyButton_ButtonClicked(object sender, EventArgs e)
				{
						Analytics.TrackEvent(NewUserSignInSelectionEvent, "button_choice", nameof(option3Pricing));
						RegisterPurchase();
				}

        void CloudService_GameItemPurchaseStarted(object sender, GameItemPurchaseEventArgs e)
        {
            ShowWaitScreen(Language.Instance.GetTag("leaveScreenPaymentMethodTag"));
        }

        void CloudService_GameItemPurchaseFailed(object sender, GameItemPurchaseEventArgs e)
        {
            ShowPurchaseScreen();
        }

        void CloudService_GameItemPurchaseCompleted(object sender, GameItemPurchaseEventArgs e)
        {
            // The follow-up login page, carrying the concludePayingSetupAccountTag text, is
            // created and pushed inside InvokeOnMainThread.
            InvokeOnMainThread(() =>
            {
                var page = new LoginAuthPage(Language.Instance.GetTag("concludePayingSetupAccountTag"), false, false);
                AlvatecNavigator.NavigateForwards(page);
            });
        }

        /// <summary>
        /// With CanPurchase true, the balance is checked only after a 6 s wait, a token refresh, an
        /// 18 s wait and a second refresh, so at least 24 s pass behind the wait screen. A zero
        /// balance shows an alert and then a login page with a retry message. Any other balance
        /// resets navigation and hands over to the menu's PostCloudLogin.
        /// </summary>
        async void RegisterPurchase()
        {
            ShowWaitScreen(Language.Instance.GetTag("registeringPurchaseTag"));

            // We have a subscription.
            if (CloudService.CanPurchase)
            {
                await Task.Delay(6000);

                CloudService.RefreshToken(async (session) =>
                {
                    await Task.Delay(18000);

                    CloudService.RefreshToken((session2) =>
                    {
                        System.Diagnostics.Debug.WriteLine("UserBalance =" + Game.CloudService.CurrentUser.Balance);

                        if (Game.CloudService.CurrentUser.Balance == 0)
                        {
                            ModalAlert.Show(Language.Instance.GetTag("purchaseFailedAlvatecOutageTag"), delegate
                            {
                                var page = new LoginAuthPage(Language.Instance.GetTag("paymentNotCompletedPleaseRetryPaymentTag"), false, false);
                                AlvatecNavigator.NavigateForwards(page);
                            }, false);
                        }
                        else
                        {
                            AlvatecNavigator.Reset();
                            Game.Navigator.GetMenuBase().PostCloudLogin();
                        }
                    });
                });
            }
            else
            {
                // Without CanPurchase, dismissing the alert resets navigation and returns to the
                // main menu on the main thread.
                ModalAlert.Show(Language.Instance.GetTag("purchaseFailedAccountUningTag"), delegate
                {
                    InvokeOnMainThread(() =>
                    {
                        AlvatecNavigator.Reset();
                        Game.ShowMainMenuPage();
                    });
                });
            }
        }

				/// <summary>
				/// Leaving for any other page, including a forward push to a login page, drops all
				/// three handlers, and nothing in this class attaches them again.
				/// </summary>
				public override void OnNavigatedFrom(PageBase nextPage)
				{
						CloudService.GameItemPurchaseStarted -= CloudService_GameItemPurchaseStarted;
						CloudService.GameItemPurchaseFailed -= CloudService_GameItemPurchaseFailed;
						CloudService.GameItemPurchaseCompleted -= CloudService_GameItemPurchaseCompleted;
						base.OnNavigatedFrom(nextPage);
        }

        /// <summary>
        /// When payments are allowed, a Retry/Cancel alert opens. Its Ok result only cleans up
        /// pending purchases, its No result also resets navigation and shows the title page, and
        /// any other result does nothing. When payments are not allowed, a restricted-purchase
        /// alert leads to the same reset and title page.
        /// </summary>
        void HandleProductUnavailable()
        {
            if (PurchasesService.CanMakePayments)
            {
                var modalAlert = new ModalAlert(Language.Instance.GetTag("productsNotLoadedRetryTag"), new string[] { Language.Instance.GetTag("retryButtonTag"), Language.Instance.GetTag("cancelButtonTag") }, (result) =>
                {

                    // Clean up the error message and attempt again.
                    if (result == ModalAlert.ModalAlertResult.Ok)
                    {
                        // The operation now resolved, clean up the purchase
                        PurchasesService.CleanUpPurchases();
                    }

                    // Exit
                    if (result == ModalAlert.ModalAlertResult.No)
                    {
                        // The operation now resolved, clean up the purchase
                        PurchasesService.CleanUpPurchases();

                        AlvatecNavigator.Reset();
                        Game.ShowTitlePage();
                    }
                });
            }
            else
            {
                ModalAlert.Show(Language.Instance.GetTag("purchaseFailedIsRestrictedTag"), delegate
                {
                    AlvatecNavigator.Reset();
                    Game.ShowTitlePage();
                });
            }

            return;
        }
    }
}
