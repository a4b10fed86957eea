/*
 * Draws a fading circle under each touch point while the visual-touch setting is on. Update polls
 * the setting each frame and subscribes to or unsubscribes from the UIManager finger events when
 * it changes. Those events keep a list of Finger records keyed by touch ID. Update counts down
 * lifted fingers and drops expired ones, and Render draws every remaining finger as one filled,
 * outlined path.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    internal class VisualTouch
    {
        /// <summary>
        /// Mirrors the setting as last seen by Update; it starts false, so nothing is drawn until
        /// Update runs.
        /// </summary>
        bool enabled;

        private class Finger
        {
            public int Id;
            public Vector2 Position;
            public bool IsDown;
            /// <summary>
            /// Seconds left before a lifted finger disappears; it stays at TotalDuration while the
            /// finger is down.
            /// </summary>
            public float timer;
            public Finger(int id, Vector2 position, bool isDown)
            {
                this.Id = id;
                this.Position = position;
                this.IsDown = isDown;
                this.timer = TotalDuration;
            }
        }

        private List<Finger> Fingers;
        private static float TotalDuration = 0.5f;

        private void startTouchCapture()
        {
            UIManager.FingerPressed += UIManager_FingerPressed;
            UIManager.FingerReleased += UIManager_FingerReleased;
            UIManager.FingerMoved += UIManager_FingerMoved;
        }

        private void stopTouchCapture()
        {
            // Clearing here means re-enabling starts with no stale circles.
            Fingers.Clear();
            UIManager.FingerPressed -= UIManager_FingerPressed;
            UIManager.FingerReleased -= UIManager_FingerReleased;
            UIManager.FingerMoved -= UIManager_FingerMoved;
        }

        public VisualTouch()
        {
            this.Fingers = new List<Finger>();
        }

        /// <summary>
        /// Moves for an ID not in the list are ignored.
        /// </summary>
        private void UIManager_FingerMoved(object sender, TouchActionEventArgs e)
        {
            foreach (Finger f in this.Fingers)
            {
                if (f.Id == e.ID)
                {
                    f.Position = e.Position;
                    break;
                }
            }
        }

        private void UIManager_FingerReleased(object sender, TouchActionEventArgs e)
        {
            foreach (Finger f in this.Fingers)
            {
                if (f.Id == e.ID)
                {
                    f.IsDown = false;
                    break;
                }
            }
        }

        private void UIManager_FingerPressed(object sender, TouchActionEventArgs e)
        {
            foreach (Finger f in this.Fingers)
            {
                // A repeated press for a known ID reuses its record and restarts its fade rather
                // than adding a duplicate.
                if (f.Id == e.ID)
                {
                    // Was pressed without lifting up a finger. Missed MotionEvent?
                    f.IsDown = true;
                    f.Position = e.Position;
                    f.timer = TotalDuration;
                    return;
                }
            }

            this.Fingers.Add(new Finger(e.ID, e.Position, true));
        }

        public void Update(float dt)
        {
            if (this.enabled != ApplicationSettings.Instance.EnableVisualTouches)
            {
                this.enabled = ApplicationSettings.Instance.EnableVisualTouches;
                if (this.enabled)
                {
                    this.startTouchCapture();
                }
                else
                {
                    this.stopTouchCapture();
                }
            }

            if (!this.enabled)
            {
                return;
            }

            // Iterates backwards so RemoveAt does not skip the element after a removed one.
            for (int i = Fingers.Count - 1; i >= 0; --i)
            {
                if (!this.Fingers[i].IsDown)
                {
                    this.Fingers[i].timer -= dt;

                    if (this.Fingers[i].timer <= 0)
                    {
                        this.Fingers.RemoveAt(i);
                    }
                }
            }
        }

        public void Render(RenderingContext context)
        {
            if (!this.enabled)
            {
                return;
            }

            Vector2 mousePosition = Core.InputService.Instance.MouseDevice.Position;
            context.BeginPath();

            foreach (Finger f in this.Fingers)
            {
                // Scale runs from 2 down to 0 as the timer drains: at timer 0.5 the ratio is 1 and
                // cos(0)+1 is 2; at 0.25 it is cos(π/2)+1, which is 1; at 0 it is cos(π)+1, which
                // is 0.
                float timer = (float)Math.Cos((1f - (f.timer / TotalDuration)) * Math.PI) + 1f;
                // A held finger therefore shows at twice the 6-unit radius.
                context.AddCircle(f.Position.X, f.Position.Y, UIUtils.ScaleForCurrentDPI(6) * timer);
            }

            context.Fill(color);
            context.Stroke(Color.Black, (float)(UIUtils.ScaleForCurrentDPI(0.5)));
        }

        Color color = new Color(200, 200, 200, 150);
    }
}
