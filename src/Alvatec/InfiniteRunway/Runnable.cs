using System;
using System.Threading.Tasks;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A piece of work run on the game's thread or on a worker; an exception it throws is reported,
    /// not raised.
    /// </summary>
    public class Runnable
    {
        private readonly bool onMainThread;
        private readonly Func<Task> work;

        public Runnable(bool onMainThread, Func<Task> work)
        {
            this.onMainThread = onMainThread;
            this.work = work;
        }

        public void Run()
        {
            if (onMainThread)
                RunOnNextUpdate(() => Run(work));
            else
                Task.Run(() => Run(work));
        }

        /// <summary>
        /// Runs the action on the game's thread at the start of the next update.
        /// </summary>
        public static void RunOnNextUpdate(Action action)
        {
            InfiniteRunwayGame.Instance.RunOnMainThread(action);
        }

        private static async Task Run(Func<Task> work)
        {
            try
            {
                await work();
            }
            catch (Exception e)
            {
                Analytics.TrackError(e);
            }
        }
    }
}
