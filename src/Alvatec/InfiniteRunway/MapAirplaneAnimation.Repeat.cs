/*
 * Keeps animation settings for a map airplane in private fields that can be set but never read
 * back here.
 */
#region

using Microsoft.Xna.Framework;

#endregion

namespace Alvatec.InfiniteRunway
{
    public class MapAirplaneAnimation
    {
        private float _positionX;
        private float _size;
        private float _opacity;

        public Vector2 Position
        {
            // Only the X coordinate is stored, so setting a position of (120, 40) keeps 120.
            set => _positionX = value.X;
        }

        public float Size
        {
            set => _size = value;
        }

        public float Opacity
        {
            set => _opacity = value;
        }

        public float Time
        {
            set { }
        }
    }
}
