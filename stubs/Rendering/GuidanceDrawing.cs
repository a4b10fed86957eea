// Stand-in for the other renderer's immediate 3D drawing (lines, cylinders) that the glide path guidance calls; nothing is drawn.
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public static class GuidanceDrawing
    {
        public sealed class Shape
        {
            public MatrixD Transform { get; private set; } = MatrixD.Identity;

            public void Frame(MatrixD frame)
            {
                Transform = frame;
            }
        }

        public static BlendState BlendState { get; private set; } = BlendState.AlphaBlend;

        public static void SetBlendState(BlendState blendState)
        {
            BlendState = blendState;
        }

        public static Shape Cylinder(float radius, double height, ColorM4b color, double origin)
        {
            return new Shape();
        }

        public static void DrawLine(bool closed, ColorM4b color, Vector3[] vertices)
        {
        }
    }
}
