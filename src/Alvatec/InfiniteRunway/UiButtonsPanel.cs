using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The HUD's root panel: the side buttons of the flight panel and of the pause panel, each set
    /// up by the side it keeps to.
    /// </summary>
    public class UiButtonsPanel : Canvas
    {
        public Button FlightPanelLeftButton => this.Get<Button>("FlightPanelLeftButton");

        public Button FlightPanelRightButton => this.Get<Button>("FlightPanelRightButton");

        public Button PausePanelLeftButton => this.Get<Button>("PausePanelLeftButton");

        public Button PausePanelRightButton => this.Get<Button>("PausePanelRightButton");

        public void SetupButtons(Action<Button> left, Action<Button> right)
        {
            left(FlightPanelLeftButton);
            left(PausePanelLeftButton);
            right(FlightPanelRightButton);
            right(PausePanelRightButton);
        }
    }
}
