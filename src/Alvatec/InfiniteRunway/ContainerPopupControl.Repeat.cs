/*
 * Implements the shared part of a popup canvas that lays out child controls in a single
 * FlowLayoutControl and sizes itself to fit them. ControlsCount tracks how many controls have been
 * added, and the MaxBounds and ColumnsCount setters use it, or the column count, to recompute
 * IdealSize for both the popup and the layout. Folder buttons carry a slash-separated path.
 * Clicking one records its depth and shows that path, while the back button shows the current path
 * again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Point=Microsoft.Xna.Framework.Point;
using Rectangle=Microsoft.Xna.Framework.Rectangle;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.Framework;
using System.Text;
using Color=Microsoft.Xna.Framework.Color;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
	public partial class ContainerPopupControl:Canvas
	{
		/// <summary>
		/// Reused buffer for the header; the HeaderText setter copies into it instead of keeping
		/// the caller's builder.
		/// </summary>
		StringBuilder headerTextBuilder = new StringBuilder();

		Margin margin;
		FlowLayoutControl flowLayoutControl;
		string path;
		int depth;


		public StringBuilder HeaderText
		{
			set
			{
				headerTextBuilder.Clear();
				headerTextBuilder.Append(value);
			}
		}

		public int ControlsCount { get; private set; }
		List<FolderItem> items = new List<FolderItem>();
		public Rectangle MaxBounds
		{
			set
			{
				if (flowLayoutControl != null)
				{
					flowLayoutControl.DestinationBounds = value;

					// Width = right margin + controls × (control width + horizontal gap); with
					// margin 10, 3 controls and 60-unit controls and gaps, that is 10 + 3 × 120 =
					// 370. Height is one row plus the vertical gap.
					IdealSize = flowLayoutControl.IdealSize=new Vector2(margin.Right+ControlsCount*(flowLayoutControl.ControlSize.X+flowLayoutControl.HorizontalGap),margin.Bottom+flowLayoutControl.ControlSize.Y+flowLayoutControl.VerticalGap);
				}
			}
		}




		public int ColumnsCount
		{
			set
			{
				if (flowLayoutControl != null)
				{
					flowLayoutControl.Columns = value;
					// Same sizing as MaxBounds, but driven by the layout's column count instead of
					// the number of added controls.
					IdealSize = flowLayoutControl.IdealSize
					=new Vector2(margin.Right+flowLayoutControl.ColumnsCount*(flowLayoutControl.ControlSize.X+flowLayoutControl.HorizontalGap),margin.Bottom+flowLayoutControl.ControlSize.Y+flowLayoutControl.VerticalGap);
				}
			}
		}

		string currentPath;

		public ContainerPopupControl(Rectangle bounds, int controlWidth, int controlHeight,Margin margin)
		{
			this.margin = margin;
			Bounds = bounds;
			controller.Visibility = ElementVisibility.Collapsed;


			BackgroundColor = Color.Transparent;


			flowLayoutControl = new FlowLayoutControl(bounds, controlWidth, controlHeight) { Margin = new Margin(0, 0, 0, 0)};
			Children.Add(flowLayoutControl);

			controller.MakeVisible(flowLayoutControl);
			// The gap equals the control width, so each slot is twice as wide as its control.
			flowLayoutControl.HorizontalGap = controlWidth;
			HandleClickThrough = true;
		}

		public override void Render(RenderingContext context)
		{
			base.Render(context);
		}
		void BackgroundRect_Clicked(object sender, EventArgs e)
		{
			Visibility = false;
		}

		void AddControl(UIControl control)
		{
			flowLayoutControl.AddControl(control);
		}

		public void ClearControls()
		{
			// Resets the counter together with the layout so later appends start at index 0 again.
			ControlsCount = 0;
			flowLayoutControl.Clear();
		}

		public  void AddControl(UIControl control,string path){
			// Appends by inserting at the current count, which puts the control at the end.
			InsertControl (ControlsCount, control, path);
		}

		void folder_ButtonClick(object sender, EventArgs e)
		{
			// Depth is the number of slash-separated segments, for example "a/b/c" gives 3.
			depth= ((FolderButton)sender).Path.Split('/').Length;
			ShowPath (((FolderButton)sender).Path);
		}
		void back_ButtonClicked (object sender, EventArgs e)
		{
			ShowPath (currentPath);
		}

		public override void Update (float p){
			base.Update (p);
		}



		public class FolderButton:Button
		{
			string path;
			public  string Path
			{
				get
				{
					return path;
				}
				internal set
				{
					path = value;
				}
			}
			public override void Render (RenderingContext context)
			{
				base.Render (context);
				// Overlays black whose alpha grows to 0.25 as ImageAlpha falls below its maximum;
				// at half the maximum alpha the overlay alpha is 0.125.
				if (ImageAlpha < MaxImageAlpha)
					Skin.Current.WhitePixel.Draw(context.SpriteBatch,Bounds,new Color(0,0,0,(((MaxImageAlpha-(float)ImageAlpha)/MaxImageAlpha))*0.25F));
				// Draws only the last path segment, so "Maps/Europe" renders "Europe"; Math.Min
				// keeps the start index inside the string when the path ends with a slash.
				TextFontComponent.Draw(context.SpriteBatch, SkinStylableVariable.Active, Bounds, 7, new StringBuilder(path.Count(c => c == '/') > 0 ? path.Substring(Math.Min(path.Length-1,path.LastIndexOf('/')+1)):path), Color, VerticalAlignment, HorizontalAlignment);
			}
		}
		public class BackButton:Button
		{
			public override void Render(RenderingContext context)
			{
				base.Render(context);
			}
		}
		public class FolderItem
		{
			string path;
			public string Path
			{
				set
				{
					path = value;
				}
			}
			string name;
			public string Name
			{
				set
				{
					name = value;
				}
			}
			int depth;
			public int Depth
			{
				set
				{
					depth = value;
				}
			}
			UIControl control;
			public UIControl Control
			{
				get
				{
					return control;
				}
				internal set
				{
					control = value;
				}

			}
		}
	}
}
