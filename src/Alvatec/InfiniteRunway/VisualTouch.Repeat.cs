/*
 * Tracks touches. Three UIManager_Finger* handlers take TouchActionEventArgs for press, move and
 * release, Update advances by an elapsed time dt, and Render draws through a RenderingContext.
 * startTouchCapture and stopTouchCapture are a private start and stop pair. An enabled flag and a
 * colour are kept per instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway
{
    class VisualTouch
    {
        // ============================================
        // === Private
        // ============================================
        #region Private
        private bool enabled;
        /// <summary>
        /// Holds one Finger record per tracked touch, each with its Id, an IsDown flag and a float
        /// timer.
        /// </summary>
        private List<Finger> Fingers;
        private Color color;
        #endregion Private
        // ============================================
        // === Protected
        // ============================================
        #region Protected
        #region Finger
        private class Finger
        {
            public int Id;
            public bool IsDown;
            public float timer;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Finger(int id, Vector2 position, bool isDown)
            {
            }
        }
        #endregion Finger
        /// <summary>
        /// Static, so one duration value is shared by every VisualTouch instance rather than held
        /// per instance. It reads 0 until assigned.
        /// </summary>
        private static float TotalDuration;
        #endregion Protected
        // ============================================
        // === Methods
        // ============================================
        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void startTouchCapture()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void stopTouchCapture()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisualTouch()
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UIManager_FingerMoved(object sender, TouchActionEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UIManager_FingerReleased(object sender, TouchActionEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UIManager_FingerPressed(object sender, TouchActionEventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float dt)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Render(RenderingContext context)
        {
        }
        #endregion Methods
    }
}
