using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Renders glyphs of FreeType faces into one atlas texture and lays text out from them. A font
    /// is a face at one size; CreateFont renders the characters [firstChar, lastChar) up front.
    /// Without a GraphicsDevice glyphs are only measured.
    /// </summary>
    public unsafe class TextRenderer
    {
        public struct GlyphInfo
        {
            public Texture2D Texture;
            /// <summary>
            /// Where the glyph's bitmap lies in the atlas, in texels.
            /// </summary>
            public Rectangle Rect;
            /// <summary>
            /// From the pen position to the bitmap's left edge, and from the baseline up to its top.
            /// </summary>
            public float Left;
            public float Top;
            public float Advance;
        }

        private class Font
        {
            public FreeType.FT_FaceRec* Face;
            public FreeType.FT_SizeRec* Size;
            public float Ascender;
            public float LineHeight;
            public Dictionary<char, GlyphInfo> Glyphs = new Dictionary<char, GlyphInfo>();
            public Dictionary<char, byte[]> Bitmaps = new Dictionary<char, byte[]>();
        }

        private const int FT_LOAD_RENDER = 4;

        private static IntPtr library;
        private readonly GraphicsDevice graphicsDevice;
        private readonly uint dpi;
        private readonly int firstChar;
        private readonly int lastChar;
        private readonly List<IntPtr> typeFaces = new List<IntPtr>();
        private readonly List<Font> fonts = new List<Font>();
        private RectanglePacker packer;
        private Texture2D atlas;

        static TextRenderer()
        {
            // Debian's libfreetype6 ships only the versioned file name.
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
                name == "libfreetype" && NativeLibrary.TryLoad("libfreetype.so.6", out IntPtr handle) ? handle : IntPtr.Zero;
            if (FreeType.FT_Init_FreeType(out library) != 0)
            {
                throw new InvalidOperationException("FreeType could not be initialised");
            }
        }

        public TextRenderer(GraphicsDevice graphicsDevice, int dpi, int firstChar, int lastChar, int atlasSize)
        {
            this.graphicsDevice = graphicsDevice;
            this.dpi = (uint)dpi;
            this.firstChar = firstChar;
            this.lastChar = lastChar;
            packer = new RectanglePacker(atlasSize, atlasSize);
        }

        public int CreateTypeFace(string path)
        {
            if (FreeType.FT_New_Face(library, path, 0, out FreeType.FT_FaceRec* face) != 0)
            {
                throw new ArgumentException("Cannot load the font " + path);
            }
            typeFaces.Add((IntPtr)face);
            return typeFaces.Count - 1;
        }

        /// <summary>
        /// The size is in points at the renderer's dpi: 12 points at 96 dpi are 16 pixels per EM.
        /// </summary>
        public int CreateFont(int typeFace, float size)
        {
            var font = new Font { Face = (FreeType.FT_FaceRec*)typeFaces[typeFace] };
            FreeType.FT_New_Size(font.Face, out font.Size);
            FreeType.FT_Activate_Size(font.Size);
            FreeType.FT_Set_Char_Size(font.Face, 0, (long)(size * 64), dpi, dpi);
            font.Ascender = font.Size->metrics.ascender / 64f;
            font.LineHeight = font.Size->metrics.height / 64f;
            fonts.Add(font);
            for (int c = firstChar; c < lastChar; c++)
            {
                FetchGlyph((char)c, fonts.Count - 1, out GlyphInfo glyph);
            }
            return fonts.Count - 1;
        }

        public void FetchGlyph(char c, int font, out GlyphInfo glyph)
        {
            Font f = fonts[font];
            if (f.Glyphs.TryGetValue(c, out glyph))
            {
                return;
            }

            FreeType.FT_Activate_Size(f.Size);
            FreeType.FT_Load_Char(f.Face, c, FT_LOAD_RENDER);
            FreeType.FT_GlyphSlotRec* slot = f.Face->glyph;
            int width = slot->bitmap.width;
            int height = slot->bitmap.rows;
            var pixels = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(slot->bitmap.buffer + y * slot->bitmap.pitch, pixels, y * width, width);
            }

            glyph.Rect = new Rectangle(0, 0, width, height);
            glyph.Left = slot->bitmap_left;
            glyph.Top = slot->bitmap_top;
            glyph.Advance = slot->advance.x / 64f;
            f.Bitmaps[c] = pixels;
            f.Glyphs[c] = glyph;
            if (graphicsDevice != null && !Pack(f, c))
            {
                // A full atlas is doubled and every glyph packed into it again.
                bool packed = false;
                while (!packed)
                {
                    packer = new RectanglePacker(packer.Width * 2, packer.Height * 2);
                    atlas?.Dispose();
                    atlas = null;
                    packed = true;
                    foreach (Font other in fonts)
                    {
                        foreach (char key in new List<char>(other.Glyphs.Keys))
                        {
                            packed = packed && Pack(other, key);
                        }
                    }
                }
            }
            glyph = f.Glyphs[c];
        }

        private bool Pack(Font font, char c)
        {
            GlyphInfo glyph = font.Glyphs[c];
            Rectangle rect = Rectangle.Empty;
            if (glyph.Rect.Width == 0 || glyph.Rect.Height == 0)
            {
                return true;
            }
            // One texel of gap keeps linear filtering from reaching into the next glyph.
            if (!packer.TryPack(glyph.Rect.Width + 1, glyph.Rect.Height + 1, ref rect))
            {
                return false;
            }
            if (atlas == null)
            {
                atlas = new Texture2D(graphicsDevice, packer.Width, packer.Height);
                atlas.SetData(new Color[packer.Width * packer.Height]);
            }

            byte[] pixels = font.Bitmaps[c];
            var data = new Color[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                // White, premultiplied by the glyph's coverage.
                data[i] = new Color(pixels[i], pixels[i], pixels[i], pixels[i]);
            }
            glyph.Rect = new Rectangle(rect.X, rect.Y, glyph.Rect.Width, glyph.Rect.Height);
            glyph.Texture = atlas;
            atlas.SetData(0, glyph.Rect, data, 0, data.Length);
            font.Glyphs[c] = glyph;
            return true;
        }

        /// <summary>
        /// The width of the widest line and the line height times the number of lines.
        /// </summary>
        public Vector2 MeasureString(int font, StringBuilder text)
        {
            Font f = fonts[font];
            float width = 0;
            float lineWidth = 0;
            int lines = 1;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    lines++;
                    lineWidth = 0;
                    continue;
                }
                FetchGlyph(text[i], font, out GlyphInfo glyph);
                lineWidth += glyph.Advance;
                width = Math.Max(width, lineWidth);
            }
            return new Vector2(width, lines * f.LineHeight);
        }

        public Vector2 MeasureString(int font, string text)
        {
            return MeasureString(font, new StringBuilder(text));
        }

        /// <summary>
        /// Queues one textured quad a glyph into the path renderer, the top of the first line at
        /// (x, y), turned by rotation (radians) about that point and scaled.
        /// </summary>
        public void DrawText(PathRenderer pathRenderer, StringBuilder text, int font, float x, float y, float rotation, Vector2 scale, Color color)
        {
            Font f = fonts[font];
            pathRenderer.Save();
            pathRenderer.Translate(x, y);
            pathRenderer.Rotate(rotation);
            pathRenderer.Scale(scale.X, scale.Y);
            float penX = 0;
            float baseline = f.Ascender;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    penX = 0;
                    baseline += f.LineHeight;
                    continue;
                }
                FetchGlyph(text[i], font, out GlyphInfo glyph);
                if (glyph.Texture != null)
                {
                    pathRenderer.DrawImage(glyph.Texture, glyph.Rect.X, glyph.Rect.Y, glyph.Rect.Width, glyph.Rect.Height,
                        penX + glyph.Left, baseline - glyph.Top, glyph.Rect.Width, glyph.Rect.Height, color);
                }
                penX += glyph.Advance;
            }
            pathRenderer.Restore();
        }
    }
}
