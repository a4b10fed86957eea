/*
 * Fills a details page for one logbook entry. It loads the layout, turns every violation into a
 * row with a formatted date and a text, and binds those rows to the event grid with localized
 * column titles. UI scaling is set to DPI for the layout work and set to resolution at the end.
 */
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
	public partial class FlightDetailsControl : Grid
	{
		DataGrid eventDataGrid;
		private void Show (LogbookEntryDataModel entry)
		{
			UIUtils.ScalingType = ScalingType.Dpi;

			var canvas = XamlLoader.Load ("UI/Pages/FlightDetailsControl.xaml") as Canvas;
			
			// Only the last child of the loaded canvas is attached, but the grid is still looked
			// up through the canvas below.
			AddChild (0, 0, canvas.Children.Last ());


		    var allEvents = new List<FlightEventDataModel>();

			foreach (var violation in entry.Violations) {
			    // Level1 violations become plain violation rows with no EventType. Every other
			    // level becomes an ATC report row that names the reporting user.
			    if (violation.Level == ViolationLevel.Level1)
			    {
			        allEvents.Add(new FlightEventDataModel()
			        {
			            Date = violation.Created.ToString("yyyy/MM/dd HH:mm UTC"),
			            Details = string.Format("{1}: {0}", violation.TypeString, Resources.AppResources.Global_Violation)
			        });
			    }
			    else
			    {
			        allEvents.Add(new FlightEventDataModel()
			        {
			            Date = violation.Created.ToString("yyyy/MM/dd HH:mm UTC"),
			            EventType = Resources.AppResources.Logbook_ATCReport,
			            Details = string.Format(Resources.AppResources.Logbook_ATCReport_Description, violation.CreatorUsername, violation.Description).Replace("\\n", "\n")
			        });
			    }
			}
			
			
			eventDataGrid = canvas.FindControl ("eventDataGrid") as DataGrid;
			eventDataGrid.ShowHeader = true;
			eventDataGrid.FontSize = Theme.TextSizes.Medium;
			eventDataGrid.ListBox.ItemHeight = UIUtils.ScaleForCurrentDPI (80);
			
			eventDataGrid.ItemsSource = allEvents;
			
			eventDataGrid.SetColumnText (1, Resources.AppResources.Global_Date);
			eventDataGrid.SetColumnText (2, Resources.AppResources.Global_Details);

			UIUtils.ScalingType = ScalingType.Resolution;
		}
	}

	/// <summary>
	/// One grid row. Every field is a preformatted string, so the grid only has to display them.
	/// </summary>
	public class FlightEventDataModel
	{
		public string Date { get; set; }
		public string EventType { get; set; }
		public string Details { get; set; }
	}

}
