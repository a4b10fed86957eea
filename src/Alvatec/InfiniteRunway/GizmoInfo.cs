using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The editor's move and rotate handle over the selected objects: where it stands, where it
    /// projects on screen, and the objects' states when the drag began (fields, as the editor passes
    /// them by ref and sets their members).
    /// </summary>
    public class GizmoInfo
    {
        public enum TransformAction
        {
            None,
            Translate,
            Rotate
        }

        /// <summary>
        /// Screen radius of the handles that take a touch.
        /// </summary>
        public static float TranslationTouchSize = 45;
        public static float RotationTouchSize = 45;

        public int[] IDs;
        public double Latitude;
        public double Longitude;
        public double Altitude;
        public double Orientation;
        public double StartOrientation;
        public Vector3D StartPosition;
        public TransformAction CurrentAction;
        public CursorAction CursorAction;

        public float ScreenX;
        public float ScreenY;
        public float ProjectedSize;
        public Vector2 ProjectedMin;
        public Vector2 ProjectedMax;
        public Vector3D RotationHandlePosition;
        public Vector3D RotationHandlePosition2D;

        public Vector3D[] InitialPositions;
        public float[] InitialOrientations;
        public Coordinate[] InitialLocations;
        public float[] InitialAltitudes;
        public float[] InitialScales;
        public float[] InitialRoofOrientations;
        public Dictionary<int, Vector3D[]> InitialPointsPositions;
    }
}
