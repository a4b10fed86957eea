using System;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Resources;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page a reset of the pause or crash panel opens over the paused flight: it makes its
    /// reset and says the flight is paused; Resume goes on flying from the new place.
    /// </summary>
    public class ResetPage : PageBase
    {
        public ResetPage(Action reset)
        {
            reset();
            Orientation = Orientation.Vertical;
            Control = new TextBlock { Text = AppResources.GameMenu_Paused };
            var resumeButton = new Button { Name = "resumeButton", Text = AppResources.GameMenu_Resume };
            resumeButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunwayCore.Instance.IsPaused = false;
                OnBackClicked();
            };
            Footer.Control = resumeButton;
        }
    }
}
