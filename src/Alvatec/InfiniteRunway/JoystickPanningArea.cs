/*
 * Follows one finger over a UI area. Each visible Update polls the touch layer directly. A newly
 * pressed finger becomes the tracked one. Moves of the tracked finger raise
 * JoystickPanningAreaFingerMoved, and any other state of that finger counts as a release, which
 * raises the event once more and clears tracking. The most recently constructed area is also
 * reachable through the static Instance.
 */
using Alvatec.Framework;
using Alvatec.Graphics;
using Alvatec.Inputs;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace Alvatec.InfiniteRunway
{
    internal class JoystickPanningArea : UIControl
    {
        #region Events

        /// <summary>
        /// Handlers get the tracked finger's touch on each move and once on its release, so they
        /// also see the final position.
        /// </summary>
        public event EventHandler<TouchActionEventArgs> JoystickPanningAreaFingerMoved;

        #endregion

        #region Private properties
        /// <summary>
        /// The constructor overwrites this, so when several areas exist only the newest is
        /// reachable through Instance.
        /// </summary>
        private static JoystickPanningArea instance;

        /// <summary>
        /// This is set only through the write-only DisableInputs. It blocks new presses and the
        /// release event, but OnFingerMoved does not check it.
        /// </summary>
        bool inputsDisabled;

        ScreenPovController povController;

        bool updated;
        /// <summary>
        /// This is the ID of the finger being followed, and it is set back to 0 by any release.
        /// </summary>
        int pressedFingerID;

        bool panningActive;
        bool wasAnyControlCaptured;
        bool index0Found;
        bool panningButtonReset;

        #endregion

        #region Public properties

        public static JoystickPanningArea Instance
        {
            get { return instance; }
            private set { instance = value; }
        }

        public bool DisableInputs
        {
            set { inputsDisabled = value; }
        }

        public bool IsPinching { set; get; }

        public int LongPressTimeout { get; set; }

        public int LongPressDistance { get; set; }

        public Microsoft.Xna.Framework.Vector2 Pinch1 { set; get; }

        public Microsoft.Xna.Framework.Vector2 Pinch2 { set; get; }

        #endregion

        #region Constructors

        public JoystickPanningArea() : base()
        {
            Instance = this;

            InterpretsFinger = false;
            HasPriority = true;
        }

        #endregion

        #region Inherited methods
        /// <summary>
        /// Overridden with an empty body, so this control does no long-press detection of its own.
        /// </summary>
        protected override void CheckLongPress()
        {
        }

        public override bool Enabled
        {
            set
            {
                base.Enabled = value;
            }
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            base.OnFingerMoved(e);

            // Only the finger recorded in OnFingerPressed is forwarded; other fingers reach just
            // the base handler.
            if (e.ID == pressedFingerID)
            {
                if (JoystickPanningAreaFingerMoved != null)
                    JoystickPanningAreaFingerMoved(this, e);
            }
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            base.OnFingerPressed(e);
            // A press is tracked only when inputs are enabled and the control is enabled.
            if (!inputsDisabled && Enabled)
            {
                // A later press of another finger replaces the tracked one. For example, finger 3
                // pressed and then finger 5 pressed leaves 5 tracked, and finger 3's moves are
                // ignored.
                pressedFingerID = e.ID;
                updated = false;
                panningButtonReset = false;
            }
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            base.OnFingerReleased(e);

            if (!inputsDisabled && e.ID == pressedFingerID)
            {
                if (JoystickPanningAreaFingerMoved != null)
                    JoystickPanningAreaFingerMoved(this, e);
            }

            // Tracking is reset even when the released finger was not the tracked one or inputs
            // are disabled, so any release call ends tracking.
            pressedFingerID = 0;
            index0Found = false;

            wasAnyControlCaptured = false;
            IsPinching = false;
        }

        public override void Update(float p)
        {
            base.Update(p);

            if (Visible)
            {
                index0Found = false;
                // For the tracked finger, Moved raises a move and every other state, Pressed
                // included, is handled as a release. For any other finger, only Pressed starts
                // tracking. Nothing is polled while the area is hidden.
                foreach (var s in TouchLayer.Instance.ListTouchEvents())
                {
                    if (s.ID == pressedFingerID)
                    {
                        if (s.State == TouchLocationState.Moved)
                            OnFingerMoved(new TouchActionEventArgs() { Position = s.Position, ID = s.ID });
                        else
                            OnFingerReleased(new TouchActionEventArgs() { Position = s.Position, ID = s.ID });
                    }
                    else
                    {
                        if (s.State == TouchLocationState.Pressed)
                            OnFingerPressed(new TouchActionEventArgs() { Position = s.Position, ID = s.ID });
                    }
                }
            }
        }

        private void ResetState()
        {
        }
    }
    #endregion
}
