/*
 * Subscription purchase page. Each of three option buttons builds a GameItemInfo from the price
 * text shown next to it, stores it as runway.CurrentItem, shows the wait grid and calls
 * BeginPurchase. The outcome comes back through the cloud service's purchase events. Started keeps
 * the wait screen up, failed returns to the options, and completed runs ValidatePurchase.
 * ValidatePurchase rechecks the subscription and either records the logged-in user and goes to the
 * success page, or alerts and returns to the options. Unlike the other login pages, the wait grid
 * is looked up eagerly when the page is built.
 */
using System;
using RenleLix.DataTypes;
using Alvatec.InfiniteRunway.Cloud;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    public class LoginSubscriptionPage : PageBase
    {
        private Grid waitGrid = null;
        private TextBlock waitGridTextBlock = null;

        private Grid layoutGrid = null;
        
        /// <summary>
        /// The displayed price text is the single source for each item's Price, PriceDecimal and
        /// CurrencyIsoCode.
        /// </summary>
        private TextBlock option1Pricing = null;
        private TextBlock option2Pricing = null;
        private TextBlock option3Pricing = null;

        private Button option1Button = null;
        private Button option2Button = null;
        private Button option3Button = null;
        private Button backButton;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LoginSubscriptionPage()
        {
            Load("LoginSubscriptionPage.json");
            InitializePage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializePage()
        {
            layoutGrid = FindElement<Grid>("layoutGrid");
            waitGrid = FindElement<Grid>("waitGrid");
            waitGridTextBlock = FindElement<TextBlock>("waitGridTextBlock");

            option1Pricing = FindElement<TextBlock>("option1Pricing");
            option2Pricing = FindElement<TextBlock>("option2Pricing");
            option3Pricing = FindElement<TextBlock>("option3Pricing");

            option1Button = FindElement<Button>("option1Button");
            // The buttons map as follows: option 1 is the monthly plan, option 2 the six-month
            // plan, option 3 the yearly plan.
            option1Button.ButtonClicked += monthlyButton_ButtonClicked;
            option2Button = FindElement<Button>("option2Button");
            option2Button.ButtonClicked += sixMonthButton_ButtonClicked;
            option3Button = FindElement<Button>("option3Button");
            option3Button.ButtonClicked += yearlyButton_ButtonClicked;
            backButton = FindElement<Button>("backButton");

            // From here the purchase flow is driven by these three service events rather than by
            // return values from BeginPurchase.
            this.runway.CloudService.GameItemPurchaseStarted += CloudService_GameItemPurchaseStarted;
            this.runway.CloudService.GameItemPurchaseFailed += CloudService_GameItemPurchaseFailed;
            this.runway.CloudService.GameItemPurchaseCompleted += CloudService_GameItemPurchaseCompleted;

            //Shadows for all buttons
            foreach (Button button in layoutGrid.Children.All<Button>())
            {
                foreach (var image in button.Children.All<GameImage>())
                {
                    image.AddShadow(-15, -2, 25, 1.0f, ColorHelper.FromRGBA(0, 0, 0, 0.5));
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowWaitScreen(string msg)
        {
            // The wait grid is shown before the layout is hidden, and the message is set last.
            waitGrid.Show();
            layoutGrid.Hide();
            waitGridTextBlock.Text(msg);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPurchaseScreen()
        {
            layoutGrid.Show();
            waitGrid.Hide();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void monthlyButton_ButtonClicked(object sender, EventArgs e)
        {
            // The event name is built from the button's own label plus " button clicked".
            AnalyticsService.LogEvent(option1Button.Text() + " button clicked");

            // The item covers 30 days under MONTHLY_SKU. Price keeps the displayed text, and the
            // two Convert calls derive the amount and the currency from that same text.
            this.runway.CurrentItem = new GameItemInfo
            {
                Sku = GameItemInfo.MONTHLY_SKU,
                Name = "SixMonthSKU",
                Description = "SIXMONTHDESCRIPTION",
                Price = option1Pricing.Text(),
                PriceDecimal = runway.ConvertPriceToDecimal(option1Pricing.Text()),
                CurrencyIsoCode = runway.ConvertPriceToCurrency(option1Pricing.Text()),
                DurationInDays = 30
            };

            // The monthly path shows the plain "g_pleaseWait" text, while the other two show the
            // user-named "g_waitAs" text.
            ShowWaitScreen("g_pleaseWait");
            // BeginPurchase returns nothing here. The page waits for the purchase events to report
            // the result.
            this.runway.CloudService.BeginPurchase(this.runway.CurrentItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sixMonthButton_ButtonClicked(object sender, EventArgs e)
        {
            AnalyticsService.LogEvent(option2Button.Text() + " button clicked");

            // The item covers 180 days under SIXMONTH_SKU, and its price fields are read from
            // option 2's text.
            this.runway.CurrentItem = new GameItemInfo
            {
                Sku = GameItemInfo.SIXMONTH_SKU,
                Name = "SixMonthSKU",
                Description = "SIXMONTHDESCRIPTION",
                Price = option2Pricing.Text(),
                PriceDecimal = runway.ConvertPriceToDecimal(option2Pricing.Text()),
                CurrencyIsoCode = runway.ConvertPriceToCurrency(option2Pricing.Text()),                
                DurationInDays = 180
            };
        
            ShowWaitScreen(Lang.GetWithFormat("g_waitAs", this.runway.CloudService.UserInfo.UserName));
            this.runway.CloudService.BeginPurchase(this.runway.CurrentItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void yearlyButton_ButtonClicked(object sender, EventArgs e)
        {
            AnalyticsService.LogEvent(option3Button.Text() + " button clicked");

            // The item covers 365 days under YEARLY_SKU, and its price fields are read from option
            // 3's text.
            this.runway.CurrentItem = new GameItemInfo
            {
                Sku = GameItemInfo.YEARLY_SKU,
                Name = "EnthusiastSKU",
                Description = "ENTHUSIASTDESCRIPTION",
                Price = option3Pricing.Text(),
                PriceDecimal = runway.ConvertPriceToDecimal(option3Pricing.Text()),
                CurrencyIsoCode = runway.ConvertPriceToCurrency(option3Pricing.Text()),
                DurationInDays = 365
            };
        
            ShowWaitScreen(Lang.GetWithFormat("g_waitAs", this.runway.CloudService.UserInfo.UserName));
            this.runway.CloudService.BeginPurchase(this.runway.CurrentItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloudService_GameItemPurchaseStarted(object sender, GameItemPurchaseEventArgs e)
        {
            // Replaces whatever wait text the button handler set with "Please wait...".
            ShowWaitScreen("Please wait...");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloudService_GameItemPurchaseFailed(object sender, GameItemPurchaseEventArgs e)
        {
            AnalyticsService.LogEvent("Purchased failed");
            // A failed purchase returns the user to the three options.
            ShowPurchaseScreen();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloudService_GameItemPurchaseCompleted(object sender, GameItemPurchaseEventArgs e)
        {
            // A completed store purchase is not trusted on its own; the subscription is checked
            // with the cloud service first.
            ValidatePurchase();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void ValidatePurchase()
        {
            var response = await this.runway.CloudService.CheckSubscription();
            // Starts as Failure. It becomes Ok only when the check succeeds and the subscription
            // can play. A successful check on a subscription that cannot play stays Failure.
            ResultCodes result = ResultCodes.Failure;

            if (response.ResultCode == ResultCodes.Ok)
            {
                result = this.runway.CloudService.Subscription.CanPlay() ? ResultCodes.Ok : ResultCodes.Failure;
            }

            switch (result)
            {
                case ResultCodes.Ok:

                    AnalyticsService.LogEvent("Purchase Completed - " + this.runway.CloudService.UserInfo.UserName);

                    // Copies the cloud user name and runway.CurrentPassword into the runway's
                    // logged-in fields before opening the success page.
                    this.runway.LoggedInUser = this.runway.CloudService.UserInfo.UserName;
                    this.runway.LoggedInPassword = this.runway.CurrentPassword;
                    GoToPage(ApplicationPage.LoginSuccessPage);
                    break;

                default:
                    // Logs the result code as its integer value.
                    AnalyticsService.LogEvent("Validation Failure: " + ((int)result).ToString());

                    // ShowPurchaseScreen runs from the alert's callback, so the wait screen stays
                    // up until the alert is dismissed.
                    new ModalAlert(AlertStyle.Ok, Lang.Get("mmplPurchaseProblem"), (res) => ShowPurchaseScreen());
                    break;
            }
        }
    }
}
