/*
 * Hosts a taxiway path editor page loaded from XAML inside this grid, and draws each path entry
 * through the list box's rendering callback. UpdateData copies TaxiwayPathItems, minus runway-edge
 * entries, into the list box, so changes to the property appear only after UpdateData is called.
 * Each row can draw a checkbox for hold-type items that switches the item's Action between Hold
 * and Taxi. The send and cancel buttons both hide the editor and raise their matching event.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Page for editing a taxiway path.
    /// </summary>
    public class TaxiPathEditor : Grid
    {
        private Button selectErrorItemsButton;
        private Button checkSceneryButton;
        private ListBox listbox;

        /// <summary>
        /// Event that is raised when the send button is clicked.
        /// </summary>
        public event EventHandler Send = (a, b) => { };

        /// <summary>
        /// Event that is raised when the cancel button is clicked.
        /// </summary>
        public event EventHandler Cancel = (a, b) => { };

        /// <summary>
        /// Items currently in the taxiway path.
        /// </summary>
        public List<TaxiwayPathItem> TaxiwayPathItems { get; internal set; } = new List<TaxiwayPathItem>();

        /// <summary>
        /// Shared by every row's label instead of a new builder per draw, and cleared at the start
        /// of each row.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// Initializes a new instance of the TaxiPathEditor class.
        /// </summary>
        public TaxiPathEditor()
        {
            UIUtils.ScalingType = ScalingType.Dpi;

            var page = XamlLoader.Load("UI/Pages/TaxiPathEditor.xaml");
            AddChild(0, 0, page.Children.First());

            UIUtils.ScalingType = ScalingType.Dpi;
            (page.FindControl("cancelButton") as Button).ButtonClicked += CancelButton_ButtonClicked;
            (page.FindControl("sendButton") as Button).ButtonClicked += SendButton_ButtonClicked;
            // Leaves the global scaling mode set to Resolution once construction finishes.
            UIUtils.ScalingType = ScalingType.Resolution;

            page.FindControl("listbox");
            listbox = page.FindControl("listbox") as ListBox;
            listbox.FontSize = Theme.TextSizes.Small;
            listbox.RenderingItem += Listbox_RenderingItem;
        }

        private void Listbox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            // Item height is set again on every row draw, scaled from 28 units for the current
            // DPI.
            this.listbox.ItemHeight = UIUtils.ScaleForCurrentDPI(28);

            var pathItem = (TaxiwayPathItem)item;
            if (pathItem != null)
            {
                this.stringBuilder.Clear();
                this.stringBuilder.Append(pathItem.Name);

                int margin = UIUtils.ScaleForCurrentDPI(4);

                bool needsHold = pathItem.Action == PathItemAction.Hold;

                // Square box inset by one margin at the row's left edge. For a 40-pixel row with a
                // margin of 4, this gives a 32×32 box at (X+4, Y+4).
                Rectangle checkRect = new Rectangle(bounds.X + margin, bounds.Y + margin, bounds.Height - (margin * 2), bounds.Height - (margin * 2));

                if (pathItem.Type == TaxiwayPathItemType.Hold || pathItem.Type == TaxiwayPathItemType.HoldApproved)
                {
                    // When the checkbox reports a change, needsHold carries the new state into the
                    // item's Action.
                    if (ImmediateRenderer.Checkbox(context, ref needsHold, checkRect))
                    {
                        pathItem.Action = needsHold ? PathItemAction.Hold : PathItemAction.Taxi;
                    }
                }

                if (pathItem.Action == PathItemAction.Hold)
                {
                    this.stringBuilder.Append(" (Hold)");
                }

                // Only the Hold type gets the Threshold tag, while HoldApproved shows the checkbox
                // without it.
                if (pathItem.Type == TaxiwayPathItemType.Hold)
                {
                    this.stringBuilder.AppendFormat(" [Threshold]");
                }

                int fontId = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Small);
                // The text starts one margin right of the checkbox area, even for rows where no
                // checkbox was drawn.
                context.DrawString(this.stringBuilder.ToString(), (float)(checkRect.Right + margin), (float)bounds.Y, (float)bounds.Width, (float)bounds.Height, fontId, foreground, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
            }
        }

        private void CancelButton_ButtonClicked(object sender, EventArgs e)
        {
            this.Visibility = false;
            Cancel(this, EventArgs.Empty);
        }

        private void SendButton_ButtonClicked(object sender, EventArgs e)
        {
            // Raised while the editor is still visible, whereas Cancel is raised only after
            // hiding.
            Send(this, EventArgs.Empty);
            this.Visibility = false;
        }

        internal void UpdateData()
        {
            // A fresh list is built on each call, so the list box source is replaced rather than
            // changed in place. A null TaxiwayPathItems yields an empty list.
            List<TaxiwayPathItem> pathItems = new List<TaxiwayPathItem>();
            if(TaxiwayPathItems != null)
                for (int i = 0; i < TaxiwayPathItems.Count; i++)
                {
                    TaxiwayPathItem item = TaxiwayPathItems[i];
                    if (item.Type != TaxiwayPathItemType.RunwayEdge)
                    {
                        pathItems.Add(item);
                    }
                }

            this.listbox.ItemsSource = pathItems;
        }
    }
}
