/*
 * A button that, when clicked, builds a "System Status" modal dialog listing the service status
 * controls, or a "(No services)" line if there are none, plus a Close button. The dialog's height
 * grows by 30 pixels per listed service.
 */
using System;

using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	public class LiveButton : Button
	{
		public Boolean OverrideOpacity;
		private ModalDialog systemsStatusControl;

    	public LiveButton()
    	{
    		ButtonClicked += LiveButton_ButtonClicked;
    	}

    	public override void Dispose()
    	{
    		base.Dispose();
    		// The dialog exists only after the first click, so it may still be null here.
    		systemsStatusControl?.Dispose();
    	}

    	private void LiveButton_ButtonClicked(object sender, EventArgs e)
    	{
			systemsStatusControl = new ModalDialog("System Status") { PreventAllInput = false };
            systemsStatusControl.VerticalAlignment = VerticalAlignment.Bottom;
            // The height allows two rows beyond the services. With 3 services it is (3 + 2) × 30 =
            // 150 pixels, and with none it is 60.
            systemsStatusControl.Bounds =
                new Rectangle(10, 0, 300,
                    (Services.ATCServiceData.SystemStatusServices.Count + 2) * 30);

            if (InfiniteRunwayUI.Instance.Services.ATCServiceData.SystemStatusServices.Count == 0)
                systemsStatusControl.AddContent(new TextBlock { MinimumHeight = 30, Foreground = Colors.White, Text = "(No services)", TextAlignment = TextAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextSize = 14 });
            else
                foreach (var status in Services.ATCServiceData.SystemStatusServices)
                {
                    // The status controls themselves are resized and added, not copies of them.
                    status.MinimumHeight = 30;
                    status.Margin = new Rectangle(4, 0, 4, 0);
                    systemsStatusControl.AddContent(status);
                }
            systemsStatusControl.AddButton("Close", systemsStatusControl.Close);
		}

    	public override void Update(float dt)
    	{
    		base.Update(dt);
		}

		public override void Render(RenderingContext context)
		{
			base.Render(context);
		}
	}
}
