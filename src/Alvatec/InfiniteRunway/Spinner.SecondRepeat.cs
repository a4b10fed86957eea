/*
 * A loading spinner that draws one glyph at its centre and turns it a little on every update. Both
 * constructors go through SetFontSize, which picks a DPI-scaled glyph font for the size. Render
 * uses the rotation that Update accumulates.
 */
using Alvatec.Framework.Threading;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway {
    public class Spinner : ContainerControl {

        int glyphFont;
        Color colorVal;
        int fontSize;

        float spinnerRotation;
        public bool Initialized;

        /// <summary>
        /// Color can only be written; until it is set, colorVal keeps its default, all-zero value.
        /// </summary>
        public Color Color {
            set {
                colorVal = value;
            }
        }

        public void SetFontSize (int fontSize) {
            // Changing the size clears Initialized.
            this.Initialized = false;
            this.fontSize = fontSize;
            glyphFont = UIUtils.GetFontForCurrentDpi("RenleLix", fontSize);
        }

        public Spinner () {
            SetFontSize(50);
        }

        public Spinner (int fontSize) {
            SetFontSize(fontSize);
        }


        public override void Render (Alvatec.Framework.RenderingContext context) {
            // Nothing is drawn while glyphFont is 0, before SetFontSize has made the font.
            if (glyphFont == 0)
                return;
            var position = new Vector2(X + Width / 2, Y + Height / 2);
			// Draws at the centre point truncated to whole pixels.
			context.DrawGlyph(glyphFont, spinnerRotation, 1f, (int)position.X, (int)position.Y, colorVal, AlvatecContext.Current.GlyphProvider.SpinnerGradient);
		}

        public override void Update (float p) {
            // One full turn per unit of dt.
            spinnerRotation += p * MathHelperEx.PI * 2;
            base.Update(p);
        }
    }
}
