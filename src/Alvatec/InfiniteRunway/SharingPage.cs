/*
 * Builds the post-flight sharing page from its XML layout around the most recent logbook entry.
 * The OK button uploads logbook entries and navigates back. The Twitter button posts a summary of
 * that flight, and a warning panel shows while the email setting still holds its placeholder text.
 * A data grid shows the one entry, and a row renderer lays out logbook fields in fixed pixel
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class SharingPage : PageBase
    {
        public SharingPage()
        {
            LoadFromXaml("UI/Pages/SharingPage.xml");
            // Last() throws when the logbook is empty, so the page needs at least one entry; the
            // same entry feeds the tweet and the grid.
            var lastentry = InfiniteRunwayGame.Instance.Settings.Statistics.LogbookEntries.Last();

            var cancelButton = this.UIManager.FindControl("okButton") as Button;
            cancelButton.ButtonClicked += (param0, param1) =>
            {
                // Upload runs before navigating back.
                LogbookService.UploadEntries();
                WindowContainer.Instance.GoBack();
            };

            var settingsWarning = this.UIManager.FindControl("settingsIncompleteCanvas") as Grid;
            if (settingsWarning != null)
            {
                // The placeholder text marks an email that was never set; only then is the warning
                // shown.
                if( ApplicationSettings.Instance.Email == "Tap to Set")
                {
                    settingsWarning.Visibility = true;
                }
                else
                {
                    settingsWarning.Visibility = false;
                }
            }

            var twitterButton = this.UIManager.FindControl("twitterButton") as Button;
            twitterButton.Icon = PageBase.ContentCache.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("UI/Twitter");
            twitterButton.IconAlignment = Dock.Left;
            twitterButton.ButtonClicked += (param0, param1) =>
            {
                var entry = lastentry;

                var aircraft = AircraftManager.GetAircraftByID(entry.AirplaneID);
                var aircraftName = string.Empty;
                // Aircraft IDs not found by the manager fall back to a fixed default aircraft
                // name.
                if (aircraft == null)
                    aircraftName = "Cessna 172SP G1000";
                else
                    aircraftName = aircraft.Name;

                // TotalTime is in hours and is turned into whole minutes: 1.5 h gives 90 min. The
                // message is URI-escaped before being passed on.
                var tweetString = Uri.EscapeUriString(string.Format("Just completed a {0} min flight in a {1} from {2} to {3} with RenleLix http://flightapp.example/get", (int)TimeSpan.FromHours(entry.TotalTime).TotalMinutes, aircraftName, entry.AirportFrom, entry.AirportTo));
                SocialMediaManager.Tweet(tweetString);
            };

            var fbButton = this.UIManager.FindControl("facebookButton") as Button;
            fbButton.Icon = PageBase.ContentCache.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("UI/Facebook");
            fbButton.IconAlignment = Dock.Left;
            // The Facebook button is hidden and its click handler does nothing.
            fbButton.Visibility = false;
            fbButton.ButtonClicked += (param0, param1) =>
            {
            };
            var grid= this.UIManager.FindControl("entriesDataGrid") as DataGrid;
            grid.FontFamily = "SegoeWP";
            grid.FontSize = 13;
            // The grid's source is a one-item list wrapping the last entry.
            grid.ItemsSource = new List<LogbookEntryDataModel>(){new LogbookEntryDataModel(){
            Entry=lastentry}
            };
            // Selects the single item the grid holds, which is the last logbook entry.
            grid.SelectedIndex = 0;
            grid.BringSelectedItemIntoView();


            // Fixed ad placement in layout coordinates.
            AdPosition = new Microsoft.Xna.Framework.Vector2(800, 215);
        }

        /// <summary>
        /// Draws one logbook row in fixed columns at x offsets 10, 150, 400, 500, 600, 650 and 700
        /// from the row's left edge.
        /// </summary>
        void entriesList_RenderingItem(ListBox list, RenderingContext context, object item, Microsoft.Xna.Framework.Rectangle itemBounds, Microsoft.Xna.Framework.Color foreground)
        {
            var e = item as Cloud.LogbookEntry;

            var aircraft = AircraftManager.GetAircraftByID(e.AirplaneID);
            var aircraftName = string.Empty;
            if (aircraft == null)
                aircraftName = "Cessna 172SP G1000";
            else
                aircraftName = aircraft.Name;

            // The date parts are zero-padded with numeric formats: month 3 prints as "03", giving
            // year/month/day.
            context.DrawString("SegoeWP13px", new Microsoft.Xna.Framework.Vector2(itemBounds.X + 10, itemBounds.Y + 2), foreground, string.Format("{0:#0000}/{1:#00}/{2:#00}", e.Date.Year, e.Date.Month, e.Date.Day));
            context.DrawString("SegoeWP13px", new Microsoft.Xna.Framework.Vector2(itemBounds.X + 150, itemBounds.Y + 2), foreground, aircraftName);
            context.DrawString("SegoeWP13px", new Microsoft.Xna.Framework.Vector2(itemBounds.X + 400, itemBounds.Y + 2), foreground, e.AirportFrom);
            context.DrawString("SegoeWP13px", new Microsoft.Xna.Framework.Vector2(itemBounds.X + 500, itemBounds.Y + 2), foreground, e.AirportTo);
            // Day, night and total times are printed with one decimal, e.g. 1.25 as "1.3".
            context.DrawString("SegoeWP13px", new Microsoft.Xna.Framework.Vector2(itemBounds.X + 600, itemBounds.Y + 2), foreground, string.Format("{0:#0.0}", e.DayTime));
            context.DrawString("SegoeWP13px", new Microsoft.Xna.Framework.Vector2(itemBounds.X + 650, itemBounds.Y + 2), foreground, string.Format("{0:#0.0}", e.NightTime));
            context.DrawString("SegoeWP13px", new Microsoft.Xna.Framework.Vector2(itemBounds.X + 700, itemBounds.Y + 2), foreground, string.Format("{0:#0.0}", e.TotalTime));
        }
    }
}
