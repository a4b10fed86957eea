// Stand-in for the customised MonoGame's VertexDeclaration.Elements and HashKey.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class VertexDeclarations
    {
        extension(VertexDeclaration declaration)
        {
            public VertexElement[] Elements => declaration.GetVertexElements();

            public int HashKey => declaration.GetHashCode();
        }
    }
}
