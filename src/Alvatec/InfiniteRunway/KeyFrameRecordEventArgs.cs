using System;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A key frame of the flight the replay manager hands out to be recorded.
    /// </summary>
    public class KeyFrameRecordEventArgs : EventArgs
    {
        public FlightKeyFrame KeyFrame { get; }

        public KeyFrameRecordEventArgs(FlightKeyFrame keyFrame)
        {
            KeyFrame = keyFrame;
        }
    }
}
