/*
 * Drives a camera from touches on the joystick panning area: the press and move handlers store the
 * latest touch data for finger indices 0 and 1, and Update turns those into motion each frame.
 * Finger 0's movement since the previous frame pitches the camera about its own X axis and yaws it
 * about the vertical axis through its position. Holding finger 1 moves it forward or back in
 * proportion to the vertical offset from where that finger went down.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace Alvatec.InfiniteRunway.Core
{
    public class SpottingCamera : CameraBase
    {
        #region Fields

        Vector3D cameraPosition = new Vector3D(10, 5, 10);
        Vector2D lastFingerPosition1 = Vector2D.Zero;
        Vector2D lastFingerPosition2 = Vector2D.Zero;
        Vector2D finger2DownPosition = Vector2D.Zero;
        TouchActionEventArgs finger1Data = new TouchActionEventArgs(0, TouchLocationState.Invalid, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Vector2.Zero);
        TouchActionEventArgs finger2Data = new TouchActionEventArgs(0, TouchLocationState.Invalid, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Vector2.Zero);
        Vector2D lastMousePos = Vector2D.Zero;
        bool finger2Down;
        bool buttonPressed;
        #endregion

        #region Camera Overrides

        public override void Create()
        {
            // Set the initial transformation matrix
            Transform = MatrixD.Identity;
       
            base.Create();
        }

        internal override void Activate()
        {
            if (InfiniteRunwayCore.Instance.Aircraft != null)
                Transform = InfiniteRunwayCore.Instance.Aircraft.State.Transformation;
            else
                Transform = MatrixD.Identity;

            // Removing the handlers first means repeated Activate calls never subscribe them
            // twice; removing a handler that is not attached does nothing.
            JoystickPanningArea.Instance.FingerMoved -= HandleFingerMoved;
            JoystickPanningArea.Instance.FingerPressed -= HandleFingerPressed;
            JoystickPanningArea.Instance.FingerReleased -= HandleFingerReleased;

            JoystickPanningArea.Instance.FingerMoved += HandleFingerMoved;
            JoystickPanningArea.Instance.FingerPressed += HandleFingerPressed;
            JoystickPanningArea.Instance.FingerReleased += HandleFingerReleased;

            base.Activate();
        }

        private void HandleFingerReleased(object sender, TouchActionEventArgs e)
        {
            // Any release clears this, whichever finger lifted.
            finger2Down = false;
        }

        private void HandleFingerPressed(object sender, TouchActionEventArgs e)
        {
            if(0 == e.Index)
            {
                finger1Data = e;
                // Resetting the last position on press keeps the first frame from jumping by the
                // distance since the previous touch.
                lastFingerPosition1 = new Vector2D(e.Position);
            }

            if (1 == e.Index)
            {
                finger2Data = e;
                lastFingerPosition2 = new Vector2D(e.Position);
                finger2DownPosition = new Vector2D(e.Position);
                finger2Down = true;
            }
        }

        /// <summary>
        /// Only the stored data changes here; Update measures against the last positions.
        /// </summary>
        private void HandleFingerMoved(object sender, TouchActionEventArgs e)
        {
            if (0 == e.Index)
            {
                finger1Data = e;
            }

            if (1 == e.Index)
            {
                finger2Data = e;
            }
        }

        public override void Update(double dt)
        {
            Vector2D pan = new Vector2D(0, 0);
            Vector2D rotate = Vector2D.Zero;
            float scale = 1;
            float rotation = 0.25f;

            // Panning uses the offset from the press point, so holding still keeps moving at a
            // steady rate.
            if (finger2Down)
            {
                // Example: dragging finger 1 up 40 pixels gives pan.Y = 40, and at dt = 0.016 a
                // local Z step of -0.64.
                pan = finger2DownPosition - new Vector2D(finger2Data.Position);
                pan.X = 0;
            }

            // Example: finger 0 moving 20 pixels right gives rotate.X = -20, a yaw of -20 × 0.25 ×
            // dt.
            rotate = lastFingerPosition1 - new Vector2D(finger1Data.Position);
            lastFingerPosition1 = new Vector2D(finger1Data.Position);


            Vector3D rotationVector;

            // Left-multiplying applies the move and the pitch in the camera's own frame.
            transformD = MatrixD.CreateTranslation(new Vector3D(pan.X * scale * dt, 0, -pan.Y * scale * dt)) * transformD;
            transformD = MatrixD.CreateRotationX(rotate.Y * rotation * dt) * transformD;

            // Store Translation
            rotationVector = transformD.Translation;
            // Taking the position out, yawing and putting it back turns the camera in place, not
            // around the origin.
            transformD *= MatrixD.CreateTranslation(-rotationVector);
            transformD *= MatrixD.CreateRotationY(rotate.X * rotation * dt);

            CapCameraElevation(ref rotationVector);

            transformD *= MatrixD.CreateTranslation(rotationVector);

            Transform = transformD;

            base.Update(dt);
        }

        public override string ToString()
        {
            return "Spotting Camera";
        }

        #endregion
    }
}
