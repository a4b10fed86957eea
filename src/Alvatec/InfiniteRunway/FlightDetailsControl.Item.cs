using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The panel as the logbook page uses it: made empty, given a row's flight, shown, and hidden
    /// by a tap.
    /// </summary>
    public partial class FlightDetailsControl
    {
        public event EventHandler OnHidden = delegate { };

        /// <summary>
        /// Raised when the shown flight's details change.
        /// </summary>
        public event EventHandler DetailsChanged = delegate { };

        public bool AnimatingOut { get; private set; }

        public FlightDetailsControl()
        {
            Clicked += (sender, e) => AnimateOut();
        }

        /// <summary>
        /// Shows the flight of a logbook row; false for anything else.
        /// </summary>
        public bool SetItem(object item, AppData appData)
        {
            var entry = item as LogbookEntryDataModel;
            if (entry == null)
                return false;
            Show(entry);
            return true;
        }

        public void AnimateIn()
        {
            Visible = true;
        }

        public void AnimateOut()
        {
            Visible = false;
            OnHidden(this, EventArgs.Empty);
        }

        public void RefreshTransform()
        {
            UpdateLayout();
        }
    }
}
