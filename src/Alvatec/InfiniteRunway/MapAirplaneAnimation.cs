/*
 * Holds target values for one airplane marker on the live map: setting Position records a target x
 * and y, setting Opacity records a target opacity, and setting ID stores the marker's identifier.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class MapAirplaneAnimation
    {
        private float targetX;

        private float targetY;

        private float targetOpacity;

        private string id;

        public Vector2 Position
        {
            // The vector is split into separate target floats, and each new assignment overwrites
            // the previous target.
            set
            {
                targetX = value.X;
                targetY = value.Y;
            }
        }

        public float Size
        {
            set
            {
            }
        }

        public float Opacity
        {
            set
            {
                targetOpacity = value;
            }
        }

        public float Time
        {
            set
            {

            }
        }

        public string ID
        {
            set { id = value; }
        }
    }
}
