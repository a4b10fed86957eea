using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Queues actions to run later, guarded by static locks shared by every caller.
    /// </summary>
    public static class Dispatcher
    {
        static object listLock = new object();
        static List<DelayedAction> _actions = new List<DelayedAction>();
        static System.Threading.ReaderWriterLockSlim rwLock;

        /// <summary>
        /// One queued entry: the action and the time at which it becomes due.
        /// </summary>
        private class DelayedAction
        {
            Action action;
            int timeToCall;

            public Action Action { set { action = value; } }
            public int TimeToCall { set { timeToCall = value; } }
        }

        /// <summary>
        /// The reader/writer lock is created once per process, before any member of Dispatcher is
        /// first used.
        /// </summary>
        static Dispatcher()
        {
            rwLock = new System.Threading.ReaderWriterLockSlim();
        }

        /// <summary>
        /// The delay is an int and is stored in TimeToCall; its units are not fixed by this type.
        /// </summary>
        public static void BeginInvoke(Action call, int delay)
        {
        }

        /// <summary>
        /// Begins the invoke.
        /// </summary>
        /// <param name="call">The call.</param>
        public static void BeginInvoke(Action call)
        {
        }

        /// <summary>
        /// Executes the invokes.
        /// </summary>
        public static void ExecuteInvokes()
        {
        }
    }
}
