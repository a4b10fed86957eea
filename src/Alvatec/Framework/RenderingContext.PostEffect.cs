using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// The post-effect quad. The desktop game makes its context without post effects, so there is
    /// no quad to keep up to date, and a quad is drawn as given: corners in clip space, vertex
    /// colours, moved by the pixel offset.
    /// </summary>
    public partial class RenderingContext
    {
        private BasicEffect postEffect;

        public void UpdatePostEffectQuad()
        {
        }

        public void RenderPostEffectQuad(VertexPositionNormalColorTexture[] vertices, ref Vector2D pixel)
        {
            postEffect ??= new BasicEffect(GraphicsDevice) { VertexColorEnabled = true };
            postEffect.World = Matrix.CreateTranslation((float)pixel.X, (float)pixel.Y, 0);
            postEffect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, vertices.Length - 2);
        }
    }
}
