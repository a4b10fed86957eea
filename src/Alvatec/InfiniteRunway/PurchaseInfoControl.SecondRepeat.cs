/*
 * Builds and presents a full-screen modal that tells the player how long an in-game purchase stays
 * valid, and reports the player's choice through a callback. Show stacks a dimmed backdrop, a
 * centred message and Cancel and OK buttons on a canvas, then hands the canvas to the menu
 * transition. Cancel and OK each dismiss the transition and then call the callback with false or
 * true. Tapping the backdrop dismisses without calling it. The message block is kept in a static
 * field, so each call replaces the block created by the previous one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway {
	public class PurchaseInfoControl {
		static TextBlock infoTextBlock;

		public PurchaseInfoControl () {
		    
		}
		
		public static void Show (string duration, Action<bool> completed)
		{
            // Returning early here means completed is never invoked, so callers cannot count on
            // getting an answer.
            if (MenuPage.HighlightedMenuPage != null)
            {
                return;
            }

            var canvas = new Canvas();
            canvas.Width = SharedGame.CoordinateSize.Width;
            canvas.Height = SharedGame.CoordinateSize.Height;

            var background = new UIControl();
            background.FillColor = Color.Black.WithOpacity (0.4f);
            background.Width = canvas.Width;
            background.Height = canvas.Height;
            // Dismissing through the backdrop skips completed entirely.
            background.Clicked += (a, b) => {
                MenuPage.Transition.Dismiss ();
			};
            canvas.Add(background);
            
			PurchaseInfoControl.infoTextBlock = new TextBlock ();
            SetTextBlockSizes (PurchaseInfoControl.infoTextBlock);
            PurchaseInfoControl.infoTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            PurchaseInfoControl.infoTextBlock.VerticalAlignment = VerticalAlignment.Center;                
            PurchaseInfoControl.infoTextBlock.Text = string.Format ("Your in-game purchase is valid for {0}.", duration);
            PurchaseInfoControl.infoTextBlock.Width = canvas.Width;
            PurchaseInfoControl.infoTextBlock.IsUpdateEnabled = false;
            // The hit test always reports a miss, so the message block never claims a tap.
            PurchaseInfoControl.infoTextBlock.ClickTest = (p) => {
				return false;
			};
            canvas.Add(PurchaseInfoControl.infoTextBlock, 0, -100);
            
			var cancelButton = new Button("Cancel");
            cancelButton.Padding = new Thickness(60, 0, 60, 0);
            cancelButton.IsUpdateEnabled = false;
            cancelButton.HorizontalAlignment = HorizontalAlignment.Center;
            cancelButton.VerticalAlignment = VerticalAlignment.Center;
            // VerticalOffset 20 here and 80 on the OK button place Cancel above OK, 60 units
            // apart.
            cancelButton.VerticalOffset = 20;            
            cancelButton.Clicked += (sender, e) => {
                MenuPage.Transition.Dismiss();
                completed(false);
            };
            canvas.Add(cancelButton);

			var okButton = new Button("OK");
            okButton.Padding = new Thickness(60, 0, 60, 0);
            okButton.IsUpdateEnabled = false;
            okButton.HorizontalAlignment = HorizontalAlignment.Center;
            okButton.VerticalAlignment = VerticalAlignment.Center;
            okButton.VerticalOffset = 80;
            okButton.Clicked += (sender, e) => {
                MenuPage.Transition.Dismiss();
                completed(true);
            };
            canvas.Add(okButton);
            
			MenuPage.Transition.Present(canvas);           
		}

        static void SetTextBlockSizes (TextBlock textBlock)
        {
			textBlock.TextSize = 36;
            textBlock.SetPadding (12, 16);
        }
    }
}
