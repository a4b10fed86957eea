using Microsoft.Xna.Framework;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core {
    /// <summary>
    /// Cockpit camera that shows the HUD. Its configuration changes pass through
    /// Configuration_PropertyChanged.
    /// </summary>
    public class HUDCockpitCamera : CameraBase {
        private const string cameraName = "HUD";
        private bool offsetSet;

        /// <summary>
        /// NoInlining keeps each member as its own method in the call stack.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Create() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Activate() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCameraOffset() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(double dt) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public HUDCockpitCamera() { }
    }
}
