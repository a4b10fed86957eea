/*
 * Shows a full-window offer for a one-month Pro subscription. Controls come from a XAML layout,
 * and a four-item carousel drives a background image that cross-fades while the user drags. A
 * purchase click checks the product, asks for confirmation through PurchaseInfoControl and, if the
 * user accepts, subscribes to three cloud-service purchase events before starting the purchase.
 * The failed and completed handlers detach all three events, re-enable the buttons, and then
 * either show the error or go back. The textures are static and shared by every instance, and
 * Render indexes them by carousel position, so LoadImages must fill them after the carousel items
 * are set and before drawing.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.InfiniteRunway.Cloud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page is entered through WindowContainer navigation and leaves with GoBack, either from
    /// the back button or after a completed purchase.
    /// </summary>
    public class LoginSubscriptionPage : PageBase
    {
        private Button purchaseButton;
        private Button backButton;
        private Button existingAccountButton;
        private RectangleShape backgroundRectangle;
        private CarouselControl carousel;

        /// <summary>
        /// There is one slot per carousel item, in the same order as the items, and a null slot
        /// means that item has no image to draw; each new page replaces the whole array.
        /// </summary>
        private static Texture2D[] backgroundImages;
        private static Texture2D maskTexture;
        private static Texture2D gradientTexture;

        #region Initialization Methods

        public LoginSubscriptionPage()
        {
            // All setup, loading and the first layout happen in the constructor, so the page is
            // ready to draw as soon as it exists.
            InitializePage();
        }
     

        private void InitializePage()
        {
            // ScalingType is a global setting, so it is switched to DPI only while this layout
            // loads and is set to Resolution afterwards for the rest of the UI.
            UIUtils.ScalingType = ScalingType.Dpi;
            LoadFromXaml("UI/Pages/SubscriptionPage.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            ShowBackground = false;

            // Controls are found by name and cast with as, so a renamed or missing control gives
            // null and the next line throws.
            backButton = UIManager.FindControl("backButton") as Button;
            backButton.ShowShadow = true;
            backButton.ButtonClicked += (a, b) => WindowContainer.Instance.GoBack(null);

            backgroundRectangle = UIManager.FindControl("backgroundRectangle") as RectangleShape;
            backgroundRectangle.Fill = new Color(0.15294118f, 0.18039216f, 0.23921569f, 0.84f);
            backgroundRectangle.CornerRadius = UIUtils.ScaleForCurrentDPI(10);

            purchaseButton = UIManager.FindControl("purchaseButton") as Button;
            purchaseButton.ShowOutline = false;
            purchaseButton.BackgroundColor = Alvatec.InfiniteRunway.Theme.ProUpgradeColor;
            purchaseButton.FontSize = Alvatec.InfiniteRunway.Theme.TextSizes.Large;
            purchaseButton.RoundedCorners = true;
            purchaseButton.RoundedCornerRadius = UIUtils.ScaleForCurrentDPI(10);
            purchaseButton.ButtonClicked += monthlyButton_ButtonClicked;

            // If the product or its price is missing, the button falls back to the more-info text,
            // and a click is then rejected by IsProductValid, which also rejects an empty price.
            var product = InfiniteRunwayGame.Instance.CloudService.GetGameItemByProductID(Subscriptions.OneMonthProSubID);

            if (product != null && product.Price != null)
            {
                purchaseButton.Text = string.Format(AppResources.LoginSubscriptionPage_Pricing, product.Price);
            }
            else
            {
                purchaseButton.Text = AppResources.LoginSubscriptionPage_MoreInfo;
            }

            existingAccountButton = UIManager.FindControl("existingAccountButton") as Button;
            existingAccountButton.ShowBackground = false;
            existingAccountButton.ShowOutline = false;
            existingAccountButton.Text = AppResources.LoginSubscriptionPage_ExistingAccount;
            existingAccountButton.FontSize = Alvatec.InfiniteRunway.Theme.TextSizes.Small;
            existingAccountButton.TextAlignment = HorizontalAlignment.Center;
            existingAccountButton.ButtonClicked += (a, b) =>
            {
                WindowContainer.Instance.Navigate(new LoginAuthPage(AppResources.LoginAuthPage_ExistingAccountPrompt, false, false));
            };

            carousel = UIManager.FindControl("carouselControl") as CarouselControl;
            // The image names are relative to the UI content folder, and the titles are uppercased
            // with the current culture.
            carousel.Items = new List<CarouselItem> {
                new CarouselItem{
                    Title = AppResources.LoginSubscriptionPage_ProCarouselTitle1.ToUpper(),
                    Text = AppResources.LoginSubscriptionPage_ProCarouselText1,
                    Image = "Pro_1.png"
                },
                new CarouselItem{
                    Title = AppResources.LoginSubscriptionPage_ProCarouselTitle2.ToUpper(),
                    Text = AppResources.LoginSubscriptionPage_ProCarouselText2,
                    Image = "Pro_2.png"
                },
                new CarouselItem{
                    Title = AppResources.LoginSubscriptionPage_ProCarouselTitle3.ToUpper(),
                    Text = AppResources.LoginSubscriptionPage_ProCarouselText3,
                    Image = "Pro_3.png"
                },
                new CarouselItem{
                    Title = AppResources.LoginSubscriptionPage_ProCarouselTitle4.ToUpper(),
                    Text = AppResources.LoginSubscriptionPage_ProCarouselText4,
                    Image = "Pro_4.png"
                },
            };

            // Starts with every button enabled and the purchase button out of its loading state.
            ShowPurchaseScreen();

            // Must follow the Items assignment, because the texture array is sized from the item
            // count, and Resize computes the bounds that Render reads.
            LoadImages();
            Resize(WindowContainer.Instance.WindowWidth, WindowContainer.Instance.WindowHeight);
        }

        /// <summary>
        /// Blocks both ways off the page and shows progress on the purchase button while a
        /// confirmation or purchase is pending.
        /// </summary>
        private void ShowWaitScreen(string msg)
        {
            backButton.Enabled = false;
            existingAccountButton.Enabled = false;
            purchaseButton.SetLoadingState();
        }

        private void ShowPurchaseScreen()
        {
            backButton.Enabled = true;
            existingAccountButton.Enabled = true;
            purchaseButton.ClearLoadingState();
        }

        /// <summary>
        /// Any error outside the per-image loads is swallowed, so the mask or gradient may stay at
        /// an earlier value or null, and Render skips the gradient when either is null.
        /// </summary>
        private void LoadImages()
        {
            try
            {
                backgroundImages = new Texture2D[carousel.Items.Count];

                for(int i = 0; i < carousel.Items.Count; i++)
                {
                    if (carousel.Items[i].Image != null)
                    {
                        try 
                        {
                            // For the first item the content name is "UI\Pro_1.png"; a failed load
                            // leaves that slot null instead of stopping the other images.
                            backgroundImages[i] = InfiniteRunwayGame.Instance.Content.Load<Texture2D>($"UI\\{carousel.Items[i].Image}");
                        }
                        catch 
                        {
                            backgroundImages[i] = null;
                        }
                    }
                }

                maskTexture = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI\\Background-1024x768");
                gradientTexture = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI\\GetPro-Gradient");
            }
            catch (Exception)
            {
            }
        }     

        #endregion

        /// <summary>
        /// On an unavailable product only an alert is shown and the page stays interactive;
        /// otherwise the page locks until the confirmation dialog answers.
        /// </summary>
        private void monthlyButton_ButtonClicked(object sender, System.EventArgs e)
        {
            if (!IsProductValid(Subscriptions.OneMonthProSubID))
            {
                HandleProductUnavailable();
            }
            else
            {
                ShowWaitScreen(AppResources.Global_PleaseWait);
                PurchaseInfoControl.Show(AppResources.Global_RenleLixPro_1Month,
                    result =>
                    {
                        if (result)
                        {
                            // The handlers are attached only after the user confirms, and each
                            // confirmed click attaches them again, so they depend on the failed or
                            // completed handler removing them.
                            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseCompleted += CloudService_GameItemPurchaseCompleted;
                            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseFailed += CloudService_GameItemPurchaseFailed;
                            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseStarted += CloudService_GameItemPurchaseStarted;
                            InfiniteRunwayGame.Instance.CloudService.PurchaseGameItem(Subscriptions.OneMonthProSubID);
                        }
                        else
                        {
                            ShowPurchaseScreen(); // Hide wait screen
                        }
                    });
            }
        }


        #region Purchase Events

        private void CloudService_GameItemPurchaseStarted(object sender, GameItemPurchaseEventArgs e)
        {
            // Detaches only itself, so the failed and completed handlers stay attached until one
            // of them fires.
            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseStarted -= CloudService_GameItemPurchaseStarted;
            purchaseButton.Enabled = false;
        }

        private void CloudService_GameItemPurchaseFailed(object sender, GameItemPurchaseEventArgs e)
        {
            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseCompleted -= CloudService_GameItemPurchaseCompleted;
            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseFailed -= CloudService_GameItemPurchaseFailed;
            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseStarted -= CloudService_GameItemPurchaseStarted;
            ShowPurchaseScreen();

            purchaseButton.Enabled = true;
            // The alert is queued through the dispatcher rather than opened directly inside the
            // cloud-service event callback.
            Dispatcher.BeginInvoke(() =>
                ModalAlert.Show(AppResources.Error_Error, $"{e.Message}"));
        }

        private void CloudService_GameItemPurchaseCompleted(object sender, GameItemPurchaseEventArgs e)
        {
            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseCompleted -= CloudService_GameItemPurchaseCompleted;
            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseFailed -= CloudService_GameItemPurchaseFailed;
            InfiniteRunwayGame.Instance.CloudService.GameItemPurchaseStarted -= CloudService_GameItemPurchaseStarted;
            ShowPurchaseScreen();

            purchaseButton.Enabled = true;
            // Runs after the handlers are detached, shows the wait state again and returns to the
            // previous page.
            RegisterPurchase();
        }

        private async void RegisterPurchase()
        {
            ShowWaitScreen("Processing subscription...");

            WindowContainer.Instance.GoBack(null);
        }

        #endregion

        public override void OnNavigatedFrom(PageBase nextPage)
        {
            base.OnNavigatedFrom(nextPage);
        }

        private bool IsProductValid(Guid productId)
        {
            var product = InfiniteRunwayGame.Instance.CloudService.GetGameItemByProductID(productId);

            // A product counts as buyable only when it exists and has a non-empty price string.
            return product != null && !string.IsNullOrEmpty(product.Price);
        }

        private void HandleProductUnavailable()
        {
            // The primary button just closes the alert, and the secondary user-guide button opens
            // the subscription help page in the platform browser.
            ModalAlert.Show(AppResources.LoginSubscriptionPage_NotAvailable,
                            AppResources.LoginSubscriptionPage_NotAvailableMessage,
                            AppResources.Global_Ok,
                            AppResources.Global_UserGuide,
                            result =>
                            {
                                if (result == ModalAlert.ModalAlertResult.SecondaryAction)
                                {
                                    Platform.OpenUrl("https://help.example/guide/get-help/subscriptions");
                                }
                            });
            return;
        }

        #region Visuals

        private Rectangle bounds;
        private Rectangle rightSection;
        private int rightEdge;

        public override void Resize(int width, int height)
        {
            // The width and height arguments are not read; the size comes from the window. For a
            // 1280-pixel-wide window, rightEdge is (int)(1280 * 0.62) = 793, and rightSection
            // spans from x = 0 to that edge.
            bounds = new Rectangle(0, 0,
                WindowContainer.Instance.WindowWidth,
                WindowContainer.Instance.WindowHeight);
            rightEdge = (int)(bounds.Width * 0.62);
            rightSection = new Rectangle(0, 0, rightEdge, bounds.Height);

            base.Resize(width, height);
        }

        public override void Render(RenderingContext context)
        {
            // A tap opens this page within a frame's Update, so it can be drawn before its
            // carousel's first Update has selected an item; that frame is not drawn.
            if (carousel.SelectedIndex < 0)
                return;

            if (backgroundImages[carousel.SelectedIndex] != null)
            {
                Rectangle stretchedBackgroundRectangle;
                float ratio = (float)backgroundImages[carousel.SelectedIndex].Width / backgroundImages[carousel.SelectedIndex].Height;
                // The image is scaled to cover the whole window and centered, with the overflow
                // cropped. For a 1280x720 window and a 1024x768 image, 1.78 < 1.33 is false, so
                // the image is drawn 1280 wide and 960 high at y = -120. For a 768x1024 window it
                // is drawn 1024 high and 1365 wide at x = -298.
                if (bounds.Width / (float)bounds.Height < ratio)
                {
                    int height = bounds.Height;
                    int width = (int)Math.Round(height * ratio);
                    stretchedBackgroundRectangle = new Rectangle(bounds.X + (bounds.Width - width) / 2, bounds.Y, width, height);
                }
                else
                {
                    int width = bounds.Width;
                    int height = (int)Math.Round(width / ratio);
                    stretchedBackgroundRectangle = new Rectangle(bounds.X + (bounds.Width - width) / 2, bounds.Y + (bounds.Height - height) / 2, width, height);
                }

                // Animated previous
                context.PushOpacity(Math.Abs(carousel.FingerOffset.X) / (carousel.TransformedBounds.Width * 2f));
                // A negative or zero drag offset fades in the previous item's image and a positive
                // one the next item's. The opacity is the offset over twice the carousel width, so
                // a half-width drag gives 0.25.
                context.DrawImage(carousel.FingerOffset.X <= 0 ? backgroundImages[carousel.PreviousIndex] : backgroundImages[carousel.NextIndex], stretchedBackgroundRectangle);
                context.Pop();

                // Animated current          
                context.PushOpacity(1f - Math.Abs(carousel.FingerOffset.X) / (carousel.TransformedBounds.Width * 2f));
                // The current image gets the complementary opacity, so a half-width drag leaves it
                // at 0.75 and the two layers always add up to full opacity.
                context.DrawImage(backgroundImages[carousel.SelectedIndex], stretchedBackgroundRectangle);
                context.Pop();
            }

            // The orange-tinted gradient covers the page bounds and is drawn only when both shared
            // textures loaded.
            if (gradientTexture != null && maskTexture != null)
            {
                var gradientRect = Bounds;
                int height = UIUtils.ScaleForCurrentDPI(200);

                context.DrawImage(gradientTexture, gradientRect, Color.Orange);
            }

            // Drawn last so the XAML controls appear above the background images and gradient.
            base.Render(context);
        }

        #endregion

        public override void Destroy()
        {
            // Only drops the references in the shared array, one per carousel item; the content
            // manager that loaded the textures still holds them.
            for (int i = 0; i < carousel.Items.Count; i++)
            {
                if (backgroundImages[i] != null)
                {
                    backgroundImages[i] = null;
                }
            }

            // Detaches the purchase click handler attached during setup.
            purchaseButton.ButtonClicked -= monthlyButton_ButtonClicked;

            base.Destroy();
        }
    }
}
