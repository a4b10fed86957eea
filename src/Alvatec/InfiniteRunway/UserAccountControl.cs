/*
 * Shows the player's account settings as a scrolling list of rows for subscription, callsign,
 * forum link, stats and account switching. Each row has a title, a wrapped description and an
 * action control at its right end. The constructor creates the action controls once as children
 * and hooks row rendering. Update rebuilds the rows through UpdateAuthData whenever the auth
 * status's LastUpdated time passes the last one seen, and Resize forces a rebuild with a new
 * description width. UpdateAuthData sets each control's state, builds the items and their heights,
 * and AccountRows_RenderingItem draws each row and moves its control onto it.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A list box whose rows are UserAccountItem entries; each row's action control is a child of
    /// this list that is placed during row rendering rather than by the list's layout.
    /// </summary>
    public class UserAccountControl : ResizableListBox
    {
        /// <summary>
        /// False until the first Render adjusts the bounds and measures; Resize clears it so the
        /// next Render repeats that work at the new size.
        /// </summary>
        bool boundsSet;
        /// <summary>
        /// Font handles looked up once in the constructor, used both for measuring descriptions in
        /// UpdateAuthData and for drawing rows.
        /// </summary>
        int titleFont, descriptionFont;

        /// <summary>
        /// The action controls are created once in SetupItems and reused by every rebuild of the
        /// rows.
        /// </summary>
        TextBlock callsignField;
        Button forumNameButton, manageSubscriptionButton, statsButton, switchAccountButton;
        /// <summary>
        /// Shown in place of manageSubscriptionButton when the player is logged out or has no valid
        /// subscription.
        /// </summary>
        UpgradeButton upgradeButton;

        /// <summary>
        /// Starts at MinValue so the first Update rebuilds the rows for any LastUpdated later than
        /// that.
        /// </summary>
        DateTime authDataUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Created on the first stats click and reused for later clicks.
        /// </summary>
        GradeControl control;
        /// <summary>
        /// Width left for a description once 350 DPI-scaled pixels are kept for the action control;
        /// it stays 0 until Update or Resize sets it.
        /// </summary>
        int descriptionFieldWidth;

        public UserAccountControl()
        {
            // The scaling type is set first, ahead of the font lookups and the scaled sizes in
            // SetupItems.
            UIUtils.ScalingType = ScalingType.Dpi;
            titleFont = UIUtils.GetFontForCurrentResolution("SegoeWP", Theme.TextSizes.Medium);
            descriptionFont = UIUtils.GetFontForCurrentResolution("SegoeWP", Theme.TextSizes.Small);

            // Only the controls are created here; the rows are filled in later by UpdateAuthData.
            SetupItems();

            RenderingItem += AccountRows_RenderingItem;
        }

        void SetupItems()
        {
            // Every control starts at a negative X, off to the left, and stays there until its row
            // is rendered and moves it into place.
            callsignField = new TextBlock
            {
                ShowBackground = true,
                BackgroundColor = new Color(0f, 0f, 0f, 0.5f),
                LeftActionButton = new TextBlock.ActionButton(TextBlock.ActionButton.IconStyle.Pencil),
                Bounds = new Rectangle(UIUtils.ScaleForCurrentDPI(-500), 0, UIUtils.ScaleForCurrentDPI(350), UIUtils.ScaleForCurrentDPI(40))
            };
            callsignField.Clicked += CallsignField_Clicked;
            Children.Add(callsignField);

            forumNameButton = new Button
            {
                Content = AppResources.Settings_Account_DiscourseConnect,
                ShowOutline = false,
                ShowBackground = true,
                Bounds = new Rectangle(UIUtils.ScaleForCurrentDPI(-500), 0, UIUtils.ScaleForCurrentDPI(250), UIUtils.ScaleForCurrentDPI(40))
            };
            forumNameButton.ButtonClicked += ForumNameButton_ButtonClicked;
            Children.Add(forumNameButton);

            statsButton = new Button
            {
                Content = AppResources.Settings_Account_ViewStats,
                ShowOutline = false,
                ShowBackground = true,
                Bounds = new Rectangle(UIUtils.ScaleForCurrentDPI(-500), 0, UIUtils.ScaleForCurrentDPI(250), UIUtils.ScaleForCurrentDPI(40))
            };
            statsButton.ButtonClicked += StatsButton_ButtonClicked;
            Children.Add(statsButton);

            manageSubscriptionButton = new Button
            {
                Content = AppResources.Settings_Account_ManageSubscription,
                ShowOutline = false,
                ShowBackground = true,
                Bounds = new Rectangle(UIUtils.ScaleForCurrentDPI(-500), 0, UIUtils.ScaleForCurrentDPI(250), UIUtils.ScaleForCurrentDPI(40))
            };
            manageSubscriptionButton.ButtonClicked += ManageSubscriptionButton_ButtonClicked;
            Children.Add(manageSubscriptionButton);

            switchAccountButton = new Button
            {
                Content = AppResources.Settings_Account_SwitchAccount_Title,
                ShowOutline = false,
                ShowBackground = true,
                BackgroundColor = Theme.SecondaryButtonColor,
                Bounds = new Rectangle(UIUtils.ScaleForCurrentDPI(-500), 0, UIUtils.ScaleForCurrentDPI(250), UIUtils.ScaleForCurrentDPI(40))
            };
            switchAccountButton.ButtonClicked += SwitchAccountButton_ButtonClicked;
            Children.Add(switchAccountButton);

            upgradeButton = new UpgradeButton
            {
                Bounds = new Rectangle(UIUtils.ScaleForCurrentDPI(-500), 0, UIUtils.ScaleForCurrentDPI(250), UIUtils.ScaleForCurrentDPI(40)),
                VerticalAlignment = VerticalAlignment.Top
            };
            Children.Add(upgradeButton);
        }

        void CallsignField_Clicked(object sender, EventArgs e) => WindowContainer.Instance.Navigate(new CallSignSelectionPage());

        /// <summary>
        /// The spinner goes on first. Cancelling the unlink prompt clears it here; after an unlink
        /// or a login attempt it stays on until UpdateAuthData clears it once the auth status
        /// changes.
        /// </summary>
        void ForumNameButton_ButtonClicked(object sender, EventArgs e)
        {
            forumNameButton.SetLoadingState();

            if (InfiniteRunwayGame.Instance.AuthManager.Status.IsConnectedWithDiscourse)
            {
                ModalAlert.Show(AppResources.Global_Warning.ToUpper(), string.Format(AppResources.Settings_Account_ConnectedMessage, InfiniteRunwayGame.Instance.AuthManager.Status.User.DiscourseUser.Username), AppResources.Settings_Account_Unlink, AppResources.Global_Cancel, async result => 
                {                                    
                    if (result == ModalAlert.ModalAlertResult.Confirm)
                    {
                        await InfiniteRunwayGame.Instance.AuthManager.UnlinkAccount(AuthProvider.Discourse);
                    }
                    else
                    {
                        forumNameButton.ClearLoadingState();
                    }
                });                    
            }
            else
            {
                InfiniteRunwayGame.Instance.AuthManager.AuthProviders.DiscourseLogin();
            }
        }

        /// <summary>
        /// Shows the grade dialog, or an error when no cloud user info is loaded.
        /// </summary>
        void StatsButton_ButtonClicked(object sender, EventArgs e)
        {
            if (RenleLixCloudService.CurrentUserInfo == null)
            {
                ModalAlert.Show(AppResources.Error_Error.ToUpper(), AppResources.Settings_Account_StatsError);
                return;
            }

            if (control == null)
            {
                control = new GradeControl();
            }
            
            // The first Load shows the data already held, so the dialog has content while the
            // refresh is still running.
            control.Load();
            // The grade is read anew from the cloud, so that the flights flown since sign-in count.
            InfiniteRunwayGame.Instance.CloudService.RefreshGradeInfo().ContinueWith(task => Dispatcher.BeginInvoke(() => { if (control.IsVisible) control.Load(); }));

            // The dialog is centred, 800 DPI-scaled pixels wide and 90% of the viewport tall; with
            // a viewport 1000 pixels high it is 900 high at y = 50.
            var vp = InfiniteRunwayGame.Instance.GraphicsDevice.Viewport;
            var width = UIUtils.ScaleForCurrentDPI(800);
            var height = (int)(vp.Height * 0.9f);
            var x = (vp.Width - width) / 2;
            var y = (vp.Height - height) / 2;
            control.Bounds = new Rectangle(x, y, width, height);
            WindowContainer.Instance.CurrentPage.UIManager.ShowDialog(control);            
        }

        /// <summary>
        /// A valid subscription is managed where it was bought; without one the player goes to the
        /// subscription page.
        /// </summary>
        void ManageSubscriptionButton_ButtonClicked(object sender, EventArgs e)
        {
            if (InfiniteRunwayGame.Instance.AuthManager.Status.IsSubscriptionValid)
            {
                var url = "";
                // For iOS only a message is shown; for Android a store page address is built from
                // the transaction id; any other platform gets a message and returns.
                if (InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.Platform == SubscriptionPurchasePlatform.iOS)
                {
                    ModalAlert.Show(AppResources.Settings_Account_ManageSubscription_iOS, HorizontalAlignment.Center);
                    return;
                }
                else if (InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.Platform == SubscriptionPurchasePlatform.Android)
                {
                    url = string.Format("https://play.google.com/store/account/subscriptions?sku={0}&package=com.alvatec.renlelix", InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.TransactionId);
                }
                else
                {
                    ModalAlert.Show(AppResources.Settings_Account_ManageSubscription_Android, HorizontalAlignment.Center);
                    return;
                }

                // The address is opened only when the platform reports it can open it; otherwise
                // an error message is shown.
                if (!string.IsNullOrEmpty(url) && Platform.CanOpenUrl(url))
                {
                    Platform.OpenUrl(url);
                }
                else
                {
                    ModalAlert.Show(AppResources.Settings_Account_ManageSubscription_Error, HorizontalAlignment.Center);
                    return;
                }
            }
            else
            {
                WindowContainer.Instance.Navigate(new LoginSubscriptionPage());
            }
        }

        /// <summary>
        /// Sends the player to the sign-in page with a prompt for an existing account.
        /// </summary>
        void SwitchAccountButton_ButtonClicked(object sender, EventArgs e) => WindowContainer.Instance.Navigate(
            new LoginAuthPage(AppResources.LoginAuthPage_ExistingAccountPrompt, false, false));

        /// <summary>
        /// Applies the current auth status to the controls and rebuilds the rows and their heights.
        /// It is called from Update when the status changes and from Resize.
        /// </summary>
        void UpdateAuthData()
        {
            // Logged out, these controls are disabled; row rendering later sets Enabled again from
            // each row's Active flag.
            callsignField.Enabled = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn;
            forumNameButton.Enabled = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn;
            statsButton.Enabled = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn;
            switchAccountButton.Enabled = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn;

            // These two visibilities are complements, so the subscription row always has one of
            // the two buttons shown.
            upgradeButton.Visibility = !InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn ||
                                       !InfiniteRunwayGame.Instance.AuthManager.Status.IsSubscriptionValid;
            manageSubscriptionButton.Visibility = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn &&
                                                  InfiniteRunwayGame.Instance.AuthManager.Status.IsSubscriptionValid;

            // Orange only when logged in and not yet linked to a forum account; linked or logged
            // out, it uses the secondary colour.
            forumNameButton.BackgroundColor = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn
                                              ? InfiniteRunwayGame.Instance.AuthManager.Status.IsConnectedWithDiscourse
                    ? Theme.SecondaryButtonColor 
                    : Theme.OrangeColor
                : Theme.SecondaryButtonColor;
            statsButton.BackgroundColor = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn ? Theme.OrangeColor : Theme.SecondaryButtonColor;
            manageSubscriptionButton.BackgroundColor = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn ? Theme.OrangeColor : Theme.SecondaryButtonColor;
            // Logged out, a generated callsign is shown, so each rebuild may show a different one.
            callsignField.Text = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn
                                 ? InfiniteRunwayGame.Instance.AuthManager.Status.User.Callsign
                                 : CallsignGenerator.GenerateCallsign();

            // Clears the spinner left by a forum click, since reaching here means the auth status
            // has changed.
            if (forumNameButton.ShowLoadingSpinner)
            {
                forumNameButton.ClearLoadingState();
            }

            string forumDescription;
            if (InfiniteRunwayGame.Instance.AuthManager.Status.IsConnectedWithDiscourse)
            {
                forumNameButton.Content = InfiniteRunwayGame.Instance.AuthManager.Status.User.DiscourseUser.Username;
                forumDescription = AppResources.Settings_Account_Forum_LinkedAccount;
            }
            else
            {
                forumNameButton.Content = AppResources.Settings_Account_DiscourseConnect;
                forumDescription = AppResources.Settings_Account_Forum_UnlinkedAccount;
            }

            // Stays at the not-subscribed text unless the subscription is valid.
            var subscriptionDescription = AppResources.Settings_Account_NotSubscribed;
            if (InfiniteRunwayGame.Instance.AuthManager.Status.IsSubscriptionValid)
            {
                manageSubscriptionButton.Content = AppResources.Settings_Account_ManageSubscription;
                var title = AppResources.Global_RenleLixPro;
                // Three fixed transaction ids pick a plan-length title; any other id keeps the
                // generic title.
                if (InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.TransactionId == "item2ed1852beba343158fa0d0eee3a0d64c")
                {
                    title = AppResources.Global_RenleLixPro_1Month;
                }
                else if (InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.TransactionId == "item0f00a6fd496c4fd48d06d284c2eecd4b")
                {
                    title = AppResources.Global_RenleLixPro_6Months;
                }
                else if (InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.TransactionId == "item49f73910946a42929f92c6ba2f1efcf5")
                {
                    title = AppResources.Global_RenleLixPro_1Year;
                }

                // Expiration dates are written with the full month name, the day and the
                // four-digit year.
                var dateFormat = "MMMM d, yyyy";
                // The grace-period text takes only the expiration date; the other two texts take
                // the plan title and the date.
                if (InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.Status == PurchaseStatus.InGracePeriod)
                {
                    subscriptionDescription = string.Format(AppResources.Settings_Account_Subscription_InGracePeriod, InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.ExpirationTime.ToString(dateFormat));
                }
                else if (InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.Status == PurchaseStatus.ActiveWithAutoRenew)
                {
                    subscriptionDescription = string.Format(AppResources.Settings_Account_Subscription_ActiveWithAutoRenew, title, InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.ExpirationTime.ToString(dateFormat));
                }
                else
                {
                    subscriptionDescription = string.Format(AppResources.Settings_Account_Subscription_ActiveWithoutAutoRenew, title, InfiniteRunwayGame.Instance.AuthManager.Status.Subscription.ExpirationTime.ToString(dateFormat));
                }
            }
            
            // The subscription row is always active. The forum and switch-account rows are active
            // only when logged in on the main menu, so mid-game their controls are shown but
            // disabled.
            var itemsSource = new List<UserAccountItem>()
            {                
                new UserAccountItem { Title = AppResources.Settings_Account_Subscription_Title, Description = subscriptionDescription, ActionItem = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn && InfiniteRunwayGame.Instance.AuthManager.Status.IsSubscriptionValid ? manageSubscriptionButton : upgradeButton, Active = true },
                new UserAccountItem { Title = AppResources.Settings_Account_Callsign_Title, Description = AppResources.Settings_Account_Callsign_Subtitle, ActionItem = callsignField, Active = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn },
                new UserAccountItem { Title = AppResources.Settings_Account_Forum_Title, Description = forumDescription, ActionItem = forumNameButton, Active = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn && InfiniteRunwayCore.Instance.GameState == GameState.MainMenu },
                new UserAccountItem { Title = AppResources.Settings_Account_Stats_Title, Description = AppResources.Settings_Account_Stats_Subtitle, ActionItem = statsButton, Active = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn },
                new UserAccountItem { Title = AppResources.Settings_Account_SwitchAccount_Title, Description = AppResources.Settings_Account_SwitchAccount_Subtitle, ActionItem = switchAccountButton, Active = InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn && InfiniteRunwayCore.Instance.GameState == GameState.MainMenu }
            };

            // Each entry holds the running total of the row heights up to and including that row.
            var itemHeights = new int[itemsSource.Count];            
            
            for (var i = 0; i < itemsSource.Count; ++i)
            {
                var desciptionSize = InfiniteRunwayGame.Instance.RenderingContext.MeasureString(descriptionFont, itemsSource[i].Description);
                // Worked example: a description measuring 500 px, with 30 px of DPI-scaled margin
                // and a 300 px field, gives ceil(530 / 300) = 2 lines, so 65 + 15 * 2 = 95 before
                // DPI scaling. If descriptionFieldWidth is still 0 the division runs on floats and
                // gives infinity, so Update must set the width before this runs. The list takes
                // each row's bottom, the rows' heights added up.
                itemHeights[i] = (i > 0 ? itemHeights[i - 1] : 0) + UIUtils.ScaleForCurrentDPI(65 + 15 * (int)Math.Ceiling((desciptionSize.X + UIUtils.ScaleForCurrentDPI(30)) / descriptionFieldWidth));
            }

            // The heights go first: the list takes its height from them when its items are set.
            ItemHeights = itemHeights;
            ItemsSource = itemsSource;
        }

        /// <summary>
        /// Draws one row. Inactive rows are grey, and the row's action control is moved onto the
        /// row and enabled or disabled to match it.
        /// </summary>
        void AccountRows_RenderingItem(ResizableListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            var entry = item as UserAccountItem;
            // Items of any other type are skipped and draw nothing.
            if (entry == null) return;

            var titleColor = Color.White;
            var descriptionColor = Color.LightBlue;
            if (!entry.Active)
            {
                titleColor = Color.Gray;
                descriptionColor = Color.Gray;
            }            

            var padding = UIUtils.ScaleForCurrentDPI(8);
            context.DrawString(entry.Title, bounds.X + padding, bounds.Y + UIUtils.ScaleForCurrentDPI(16), titleFont, titleColor);

            // The description box is as wide as the field that UpdateAuthData measured row heights
            // against, so text wraps to the same number of lines that was allowed for.
            var descriptionRect = new Rectangle(bounds.X + padding, bounds.Y + UIUtils.ScaleForCurrentDPI(40), bounds.Width - UIUtils.ScaleForCurrentDPI(350), UIUtils.ScaleForCurrentDPI(80));
            context.DrawString(entry.Description, ref descriptionRect, descriptionFont, descriptionColor, VerticalAlignment.Top, HorizontalAlignment.Left, true);

            var control = entry.ActionItem as UIControl;
            if (control != null)
            {
                // Action controls are not laid out by the list; each is moved onto its row every
                // time the row renders, at the row's right end. The X position keeps the control's
                // own width and is offset by the touch-safe left inset.
                control.Bounds = new Rectangle(bounds.Right - control.Bounds.Width + WindowContainer.Instance.TouchSafeZone.Left - UIUtils.ScaleForCurrentResolution(50), bounds.Y + UIUtils.ScaleForCurrentResolution(16), control.Bounds.Width, control.Bounds.Height);
                // This runs every frame and overrides the Enabled value set in UpdateAuthData, so
                // a row's Active flag decides whether its control accepts input.
                control.Enabled = entry.Active;
            }
        }

        /// <summary>
        /// On the first render after construction or Resize, the list is shifted right by 9
        /// DPI-scaled pixels, takes its transformed size and is measured, before the normal
        /// rendering.
        /// </summary>
        public override void Render(RenderingContext context)
        {
            if (!boundsSet)
            {
                var bounds = Bounds;
                bounds.X += UIUtils.ScaleForCurrentDPI(9);
                bounds.Width = TransformedBounds.Width;
                bounds.Height = TransformedBounds.Height;
                Bounds = bounds;

                Measure(new Size(TransformedBounds.Width, TransformedBounds.Height));
                boundsSet = true;
            }

            base.Render(context);
        }

        public override void Update(float p)
        {
            // Set only while still 0, so a width set by Resize is kept.
            if (descriptionFieldWidth == 0)
            {
                descriptionFieldWidth = Bounds.Width - UIUtils.ScaleForCurrentDPI(350);
            }

            var status = InfiniteRunwayGame.Instance.AuthManager.Status;
            // The rows are rebuilt only when the status's LastUpdated is newer than the last
            // rebuild, not on every frame.
            if (authDataUpdateTime < InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated)
            {
                UpdateAuthData();
                authDataUpdateTime = InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated;
            }

            base.Update(p);
        }

        /// <summary>
        /// Takes the new width for descriptions and rebuilds the rows at once, so heights match the
        /// new width; the bounds are redone on the next Render.
        /// </summary>
        public void Resize(int width, int height)
        {
            boundsSet = false;
            descriptionFieldWidth = width - UIUtils.ScaleForCurrentDPI(350);

            UpdateAuthData();
        }

        public override void Dispose()
        {
            // Detaches the handler added in the constructor before the base disposes the list.
            RenderingItem -= AccountRows_RenderingItem;
            base.Dispose();
        }

        /// <summary>
        /// One row of the list. ActionItem is the control drawn at the row's right end, and Active
        /// sets the row's colours and whether that control is enabled.
        /// </summary>
        private class UserAccountItem
        {
            public string Title { get; set; }
            public string Description { get; set; }
            public object ActionItem { get; set; }
            public bool Active { get; set; }
        }
    }
}
