using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// How an image is mirrored when drawn (the values of XNA's SpriteEffects).
    /// </summary>
    public enum SpriteEffect { None, FlipHorizontal, FlipVertical }

    /// <summary>
    /// A button drawn as its image, and as its highlight image while it is held down.
    /// </summary>
    public class ImageButton : Button
    {
        public ImageButton(Image image)
        {
            Image = image;
            HighlightImage = (Image)image.Clone();
        }

        public new Image Image { get; set; }

        public Image HighlightImage { get; set; }

        public override void Render(RenderingContext context)
        {
            var image = fingerDown ? HighlightImage : Image;
            image.Bounds = Bounds;
            image.Render(context);
        }
    }

    /// <summary>
    /// A button with its content (an icon, a label) in the columns of a grid over it, drawn
    /// XTranslation to the side.
    /// </summary>
    public class IconButton : Button
    {
        readonly Grid content = new Grid() { ColumnWidth = new[] { "*", "*" } };

        public IconButton(Style style)
        {
            style.Apply(this);
        }

        public float XTranslation { get; set; }

        public IconButton Add(UIControl control, int column)
        {
            content.Add(control, column);
            return this;
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            content.Bounds = Bounds;
            content.Update(dt);
        }

        public override void Render(RenderingContext context)
        {
            context.PushTranslation(XTranslation, 0);
            base.Render(context);
            content.Render(context);
            context.Pop();
        }
    }
}
