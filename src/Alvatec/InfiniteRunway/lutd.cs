/*
 * Holds a lookup table as a flat array of doubles, with bpp interleaved channels per pixel and the
 * depth axis folded into the row width. Init derives every size and offset field from the three
 * resolutions and bpp. resize calls Init, then allocates a zeroed array and, for unit four-channel
 * tables, sets alpha to 1. The setters and merge write channels at a value offset, so a table must
 * be resized before they are used.
 */
using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    class lutD
    {
        /// <summary>
        /// Holds valueCount doubles after resize; a pixel's channels start at its pixel index times
        /// bpp.
        /// </summary>
        public double[] values;

        public uint xres;
        public uint yres;
        public uint zres;

        public LutFormat format;

        public int options;
        public bool unit;

        public uint zresMin1;
        public uint bpp;

        public uint pixelCount;
        public uint valueCount;

        public uint pixelWidth;
        public uint pixelDepth;
        public uint pixelHeight;

        public uint valueWidth;
        public uint valueDepth;
        public uint valueHeight;

        /// <summary>
        /// pixelWidth_Min1 is the last column index; pixelHeight_Min1 is the pixel offset where the
        /// last row starts, not a count.
        /// </summary>
        public uint pixelWidth_Min1;
        public uint pixelHeight_Min1;

        /// <summary>
        /// Takes RGB from rgb and alpha from the first channel of a at the same offset, so both
        /// need this table's bpp and pixel count, and bpp must be at least 4.
        /// </summary>
        public void merge(lutD rgb, lutD a) {
            for (uint i = 0; i < pixelCount; i++) {
                uint off = i * bpp;
                double r = rgb.values[off];
                values[off] = r;
                values[off + 1] = rgb.values[off + 1];
                values[off + 2] = rgb.values[off + 2];
                // Alpha is copied as is; alpha is read from the first channel of the alpha table.
                values[off + 3] = a.values[off];
            }
        }

        public void Init(uint width, uint height, uint depth, uint bpp, LutFormat format, bool unit, int options) {
            xres = width;
            yres = height;
            zres = depth;

            this.bpp = bpp;
            this.format = format;
            this.options = options;
            this.unit = unit;

			// With xres 4, yres 3, zres 2 and bpp 4, pixelWidth is 8, pixelCount is 24, valueCount
			// is 96, valueWidth is 32 and pixelHeight_Min1 is 16.
			pixelWidth = xres * zres;
			pixelHeight = yres;
			pixelDepth = xres;
			pixelCount = pixelWidth * pixelHeight;
            valueCount = pixelCount * this.bpp;

			valueWidth = pixelWidth * this.bpp;
			valueDepth = pixelDepth * this.bpp;
			valueHeight = pixelHeight * this.bpp;

			zresMin1 = zres - 1;
			pixelWidth_Min1 = pixelWidth - 1;
			pixelHeight_Min1 = (pixelHeight - 1) * pixelWidth;
		}

        /// <summary>
        /// Reallocates with the current settings, which discards all stored values.
        /// </summary>
        public void resize()
        {
            resize(xres, yres, zres, bpp, format, unit, options);
        }

        /// <summary>
        /// Copies only the dimensions, bpp and format of from; unit and options come from the
        /// arguments.
        /// </summary>
        public void resize(lutD from, bool unit, int options)
        {
            resize(from.xres, from.yres, from.zres, from.bpp, from.format, unit, options);
        }

        public void resize(uint width, uint height, uint depth, uint bpp, LutFormat format, bool unit, int options) {
			Init(width, height, depth, bpp, format, unit, options);

            values = new double[valueCount];
            for (int i = 0; i < valueCount; i++) {
                values[i] = 0;
            }
			// Unit four-channel tables start opaque, with alpha 1 and colour 0.
			if (unit && bpp == 4)
				for (uint i = 0; i < pixelCount; i++)
					values[i * this.bpp + 3] = 1;
		}

		/// <summary>
		/// The offset is a value index, that is, a pixel index times bpp; all three colour channels
		/// get the same value.
		/// </summary>
		public void SetRGB(uint offset,double f) {
            values[offset] = f;
            values[offset + 1] = f;
            values[offset + 2] = f;
        }

        public void SetRGB(uint offset,double r,double g,double b) {
            values[offset] = r;
            values[offset + 1] = g;
            values[offset + 2] = b;
        }

        public void SetRGB(uint offset,ref Vector3D rgb) {
            values[offset] = rgb.X;
            values[offset + 1] = rgb.Y;
            values[offset + 2] = rgb.Z;
        }

        public void SetRGBA(uint offset,ref Vector4D rgba) {
            values[offset] = rgba.X;
            values[offset + 1] = rgba.Y;
            values[offset + 2] = rgba.Z;
            values[offset + 3] = rgba.W;
        }

        /// <summary>
        /// Alpha comes from a, and rgba.W is ignored.
        /// </summary>
        public void SetRGBAA(uint offset,ref Vector4D rgba,double a) {
            values[offset] = rgba.X;
            values[offset + 1] = rgba.Y;
            values[offset + 2] = rgba.Z;
            values[offset + 3] = a;
        }

        public void SetRGBA(uint offset,ref Vector3D rgb,double a) {
            values[offset] = rgb.X;
            values[offset + 1] = rgb.Y;
            values[offset + 2] = rgb.Z;
            values[offset + 3] = a;
        }
    }
}
