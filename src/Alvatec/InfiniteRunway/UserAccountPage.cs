/*
 * Shows the signed-in user's account: display name, callsign and username, six statistics in the
 * rows of userStatDataGrid, a grade control, and a standings text written into Theme.BodyText.
 * InitializeUI builds the controls and subscribes to AuthenticationCompleted, and Destroy removes
 * that subscription. The sb field doubles as a refresh flag: while it is null and a user exists,
 * Udpate calls UpdateControls, which recreates it. Leaving or destroying the page sets it back to
 * null. Render rewrites the numeric cells from CurrentUser on every frame.
 */
using System;
using System.Linq;
using System.Text;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class UserAccountPage : PageBase
    {
        /// <summary>
        /// True when the last refresh saw no active subscription. Udpate compares it with the
        /// user's subscriptions and refreshes on any mismatch.
        /// </summary>
        bool noActiveSubscription;
        Button logoutButton;
        Button upgradeSubscriptionButton;

        TextBlock displayNameTextBlock;
        TextBlock experienceTextBlock;
        TextBlock loginMethodTextBlock;
        TextBlock gradeTextBlock;

        TextBlock totalTimeTextBlock;
        TextBlock onlineFlightsTextBlock;
        TextBlock landingsTextBlock;
        TextBlock callsignTextBlock;
        /// <summary>
        /// Set by UpdateControls when the user's avatar index is 0 or more. Udpate loads the image
        /// once and then clears it.
        /// </summary>
        bool renderAvatar= false;
        StringBuilder sb;

        GradeControl control;
        public TextBlock subscriptionInfoTextBlock { set; private get; }
        Button linkAccountButton;

        public UserAccountPage() : base()
        {
            this.InitializeUI(false);
        }
        /// <summary>
        /// Only true sets WantProcessBack. The parameterless constructor passes false and leaves
        /// WantProcessBack at its default.
        /// </summary>
        public UserAccountPage(bool preventDefaultBackBehaviour) 
        {
            this.InitializeUI(preventDefaultBackBehaviour);
        }
        void InitializeUI(bool preventDefaultBackBehaviour)
        { 
            this.LayoutMode = Alvatec.Framework.LayoutMode.Overlay;

            if (preventDefaultBackBehaviour)
            {
                this.WantProcessBack = true;
            }

            displayNameTextBlock = new TextBlock(FontEx.Normal, Theme.PrimaryTextColor)
            {
                Alignment = TextAlignment.Center,
                VerticalAlignment = TextBlock.VertialTextAlignment.Top,
                HorizontalAlignment = Alignment.Center,
                Margin = new ControlMargin(10, 0, 10, 160)
            };
            
            callsignTextBlock = Utility.CreateTextBlock("", 35, TextBlock.VertialTextAlignment.Bottom, new ControlMargin(10, 0, 10, 160), TextAlignment.Center);                          
            Controls.Add(displayNameTextBlock);
            Controls.Add(callsignTextBlock);

            // Set before the value text blocks below are created with Theme.NormalFont.
            Theme.NormalFont.IgnoreColor = Theme.PrimaryTextColor;

            // Each of the six header rows gets a localized title in its first cell. A value text
            // block follows, placed 270 px from the left and pushed down by that label's height.
            // Render fills the value blocks by row: 0 ATCLicense, 1 PilotLicense, 2 Grade, 3
            // TotalFlightTime, 4 MultiPilotFlightTime, 5 TotalLanding.
            TextBlock t = ((userStatDataGrid.Headers[0] as DataGridHeader).Cells[0] as Label);
            t.Text="LICENSE_1".Localize();                      
            experienceTextBlock = new TextBlock(Theme.NormalFont, Theme.PrimaryTextColor)
            {                
                VerticalAlignment = TextBlock.VertialTextAlignment.Center,
                HorizontalAlignment = Alignment.Near,
                Margin = new ControlMargin(270, (int)t.Size.Y, 0, 0)
            };

            t = ((userStatDataGrid.Headers[1] as DataGridHeader).Cells[0] as Label);
            t.Text = "LICENSE_2".Localize();

            loginMethodTextBlock = new TextBlock(Theme.NormalFont, Theme.PrimaryTextColor)
            {
                VerticalAlignment = TextBlock.VertialTextAlignment.Center,
                HorizontalAlignment = Alignment.Near,
                Margin = new ControlMargin(270, (int)t.Size.Y, 0, 0)
            };
            t = ((userStatDataGrid.Headers[2] as DataGridHeader).Cells[0] as Label);
            t.Text = "GRADE".Localize();

            gradeTextBlock = new TextBlock(Theme.NormalFont, Theme.PrimaryTextColor)
            {
                VerticalAlignment = TextBlock.VertialTextAlignment.Center,
                HorizontalAlignment = Alignment.Near,
                Margin = new ControlMargin(270, (int)t.Size.Y, 0, 0)
            };

            t = ((userStatDataGrid.Headers[3] as DataGridHeader).Cells[0] as Label);
            t.Text = "TOTAL_HOURS".Localize();

            totalTimeTextBlock = new TextBlock(Theme.NormalFont, Theme.PrimaryTextColor)
            {
                VerticalAlignment = TextBlock.VertialTextAlignment.Center,
                HorizontalAlignment = Alignment.Near,
                Margin = new ControlMargin(270, (int)t.Size.Y, 0, 0)
            };

            t = ((userStatDataGrid.Headers[4] as DataGridHeader).Cells[0] as Label);
            t.Text = "MULTIPLAYER_HOURS".Localize();


            onlineFlightsTextBlock = new TextBlock(Theme.NormalFont, Theme.PrimaryTextColor)
            {
                VerticalAlignment = TextBlock.VertialTextAlignment.Center,
                HorizontalAlignment = Alignment.Near,
                Margin = new ControlMargin(270, (int)t.Size.Y, 0, 0)
            };

            t = ((userStatDataGrid.Headers[5] as DataGridHeader).Cells[0] as Label);
            t.Text = "TOTAL_LANDING".Localize();

            landingsTextBlock = new TextBlock(Theme.NormalFont, Theme.PrimaryTextColor)
            {
                VerticalAlignment = TextBlock.VertialTextAlignment.Center,
                HorizontalAlignment = Alignment.Near,
                Margin = new ControlMargin(270, (int)t.Size.Y, 0, 0)
            };

            // Each click navigates to a newly created subscription page.
            upgradeSubscriptionButton.ButtonClicked += (a, b) => WindowContainer.Instance.Navigate(new LoginSubscriptionPage());
           
            // Every page instance subscribes here; Destroy is where the handler is removed.
            CloudService.Instance.AuthenticationCompleted += CloudService_AuthenticationCompleted;

            linkAccountButton = new Button(Theme.Button, true)
            {
                AutoSize = false,
                Size = new Point2(400, 44),
                Text = "LINK_ACCOUNT".Localize(),
                Margin = new Thickness(0, 0, 0, 16),
            };
            linkAccountButton.ButtonClicked += LinkAccountButton_ButtonClicked;
            callsignButton.Margin = new Thickness(16, 0, 0, 0);
            logoutButton.Margin = new Thickness(16, 0, 0, 0);

            ParallaxBackground = ngasBg;

            // The footer's first cell is emptied and wired to the standing tap handler.
            userStatDataGrid.FooterRowVisible = true;
            userStatDataGrid.FooterRowColor = ThemeColors.whiteIsh;
            t = ((userStatDataGrid.Footer as DataGridFooter).Cells[0] as Label);
            t.Text = "";
            t.Tapped += standingTextBlock_Clicked;
            sb = null;
            // Clicking the grade control flips noActiveSubscription. The next Udpate then sees a
            // mismatch, refreshes the controls and flips the flag back.
            control = new GradeControl()
            {
                Margin = new Thickness(15, ConvertY(376), 0, 0)
            };
            control.Clicked += control_Clicked;
            PassiveControls.Add(control);

            noActiveSubscription = false;
        }
        void LinkAccountButton_ButtonClicked(object sender, EventArgs e)
        {
            // Linking is not offered; each click only shows the unavailable notice.
            ModalAlert.Show("LINKING_UNAVAILABLE".Localize());
        }

        public override void OnNavigatedFrom(PageBase nextPage)
        {
            base.OnNavigatedFrom(nextPage);
            // Cleared so that the next visit refreshes the controls on its first update once a
            // user is present.
            sb = null;
        }
        void standingTextBlock_Clicked(object sender, EventArgs e)
        {
        }
        void control_Clicked(object sender, EventArgs e)
        {
            noActiveSubscription = !noActiveSubscription;
        }
        /// <summary>
        /// Unsubscribing here stops authentication events from refreshing a destroyed page.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            sb = null;
            CloudService.Instance.AuthenticationCompleted -= CloudService_AuthenticationCompleted;
        }
        void CloudService_AuthenticationCompleted(object sender, EventArgs e)
        {
            this.UpdateControls();
        }
        void UpdateControls()
        {
            UserInfo info = CloudService.Instance.CurrentUser;

            // The link button is shown only to logged-in users whose Role is above 1. The logout
            // button needs only a login.
            linkAccountButton.Visible = CloudService.Instance.IsLoggedIn && info != null && info.Role > 1;
            logoutButton.Enabled = CloudService.Instance.IsLoggedIn;

            // Creating sb marks the controls as filled even when info is null, so the sb check in
            // Udpate stays quiet afterwards. Later refreshes then come from authentication events,
            // subscription changes, or the flag being cleared.
            sb = new StringBuilder();
            GC.Collect(0, GCCollectionMode.Forced);

            if (info != null)
            {
                renderAvatar = info.AvatarIndex >= 0;
                if(info.DisplayName!=null)
                displayNameTextBlock.Text = info.DisplayName;
                else
                    displayNameTextBlock.Text = "NO_DISPLAY_NAME".Localize();
                callsignTextBlock.Text = CloudService.Instance.CurrentUser.Callsign + " | " + info.Username;

                if (info.Role > 1)
                {
                    // The description key is built from the role and the warning count: Role 2
                    // with DenyCounter 1 gives ROLE_2_DESC_W1. Counters 0 to 3 pick OK, W1, W2 or
                    // W3; any other value, negative ones included, picks DENY.
                    switch (info.DenyCounter)
                    {
                        case 0:
                            sb.Append(("ROLE_" + info.Role.ToString() + "_DESC_OK").LocalizeFormat(CloudService.Instance.CurrentUser.Callsign));
                            break;
                        case 1:
                            sb.Append(("ROLE_" + info.Role.ToString() + "_DESC_W1").LocalizeFormat(CloudService.Instance.CurrentUser.Callsign));
                            break;
                        case 2:
                            sb.Append(("ROLE_" + info.Role.ToString() + "_DESC_W2").LocalizeFormat(CloudService.Instance.CurrentUser.Callsign));
                            break;
                        case 3:
                            sb.Append(("ROLE_" + info.Role.ToString() + "_DESC_W3").LocalizeFormat(CloudService.Instance.CurrentUser.Callsign));
                            break;
                        default:
                            sb.Append(("ROLE_" + info.Role.ToString() + "_DESC_DENY").LocalizeFormat(CloudService.Instance.CurrentUser.Callsign));
                            break;
                    }
                }

                StringBuilder stands = new StringBuilder();
                StringBuilder info2 = new StringBuilder();
                StringBuilder infoGrade75 = new StringBuilder();
                StringBuilder infoGrade150 = new StringBuilder();
                // The thresholds 75 and 150 are passed to the same key, each with a second
                // argument of 0.
                stands.Append("STANDINGS_INFO_1".LocalizeFormat(info.Grade));

                infoGrade75.Append("STANDINGS_INFO_2".LocalizeFormat(75, 0));
                infoGrade150.Append("STANDINGS_INFO_2".LocalizeFormat(150, 0));

                info2.AppendLine(stands.ToString());
                info2.AppendLine(infoGrade75.ToString());
                info2.AppendLine(infoGrade150.ToString());
                info2.AppendLine();
                // Needs AircraftInfo.Grades to hold at least seven values.
                info2.AppendLine("STANDINGS_INFO_3".LocalizeFormat(AircraftInfo.Grades[0], AircraftInfo.Grades[1], AircraftInfo.Grades[2], AircraftInfo.Grades[3], AircraftInfo.Grades[4], AircraftInfo.Grades[5], AircraftInfo.Grades[6]));
                info2.AppendLine();
                info2.AppendLine("STANDINGS_INFO_4".Localize());
                info2.AppendLine();
                // Needs BestGradedFlights to hold at least three slots. An empty slot shows the
                // none text, grade 0, and a blank city and arrival.
                info2.AppendLine("STANDINGS_INFO_5".LocalizeFormat(info.BestGradedFlights[0] == null ? "STANDINGS_INFO_NONE".Localize() : AircraftInfo.GetICAO(info.BestGradedFlights[0].Aircraft), info.BestGradedFlights[0] == null ? 0 : info.BestGradedFlights[0].Grade, info.BestGradedFlights[0] == null ? "" : info.BestGradedFlights[0].City, info.BestGradedFlights[0] == null ? "" : info.BestGradedFlights[0].Arrival, 
                    info.BestGradedFlights[1] == null ? "STANDINGS_INFO_NONE".Localize() : AircraftInfo.GetICAO(info.BestGradedFlights[1].Aircraft), info.BestGradedFlights[1] == null ? 0 : info.BestGradedFlights[1].Grade, info.BestGradedFlights[1] == null ? "" : info.BestGradedFlights[1].City, info.BestGradedFlights[1] == null ? "" : info.BestGradedFlights[1].Arrival, 
                    info.BestGradedFlights[2] == null ? "STANDINGS_INFO_NONE".Localize() : AircraftInfo.GetICAO(info.BestGradedFlights[2].Aircraft), info.BestGradedFlights[2] == null ? 0 : info.BestGradedFlights[2].Grade, info.BestGradedFlights[2] == null ? "" : info.BestGradedFlights[2].City, info.BestGradedFlights[2] == null ? "" : info.BestGradedFlights[2].Arrival));

                // The standings go to Theme.BodyText, not to a control created by this page.
                Theme.BodyText.Text = info2.ToString();
            }
        }
        public override void Udpate(float dt)
        {
            // CurrentUser can still be null right after navigation, so the refresh waits until it
            // is set.
            if (CloudService.Instance.CurrentUser != null && sb == null)
            {
                UpdateControls();
            }
            // The avatar bitmap is loaded on the update after a refresh, not inside
            // UpdateControls.
            if(renderAvatar)
            {
                renderAvatar = false;
                userAvatarImage.Bitmap = ProfileControl.AvatarImage(CloudService.Instance.CurrentUser.AvatarIndex, false);
            }

            if(CloudService.Instance.CurrentUser!=null)
            {
                // Compares the stored flag with whether no subscription is active. On the first
                // update for a user without one, false differs from true, so the controls refresh
                // and the flag becomes true.
                if(noActiveSubscription!=(CloudService.Instance.CurrentUser.Subscription.FirstOrDefault(m=>m.Active)==null))
                {
                    UpdateControls();
                    noActiveSubscription = !noActiveSubscription;
                }
            }
        }
        public override void Render(RenderingContext context)
        {
            base.Render(context);

            UserInfo info = CloudService.Instance.CurrentUser;

            // Runs every frame. N0 formatting gives group separators and no decimals, so 12345.6
            // shows as 12,346 in an English culture.
            if (info != null)
            {
                totalTimeTextBlock.Text = "{0:N0}".FormatWith(info.TotalFlightTime);
                onlineFlightsTextBlock.Text = "{0:N0}".FormatWith(info.MultiPilotFlightTime);
                landingsTextBlock.Text = "{0:N0}".FormatWith(info.TotalLanding);
                experienceTextBlock.Text = "{0:N0}".FormatWith(info.ATCLicense);
                loginMethodTextBlock.Text = "{0:N0}".FormatWith(info.PilotLicense);
                gradeTextBlock.Text = "{0:N0}".FormatWith(info.Grade);
            }      
        }
    }
}
