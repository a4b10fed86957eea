using System;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The simulated local time. It runs with the core's ticks; if the computer's clock goes
    /// backwards, TimeWarning is raised and the simulated time holds still for that tick.
    /// </summary>
    public class TimeController
    {
        public event EventHandler TimeWarning;

        public DateTime LocalGameTime { get; private set; } = DateTime.Now;

        private DateTime lastClock = DateTime.UtcNow;

        public void BeginGameTimeSet(DateTime gameTime)
        {
            LocalGameTime = gameTime;
        }

        public void Update(float dt)
        {
            DateTime clock = DateTime.UtcNow;
            if (clock < lastClock)
                TimeWarning?.Invoke(this, EventArgs.Empty);
            else
                LocalGameTime = LocalGameTime.AddSeconds(dt);
            lastClock = clock;
        }
    }
}
