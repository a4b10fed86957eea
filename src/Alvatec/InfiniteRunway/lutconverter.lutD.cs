/*
 * A lookup table kept as one flat array of doubles beside public fields for its resolution on
 * three axes, its source format, its options and a set of precomputed counts and sizes. Callers
 * read and write the fields directly. The Init, resize, merge and Set overloads take the
 * dimensions, bpp, format, unit flag and options that those fields hold.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Newtonsoft.Json;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{

    /// <summary>
    /// Double-precision version of lutF, with the same fields and overloads.
    /// </summary>
    class lutD
    {
        public double[] values;//Array of colour/value tuple data
        public uint xres;//X resolution
        public uint yres;//Y resolution
        public uint zres;//Z resolution
        public LutFormat format;//Source format of the LUT
        public int options;//Other options from the LUT
        public bool unit;

        public uint zresMin1;//zres-1
        public uint bpp;

        public uint pixelCount;
        public uint valueCount;

        public uint pixelWidth;
        public uint pixelDepth;
        public uint pixelHeight;
        public uint valueWidth;
        public uint valueDepth;
        public uint valueHeight;
        public uint pixelWidth_Min1;
        public uint pixelHeight_Min1;

        public void merge(lutD rgb, lutD a)
        {
        }

        public void Init(uint width, uint height, uint depth, uint bpp, LutFormat format, bool unit, int options)
        {
        }

        public void resize()
        {
        }

        public void resize(lutD from, bool unit, int options)
        {
        }

        public void resize(uint width, uint height, uint depth, uint bpp, LutFormat format, bool unit, int options)
        {
        }

        public void SetRGB(uint offset, double f)
        {
        }

        public void SetRGB(uint offset, double r, double g, double b)
        {
        }

        public void SetRGB(uint offset, ref Vector3D rgb)
        {
        }

        public void SetRGBA(uint offset, ref Vector4D rgba)
        {
        }

        /// <summary>
        /// Takes a separate alpha argument alongside a full Vector4D, matching lutF.SetRGBAA.
        /// </summary>
        public void SetRGBAA(uint offset, ref Vector4D rgba, double a)
        {
        }

        public void SetRGBA(uint offset, ref Vector3D rgb, double a)
        {
        }
    }
}
