using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Warning messages that appear at the top of the gage
    /// </summary>
    public class WarningMessageControl : Grid
    {
        /// <summary>
        /// Overlay on the game page that keeps two stacks of messages and shows the newest of each:
        /// warnings in the top area, and all other severities in the bottom area with a footer for
        /// the violation count and a dismiss hint. Show attaches the control to the first GamePage
        /// on first use, stamps the message, plays a warning sound for violation-related severities
        /// and positions the control. Update then expires timed-out bottom messages and redraws
        /// both areas every frame. RemoveItem drops a message by ID from either stack and hides
        /// areas that become empty, and a tap on the bottom area dismisses its newest message.
        /// </summary>
        private TextBlock topInfoTextBlock;
        private Button topIconTextBlock;
        private TextBlock bottomInfoTextBlock;
        private Button bottomIconTextBlock;
        private Grid topGrid;
        private Grid bottomGrid;
        private Grid footerGrid;
        private RectangleShape topBackgroundRectangle;
        private RectangleShape bottomBackgroundRectangle;
        private TextBlock closeTextBlock;
        private TextBlock violationsCountTextBlock;
        private PageBase currentPage;
        private RectangleShape footerBackgroundRectangle;
        /// <summary>
        /// Holds ViolationWarning, MasterWarning and MasterError messages in arrival order. The
        /// last one is drawn in the top area, and Update never times these out.
        /// </summary>
        List<MessageEventArgs> warningMessages = new List<MessageEventArgs>();
        /// <summary>
        /// Holds every other severity, including ViolationReport, Reported and MasterInformation.
        /// The last one is drawn in the bottom area, and entries are dropped once their Timeout
        /// passes.
        /// </summary>
        List<MessageEventArgs> errorMessages = new List<MessageEventArgs>();

        public WarningMessageControl()
        {
            // Loading runs under DPI scaling, which is set back to Resolution at the end. Only the
            // last child of the loaded canvas becomes this grid's content, while the named
            // controls are found through the canvas. All three areas start hidden until Show and
            // Update reveal them.
            UIUtils.ScalingType = ScalingType.Dpi;

            var canvas = XamlLoader.Load("UI/Pages/WarningMessageControl.xaml");
            this.AddChild(0, 0, canvas.Children.Last());

            this.topGrid = canvas.FindControl("topGrid") as Grid;
            this.bottomGrid = canvas.FindControl("bottomGrid") as Grid;
            this.footerGrid = canvas.FindControl("footerGrid") as Grid;

            this.topGrid.Visibility = false;
            this.bottomGrid.Visibility = false;
            this.footerGrid.Visibility = false;
            
            this.topBackgroundRectangle = canvas.FindControl("topBackgroundRectangle") as RectangleShape;
            this.topBackgroundRectangle.Background = Theme.TransparentBackground;
            this.topInfoTextBlock = canvas.FindControl("topInfoTextBlock") as TextBlock;
            this.topInfoTextBlock.FontSize = Theme.TextSizes.Medium;
            this.topInfoTextBlock.TextAlignment = Framework.HorizontalAlignment.Left;
            this.topInfoTextBlock.TextWrapping = TextWrapping.Wrap;
            this.topInfoTextBlock.Shadow = true;
            this.topIconTextBlock = canvas.FindControl("topIconTextBlock") as Button;
            this.topIconTextBlock.ShowBackground = false;
            this.topIconTextBlock.ShowOutline = false;
            this.topIconTextBlock.ImageGlyph = "\uE842";
            this.topIconTextBlock.ImageGlyphFontSize = Theme.TextSizes.Massive;
            this.topIconTextBlock.IconAlignment = Dock.Center;

            this.bottomInfoTextBlock = canvas.FindControl("bottomInfoTextBlock") as TextBlock;
            // Only the bottom text and icon react to taps; the top area has no handler.
            this.bottomInfoTextBlock.Clicked += this.InfoTextBlock_Clicked;
            this.bottomInfoTextBlock.FontSize = Theme.TextSizes.Medium;
            this.bottomInfoTextBlock.TextAlignment = Framework.HorizontalAlignment.Left;
            this.bottomInfoTextBlock.TextWrapping = TextWrapping.Wrap;
            this.bottomInfoTextBlock.Shadow = true;
            this.bottomBackgroundRectangle = canvas.FindControl("bottomBackgroundRectangle") as RectangleShape;
            this.bottomBackgroundRectangle.Background = Theme.TransparentBackground;
            this.bottomIconTextBlock = canvas.FindControl("bottomIconTextBlock") as Button;
            this.bottomIconTextBlock.Clicked += this.InfoTextBlock_Clicked;
            this.bottomIconTextBlock.ShowBackground = false;
            this.bottomIconTextBlock.ShowOutline = false;
            this.bottomIconTextBlock.ImageGlyph = "\uE842";
            this.bottomIconTextBlock.ImageGlyphFontSize = Theme.TextSizes.Massive;
            this.bottomIconTextBlock.IconAlignment = Dock.Center;

            this.footerBackgroundRectangle = canvas.FindControl("footerBackgroundRectangle") as RectangleShape;
            this.footerBackgroundRectangle.Background = Theme.TransparentBackground;

            this.closeTextBlock = canvas.FindControl("closeTextBlock") as TextBlock;
            this.closeTextBlock.Text = Resources.AppResources.WarningMessageControl_TapToDismiss;
            this.closeTextBlock.TextAlignment = Framework.HorizontalAlignment.Center;
            this.closeTextBlock.Foreground = Color.DarkGray;

            this.violationsCountTextBlock = canvas.FindControl("violationsCountTextBlock") as TextBlock;
            // Shows the counts 1 and 5 until a ViolationReport or Reported message rewrites it.
            this.violationsCountTextBlock.Text = String.Format(Resources.AppResources.WarningMessageControl_ViolationsCount, 1, 5);
            this.violationsCountTextBlock.TextAlignment = Framework.HorizontalAlignment.Left;
            this.violationsCountTextBlock.Foreground = Color.DarkGray;

            // Dispose removes this subscription again.
            InfiniteRunwayCore.Instance.Paused += this.Instance_Paused;
            UIUtils.ScalingType = ScalingType.Resolution;
        }

        /// <summary>
        /// Dismisses the newest bottom message, which is the one on display, so repeated taps walk
        /// back through older ones. Warnings in the top area are not affected.
        /// </summary>
        void InfoTextBlock_Clicked(object sender, EventArgs e)
        {
            if (errorMessages.Count > 0)
            {
                var message = errorMessages.LastOrDefault();
                if (message != null)
                {
                    this.RemoveItem(message.MessageID);
                }
            }
        }

        internal void Show(MessageEventArgs e)
        {
            // The first call looks up the first GamePage among the window's pages, caches it and
            // adds the control to it; later calls reuse that page.
            if (currentPage == null)
            {
                currentPage = WindowContainer.Instance.Pages.Where(x => x is GamePage).FirstOrDefault();
                currentPage.UIManager.AddChild(this);
            }

            // Overwrites StartTime so a message's Timeout counts from the moment it is shown.
            e.StartTime = DateTime.UtcNow;

            if (e.Severity == MessageType.ViolationWarning || e.Severity == MessageType.ViolationReport || e.Severity == MessageType.Reported)
            {
                InfiniteRunwayGame.Instance.Services.GetService<AircraftSoundSystem>().PlayWarningSound();
            }
            
            // This routing decides which area shows the message, since Update reads only the last
            // entry of each list.
            if (e.Severity == MessageType.ViolationWarning || e.Severity == MessageType.MasterWarning || e.Severity == MessageType.MasterError)
            {
                warningMessages.Add(e);
            }
            else
            {
                // These branches read the aircraft's FlightAnalyzer as an ATCFlightAnalyzer, so
                // they need it to be one. A report shows the reported count against the maximum. A
                // Reported message shows the Reported text while the count is below the maximum,
                // and the counts once it reaches it. MasterInformation clears the footer text, and
                // any other severity leaves it as it was.
                if (e.Severity == MessageType.ViolationReport)
                {
                    this.violationsCountTextBlock.Text = String.Format(Resources.AppResources.WarningMessageControl_ViolationsCount, (InfiniteRunwayCore.Instance.Aircraft.FlightAnalyzer as ATCFlightAnalyzer).ViolationsReported, (InfiniteRunwayCore.Instance.Aircraft.FlightAnalyzer as ATCFlightAnalyzer).MaxViolations);
                }

                if (e.Severity == MessageType.Reported)
                {
                    if ((InfiniteRunwayCore.Instance.Aircraft.FlightAnalyzer as ATCFlightAnalyzer).ViolationsReported < (InfiniteRunwayCore.Instance.Aircraft.FlightAnalyzer as ATCFlightAnalyzer).MaxViolations)
                    {
                        this.violationsCountTextBlock.Text = Resources.AppResources.WarningMessageControl_Reported;
                    }
                    else
                    {
                        this.violationsCountTextBlock.Text = String.Format(Resources.AppResources.WarningMessageControl_ViolationsCount, (InfiniteRunwayCore.Instance.Aircraft.FlightAnalyzer as ATCFlightAnalyzer).ViolationsReported, (InfiniteRunwayCore.Instance.Aircraft.FlightAnalyzer as ATCFlightAnalyzer).MaxViolations);
                    }
                }
                else if(e.Severity == MessageType.MasterInformation)
                {
                    this.violationsCountTextBlock.Text = string.Empty;
                }

                errorMessages.Add(e);
            }

            // Sizes the control to at most 800 DPI-scaled units or half the page width, and 200
            // scaled units high, centred horizontally one-eighth of the way down. For a 1920 by
            // 1080 page with a scaled width of 800, the bounds start at x 560, y 135.
            var bounds = currentPage.Bounds;
            var width = Math.Min(UIUtils.ScaleForCurrentDPI(800), bounds.Width * 0.5f);
            var height = UIUtils.ScaleForCurrentDPI(200);
            Rectangle r = new Rectangle((bounds.Width - (int)width) / 2, bounds.Height / 8, (int)width, (int)height);
            this.Bounds = r;
            this.Visibility = true;
            this.InvalidateLayout();
        }

        public override void Update(float p)
        {
            //Remove items that have timed out
            for (int i = 0; i < errorMessages.Count(); i++)
            {
                // The TimeSpan.MaxValue check marks messages that never expire. It also avoids the
                // exception that adding that value to StartTime would throw. After a removal, i
                // steps back so the element shifted into slot i is checked next.
                var message = errorMessages[i];
                if (message.Timeout != TimeSpan.MaxValue && message.StartTime + message.Timeout < DateTime.UtcNow)
                {
                    this.RemoveItem(message.MessageID);
                    i--;
                }
            }

            // The top area shows the newest warning, with the glyph coloured by severity: the
            // theme warning colour for violation and master warnings, and the fixed colour 255,
            // 92, 92 for master errors.
            if (warningMessages.Any())
            {
                var message = warningMessages.LastOrDefault();
                topGrid.Visibility = true;

                topInfoTextBlock.Text = message.Message;
                if (message.Severity == MessageType.ViolationWarning)
                {
                    this.topIconTextBlock.ImageGlyph = "\uE842";
                    this.topIconTextBlock.ForegroundColor = Theme.WarningColor;
                }
                else if (message.Severity == MessageType.MasterError)
                {
                    this.topIconTextBlock.ImageGlyph = "\uE842";
                    this.topIconTextBlock.ForegroundColor = new Color(255, 92, 92) ;
                }
                else if (message.Severity == MessageType.MasterWarning)
                {
                    this.topIconTextBlock.ImageGlyph = "\uE842";
                    this.topIconTextBlock.ForegroundColor = Theme.WarningColor; ;
                }
                else if (message.Severity == MessageType.ViolationReport || message.Severity == MessageType.Reported)
                {
                    this.topIconTextBlock.ImageGlyph = "\uE842";
                    this.topIconTextBlock.ForegroundColor = new Color(255,92,92);
                }
                else
                {
                    this.topIconTextBlock.ImageGlyph = "\uE808";
                    this.topIconTextBlock.ForegroundColor = Color.White;
                }
            }
            else
            {
                // Only the text and icon are reset here; RemoveItem hides the grid itself when the
                // list empties.
                topInfoTextBlock.Text = "No Messages";
                this.topIconTextBlock.ImageGlyph = "\uE808";
                this.topIconTextBlock.ForegroundColor = Color.White;
            }

            if (errorMessages.Any())
            {
                // The bottom area and footer show the newest entry, with glyph and colour chosen
                // by severity. MasterInformation and unlisted severities get the alternate glyph
                // in white.
                var message = errorMessages.LastOrDefault();
                bottomInfoTextBlock.Text = message.Message;
                bottomGrid.Visibility = true;
                footerGrid.Visibility = true;

                if (message.Severity == MessageType.ViolationWarning)
                {
                    this.bottomIconTextBlock.ImageGlyph = "\uE842";
                    this.bottomIconTextBlock.ForegroundColor = Theme.WarningColor;
                }
                else if (message.Severity == MessageType.ViolationReport || message.Severity == MessageType.Reported)
                {
                    this.bottomIconTextBlock.ImageGlyph = "\uE842";
                    this.bottomIconTextBlock.ForegroundColor = new Color(255, 92, 92);
                }
                else if (message.Severity == MessageType.MasterInformation)
                {
                    this.bottomIconTextBlock.ImageGlyph = "\uE808";
                    this.bottomIconTextBlock.ForegroundColor = Color.White;
                }
                else if (message.Severity == MessageType.MasterWarning)
                {
                    this.bottomIconTextBlock.ImageGlyph = "\uE842";
                    this.bottomIconTextBlock.ForegroundColor = Theme.WarningColor;
                }
                else if (message.Severity == MessageType.MasterError)
                {
                    this.bottomIconTextBlock.ImageGlyph = "\uE842";
                    this.bottomIconTextBlock.ForegroundColor = new Color(255, 92, 92);
                }
                else
                {
                    this.bottomIconTextBlock.ImageGlyph = "\uE808";
                    this.bottomIconTextBlock.ForegroundColor = Color.White;
                }
            }
            else 
            {
                bottomInfoTextBlock.Text = "No Messages";
                this.bottomIconTextBlock.ImageGlyph = "\uE808";
                this.bottomIconTextBlock.ForegroundColor = Color.White;
            }

            // The base update runs after this frame's content has been set.
            base.Update(p);
        }

        public override void Dispose()
        {
            // Unsubscribing keeps the core's Paused event from holding a reference to a disposed
            // control.
            InfiniteRunwayCore.Instance.Paused -= this.Instance_Paused;
            base.Dispose();
        }

        /// <summary>
        /// Close the Warning UI
        /// </summary>
        public void Close()
        {
            // Only hides the control; both message lists are kept, and the next Show makes the
            // control visible again with them.
            this.Visibility = false;
        }

        #region Events
        private void Instance_Paused(object sender, EventArgs e)
        {
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Removes the ID from both lists, so the caller need not know which area holds it. It then
        /// hides the top area, or the bottom area and footer, when the matching list is empty.
        /// </summary>
        internal void RemoveItem(int messageID)
        {
            RemoveMessage(messageID, warningMessages);
            RemoveMessage(messageID, errorMessages);

            if (!warningMessages.Any())
            {
                topGrid.Visibility = false;
            }

            if (!errorMessages.Any())
            {
                bottomGrid.Visibility = false;
                footerGrid.Visibility = false;
            }
        }

        /// <summary>
        /// Removes every entry with the ID, duplicates included. After each removal i steps back,
        /// so the next element is not skipped.
        /// </summary>
        private void RemoveMessage(int messageID, List<MessageEventArgs> messages)
        {
            for(int i = 0; i < messages.Count; i++)
            {
                var message = messages[i];
                if (message.MessageID == messageID)
                {
                    messages.Remove(message);
                    i--;
                }
            }
        }
        #endregion
    }
}
