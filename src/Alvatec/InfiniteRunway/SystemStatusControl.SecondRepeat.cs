/*
 * Builds the system status panel: a list with one row per service, and a detail panel for the row
 * whose button was clicked. Each row shows a label and a glyph button styled from its item's
 * status. A row button click goes from statusButton.Clicked to
 * SystemStatusControlItem.ButtonClicked and then to control_ButtonClicked, which styles the detail
 * panel from the row's Item and shows it. The constructor checks network availability once to
 * choose starting statuses and texts, builds the rows, then checks again and turns Warning items
 * to Unknown when offline. Both controls set a scissor rectangle before drawing their children.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.NetworkInformation;

using Alvatec.Framework;
using Alvatec.Framework.Content;
using Alvatec.Framework.Drawing;
using Alvatec.Framework.Graphics;

using Alvatec.Framework.Mapping;
using Alvatec.Framework.Threading;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// A status row with the label on the left and the glyph button on the right; button clicks are
    /// raised again with the row as sender so the panel can read its Item.
    /// </summary>
    public class SystemStatusControlItem : Grid {
        Button statusButton;
        public event EventHandler ButtonClicked;
        /// <summary>
        /// Glyph strings for the status button, one per status; SystemStatusControl reuses them for
        /// its detail button.
        /// </summary>
        public const string warning = "\uE842";
        public const string connecting = "\uE843";
        public const string ok = "\uE841";
        public const string error = "\uE840";
        public const string unknown = "\uE813";
        TextBlock textBlock;
        
        SystemStatusItem item;
        
        public SystemStatusControlItem ()
        {
            // Two columns: the text in the star column and the glyph button sized automatically.
            SetColumnDefinitions(Length.Star(1), Length.Auto());
            
            // Starts with empty text in the glyph provider's title font; Item's setter fills in
            // the glyph.
            statusButton = new Button ("", GlyphProvider.Default.FontTitle);
            statusButton.Clicked += statusButton_ButtonClicked;
            statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
			statusButton.Foreground = IRColors.TextBody1;
            statusButton.Radius = 8;

            statusButton.HorizontalAlignment = HorizontalAlignment.Right;
            statusButton.VerticalAlignment = VerticalAlignment.Center;
            Add(statusButton);

            statusButton.HasMargins = Window.LandscapeWidth;
            
            textBlock = new TextBlock ();
            textBlock.TextSize = 36;
            // Placeholder label, replaced by the item's text when Item is set.
            textBlock.Text = "CHECKING CONNECTIVITY";
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            Add(textBlock);
        }
        
        void statusButton_ButtonClicked (object sender, EventArgs e) {
            // The row, not the inner button, is passed as sender, along with the original event
            // args.
            if (ButtonClicked != null) {
                ButtonClicked(this, e);
            }
		}
		        
        public override void Render (Alvatec.Framework.RenderingContext context)
        {
            // The clip uses the row's screen position and height but the parent's width.
            var screenBounds = new Rectangle (
                ScreenBounds.X,
                ScreenBounds.Y,
                Parent.Width,
                ScreenBounds.Height);
            context.SetScissorRectangle (screenBounds);
            base.Render (context);
        }

        /// <summary>
        /// The getter returns the same object the panel keeps in its list, so status changes made
        /// there are seen by later reads.
        /// </summary>
        public SystemStatusItem Item
        {
            get {
                return item;
            }
            set {
                item = value;
                // item is dereferenced without a check, so assigning null throws.
                Dev.Assert (statusButton != null,
                            "We are left with missed assignments in the SciptXamlCompileTask.");
                // Statuses not listed here keep the button's previous glyph and colours.
                // Ineligible shares the error style.
                switch (item.Status) {
                    // Unknown is the only status with a grey fill and 24-unit margins; the others
                    // keep a transparent fill and 12-unit margins and differ only in glyph and
                    // colour.
                    case SystemStatus.Unknown:
                        statusButton.Text = unknown;
                        statusButton.Foreground = IRColors.TextBody2;
                        statusButton.BackgroundColor = IRColors.Grey;
                        statusButton.SetMargin(24, 24);
                        break;
                    case SystemStatus.Ok:
                        statusButton.Text = ok;
                        statusButton.Foreground = IRColors.Success;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(12, 12);
            			break;
                    case SystemStatus.Connecting:
                        statusButton.Text = connecting;
                        statusButton.Foreground = IRColors.Warning;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(12, 12);
                        break;
                    case SystemStatus.Warning:
                        statusButton.Text = warning;
                        statusButton.Foreground = IRColors.Warning;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(12, 12);
                        break;
                    case SystemStatus.Ineligible:
                    case SystemStatus.Error:
                        statusButton.Text = error;
                        statusButton.Foreground = IRColors.Error;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(12, 12);
                        break;
                }
                // Labels are shown in upper case.
                textBlock.Text = item.Text.ToUpperInvariant();
            }
        }

    }

    /// <summary>
    /// The status panel: a padded list of status rows above a rule and a logo, plus a detail panel
    /// hidden by zero opacity.
    /// </summary>
    public class SystemStatusControl : Grid {
        ControlsListBox listControl;
        Grid infoGrid;
		TextBlock infoTextBlock;
        Button statusButton;
		UIControl backgroundRectangle;
        SystemStatusItem selectedItem;
        TextBlock itemDescriptionTextBlock;
        Grid listGrid;
        
        public SystemStatusControl () {
            // Backdrop filled with the overlay colour; its click handler hides the detail panel.
            backgroundRectangle = new UIControl()
            {
                FillColor = IRColors.ControlOverlayPrimary,
            };
			backgroundRectangle.Clicked += backgroundRectangle_Clicked;
            
            listGrid = new Grid ();
			listGrid.BackgroundColor = IRColors.ControlBackgroundTransparent;
            // Rows: an auto-sized header, a star-sized list and an auto-sized footer; Add takes
            // the column and then the row.
            listGrid.SetRowDefinitions(Length.Auto(), Length.Star(1), Length.Auto());
            listGrid.SetPadding(36);
            Add(listGrid);

            listControl = new ControlsListBox(0, 0, false, true, false);
            listGrid.Add(listControl, 0, 1);

            var logo = ImageControls.CreateImage(GraphicsFile.Logo, 169, 76);
            logo.HorizontalAlignment = HorizontalAlignment.Center;
            // The rule and the logo share footer row 2 and are drawn over each other, with the
            // logo centred.
            listGrid.Add(CustomControls.ShortHorizontalRule(), 0 , 2);
            listGrid.Add(logo, 0 ,2);

            infoGrid = new Grid ();
            infoGrid.SetMargin(16, new Thickness(36, 36));
			infoGrid.BackgroundColor = IRColors.ControlBackgroundTransparent;
            // Hidden through opacity only; control_ButtonClicked sets it to 1 and a backdrop click
            // sets it back to 0.
            infoGrid.Opacity = 0;
            infoGrid.SetColumnDefinitions(Length.Star(1));
            
            // Built without text; it is styled again on each row click.
            statusButton = new Button();
            statusButton.SetPadding(6);
            statusButton.HorizontalAlignment = HorizontalAlignment.Right;
            statusButton.VerticalAlignment = VerticalAlignment.Center;

            // The first row is sized from the button height before it has any text, plus 24.
            infoGrid.SetRowDefinitions(Length.Fixed(statusButton.Height + 24), Length.Auto(), Length.Auto());
			infoGrid.Add(statusButton, 0, 0);
            
            infoTextBlock = new TextBlock();
            infoTextBlock.Opacity = 1;
			infoTextBlock.Text = "Item Detail";
            infoTextBlock.TextSize = 32;
			infoTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
			infoTextBlock.SetPadding(0, 24);


            itemDescriptionTextBlock = new TextBlock();
            itemDescriptionTextBlock.TextSize = 28;
			itemDescriptionTextBlock.Text = "Description ";
			itemDescriptionTextBlock.VerticalAlignment = VerticalAlignment.Top;
			itemDescriptionTextBlock.SetPadding(0, 0);
            infoGrid.Add(infoTextBlock, 0, 1);
            infoGrid.Add(itemDescriptionTextBlock, 0, 2);
            Add(infoGrid);
            
            var list = new List <SystemStatusItem > ();
            // The network check happens once, so all status items are set from the same offline
            // value.
            var isOffline = !NetworkInterface.GetIsNetworkAvailable();
			// Online, Connectivity starts as Connecting, Multiplayer as Error and the other
			// services as Warning; offline, all of them start as Unknown.
			list.Add(
				new SystemStatusItem("Connectivity",
					isOffline ? SystemStatus.Unknown : SystemStatus.Connecting,
					isOffline ? "You are OFFLINE" : "Checking Connectivity")
				);
			list.Add (new SystemStatusItem ("Cloud Saving", isOffline ? SystemStatus.Unknown : SystemStatus.Warning, isOffline ? "Checking Connectivity" : "Cloud Saving  " ));
			list.Add (new SystemStatusItem ("Cloud Loading", isOffline ? SystemStatus.Unknown : SystemStatus.Warning, isOffline ? "Checking Connectivity" : "Cloud Loading  " ));
			list.Add (new SystemStatusItem ("Live View Map", isOffline ? SystemStatus.Unknown : SystemStatus.Warning, isOffline ? "Checking Connectivity" : "Live Data  " ));
			list.Add (new SystemStatusItem ("Weather Service", isOffline ? SystemStatus.Unknown : SystemStatus.Warning, isOffline ? "Checking Connectivity" : "Weather Service  " ));
            list.Add(new SystemStatusItem("Multiplayer", isOffline ? SystemStatus.Unknown : SystemStatus.Error, isOffline ? "Checking Connectivity" : "Multiplayer  "));
            // These items use check: false and stay Unknown.
            list.Add (new SystemStatusItem ("RenleLix Connect", SystemStatus.Unknown, check: false));
            list.Add (new SystemStatusItem ("RenleLix Multiplayer", SystemStatus.Unknown, check: false));
			list.Add(new SystemStatusItem("Pro", SystemStatus.Unknown, check: false));
            list.Add(new SystemStatusItem("XBOX", SystemStatus.Unknown, check: false));


            // Item is assigned before the click handler is attached, and rows are added in list
            // order.
            foreach (var item in list) {
                var control = new SystemStatusControlItem();
                control.Item = item;
                control.ButtonClicked += control_ButtonClicked;
                listControl.Add (control);
            }
			// Connectivity is checked again after the controls are built. The status changes
			// happen after Item was assigned, so the rows drawn already are not restyled.
			isOffline = !NetworkInterface.GetIsNetworkAvailable();
			foreach (var item in list)
			{
				// Only Warning items change: going offline between the two checks turns Cloud
				// Saving from Warning to Unknown, while Connectivity stays Connecting and
				// Multiplayer stays Error. Rows share these objects, so a later click shows the
				// new status in the detail panel.
				if (isOffline && item.Status == SystemStatus.Warning)
					item.Status = SystemStatus.Unknown;
			}
			return;
		}

        void backgroundRectangle_Clicked (object sender, EventArgs e)
        {
            // Clicking the background hides the detail panel.
            infoGrid.Opacity = 0;
            // Makes the nearest Control ancestor of the list selectable again.
            listControl.FindAncestor<Control>().IsSelectable = true;
        }

        void control_ButtonClicked (object sender, EventArgs e)
        {
            // Senders other than status rows are ignored.
            var control = sender as SystemStatusControlItem;
            if (control != null) {
                selectedItem = control.Item;
                // The detail button uses 6-unit margins; the list rows use 12.
                switch (selectedItem.Status) {
                    // Unknown is styled as in the row, 24-unit margins included.
                    case SystemStatus.Unknown:
                        statusButton.Text = SystemStatusControlItem.unknown;
                        statusButton.Foreground = IRColors.TextBody2;
                        statusButton.BackgroundColor = IRColors.Grey;
                        statusButton.SetMargin(24, 24);
                        break;
                    case SystemStatus.Ok:
                        statusButton.Text = SystemStatusControlItem.ok;
                        statusButton.Foreground = IRColors.Success;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(6, 6);
                        break;
                    case SystemStatus.Connecting:
                        statusButton.Text = SystemStatusControlItem.connecting;
                        statusButton.Foreground = IRColors.Warning;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(6, 6);
                        break;
                    case SystemStatus.Warning:
                        statusButton.Text = SystemStatusControlItem.warning;
                        statusButton.Foreground = IRColors.Warning;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(6, 6);
                        break;
                    case SystemStatus.Ineligible:
                    case SystemStatus.Error:
                        statusButton.Text = SystemStatusControlItem.error;
                        statusButton.Foreground = IRColors.Error;
                        statusButton.BackgroundColor = IRColors.ControlBackgroundTransparent;
                        statusButton.SetMargin(6, 6);
                        break;
                }
                // The title is prefixed and upper-cased; the message is shown unchanged.
                infoTextBlock.Text = "ITEM DETAIL - " + selectedItem.Text.ToUpperInvariant();
                itemDescriptionTextBlock.Text = selectedItem.Message;
                // The panel stays shown until a backdrop click; clicking another row restyles it
                // in place.
                infoGrid.Opacity = 1;
            }
        }
        
        public override void Render (Alvatec.Framework.RenderingContext context) {
			// The backdrop is sized to the parent every frame, so it follows resizes.
			backgroundRectangle.Bounds = new Rectangle(0, 0, Parent.Width, Parent.Height);
            // Clips to this control's own screen bounds, unlike the rows, which use their parent's
            // width.
            context.SetScissorRectangle (ScreenBounds);
			base.Render (context);
        }
    }

}
