/*
 * Draws one glyph from a HUD font, centred on the control's client draw position, and rotates it
 * on every update. The colour can only be set and starts as white. The font size defaults to 36.
 */
using Alvatec.Framework;

using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class Spinner : ContainerControl
    {
        float spinnerRotation;
        int glyphFont;
        Color color;
        public bool Initialized = false;
        int fontSize;
        public Color Color
        { 
            set
            {
                color = value;
            }
        }
        public void SetFontSize(int fontSize)
        {
            this.glyphFont = UISystem.Instance.CreateFont("BELVEDOR-Fonts-HUD.ttf", fontSize, false, true);
        }
        public Spinner() : this(36)
        {
           
        }
        public Spinner(int fontSize)
        {
            color = Color.White;
            this.glyphFont = UISystem.Instance.CreateFont("BELVEDOR-Fonts-HUD.ttf", fontSize, false, true);
            this.fontSize = fontSize;
            ParallaxEnabled = false;
        }
        public override void Render(RenderingContext context)
        {
            context.DrawTextCentered(glyphFont, this.ClientDrawPosition, color, spinnerRotation + 270, "\uE89E");
        }

        public override void Update(float p)
        {
            // Advances 200 degrees per unit of p and wraps into the 0 to 360 range: at 350 with p
            // = 0.1 the angle becomes 370 % 360 = 10.
            spinnerRotation = (spinnerRotation + 200 * p) % 360;
        }
    }
}
