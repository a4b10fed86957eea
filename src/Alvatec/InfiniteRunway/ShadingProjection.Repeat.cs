/*
 * Holds one frame's projection state as public fields that other code reads directly:
 * single-precision matrices next to their inverses, and two double-precision frustums. Update
 * takes the near and far distances, and one overload also takes an aspect ratio.
 */
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    //----------------------------------------------------------------------------
    //
    //  class ShadingProjection
    //
    //----------------------------------------------------------------------------
    public class ShadingProjection
    {
        #region Fields
        public Matrix projectionF;
        public Matrix projectionInverseF;
        public Matrix viewProjectionF;
        public Matrix viewProjectionInverseF;
        /// <summary>
        /// Matches viewProjectionF, but for positions taken relative to the camera.
        /// </summary>
        public Matrix cameraSpaceViewProjectionF;
        public Matrix cameraSpaceViewProjectionInverseF;
        public BoundingFrustumD frustumD;
        public BoundingFrustumD cameraFrustumD;
        /// <summary>
        /// A compile-time constant, shared by every instance.
        /// </summary>
        public const double depthScale = 0.00057;
        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(ShadingData shadingData, double near, double far)
        { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(ShadingData shadingData, double near, double far, float aspectRatio)
        { }

        #endregion
    }
}
