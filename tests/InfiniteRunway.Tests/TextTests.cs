using Alvatec.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    // Text measuring through TextRenderer and FreeType with Debian's DejaVu fonts (fonts-dejavu-core).
    public class TextTests
    {
        private const string Fonts = "/usr/share/fonts/truetype/dejavu/";

        private static (TextRenderer Renderer, int Font) Font(string file, float size)
        {
            // No GraphicsDevice: glyphs are measured, not put into a texture.
            var renderer = new TextRenderer(null, 96, 32, 128, 256);
            return (renderer, renderer.CreateFont(renderer.CreateTypeFace(Fonts + file), size));
        }

        [Fact]
        public void WidthIsTheSumOfTheAdvances()
        {
            var (text, font) = Font("DejaVuSans.ttf", 12);
            float a = text.MeasureString(font, "Wi").X;
            float b = text.MeasureString(font, "ll").X;
            Assert.True(a > 0 && b > 0);
            Assert.Equal(a + b, text.MeasureString(font, "Will").X, 3);
        }

        [Fact]
        public void MonospacedLettersMeasureAlike()
        {
            var (text, font) = Font("DejaVuSansMono.ttf", 12);
            Assert.Equal(text.MeasureString(font, "iiii").X, text.MeasureString(font, "MMMM").X, 3);
        }

        [Fact]
        public void DoubleSizeMeasuresTwiceAsLarge()
        {
            // Advances are hinted to whole pixels, so each of the 10 letters may be off by one.
            var (small, smallFont) = Font("DejaVuSans.ttf", 12);
            var (large, largeFont) = Font("DejaVuSans.ttf", 24);
            const string s = "HEADING 27";
            Assert.InRange(large.MeasureString(largeFont, s).X, 2 * small.MeasureString(smallFont, s).X - 10, 2 * small.MeasureString(smallFont, s).X + 10);
            // 12 points at 96 dpi are 16 pixels per EM; a line is taller than the EM.
            Assert.InRange(small.MeasureString(smallFont, s).Y, 16, 24);
        }

        [Fact]
        public void EachLineAddsOneLineHeight()
        {
            var (text, font) = Font("DejaVuSans.ttf", 12);
            float one = text.MeasureString(font, "ALT").Y;
            Assert.Equal(3 * one, text.MeasureString(font, "ALT\nSPD\nHDG").Y, 3);
        }
    }
}
