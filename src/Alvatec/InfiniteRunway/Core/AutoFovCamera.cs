/*
 * Adds a pinch-controlled offset to a camera's field of view. The two-finger handlers set a target
 * offset from how far apart the fingers are. Each Update then caps that target so Fov plus offset
 * stays within a maximum, and eases the applied manualFovOffset toward it. The maximum is computed
 * at the end of Update from the settings fields, so it stays zero until the first Update has run.
 */
using System;

namespace Alvatec.InfiniteRunway.Core
{
    public abstract class AutoFovCamera : CameraBase
    {        
        double maxFov;

        double currentFov;
        double currentDiff;
        double lastDiff;

        protected double manualFovOffset;
        protected double targetManualFovOffset;

        bool firstPinch;
        double maxScreenDistance;

        string name;

        public AutoFovCamera() : base()
        {
        }

        public AutoFovCamera(string name) : base()
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name ?? base.ToString();
        }

        public override void Create()
        {
            base.Create();

            Reset();
        }
        
        public override void Destroy()
        {
            base.Destroy();
        }

        internal override void Deactivate()
        {
            base.Deactivate();
        }
        
        internal override void Activate()
        {
            base.Activate();
        }
        
        /// <summary>
        /// When a gesture ends, the target offset returns to zero, and the next two-finger sample
        /// becomes the new reference distance.
        /// </summary>
        private void PinchedCompleted(object sender, EventArgs e)
        {
            firstPinch = true;
            targetManualFovOffset = 0;
        }

        /// <summary>
        /// Uses the screen distance between the two fingers against the distance at the start of
        /// the gesture. For example, with a start distance of 200, a current distance of 100 and
        /// maxFov 40, the goal is (1 - 0.5) * 40 = 20, and a target of 0 moves 75% of the way, to
        /// 15. Spreading the fingers wider than at the start gives a negative goal.
        /// </summary>
        private void Pinched(object sender, PinchActionEventArgs e)
        {
            if (e.FingerCount != 2)
            {
                return;
            }

            lastDiff = currentDiff;
            currentDiff = Math.Sqrt(Math.Pow(e.F1.Position.X - e.F2.Position.X, 2) + Math.Pow(e.F1.Position.Y - e.F2.Position.Y, 2));
            
            if (firstPinch)
            {
                maxScreenDistance = currentDiff;
                firstPinch = false;
            }

            // A zero reference distance would divide by zero, so the sample is skipped.
            if (maxScreenDistance == 0)
                return;

            targetManualFovOffset += ((1 - currentDiff / maxScreenDistance) * maxFov - targetManualFovOffset) * 0.75;
        }

        /// <summary>
        /// The easing weight is dt * 10, capped at 1. With dt 0.05 the offset closes half the gap,
        /// and any dt of 0.1 or more snaps it to the target.
        /// </summary>
        public override void Update(double dt)
        { 
            targetManualFovOffset = Math.Min(maxFov - Fov, targetManualFovOffset);

            manualFovOffset += (targetManualFovOffset - manualFovOffset) * Math.Min(dt * 10, 1);

            maxFov = Settings.DefaultField.FovX * ((double)Settings.DefaultFormationField.FovY / (double)Settings.DefaultFormationField.FovX) * 0.85;
        }

        public bool DisableFov { private get; set; }
    }
}
