/*
 * Cameras for viewing an airport: a free tower camera whose maximum altitude is recomputed every
 * frame, and two auto-field-of-view cameras, tower and overhead, that carry a position override.
 * The tower camera keeps a needsUpdate flag that Activate and a forced update raise and Deactivate
 * clears, and it places itself before the base camera's per-frame update runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.Framework;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    public class ATCTowerCamera : FreeCamera
    {
        int altitudeOffset;

        internal override void Activate()
        {
        }

        public override void Update(double dt)
        {
            // The base update runs first, so the maximum altitude is recomputed after it each
            // frame.
            base.Update(dt);

            RecalculateMaxAlt();
        }
    }

    public class TowerCamera : AutoFovCamera
    {
        string cameraName;
        bool needsUpdate;
        TableInterpolator nearInterpolator;

        public bool UsePositionOverride { set; get; }
        public Vector3D PositionOverride { set; get; }

        public override void Create()
        {
            base.Create();
        }
        void Instance_OnTapped(object sender, EventArgs e)
        {
        }
        private void SwitchAirplane()
        {
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            // Cleared after the base deactivation; Activate raises it again when the camera comes
            // back.
            needsUpdate = false;
        }

        internal override void Activate()
        {
            base.Activate();
            needsUpdate = true;
        }

        /// <summary>
        /// Only marks the camera for a refresh; nothing moves until the next Update.
        /// </summary>
        protected override void ForceImmediateCameraUpdate()
        {
            needsUpdate = true;
        }

        public override void Update(double dt)
        {
            // Positioned first, so the base update works from this frame's placement.
            UpdateCameraPosition();

            base.Update(dt);
        }

        /// <summary>
        /// Empty here; an override sets the placement that Update hands on to the base camera.
        /// </summary>
        protected virtual void UpdateCameraPosition()
        {
        }
    }

    public class OverheadAirportCamera : AutoFovCamera
    {
        string cameraName;
        bool needsUpdate;
        TableInterpolator nearInterpolator;

        public bool UsePositionOverride { set; get; }
        public Vector3D PositionOverride { set; get; }

        public override void Create()
        {
            base.Create();
        }

        internal override void Activate()
        {
        }

        protected override void ForceImmediateCameraUpdate()
        {
        }

        public override void Update(double dt)
        {
        }

        protected virtual void UpdateCameraPosition()
        {
        }
    }
}
