using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Where the camera is and what it sees. Transform is the camera's frame in the planet's
    /// world coordinates (those of Geodesy: Right, Up and Backward rows, then the position), so
    /// the camera looks along its Forward; the view matrix is its inverse.
    /// </summary>
    public abstract partial class CameraBase : NotifyPropertyChangedObject
    {
        protected Vector3D localPosition;
        protected Vector3D localRotation;
        protected MatrixD localTransform = MatrixD.Identity;
        protected MatrixD transformD = MatrixD.Identity;
        protected Vector3D cameraPositionD;
        protected Vector3D targetPositionD;
        MatrixD matrix = MatrixD.Identity;
        bool isActive;

        /// <summary>
        /// Height of the ground under the camera above the ellipsoid, in meters; sea level until
        /// the planet answers.
        /// </summary>
        double groundElevation;

        MatrixD transform
        {
            get { return transformD; }
            set { transformD = value; }
        }

        public Vector3D Position
        {
            get { return matrix.Translation; }
        }

        public MatrixD View
        {
            get { return MatrixD.Invert(matrix); }
        }

        public bool CanShowHud
        {
            get { return true; }
        }

        /// <summary>
        /// A field of view in degrees as this device shows it; the desktop shows it as given.
        /// </summary>
        public static double AdaptFovForDevice(double fov)
        {
            return fov;
        }

        /// <summary>
        /// The perspective of the camera's field of view (vertical, in degrees) for a viewport of
        /// the given aspect ratio.
        /// </summary>
        public MatrixD GetProjectionMatrix(double aspectRatio, double nearPlane, double farPlane)
        {
            MatrixD.CreatePerspectiveFieldOfView(MathHelperD.ToRadians(Fov), aspectRatio, nearPlane, farPlane, out MatrixD projection);
            return projection;
        }

        void CalculateCameraElevation()
        {
            Vector3D position = Position;
            Geodesy.WorldToNormal(Ellipsoid.Default, ref position, out Vector3D normal, out double height);
            QueryGroundElevation(normal);
            AltitudeAGL = height - groundElevation;
        }

        partial void QueryGroundElevation(Vector3D normal);

        partial void ShowAircraftModelChanged(bool value);

        /// <summary>
        /// The frame of a camera at cameraPosition looking at targetPosition, its up as near
        /// upVector as it can be.
        /// </summary>
        static MatrixD CreateLookAt(Vector3D cameraPosition, Vector3D targetPosition, Vector3D upVector)
        {
            Vector3D backward = Vector3D.Normalize(cameraPosition - targetPosition);
            Vector3D right = Vector3D.Normalize(Vector3D.Cross(upVector, backward));
            Vector3D up = Vector3D.Cross(backward, right);
            return new MatrixD(
                right.X, right.Y, right.Z, 0,
                up.X, up.Y, up.Z, 0,
                backward.X, backward.Y, backward.Z, 0,
                cameraPosition.X, cameraPosition.Y, cameraPosition.Z, 1);
        }

        /// <summary>
        /// The cameras' defaults: fields of view in degrees, and the glide slope the first view
        /// looks down along (degrees).
        /// </summary>
        protected static class Settings
        {
            public static class DefaultField
            {
                public const double FovX = 45;
            }

            public static class DefaultFormationField
            {
                public const double FovX = 60, FovY = 45;
            }

            public static class ActiveProfile
            {
                public static class Camera
                {
                    public const double ZoomSpeed = 1;
                }
            }

            public static class GlideSlope
            {
                public const double OpenAlvatecDefaultGlideSlopeAngle = 3, LookDownAngle = 10, StartPitch = 0;
            }
        }
    }
}
