/*
 * Holds one textured quad for batching: four corner positions, two texture-coordinate corners
 * spanning the texture rectangle, and a single tint color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    internal struct QuadBatchItem
    {
        public Vector3 TopLeft;
        public Vector3 TopRight;
        public Vector3 BottomRight;
        public Vector3 BottomLeft;
        public Vector2 TextureCoordinateTopLeft;
        public Vector2 TextureCoordinateBottomRight;
        public Color Color;
    }
}
