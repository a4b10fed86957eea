using System;
using Alvatec.InfiniteRunway.Resources;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Long form message box with history
	/// </summary>
	public class LongMessageBox
	{
		/// <summary>
		/// Static, so it holds the text block of the most recently shown box only.
		/// </summary>
		private static TextBlock infoTextBlock = null;
		/// <summary>
		/// Show the specified message box, title, completed, leftButton and rightButton.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="title">Title.</param>
		/// <param name="completed">Completed.</param>
		/// <param name="leftButton">Left button.</param>
		/// <param name="rightButton">Right button.</param>
		public static void Show(
			string message,
			string title,
			Action<bool> completed,
			string leftButton = "Cancel",
			string rightButton = "Continue"
		)
		{
			// Scaling is switched to Dpi while the XAML loads so its controls are sized by DPI. It
			// is set to Resolution (not the earlier value) before the canvas is added.
			UIUtils.ScalingType = ScalingType.Dpi;
			//Open the message box from xaml
			var canvas = XamlLoader.Load("UI/Pages/LongMessageBox.xaml");

			//Support XAML localization
			if (leftButton == "Cancel")
			{
				// Only the untouched default literals are swapped for localized strings. Text a
				// caller passes in is shown as given.
				leftButton = AppResources.Global_Cancel;
			}

			if (rightButton == "Continue")
			{
				rightButton = AppResources.Global_Continue;
			}

			canvas.ShowBackground = true;
			canvas.BackgroundColor = (Theme.DarkBlueColor * 0.8f);

			//Declare the OK button
			var okButton = canvas.FindControl("okButton") as Button;

			//Listen for a click on OK button
			okButton.ButtonClicked += (a, b) =>
{
				//Remove the message box
				WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(canvas);
				// Every button tears the dialog down (remove, drop modal, dispose) before calling
				// completed, so the callback may open another dialog.
				WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
				canvas.Dispose();

				completed(true);
			};

			okButton.BackgroundColor = Theme.OrangeColor;
			okButton.ShowOutline = false;
			okButton.Text = rightButton;

			var largeOkButton = canvas.FindControl("largeOKButton") as Button;

			//Listen for a click on OK button
			largeOkButton.ButtonClicked += (a, b) =>
{
				//Remove the message box
				WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(canvas);
				WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
				canvas.Dispose();

				completed(true);
			};

			largeOkButton.BackgroundColor = Theme.OrangeColor;
			largeOkButton.ShowOutline = false;
			largeOkButton.Text = rightButton;

			//Declare the Cancel button
			var cancelButton = canvas.FindControl("cancelButton") as Button;
			cancelButton.ShowOutline = false;

			//Listen for a click on Cancel button
			cancelButton.ButtonClicked += (a, b) =>
{
				//Remove the message box
				WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(canvas);
				WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
				canvas.Dispose();

				completed(false);
			};

			cancelButton.BackgroundColor = Theme.SecondaryButtonColor;


			cancelButton.Text = leftButton;

			// A null or empty left label leaves the large OK button as the only choice. Otherwise
			// the large button is hidden and the Cancel/OK pair is shown.
			if (String.IsNullOrEmpty(leftButton))
			{
				cancelButton.Visibility = false;
				okButton.Visibility = false;
			}
			else
			{
				largeOkButton.Visibility = false;
			}

			//Display the message
			var titleBox = canvas.FindControl("title") as TextBlock;
			titleBox.Text = title;

			infoTextBlock = canvas.FindControl("infoTextBlock") as TextBlock;
			infoTextBlock.VerticalTextAlignment = VerticalAlignment.Top;
			infoTextBlock.FontSize = Theme.TextSizes.Normal;
			infoTextBlock.TextWrapping = TextWrapping.Wrap;
			infoTextBlock.FitToContent = true;
			infoTextBlock.TextWrapping = TextWrapping.Wrap;

			// Sizing is deferred by 250 ms so the parent has bounds to copy. The text is set after
			// the resize so it wraps to the new width.
			Dispatcher.BeginInvoke(() =>
			{
				//Calculate necessary space for desired size
				SetTextBlockSizes(infoTextBlock);

				//set the message
				infoTextBlock.Text = message;
			}
			, 250);


			//Set modal
			UIUtils.ScalingType = ScalingType.Resolution;
			WindowContainer.Instance.CurrentPage.UIManager.AddChild(canvas);
			WindowContainer.Instance.CurrentPage.UIManager.SetModal(canvas);
		}

		/// <summary>
		/// Sets the size of the text block.
		/// </summary>
		/// <param name="textBlock">Text block.</param>
		private static void SetTextBlockSizes(TextBlock textBlock)
		{
			//Keep original height
			var newBounds = textBlock.Bounds;


			//Set the width
			if(textBlock.Parent != null)
				newBounds.Width = textBlock.Parent.TransformedBounds.Width;

			//Set the new bounds
			textBlock.Bounds = newBounds;
		}
	}
}
