/*
 * A list row for one Notam. It shows a blinking marker for recent unread notams, an optional
 * remote image, an options pop-up, and opens the full description when tapped. The image loads
 * asynchronously and its callback fills the image holder later. The options pop-up offers map,
 * browser and mark-all actions; mark-all works on the shared NotamsManager list.
 */
using Alvatec.Framework;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.UI
{
    public partial class NotamItemControl : Grid
    {
        Notam notam;
        public NotamItemControl(Notam notam)
        {
            this.notam = notam;
            var opt = IconButton.Create(this, "ellipsis", new PointF(0, -1));
            opt.ButtonClicked += optionsButton_ButtonClicked;
            opt.SideMargin = 3;


            var circle = Circle.Create(this, new SizeF(8, 8), Alvatec.Framework.UI.Color.White);
            circle.Position = new PointF(15, 22);
            circle.HorizontalPositioningMode = PositioningMode.RightAlwaysSnapTo;
            circle.VerticalPositioningMode = PositioningMode.BottomPixelIfInterval;
            circle.BlinkTickMs = 300;
            circle.Blink = true;
            circle.IsTouchable = false;
            // The marker stays visible only while the notam is recent and not yet acknowledged.
            if (!notam.IsRecent || notam.Acknowledged)
                circle.Hidden = true;


            ItemClicked += ElementClicked;
            notamLabel.Text = notam.Title;
            dateLabel.Text = notam.Created.ToLongDateString();
            if (string.IsNullOrEmpty(notam.ImageUrl))
            {
                // With no image URL, both labels shift to x = 15.
                notamLabel.Position = new PointF(15, notamLabel.Position.Y);
                dateLabel.Position = new PointF(15, dateLabel.Position.Y);
            }
            else
            {
                // The holder shows a loading state until the callback below sets the model and
                // clears IsLoading.
                imageHolder.IsTouchable = false;
                imageHolder.HasChanged = true;
                imageHolder.IsLoading = true;
                Alvatec.Framework.Web.WebImageProvider.LoadImageAsync(notam.ImageUrl, (url, path) =>
                {
                    // The image URL is enlarged only when an application context exists.
                    if (Application.CurrentContext != null)
                        Alvatec.Framework.Web.WebImageProvider.EnlargeImage(ref url);
                    imageHolder.IModel = url;
                    imageHolder.HasChanged = true;
                    imageHolder.IsLoading = false;
                });
            }
        }

        /// <summary>
        /// Builds a modal list of information rows (index −1, IgnoreSelection) followed by three
        /// action rows, and shows it in an overlay. The overlay is disposed once DisplayPage
        /// completes.
        /// </summary>
        async void optionsButton_ButtonClicked(object sender, EventArgs e)
        {
            ModalListBox listbox = new ModalListBox();
            listbox.AddItem(new ListBoxItem("Notam for these regions", -1, null) { IgnoreSelection = true });
            // Index 1 of Tags is shown as the regions line, or an empty line when there is none.
            listbox.AddItem(new ListBoxItem(notam.Tags?.ElementAtOrDefault(1) ?? string.Empty, -1, null) { IgnoreSelection = true });
            listbox.AddItem(new ListBoxItem("Published on", -1, null) { IgnoreSelection = true });
            listbox.AddItem(new ListBoxItem(notam.Created.ToString(), -1, null) { IgnoreSelection = true });

            listbox.AddItem(new ListBoxItem(I18n.Translate("Site Menu"), -1, null) { IgnoreSelection = true });
            listbox.AddItem(new ListBoxItem(I18n.Translate("View on Livemap"), 0, () =>
            {
                var liveMap = ElementFactory.FindInParent<LiveMapControl>(this);
                if (liveMap == null)
                {
                    // this isnt nested in live map, we need to show live map first
                    MapViewNavigationController.NavigateAddNew(new LiveMapControl(notam.Annotation));
                }
                else
                {
                    // this is nested, so just pan
                    liveMap.PanToNotam(notam);
                }
                Alvatec.Framework.Advanced.Analytics.Event(AnalyticsEventCategory.InfoMenu, "Notams", "View On Livemap");
            }) { Icon = "location-arrow" });
            listbox.AddItem(new ListBoxItem(I18n.Translate("Open In Browser"), 0, () =>
            {
                Alvatec.Framework.Advanced.Analytics.Event(AnalyticsEventCategory.InfoMenu, "Notams", "Open In Browser");
                Utility.GoToNativeWeb(notam.Url);
            }) { Icon = "safari" });
            listbox.AddItem(new ListBoxItem(I18n.Translate("Mark All As Seen"), 0, () =>
            {
                // Every recent, unacknowledged notam in the shared manager is acknowledged, and
                // the whole list is saved once after the loop.
                foreach (var i in NotamsManager.Shared.Notams)
                {
                    if (i.IsRecent && !i.Acknowledged)
                    {
                        i.Acknowledged = true;
                    }
                }
                NotamsManager.Shared.Save();
            }) { Icon = "check-circle" });


            using (var modal = new ModalOverlay(listbox))
            {
                // The overlay is 300 wide and as tall as the list's TotalHeight plus its
                // GetHeight.
                modal.Size = new SizeF(300, listbox.TotalHeight + listbox.GetHeight());
                await modal.DisplayPage(true);
            }
        }

        /// <summary>
        /// Pushes a view controller showing the notam's HTML description in a vertical scroll area.
        /// The push uses the transition of the enclosing PagedElementControl.
        /// </summary>
        void ElementClicked(object sender, EventArgs e)
        {
            var pec = ElementFactory.FindInParent<PagedElementControl>(this);
            var vc = new ViewController();
            vc.AddCloseButton();
            vc.ManualReposition = true;
            var scroll = Utility.CreateScrollVertical(vc.ViewArea.Size);
            scroll.PanControlOrientation = ScrollDirectionMode.Vertical;
            scroll.IsTouchable = true;
            {
                var label = scroll.CreateElement<HtmlText>();
                label.Anchor = Anchor.Default;
                label.EmbedFonts = true;
                // The text box is 20 pixels smaller than the controller in each direction and
                // starts 15 pixels in.
                label.Container = new Framework.UI.RectangleF(0, 0, Controller.Size.Width - 20, Controller.Size.Height - 20);
                label.Text = notam.Description;
                label.TextSize = 9;
                label.PositionX = 15;
                label.PositionY = 0;
                scroll.AddElement(label);
                Alvatec.Framework.Advanced.Analytics.Event(AnalyticsEventCategory.Notam, "View Notam", notam.Title);
            }

            vc.AddElement(scroll);
            Controller.PushController(vc, pec.Transition);
        }
    }
}
