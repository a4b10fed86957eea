/*
 * A Grid subclass for a live replay timeline that overrides the finger pressed, moved and released
 * hooks and rendering. It also has a handler shaped for the replay system's time-reset event,
 * which carries ReplayTimeResetEventArgs.
 */
using Alvatec.Framework;
using Alvatec.Framework.Input;

namespace Alvatec.InfiniteRunway {
    public class LiveReplayTimelineControl : Grid {

        private bool showStats;

        private int waitingTextFont;
        
        public bool ShowStats {
			set {}
		}

        public LiveReplayTimelineControl() : base()
        {}

        private void LiveReplaySystem_TimeReset(object sender, ReplayTimeResetEventArgs e)
        {
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
        }

        public override void Render(Alvatec.Framework.RenderingContext context)
        {
        }

    }
}
