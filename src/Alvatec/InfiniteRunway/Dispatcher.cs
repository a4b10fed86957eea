/*
 * Queues actions from any thread and runs them later on whichever thread calls ExecuteInvokes,
 * each no earlier than its due tick. BeginInvoke stamps a due time onto the shared list under
 * listLock, and ExecuteInvokes takes the due ones out under that lock and calls them after
 * releasing it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class Dispatcher
    {
        static object listLock = new object();
        static List<DelayedAction> _actions = new List<DelayedAction>();
        static System.Threading.ReaderWriterLockSlim rwLock;

        private class DelayedAction
        {
            Action action;
            int timeToCall;

            public Action Action { get { return action; } set { action = value; } }
            public int TimeToCall { get { return timeToCall; } set { timeToCall = value; } }
        }

        static Dispatcher()
        {
            rwLock = new System.Threading.ReaderWriterLockSlim();
        }

        /// <summary>
        /// The call runs on the game's thread at the first frame after the delay, in milliseconds.
        /// </summary>
        public static void BeginInvoke(Action call, int delay)
        {
            lock (listLock)
                _actions.Add(new DelayedAction { Action = call, TimeToCall = Environment.TickCount + delay });
        }

        /// <summary>
        /// Begins the invoke.
        /// </summary>
        /// <param name="call">The call.</param>
        public static void BeginInvoke(Action call)
        {
            BeginInvoke(call, 0);
        }

        /// <summary>
        /// Executes the invokes.
        /// </summary>
        public static void ExecuteInvokes()
        {
            List<DelayedAction> due;
            int now = Environment.TickCount;
            lock (listLock)
            {
                // Testing the difference, not the raw ticks, survives TickCount wrapping: a due
                // time of int.MaxValue - 5 plus 10 wraps to int.MinValue + 4, and at int.MinValue
                // + 6 the difference is 2, so it runs.
                due = _actions.FindAll(a => now - a.TimeToCall >= 0);
                _actions.RemoveAll(a => now - a.TimeToCall >= 0);
            }
            // These calls run outside the lock, so other threads can keep queuing. An action
            // queued during this loop waits for the next call, because the due list is already
            // fixed.
            foreach (var delayed in due)
                delayed.Action();
        }
    }
}
