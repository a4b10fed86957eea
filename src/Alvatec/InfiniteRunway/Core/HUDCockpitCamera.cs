/*
 * Places the camera at the pilot's eye, riding with the aircraft with its model hidden. The eye's
 * local transform is built from the aircraft configuration and kept until offsetSet is cleared.
 * Activate and any configuration property change clear it, so the next Update rebuilds the
 * transform. Destroy drops the handler that Activate adds.
 */
using Alvatec.Framework;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core {
    public class HUDCockpitCamera : CameraBase {
        private const string cameraName = "HUD";
        /// <summary>
        /// False means localTransform must be rebuilt from the configuration before it is used.
        /// </summary>
        private bool offsetSet;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Create() {
            base.Create();
            ShowAircraftModel = false;
            AttachedToPlane = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Activate() {
            base.Activate();
            if (targetAircraft?.Configuration != null) {
                // Removing before adding keeps a single subscription however often the camera is
                // activated.
                targetAircraft.Configuration.PropertyChanged -= Configuration_PropertyChanged;
                targetAircraft.Configuration.PropertyChanged += Configuration_PropertyChanged;
            }
            offsetSet = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy() {
            if (targetAircraft?.Configuration != null)
                targetAircraft.Configuration.PropertyChanged -= Configuration_PropertyChanged;
            base.Destroy();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            offsetSet = false;
        }

        /// <summary>
        /// The pilot's eye: the configuration's cockpit camera offset in the aircraft's frame,
        /// pitched by its pitch offset (degrees).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCameraOffset() {
            var configuration = targetAircraft.Configuration;
            var offset = configuration.CockpitCameraOffset;
            // With row vectors the rotation applies first, pitching the eye about its own point
            // before it moves to the offset. A pitch offset of 10 becomes 10 × π/180 ≈ 0.175
            // radians.
            localTransform = MatrixD.CreateRotationX(MathHelperD.ToRadians(configuration.CockpitCameraPitchOffset)) * MatrixD.CreateTranslation(offset.X, offset.Y, offset.Z);
            offsetSet = true;
        }

        /// <summary>
        /// Rides with the aircraft, looking along its nose.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(double dt) {
            // Without a configuration there is no offset to build, so the camera is left as it
            // was.
            if (targetAircraft?.Configuration == null)
                return;
            if (!offsetSet)
                UpdateCameraOffset();
            Transform = targetAircraft.TransformationD;
            base.Update(dt);
        }

        public override string ToString() {
            return cameraName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HUDCockpitCamera() { }
    }
}
