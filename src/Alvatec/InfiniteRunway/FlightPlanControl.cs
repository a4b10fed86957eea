/*
 * Shows the current flight plan as a data grid of waypoints next to a column of buttons for moving
 * the selection, setting a waypoint's altitude and importing or exporting plan files. The grid
 * rows are kept in step with FlightPlanManager.Current.FlightPlan through FillFlightPlan, which
 * runs at construction and on every FlightPlanChanged event. Import uses the platform file picker
 * and StorageManager. Export writes the stored plan to a temporary file and presents the system
 * share sheet.
 */
using System;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using UIKit;
using CoreGraphics;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Color = Microsoft.Xna.Framework.Color;
using System.IO;
using Foundation;
using CoreText;
using IOPath = System.IO.Path;
using Xamarin.Essentials;

namespace Alvatec.InfiniteRunway
{
	public class FlightPlanControl:Grid
	{
		DataGrid flightPlanDataGrid;
		bool lockLongPress = false;
		Alvatec.InfiniteRunway.UI.ContextMenuEx fileButtonContext;
		Button setAltitudeButton, fileButton, moveUpButton,moveDownButton;
		StringBuilder stringBuilder = new StringBuilder();


		public FlightPlanControl()
		{
#region Control Buttons
			moveUpButton = new Button("arrow_collapse_up");
			moveUpButton.ButtonClicked += MoveUpButton_ButtonClicked;
			moveUpButton.LongPress += MoveUpButton_LongPress;

			moveUpButton.HorizontalAlignment = HorizontalAlignment.Stretch;
			moveUpButton.VerticalAlignment = VerticalAlignment.Stretch;
			moveUpButton.Margin = new Margin(0,0,0,2);

			moveDownButton = new Button("arrow_collapse_down");
			moveDownButton.ButtonClicked += MoveDownButton_ButtonClicked;
			moveDownButton.LongPress += MoveDownButton_LongPress;

			moveDownButton.Margin = new Margin(0,0,0,2);
			moveDownButton.HorizontalAlignment = HorizontalAlignment.Stretch;
			moveDownButton.VerticalAlignment = VerticalAlignment.Stretch;

			setAltitudeButton = new Button("Set_Altitude");
			setAltitudeButton.ButtonClicked += SetAltitudeButton_ButtonClicked;

			setAltitudeButton.Margin = new Margin(0,0,0,2);
			setAltitudeButton.HorizontalAlignment = HorizontalAlignment.Stretch;
			setAltitudeButton.VerticalAlignment = VerticalAlignment.Stretch;

			fileButton = new Button("File_btn");
			fileButton.HorizontalAlignment = HorizontalAlignment.Stretch;
			fileButton.VerticalAlignment = VerticalAlignment.Stretch;
			fileButtonContext = new UI.ContextMenuEx();

			fileButtonContext.ItemClicked += FileButtonContext_ItemClicked;
			// The item labels double as the keys matched in FileButtonContext_ItemClicked, so
			// renaming one here requires the same change there.
			fileButtonContext.AddItem("Import From PC");
			fileButtonContext.AddItem("Export To PC");

			fileButtonContext.MediaButtonContent="file";


			var buttonsGrid = new Grid();
			buttonsGrid.AddColumnDefinition(new ColumnDefinition(40));
			buttonsGrid.AddColumnDefinition();
			buttonsGrid.AddColumnDefinition(new ColumnDefinition(40));

			buttonsGrid.HorizontalAlignment = HorizontalAlignment.Stretch;

			buttonsGrid.Children.Add(fileButton);
			buttonsGrid.Children.Add(fileButtonContext);


			var buttonsStackPanel = new StackPanel();
			buttonsStackPanel.StackOrientation = StackOrientation.Vertical;
			buttonsStackPanel.VerticalAlignment = VerticalAlignment.Bottom;
			buttonsStackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
			buttonsStackPanel.Margin = new Margin(0,0,0,5);
			buttonsStackPanel.Children.Add(moveUpButton);
			buttonsStackPanel.Children.Add(moveDownButton);
			buttonsStackPanel.Children.Add(setAltitudeButton);

			buttonsStackPanel.Children.Add(buttonsGrid);


#endregion


			flightPlanDataGrid = new DataGrid();

			flightPlanDataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
			flightPlanDataGrid.VerticalAlignment = VerticalAlignment.Stretch;
			flightPlanDataGrid.CellBackgroundColor =TintColor;
			flightPlanDataGrid.RowBackgroundColor = new Color(220,220,220);
			flightPlanDataGrid.HighlightRowColor = new Color(150,150,150);
			flightPlanDataGrid.CellRendering += flightPlanDataGrid_CellRendering;

			// Rows are filled before subscribing, so the grid already matches the plan when the
			// first change event arrives.
			FillFlightPlan();
			FlightPlanManager.Current.FlightPlanChanged += FlightPlan_FlightPlanChanged;
			AddColumnDefinition(new ColumnDefinition());
			AddColumnDefinition(new ColumnDefinition(buttonsStackPanel.Width));
			Children.Add(flightPlanDataGrid);
			Children.Add(buttonsStackPanel);
		}

		void FileButtonContext_ItemClicked(object sender, EventArgs e)
		{
			// The context menu passes the clicked item's label as the sender.
			var label=(string)sender;
			switch (label) {
				case "Import From PC":{
						HandleImport();
						break;
					}
				case "Export To PC":{
						HandleExport();

						break;
					}

			}

		}



		void HandleExport()
		{
			// A globally unique name with the .fpl extension avoids clashing with earlier exports
			// in the same temporary folder.
			string fileName = NSProcessInfo.ProcessInfo.GloballyUniqueString + ".fpl";
			string tempFile = IOPath.Combine (IOPath.GetTempPath(),"InfiniteRunway", fileName);

			var info = new FileInfo (tempFile);
			// The InfiniteRunway subfolder is created on first export, before the file is written.
			if (!info.Directory.Exists)
				info.Directory.Create ();
			File.WriteAllText(tempFile,StorageManager.LoadFlightPlan());
			var items = new string[] {tempFile};
			// The share sheet receives the file as a file URL and is presented from the key
			// window's root view controller.
			var act = new UIActivityViewController(items.Select(x=>NSUrl.FromFilename(x)).ToArray(),null);
			var viewController = UIApplication.SharedApplication.KeyWindow.RootViewController;

			Skin.Current.RecursiveStrokeAndOpacity (act.View, TouchManager.Current.LastActiveControl);
			viewController.PresentViewController (act, true, null);

		}

		async void HandleImport(){
			var result = await FilePicker.PickAsync(new PickOptions
				{
					PickerTitle = "Import Flight Plan",
					FileTypes = Alvatec.InfiniteRunway.FilePickerOptions.Flightplans
				});
			// A null result means the picker was dismissed and nothing happens.
			if (result != null) {

				// Accepts .fpl or .pln regardless of case, for example "Route.FPL".
				if (result.FileName.EndsWith(".fpl", StringComparison.OrdinalIgnoreCase) ||
					result.FileName.EndsWith(".pln", StringComparison.OrdinalIgnoreCase)
				) {
						if (StorageManager.TryLoadFlightPlan(result.FullPath)) {
							// After a successful load, clicks the main-page tab so the view
							// switches there.
							TabPageControl.TabButtons[UIUtilities.MainPage].ButtonClick(this, EventArgs.Empty);

						} else {
							using(var alert = new UIAlertView ("Import Error", "Error parsing fpl file", null, "OK", null))
								alert.Show ();	
						}

					} 
				else {
					using(var alert = new UIAlertView ("Import Error", "Please select an .fpl file", null, "OK", null))
						alert.Show ();
				} 
			}
				
		}

		public void ShareFileInternal()
		{

		}


		void SetWaypointAltitude(Waypoint wpt, string text)
		{
			stringBuilder.Clear();
			int altitude = 0;
			// Keeps only digits, so "12,500 ft" becomes 12500; text with no digits gives 0.
			foreach(char c in text)
			{
				if(!char.IsDigit(c))continue;
				altitude = altitude*10+(int)char.GetNumericValue(c);
				// A value above 99999, for example "100000", plays an error sound and leaves the
				// waypoint unchanged.
				if (altitude > 99999)
				{
					MediaHelper.PlayMedia("error_generic");
					return;
				}
			}
			wpt.Altitude = altitude;
			// The grid is refilled and the row of the edited waypoint selected again by its index
			// in the plan.
			FillFlightPlan();


			flightPlanDataGrid.Selected = FlightPlanManager.Current.FlightPlan.Waypoints.IndexOf(wpt);

		}
		void SetAltitudeButton_ButtonClicked(object sender, EventArgs e)
		{
			// Clears a selection index that no longer fits the plan before reading the selected
			// waypoint.
			if (flightPlanDataGrid.Selected>=FlightPlanManager.Current.FlightPlan.Waypoints.Count)flightPlanDataGrid.Selected = -1;
			var wpt = FlightPlanManager.Current.Selected;
			if (wpt == null)return;

			var alertView = new UIAlertView("Set Altitude for "+wpt.Name,"Enter a whole number of feet, then press 'Set'",null,"Set",new[]{"Cancel"});
			alertView.AlertViewStyle=UIAlertViewStyle.PlainTextInput;
			var	textBox = alertView.GetTextField(0);
			textBox.KeyboardType=UIKeyboardType.NumberPad;
			textBox.Placeholder="Altitude";

			// Index 0 is the "Set" button; the waypoint is the one captured when the alert opened.
			// The alert is disposed after any button.
			EventHandler<UIButtonEventArgs> buttonClicked = (object s, UIButtonEventArgs buttonArgs) => {
				if(buttonArgs.ButtonIndex==0)
					SetWaypointAltitude(wpt, alertView.GetTextField(0).Text);

				alertView.Dispose();
			};
			Skin.Current.RecursiveStrokeAndOpacity (alertView, TouchManager.Current.LastActiveControl);
			alertView.Clicked+=buttonClicked;
			alertView.Show();


		}

		void MoveDownButton_ButtonClicked(object sender, EventArgs e)
		{
			// Selection index + 1 clamped to the range 0 to count − 1: no selection (−1) goes to
			// row 0, the last row stays put, and an empty plan gives −1.
			var newIndex = Math.Min(FlightPlanManager.Current.FlightPlan.Waypoints.Count-1,Math.Max(flightPlanDataGrid.Selected + 1,0));

			flightPlanDataGrid.Selected = newIndex;
		}

		void MoveUpButton_ButtonClicked(object sender, EventArgs e)
		{
			// Selection index − 1 clamped the same way, so row 0 and no selection both end on row
			// 0.
			var newIndex = Math.Min(FlightPlanManager.Current.FlightPlan.Waypoints.Count-1,Math.Max(flightPlanDataGrid.Selected - 1,0));
			flightPlanDataGrid.Selected =newIndex;
		}

		void MoveDownButton_LongPress(object sender, TouchActionEventArgs e)
		{
			// A long press repeats the single-step move unless lockLongPress is set.
			if(!lockLongPress)
				MoveDownButton_ButtonClicked(sender,e);
		}

		void MoveUpButton_LongPress(object sender, TouchActionEventArgs e)
		{
			if(!lockLongPress)
			MoveUpButton_ButtonClicked(sender,e);
		}
		public override void Update(float p)
		{
			base.Update(p);
		}

		public void SetColumns(ColumnType[] columns){
			flightPlanDataGrid.Columns = MakeColumns(columns);
		}


		void FlightPlan_FlightPlanChanged(object sender, EventArgs e)
		{
			FillFlightPlan();
		}
		/// <summary>
		/// Appends rows for missing waypoints, trims surplus rows from the end, then rebinds every
		/// row to the waypoint at its index. With 3 rows and 5 waypoints, rows 3 and 4 are added
		/// and all 5 are rebound, so existing rows are reused.
		/// </summary>
		void FillFlightPlan()
		{
			while(flightPlanDataGrid.Rows.Count<FlightPlanManager.Current.FlightPlan.Waypoints.Count)flightPlanDataGrid.Rows.Add(new DataGridRow{DataObject = FlightPlanManager.Current.FlightPlan.Waypoints[flightPlanDataGrid.Rows.Count]});
			while(flightPlanDataGrid.Rows.Count>FlightPlanManager.Current.FlightPlan.Waypoints.Count)flightPlanDataGrid.Rows.RemoveAt(flightPlanDataGrid.Rows.Count-1);
			for(int i = 0; i < FlightPlanManager.Current.FlightPlan.Waypoints.Count; i++) flightPlanDataGrid.Rows[i].DataObject = FlightPlanManager.Current.FlightPlan.Waypoints[i];
		}

		void flightPlanDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition columnDefinition, Microsoft.Xna.Framework.Rectangle rowBounds, int columnIndex, Microsoft.Xna.Framework.Rectangle cellBounds, Color foreground)
		{
			var wpt = item as Waypoint;
			switch (columnDefinition.SortingConstant)
			{
			case (int)ColumnType.Name:
				{
					if (wpt.HasAlert)
						foreground = (int)(MainGame.Current.GameTime.TotalGameTime.TotalSeconds * 2) % 2 == 0 ? Color.Red : Color.White;
					break;
				}
			}



		}
	}
}
