namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The onboard camera zooms with a pinch on the screen's panning area; a tap restarts its
    /// shake.
    /// </summary>
    public partial class OnboardSubCamera
    {
        partial void SubscribeTouch()
        {
            if (JoystickPanningArea.Instance == null)
                return;
            // Removed first, so a second Activate does not attach each handler twice.
            UnsubscribeTouch();
            JoystickPanningArea.Instance.PinchedCompleted += PinchedCompleted;
            JoystickPanningArea.Instance.Pinched += Pinched;
            JoystickPanningArea.Instance.Tapped += Tapped;
        }

        partial void UnsubscribeTouch()
        {
            if (JoystickPanningArea.Instance == null)
                return;
            JoystickPanningArea.Instance.PinchedCompleted -= PinchedCompleted;
            JoystickPanningArea.Instance.Pinched -= Pinched;
            JoystickPanningArea.Instance.Tapped -= Tapped;
        }
    }
}
