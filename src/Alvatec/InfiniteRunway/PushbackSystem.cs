/*
 * Static pushback hub whose state is shared by every caller through static fields. StartPushback
 * raises PushbackStarted, and RequestPushbackStop raises PushbackStopped. Both events are raised
 * with a null sender and EventArgs.Empty. PushbackState can only be written, and it stores the
 * value in a static field.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Diagnostics;

namespace Alvatec.InfiniteRunway
{
    public static class PushbackSystem
    {
        #region Fields

        private static PIDController controller;
        private static PushbackState pushbackState;
        private static Stopwatch stopwatch;

        #endregion

        #region Events

        /// <summary>
        /// Each event starts with an empty delegate, so it is never null when raised inside this
        /// class, even with no handler attached. The ?. checks add a second guard.
        /// </summary>
        public static event EventHandler PushbackStarted = delegate { };
        public static event EventHandler PushbackStopped = delegate { };

        #endregion

        /// <summary>
        /// This property has only a setter, so nothing outside this class can read the stored state
        /// through it.
        /// </summary>
        public static PushbackState PushbackState
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set => PushbackSystem.pushbackState = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void StartPushback()
        {
            PushbackStarted?.Invoke(null, EventArgs.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void RequestPushbackStop()
        {
            PushbackStopped?.Invoke(null, EventArgs.Empty);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void StopPushback()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Udpate(float dt)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Render()
        {
        }
    }
}
