using System;
using Microsoft.Xna.Framework;
using Alvatec.Framework;
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Projection matrix state.
    /// </summary>
    public class ShadingProjection
    {
        /// <summary>
        /// The projection matrix.
        /// </summary>
        public MatrixD projectionD = MatrixD.Identity;
        /// <summary>
        /// The projection matrix.
        /// </summary>
        public Matrix projectionF = Matrix.Identity;
        /// <summary>
        /// The inverse of the projection matrix.
        /// </summary>
        public MatrixD projectionInverseD = MatrixD.Identity;
        /// <summary>
        /// The inverse of the projection matrix.
        /// </summary>
        public Matrix projectionInverseF = Matrix.Identity;
        /// <summary>
        /// The view-projection matrix.
        /// </summary>
        public MatrixD viewProjectionD = MatrixD.Identity;
        /// <summary>
        /// The view-projection matrix.
        /// </summary>
        public Matrix viewProjectionF = Matrix.Identity;
        /// <summary>
        /// The inverse view-projection matrix.
        /// </summary>
        public MatrixD viewProjectionInverseD = MatrixD.Identity;
        /// <summary>
        /// The inverse view-projection matrix.
        /// </summary>
        public Matrix viewProjectionInverseF = Matrix.Identity;
        /// <summary>
        /// The camera-space view-projection matrix.
        /// </summary>
        public MatrixD cameraSpaceViewProjectionD = MatrixD.Identity;
        /// <summary>
        /// The camera-space view-projection matrix.
        /// </summary>
        public Matrix cameraSpaceViewProjectionF = Matrix.Identity;
        /// <summary>
        /// The inverse of the camera-space view-projection matrix.
        /// </summary>
        public MatrixD cameraSpaceViewProjectionInverseD = MatrixD.Identity;
        /// <summary>
        /// The inverse of the camera-space view-projection matrix.
        /// </summary>
        public Matrix cameraSpaceViewProjectionInverseF = Matrix.Identity;
        /// <summary>
        /// The logarithmic depth parameters.
        /// </summary>
        public Vector4D logDepth, nearFarFov;
        /// <summary>
        /// The logarithmic depth parameters used for single-precision shaders.
        /// </summary>
        public Vector4 logDepthF, nearFarFovF;
        /// <summary>
        /// The world-space viewing frustum.
        /// </summary>
        public BoundingFrustumD frustumD = new BoundingFrustumD(MatrixD.Identity);
        /// <summary>
        /// The cameraspace viewing frustum.
        /// </summary>
        public BoundingFrustumD cameraFrustumD = new BoundingFrustumD(MatrixD.Identity);
        /// <summary>
        /// The view frustum.
        /// </summary>
        public BoundingFrustumD projectionFrustumD = new BoundingFrustumD(MatrixD.Identity);
        /// <summary>
        /// Temporary buffer for frustum corners.
        /// </summary>
        public Vector3D[] corners = new Vector3D[8];
        /// <summary>
        /// Update the projection matrix with the given parameters.
        /// </summary>
        /// <param name="fov">Field of view.</param>
        /// <param name="aspectRatio">Aspect ratio.</param>
        /// <param name="near">Near plane.</param>
        /// <param name="far">Far plane.</param>
        /// <param name="projectionScale">Projection scale.</param>
        /// <param name="viewNative">True if the cameraspace view and projection matrices should be used to compute the inverse view-projection matrix.</param>
        public void Update(double fov, double aspectRatio, double near, double far, double projectionScale, double projectionOffsetX, double projectionOffsetY, ref MatrixD view, ref MatrixD cameraSpaceView, bool viewNative)
        {
			// Log depth uses log2(far + 1); the +1 keeps the logarithm positive for any far plane
			// at or beyond zero.
			logDepth.Y = Math.Log(far + 1, 2);
			logDepth.X = 1 / logDepth.Y;

            // The second log-depth pair uses a fixed range instead of the current far plane.
            logDepth.W = Math.Log(3.0000001e+07, 2);
            logDepth.Z = 1 / logDepth.W;
            logDepth.ToVector4(out logDepthF);

            nearFarFov.X = near;
            nearFarFov.Y = far;
            nearFarFov.Z = fov;
            nearFarFov.W = 4.5e+09;
            nearFarFov.ToVector4(out nearFarFovF);
            MatrixD.CreatePerspectiveFieldOfView(fov, aspectRatio, near, far, out projectionD);
            // Scaling only the X and Y terms zooms the image without changing depth.
            projectionD.M11 *= projectionScale;
            projectionD.M22 *= projectionScale;
            // Off-centre offsets go in the third row, so they are weighted by view-space Z before
            // the perspective divide.
            projectionD.M31 = projectionOffsetX;
            projectionD.M32 = projectionOffsetY;
            MatrixD.Invert(ref projectionD, out projectionInverseD);
            MatrixD.Multiply(ref view, ref projectionD, out viewProjectionD);
            MatrixD.Multiply(ref cameraSpaceView, ref projectionD, out cameraSpaceViewProjectionD);
            if (viewNative)
            {
                // With viewNative the full products are inverted; otherwise the inverse is
                // composed from the projection inverse and the inverses of the given view
                // matrices.
                MatrixD.Invert(ref viewProjectionD, out viewProjectionInverseD);
                MatrixD.Invert(ref cameraSpaceViewProjectionD, out cameraSpaceViewProjectionInverseD);
            }
            else
            {
                MatrixD viewInverse, cameraSpaceViewInverse;
                MatrixD.Invert(ref view, out viewInverse);
                MatrixD.Invert(ref cameraSpaceView, out cameraSpaceViewInverse);
                MatrixD.Multiply(ref projectionInverseD, ref viewInverse, out viewProjectionInverseD);
                MatrixD.Multiply(ref projectionInverseD, ref cameraSpaceViewInverse, out cameraSpaceViewProjectionInverseD);
            }

            // Single-precision copies are taken only after all double-precision matrices are
            // final.
            projectionD.ToMatrix(out projectionF);
            viewProjectionD.ToMatrix(out viewProjectionF);
            cameraSpaceViewProjectionD.ToMatrix(out cameraSpaceViewProjectionF);
            projectionInverseD.ToMatrix(out projectionInverseF);
            viewProjectionInverseD.ToMatrix(out viewProjectionInverseF);
            cameraSpaceViewProjectionInverseD.ToMatrix(out cameraSpaceViewProjectionInverseF);

            frustumD.Matrix = viewProjectionD;
            cameraFrustumD.Matrix = cameraSpaceViewProjectionD;
            // Corners are taken from the camera-space frustum and overwrite the shared buffer on
            // every update.
            cameraFrustumD.GetCorners(corners);

            projectionFrustumD.Matrix = projectionD;
        }
    }
}
