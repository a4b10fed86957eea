/*
 * Allocates sub-rectangles inside a fixed width by height area by keeping a list of free
 * rectangles. TryPack takes the free rectangle that fits with the least leftover area and places
 * the request at its top-left corner. It then splits the rest into up to two new free rectangles
 * and removes the one it used. Clear resets the list to the single full area.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
	public class RectanglePacker
	{
		public int Width { get; private set; }
		public int Height { get; private set; }
		private readonly List<Rectangle> freeRectangles;

		public RectanglePacker(int width, int height)
		{
			freeRectangles = new List<Rectangle>(2048);
			freeRectangles.Add(new Rectangle { X = 0, Y = 0, Width = width, Height = height });
			Width = width;
			Height = height;
		}

		/// <summary>
		/// Adds the area back exactly as given, without merging it with neighbouring free
		/// rectangles.
		/// </summary>
		public void Free(ref Rectangle oldRectangle) {
			freeRectangles.Add(oldRectangle);
		}

		/// <summary>
		/// Returns false and leaves bestRectangle untouched when nothing fits; an exact size match
		/// ends the search at once.
		/// </summary>
		public bool TryPack(int width, int height, ref Rectangle bestRectangle)
		{
			// bestShortSideFit holds the smallest leftover area found so far, and bestAreaFit
			// holds the index of that free rectangle.
			int bestShortSideFit = int.MaxValue;
			int bestAreaFit = -1;
			Rectangle usedRectangle, free, remaining;
			int leftoverHoriz, leftoverVert;
			bool horizontalSplit;

			for (int i = 0; i < freeRectangles.Count; ++i)
			{
				Rectangle freeRectangle = freeRectangles[i];
				if (width == freeRectangle.Width && height == freeRectangle.Height)
				{
					bestRectangle.X = freeRectangle.X;
					bestRectangle.Y = freeRectangle.Y;
					bestRectangle.Width = width;
					bestRectangle.Height = height;
					bestAreaFit = i;
					break;
				}
				else if (width <= freeRectangle.Width && height <= freeRectangle.Height) {
					int areaFit = freeRectangle.Width * freeRectangle.Height - width * height;
					if (areaFit < bestShortSideFit) {
						bestRectangle.X = freeRectangle.X;
						bestRectangle.Y = freeRectangle.Y;
						bestRectangle.Width = width;
						bestRectangle.Height = height;
						bestShortSideFit = areaFit;
						bestAreaFit = i;
					}
				}
			}

			// no free space available
			if (bestAreaFit == -1)
			{
				return false;
			}

			// Split for rectangle we just placed
			free = freeRectangles[bestAreaFit];
			leftoverHoriz = free.Width - bestRectangle.Width;
			leftoverVert = free.Height - bestRectangle.Height;
			// Example: a 100x100 free rectangle and a 30x20 request leave 70 across and 80 down;
			// 30*80=2400 > 70*20=1400, so remaining becomes (0,20,100,80) and usedRectangle
			// becomes (30,0,70,20).
			horizontalSplit = (bestRectangle.Width * leftoverVert) > (leftoverHoriz * bestRectangle.Height);

			remaining = new Rectangle
			{
				X = free.X,
				Y = free.Y + bestRectangle.Height,
				Width = horizontalSplit ? free.Width : bestRectangle.Width,
				Height = leftoverVert
			};
			usedRectangle = new Rectangle
			{
				X = free.X + bestRectangle.Width,
				Y = free.Y,
				Width = leftoverHoriz,
				Height = horizontalSplit ? bestRectangle.Height : free.Height
			};

			// add them
			if (remaining.Width > 0 && remaining.Height > 0) {
				freeRectangles.Add(remaining);
			}

			if (usedRectangle.Width > 0 && usedRectangle.Height > 0)
			{
				freeRectangles.Add(usedRectangle);
			}

			// free up current place
			if (bestAreaFit != (freeRectangles.Count - 1))
			{
				freeRectangles[bestAreaFit] = freeRectangles[freeRectangles.Count - 1];
			}
			freeRectangles.RemoveAt(freeRectangles.Count - 1);

			return true;
		}

		public void Clear()
		{
			freeRectangles.Clear();
			freeRectangles.Add(new Rectangle { X = 0, Y = 0, Width = Width, Height = Height });
		}
	}
}
