/*
 * Gives CaptureSystem's platform hooks desktop bodies. Initialization only creates a helper whose
 * properties all report false, and beginning or ending a capture changes no state, whatever
 * microphone, quality or rate arguments are passed.
 */
namespace Alvatec.Framework
{
    /// <summary>
    /// Desktop side of CaptureSystem: screen capture is not supported there, so nothing records.
    /// </summary>
    public partial class CaptureSystem
    {
        private DesktopScreenCapture screenCaptureFragment;

        public void PlatformInitialize()
        {
            screenCaptureFragment = new DesktopScreenCapture();
        }

        public void PlatformBeginCapture(bool microphoneEnabled, CaptureQuality quality, int videoFrameRate, float captureRate)
        {
        }

        public void PlatformEndCapture()
        {
        }

        private class DesktopScreenCapture
        {
            public bool IsSupported { get { return false; } }
            public bool Recording { get { return false; } }
            public bool IsMicrophoneEnabled { get { return false; } }
        }
    }
}
