using System;
namespace Alvatec.Framework
{
	public static class SpaceFillingCurve
	{
		/// <summary>
		/// Convert a Hilbert index to grid coordinates.
		/// </summary>
		public static void ReverseHilbert(int order, int hilbert, out int ox, out int oy)
		{
			int outX = 0;
			int outY = 0;

			// Reads two bits of hilbert per level, lowest first, while size doubles up to
			// 2^(order-1). With order 0 the result is (0,0). For order 1, indices 0,1,2,3 map to
			// (0,0),(0,1),(1,1),(1,0).
			for (int size = 1; size < (1 << order); hilbert >>= 2, size <<= 1)
			{
				long quadrant = hilbert & 3L;

				switch (quadrant)
				{
					// Quadrant 0 transposes the sub-curve built so far.
					case 0:
					{
						int t = outX;
						outX = outY;
						outY = t;
						break;
					}
					case 1:
						outY |= size;
						break;
					case 2:
						outX |= size;
						outY |= size;
						break;
					case 3:
					{
						int t = outX;
						// Quadrant 3 transposes and mirrors the lower block, then moves it into
						// the high-x half. For size 1 with (0,0), this yields (1,0).
						outX = outY ^ ((size << 1) - 1);
						outY = t ^ ((size << 1) - 1) ^ size;
						break;
					}
				}
			}

		ox = outX;
		oy = outY;
		}

		/// <summary>
		/// Construct a Morton index from two integers representing the X and Y coordinates of a grid.
		/// https://stackoverflow.com/questions/29324470/how-to-calculate-the-morton-encode-when-its-2-integers-in-java
		/// </summary>
		/// <param name="x">A U32 representing the grid's x coordinate.</param>
		/// <param name="y">A U32 representing the grid's y coordinate.</param>
		/// <returns>A Morton index</returns>
		public static ulong MortonEncode(ulong x, ulong y)
		{
			// Spreads the low 32 bits so that bit i moves to bit 2i. Higher bits are dropped by
			// the first mask. For example, 3 (0b11) becomes 0b101.
			x = (x | (x << 16)) & 0x0000FFFF0000FFFFL;
			x = (x | (x << 8)) & 0x00FF00FF00FF00FFL;
			x = (x | (x << 4)) & 0x0F0F0F0F0F0F0F0FL;
			x = (x | (x << 2)) & 0x3333333333333333L;
			x = (x | (x << 1)) & 0x5555555555555555L;

			y = (y | (y << 16)) & 0x0000FFFF0000FFFFL;
			y = (y | (y << 8)) & 0x00FF00FF00FF00FFL;
			y = (y | (y << 4)) & 0x0F0F0F0F0F0F0F0FL;
			y = (y | (y << 2)) & 0x3333333333333333L;
			y = (y | (y << 1)) & 0x5555555555555555L;

			// x fills the even bits and y the odd bits. For example, x=1 and y=2 give 1 | (4 << 1)
			// = 9.
			return x | (y << 1);
		}

		/// <summary>
		/// Encode a list of coordinates as morton.
		/// </summary>
		public static void MortonEncode(int[] xy, ulong[] morton, int count)
		{
			for (int i = 0; i < count; i++)
			{
				// xy holds count packed (x, y) pairs, so it needs at least 2*count entries. morton
				// needs at least count entries.
				ulong x = (ulong)xy[i * 2];
				ulong y = (ulong)xy[i * 2 + 1];

				x = (x | (x << 16)) & 0x0000FFFF0000FFFFL;
				x = (x | (x << 8)) & 0x00FF00FF00FF00FFL;
				x = (x | (x << 4)) & 0x0F0F0F0F0F0F0F0FL;
				x = (x | (x << 2)) & 0x3333333333333333L;
				x = (x | (x << 1)) & 0x5555555555555555L;

				y = (y | (y << 16)) & 0x0000FFFF0000FFFFL;
				y = (y | (y << 8)) & 0x00FF00FF00FF00FFL;
				y = (y | (y << 4)) & 0x0F0F0F0F0F0F0F0FL;
				y = (y | (y << 2)) & 0x3333333333333333L;
				y = (y | (y << 1)) & 0x5555555555555555L;

				morton[i] =  x | (y << 1);
			}
		}

		/// <summary>
		/// Encode a list of coordinates as morton.
		/// </summary>
		public static void MortonEncode(int[] xy, uint[] morton, int count)
		{
			for (int i = 0; i < count; i++)
			{
				uint x = (uint)xy[i * 2];
				uint y = (uint)xy[i * 2 + 1];

				// The first mask keeps only 16 bits per axis, so each coordinate must be at most
				// 65535. Then (65535, 65535) encodes to 0xFFFFFFFF.
				x = (x | (x << 16)) & 0x0000FFFFu;
				x = (x | (x << 8)) & 0x00FF00FFu;
				x = (x | (x << 4)) & 0x0F0F0F0Fu;
				x = (x | (x << 2)) & 0x33333333u;
				x = (x | (x << 1)) & 0x55555555u;

				y = (y | (y << 16)) & 0x0000FFFFu;
				y = (y | (y << 8)) & 0x00FF00FFu;
				y = (y | (y << 4)) & 0x0F0F0F0Fu;
				y = (y | (y << 2)) & 0x33333333u;
				y = (y | (y << 1)) & 0x55555555u;

				morton[i] = x | (y << 1);
			}
		}

		/// <summary>
		/// Decodes a Morton index back into two integers which indicate X and Y Coordinates in a grid.
		/// </summary>
		/// <param name="morton">A Morton index</param>
		/// <param name="x">A U32 representing the grid's x-coordinate</param>
		/// <param name="y">A U32 representing the grid's y-coordinate</param>
		public static void MortonDecode(ulong morton, out ulong x, out ulong y)
		{
			x = morton;
			// This is the inverse of the 64-bit MortonEncode: keep the even bits and pack them
			// back together. y is shifted down one bit first. For example, 9 decodes to x=1 and
			// y=2.
			x = x & 0x5555555555555555L;
			x = (x | (x >> 1)) & 0x3333333333333333L;
			x = (x | (x >> 2)) & 0x0F0F0F0F0F0F0F0FL;
			x = (x | (x >> 4)) & 0x00FF00FF00FF00FFL;
			x = (x | (x >> 8)) & 0x0000FFFF0000FFFFL;
			x = (x | (x >> 16)) & 0x00000000FFFFFFFFL;

			y = (morton >> 1);
			y = y & 0x5555555555555555L;
			y = (y | (y >> 1)) & 0x3333333333333333L;
			y = (y | (y >> 2)) & 0x0F0F0F0F0F0F0F0FL;
			y = (y | (y >> 4)) & 0x00FF00FF00FF00FFL;
			y = (y | (y >> 8)) & 0x0000FFFF0000FFFFL;
			y = (y | (y >> 16)) & 0x00000000FFFFFFFFL;
		}

		/// <summary>
		/// Decodes a Morton index back into two integers which indicate X and Y Coordinates in a grid.
		/// </summary>
		/// <param name="morton">A Morton index</param>
		/// <param name="x">A U32 representing the grid's x-coordinate</param>
		/// <param name="y">A U32 representing the grid's y-coordinate</param>
		public static void MortonDecode(uint morton, out uint x, out uint y)
		{
			// This is the inverse of the 32-bit encoder, so each result fits in 16 bits.
			x = morton;
			x = x & 0x55555555u;
			x = (x | (x >> 1)) & 0x33333333u;
			x = (x | (x >> 2)) & 0x0F0F0F0Fu;
			x = (x | (x >> 4)) & 0x00FF00FFu;
			x = (x | (x >> 8)) & 0x0000FFFFu;
			x = (x | (x >> 16)) & 0xFFFFFFFFu;

			y = (morton >> 1);
			y = y & 0x55555555u;
			y = (y | (y >> 1)) & 0x33333333u;
			y = (y | (y >> 2)) & 0x0F0F0F0Fu;
			y = (y | (y >> 4)) & 0x00FF00FFu;
			y = (y | (y >> 8)) & 0x0000FFFFu;
			y = (y | (y >> 16)) & 0xFFFFFFFFu;
		}
	}
}
