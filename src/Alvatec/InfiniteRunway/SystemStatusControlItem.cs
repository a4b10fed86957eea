/*
 * Shows live system status in two grids built from XML layouts. SystemStatusControl lists one
 * SystemStatusControlItem for each SystemStatusService item that is not Unknown when the control
 * is built, and each row repaints its name and coloured status glyph from its item on every
 * Render. Tapping a row's button sends the item to the parent, which swaps the list for a detail
 * panel on that item; tapping the background rectangle swaps back. The set of rows is fixed at
 * construction, but glyphs and text follow later changes to the same item objects.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
	public class SystemStatusControlItem : Grid
	{
        private Button statusButton;
        /// <summary>
        /// Icon-font glyphs for each status, also used by SystemStatusControl.
        /// </summary>
        public const string warning = "\uE842";
        public const string connecting = "\uE843";
        public const string ok = "\uE841";
        public const string error = "\uE840";
        public const string unknown = "\uE813";
        private TextBlock textBlock;
        public event EventHandler ButtonClicked = delegate { };

        public SystemStatusControlItem()
		{
            // DPI scaling applies only while the layout loads; if Load throws, the global setting
            // stays on Dpi.
            UIUtils.ScalingType = ScalingType.Dpi;
            var c = XamlLoader.Load("UI/Pages/SystemsStatusControlItem.xml");
			UIUtils.ScalingType = ScalingType.Resolution;
			// Only the first child of the loaded root is attached.
			AddChild(0, 0, c.Children.First());
			
			textBlock = c.FindControl("nameTextBlock") as TextBlock;
			textBlock.Text = "Live API";
			
            statusButton = c.FindControl("statusButton") as Button;
			statusButton.ShowBackground = false;
			statusButton.ShowOutline = false;
			statusButton.Text = "\uF06A";
            statusButton.FontFamily = "RenleLix";
			statusButton.ButtonClicked += new EventHandler(statusButton_ButtonClicked);
        }

        void statusButton_ButtonClicked(object sender, EventArgs e)
        {
            // Sends the item, not this control, as the sender; SystemStatusControl casts it back.
            ButtonClicked(Item, EventArgs.Empty);
        }
		
        public override void Render(RenderingContext context)
        {
			textBlock.Text = Item.Name;
			// Warning and Connecting share amber and Error is red; a status that matches no branch
			// keeps the previous glyph.
			if (Item.Status == SystemStatus.OK)
			{
				statusButton.Text = ok;
				statusButton.ForegroundColor = Color.LightGreen;
			}
			else if (Item.Status == SystemStatus.Warning)
			{
				statusButton.Text = warning;
				statusButton.ForegroundColor = new Color(247, 189, 64);
			}
			else if (Item.Status == SystemStatus.Connecting)
			{
				statusButton.Text = connecting;
				statusButton.ForegroundColor = new Color(247, 189, 64);
			}
			else if (Item.Status == SystemStatus.Error)
			{
				statusButton.Text = error;
				statusButton.ForegroundColor = new Color(247, 85, 64);
			}
			else if (Item.Status == SystemStatus.Unknown)
			{
				statusButton.Text = unknown;
				statusButton.ForegroundColor = Color.LightGray;
			}

			base.Render(context);
        }

        /// <summary>
        /// Must be set before the first Render, which reads its Name and Status.
        /// </summary>
        public SystemStatusItem Item { get; set; }
    }

	public class SystemStatusControl : Grid
	{

        ControlsListBox listControl;
        Grid infoGrid;
        TextBlock infoTextBlock;
        Button statusButton;
        UIControl backgroundRectangle;

        SystemStatusItem selectedItem;
        TextBlock itemDescriptionTextBlock;
        Grid listGrid;
        public SystemStatusControl()
		{
            UIUtils.ScalingType = ScalingType.Dpi;
            var c = XamlLoader.Load("UI/Pages/SystemsStatusControl.xml");
			UIUtils.ScalingType = ScalingType.Resolution;
			AddChild(0, 0, c.Children.First());
			
			listControl = c.FindControl("controlsList") as ControlsListBox;
			// Each row is 45 DPI-scaled units high.
			listControl.ItemHeight = UIUtils.ScaleForCurrentDPI(45);
			
			listGrid = c.FindControl("listGrid") as Grid;
			infoGrid = c.FindControl("infoGrid") as Grid;
			// Starts in list view; the detail panel appears only after a row's button is tapped.
			infoGrid.Visibility = false;

			infoTextBlock = c.FindControl("infoTextBlock") as TextBlock;
			infoTextBlock.TextAlignment = HorizontalAlignment.Middle;
			infoTextBlock.VerticalTextAlignment = VerticalAlignment.Middle;
			infoTextBlock.TextWrapping = TextWrapping.Wrap;
			
			statusButton = c.FindControl("statusButton") as Button;
			statusButton.ShowBackground = false;
			statusButton.ShowOutline = false;
			statusButton.Text = "\uF06A";
            statusButton.FontFamily = "RenleLix";

			itemDescriptionTextBlock = c.FindControl("itemDescriptionTextBlock") as TextBlock;
			itemDescriptionTextBlock.Text = "Unknown";

			backgroundRectangle = c.FindControl("backgroundRectangle");
			backgroundRectangle.Clicked += new EventHandler(backgroundRectangle_Clicked);
			
			//controls
			foreach (var k in SystemStatusService.Instance.Items)
			{
				// Skipped items get no row, even if their status changes later.
				if(k.Value.Status != SystemStatus.Unknown)
				{
                    var ctrl = new SystemStatusControlItem { Item = k.Value };
                    ctrl.ButtonClicked += new EventHandler(control_ButtonClicked);
					listControl.AddControl(ctrl);
				}
			}
        }

        void backgroundRectangle_Clicked(object sender, EventArgs e)
        {
			infoGrid.Visibility = false;
			// selectedItem is kept, so the panel still holds the last item.
			listGrid.Visibility = true;
		}

        void control_ButtonClicked(object sender, EventArgs e)
        {
			// A sender that is not a SystemStatusItem leaves selectedItem null, and the panel then
			// shows No Info.
			selectedItem = sender as SystemStatusItem;
			infoGrid.Visibility = true;
			listGrid.Visibility = false;
        }
		
		public override void Render(RenderingContext context)
        {
			if (selectedItem != null)
			{
				// The button styling is reapplied every frame before the glyph and colour are set.
				statusButton.ShowBackground = false;
				statusButton.ShowOutline = false;
				statusButton.Text = "\uF06A";
                statusButton.FontFamily = "RenleLix";

                // Null or empty details fall back to a fixed message.
                if (!string.IsNullOrEmpty(selectedItem.Details))
				{
					infoTextBlock.Text = selectedItem.Details;
				}
				else
				{
					infoTextBlock.Text = "No Additional Information";
				}
				itemDescriptionTextBlock.Text = selectedItem.Name;
				
				if (selectedItem.Status == SystemStatus.OK)
				{
					statusButton.Text = SystemStatusControlItem.ok;
					statusButton.ForegroundColor = Color.LightGreen;
				}
				else if (selectedItem.Status == SystemStatus.Connecting)
				{
					statusButton.Text = SystemStatusControlItem.connecting;
					statusButton.ForegroundColor = new Color(247, 189, 64);
				}
				else if (selectedItem.Status == SystemStatus.Warning)
				{
					statusButton.Text = SystemStatusControlItem.warning;
					statusButton.ForegroundColor = new Color(247, 189, 64);
				}
				else if (selectedItem.Status == SystemStatus.Error)
				{
					statusButton.Text = SystemStatusControlItem.error;
					statusButton.ForegroundColor = new Color(247, 85, 64);
				}
				else if (selectedItem.Status == SystemStatus.Unknown)
				{
					statusButton.Text = SystemStatusControlItem.unknown;
					statusButton.ForegroundColor = Color.LightGray;
				}
			}
			else
			{
				// Before any row is tapped, the panel shows the unknown glyph.
				statusButton.Text = SystemStatusControlItem.unknown;
				statusButton.ForegroundColor = Color.LightGray;
				infoTextBlock.Text = "No Info";
			}
			base.Render(context);
		}
	}
}
