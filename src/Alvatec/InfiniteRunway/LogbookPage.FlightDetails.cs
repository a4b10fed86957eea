using System;
using Alvatec.InfiniteRunway.Cloud;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// What a logbook details screen is opened with: the flight, the details button's text.
    /// </summary>
    public class LogbookPageData
    {
        public string DetailButtonText { get; set; }
        public bool AllowBack { get; set; }
        public LogbookEntry Flight { get; set; }
        public bool IsInteractingWithUserOwnedFlight { get; set; }
    }

    public partial class LogbookPage
    {
        private readonly int detailsFont = UIUtils.GetFont(Theme.DefaultFontFamily, 14);

        private App App => App.Instance;

        private string GetLocalizedString(string key)
        {
            return Localizer.Instance.GetString(key);
        }

        /// <summary>
        /// A details panel opened on a row leaves the page when it hides; paging comes back where a
        /// neighbouring page exists.
        /// </summary>
        private void FlightDetailsControl_OnHidden(object sender, EventArgs e)
        {
            if (sender != flightDetailsControl)
                Controls.Remove((UIControl)sender);
            nextPageButton.IsEnabled = nextPageButton.Tag != null;
            previousPageButton.IsEnabled = previousPageButton.Tag != null;
        }

        /// <summary>
        /// The flight's details changed: the page is loaded again.
        /// </summary>
        private void FlightDetailsControl_DetailsChanged(object sender, EventArgs e)
        {
            GetFlightData(currentFlightData.PageIndex);
        }
    }
}
