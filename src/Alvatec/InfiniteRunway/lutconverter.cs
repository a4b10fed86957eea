/*
 * Declares a class that holds a lookup table as one flat float array, together with its three axis
 * resolutions, source format and option flags. Alongside these it keeps a set of pixel and value
 * size fields, and it exposes merge, Init, resize and colour-setter methods that take an offset.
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
    class lutF
    {
        public float[] values;//Array of colour/value tuple data
        public uint xres;//X resolution
        public uint yres;//Y resolution
        public uint zres;//Z resolution
        public LutFormat format;//Source format of the LUT
        public int options;//Other options from the LUT
        public bool unit;

        public uint zresMin1;//zres-1
        public uint bpp;

        /// <summary>
        /// These counts are public fields that any caller can assign, and nothing in the class ties
        /// them to values.Length.
        /// </summary>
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

        public void merge(lutF rgb, lutF a)
        {
        }

        public void Init(uint width, uint height, uint depth, uint bpp, LutFormat format, bool unit, int options)
        {
        }

        public void resize()
        {
        }

        public void resize(lutF from, bool unit, int options)
        {
        }

        public void resize(uint width, uint height, uint depth, uint bpp, LutFormat format, bool unit, int options)
        {
        }

        /// <summary>
        /// The SetRGB overloads differ only in how the colour arrives: a single float, three
        /// floats, or a Vector3 passed by ref.
        /// </summary>
        public void SetRGB(uint offset, float f)
        {
        }

        public void SetRGB(uint offset, float r, float g, float b)
        {
        }

        public void SetRGB(uint offset, ref Vector3 rgb)
        {
        }

        public void SetRGBA(uint offset, ref Vector4D rgba)
        {
        }

        public void SetRGBA(uint offset, ref Vector4 rgba)
        {
        }

        public void SetRGBAA(uint offset, ref Vector4 rgba, float a)
        {
        }

        public void SetRGBA(uint offset, ref Vector3 rgb, float a)
        {
        }

        public void SetRGBA(uint offset, ref Vector3D rgb, double a)
        {
        }
    }
}
