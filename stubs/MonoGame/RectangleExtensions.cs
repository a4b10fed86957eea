// Stand-in for the customised MonoGame's Rectangle.GetCenter and Rectangle.TopLeft.
namespace Microsoft.Xna.Framework
{
    public static class RectangleExtensions
    {
        extension(Rectangle rectangle)
        {
            public Point TopLeft => rectangle.Location;

            public Vector2 GetCenter() => new Vector2(rectangle.X + rectangle.Width * 0.5f, rectangle.Y + rectangle.Height * 0.5f);
        }
    }
}
