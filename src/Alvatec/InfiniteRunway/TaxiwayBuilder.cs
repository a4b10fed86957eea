/*
 * Turns airport scenery into batched triangle geometry: painted taxiway and runway lines become
 * mitred ribbons, pavement outlines become tessellated polygons, and a satellite tile becomes a
 * single textured quad. Each build method transforms its world-space input through the inverse of
 * the current transform into local space, using the shared points scratch array. It reserves room
 * through EnsureDrawCommand and then appends vertices and indices to the growing CPU arrays,
 * extending that draw command's bounding box as it goes. Build copies the accumulated arrays into
 * pooled GPU buffers for Draw, while Flush hands the CPU arrays to a caller and resets the
 * counters. SetTransform must be called before building, since it is the only place InvTransform
 * is computed.
 */
using System;
using System.Runtime.CompilerServices;

using LibTessDotNet;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Alvatec.Framework;

using Vector3 = Microsoft.Xna.Framework.Vector3;
using Coordinate = Alvatec.InfiniteRunway.Coordinate;
using PathNode = Alvatec.InfiniteRunway.PathNode<Alvatec.InfiniteRunway.Coordinate>;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Holds one growing batch of geometry and a list of draw commands that split it by texture,
	/// layer and output; every build method appends to the same vertices, indices and drawCommands
	/// until Flush resets them.
	/// </summary>
	public class TaxiwayBuilder
	{
		public TaxiwayBuilder()
		{
			points = new TaxiwayBuilder.Point[256];
			drawCommands = new BuildingBuilder.DrawCommand[256];
			vertices = new VertexPositionNormalTexture[256];
			// With 256 vertices this gives (128 - 1) * 6 = 762 indices; EnsureDrawCommand grows
			// the array whenever a build needs more.
			indices = new int[((vertices.Length / 2) - 1) * 6];

			state.Transform = MatrixD.Identity;
			pointCount = 0;
		}

		/// <summary>
		/// Hands out the live internal arrays, not copies. EnsureDrawCommand may replace them with
		/// Array.Resize, so references taken before a later build can stop reflecting the builder's
		/// data.
		/// </summary>
		public void GetVertices(out VertexPositionNormalTexture[] vertices, out int[] indices)
		{
			vertices = this.vertices;
			indices = this.indices;
		}


		/// <summary>
		/// Set the current active transform
		/// </summary>
		public void SetTransform(MatrixD transform)
		{
			// The inverse is kept alongside so each build method can move world points into local
			// space, while draw commands record Transform as TransformToWorld to carry them back.
			state.Transform = transform;
			state.InvTransform = MatrixD.Invert(transform);
		}

		/// <summary>
		/// Returns the current transform
		/// </summary>
		public void GetTransform(out MatrixD transform)
		{
			transform = state.Transform;
		}

		/// <summary>
		/// Begin a new stroke, effectively erasing all points
		/// We do this instead of newing up a new list to
		/// prevent generating garbage and GC overhead
		/// </summary>
		public void Begin()
		{
			// Only the count is reset; stale Point data stays in the array and is overwritten as
			// new points are added.
			pointCount = 0;
		}

		/// <summary>
		/// Maps from LineType to UV sub-rectangle in the markings texture.
		/// </summary>
		public static RectangleF GetMarkingUV(LineType lineType)
		{
			// X is always 0 and width 1, so only the V band changes: Y is the start row and Height
			// the extent, written as n/2048 fractions. For SolidYellow that is Y = 445/2048 ≈
			// 0.2173 and Height = 18/2048 ≈ 0.0088; a negative height makes the band run upward
			// from Y.
			switch (lineType)
			{
				case LineType.SingleDashedYellow: return new RectangleF(0.0f, 0.0f, 1.0f, 28.0f / 2048.0f);
				case LineType.SingleDashedWhiteStopBar: return new RectangleF(0.0f, 178.0f / 2048.0f, 1.0f, 38.0f / 2048.0f);
				case LineType.SolidYellow: return new RectangleF(0.0f, 445.0f / 2048.0f, 1.0f, 18.0f / 2048.0f);
				case LineType.RunwaySurfaceTypeBituminous: return new RectangleF(0.0f, 1425.0f / 2048.0f, 1.0f, 50.0f / 2048.0f);
				case LineType.DoubleDashedYellow: return new RectangleF(0.0f, 669.0f / 2048.0f, 1.0f, 49.0f / 2048.0f);
				case LineType.SingleDashedWhiteBoldSlanted: return new RectangleF(0.0f, 1729.0f / 2048.0f, 1.0f, -78.0f / 2048.0f);
				case LineType.SolidWhite: return new RectangleF(0.0f, 388.0f / 2048.0f, 1.0f, 17.0f / 2048.0f);
				case LineType.SingleDashedWhite: return new RectangleF(0.0f, 1412.0f / 2048.0f, 1.0f, -38.0f / 2048.0f);
				case LineType.DoubleSingleDashedWhite: return new RectangleF(0.0f, 316.0f / 2048.0f, 1.0f, 43.0f / 2048.0f);
				case LineType.DoubleSingleDashedWhite2: return new RectangleF(0.0f, 1306.0f / 2048.0f, 1.0f, 57.0f / 2048.0f);
				case LineType.RunwayThreshold: return new RectangleF(0.0f, 503.0f / 2048.0f, 1.0f, 55.0f / 2048.0f);
				case LineType.RunwayThreshold2: return new RectangleF(0.0f, 1495.0f / 2048.0f, 1.0f, 63.0f / 2048.0f);
				case LineType.RunwayThresholdWhite: return new RectangleF(0.0f, 588.0f / 2048.0f, 1.0f, 55.0f / 2048.0f);
				case LineType.RunwayThresholdLight: return new RectangleF(0.0f, 1570.0f / 2048.0f, 1.0f, 83.0f / 2048.0f);
				case LineType.DoubleSolidWhite: return new RectangleF(0.0f, 798.0f / 2048.0f, 1.0f, -48.0f / 2048.0f);
				case LineType.DoubleSolidBlack: return new RectangleF(0.0f, 1814.0f / 2048.0f, 1.0f, -88.0f / 2048.0f);
				case LineType.RunwaySurfaceTypeConcrete: return new RectangleF(0.0f, 938.0f / 2048.0f, 1.0f, -108.0f / 2048.0f);
				case LineType.Hatched: return new RectangleF(0.0f, 1949.0f / 2048.0f, 1.0f, -137.0f / 2048.0f);
				case LineType.DottedGreen: return new RectangleF(0.0f, 139.0f / 2048.0f, 1.0f, 19.0f / 2048.0f);
				case LineType.DottedWhite3Dot: return new RectangleF(0.0f, 970.0f / 2048.0f, 1.0f, 22.0f / 2048.0f);
				case LineType.DottedWhite: return new RectangleF(0.0f, 1995.0f / 2048.0f, 1.0f, -33.0f / 2048.0f);
				// 0.013671875 equals 28/2048, so unlisted types get the same band as
				// SingleDashedYellow.
				default: return new RectangleF(0.0f, 0.0f, 1.0f, 0.013671875f);
			}
		}

		/// <summary>
		/// Supplies the per-type stroke used by BuidLines: LineWidth in local units across the
		/// ribbon, StrokeStyleScaleX as the distance along the line per one U repeat, and
		/// StrokeStyleOffsetY and StrokeStyleScaleY as the V band, matching GetMarkingUV case by
		/// case. For SolidYellow, a point 10 units along gets U = 10 / 18 ≈ 0.556.
		/// </summary>
		private static void GetStrokeStyle(LineType lineType, out float LineWidth, out float StrokeStyleScaleX, out float StrokeStyleScaleY, out float StrokeStyleOffsetY)
		{
			// These defaults apply to every type without a case below, such as DottedText and the
			// surface types, which BuidLines gives their own texture coordinates anyway.
			LineWidth = 0.3f;
			StrokeStyleScaleX = 3000.0f;
			StrokeStyleScaleY = (28.0f / 2048.0f);
			StrokeStyleOffsetY = 0.0f;

			switch (lineType)
			{
				case LineType.SingleDashedYellow:
					LineWidth = 0.3f;
					StrokeStyleScaleX = 3000.0f;
					StrokeStyleScaleY = (28.0f / 2048.0f) * 1.0f;
					StrokeStyleOffsetY = 0.0f;
					break;
				case LineType.SingleDashedWhiteStopBar:
					LineWidth = 0.6f;
					StrokeStyleScaleX = 24.0f;
					StrokeStyleScaleY = (38.0f / 2048.0f);
					StrokeStyleOffsetY = (178.0f / 2048.0f);
					break;
				case LineType.SolidYellow:
					LineWidth = 0.15f;
					StrokeStyleScaleX = 18.0f;
					StrokeStyleScaleY = (18.0f / 2048.0f);
					StrokeStyleOffsetY = (445.0f / 2048.0f);
					break;
				case LineType.RunwaySurfaceTypeBituminous:
					LineWidth = 0.45f;
					StrokeStyleScaleX = 18.0f;
					StrokeStyleScaleY = (50.0f / 2048.0f);
					StrokeStyleOffsetY = (1425.0f / 2048.0f);
					break;
				case LineType.DoubleDashedYellow:
					LineWidth = 0.45f;
					StrokeStyleScaleX = 30.0f;
					StrokeStyleScaleY = (49.0f / 2048.0f);
					StrokeStyleOffsetY = (669.0f / 2048.0f);
					break;
				case LineType.SingleDashedWhiteBoldSlanted:
					LineWidth = 0.75f;
					StrokeStyleScaleX = 30.0f;
					// A negative ScaleY makes the outer vertices' V equal offset + scaleY, below
					// the offset, so the band is sampled flipped across the line's width.
					StrokeStyleScaleY = ((float)-78.0f / 2048.0f);
					StrokeStyleOffsetY = (1729.0f / 2048.0f);
					break;
				case LineType.SolidWhite:
					LineWidth = 0.3f;
					StrokeStyleScaleX = 30.0f;
					StrokeStyleScaleY = (17.0f / 2048.0f) * 1.0f;
					StrokeStyleOffsetY = (388.0f / 2048.0f) * 1.0f;
					break;
				case LineType.SingleDashedWhite:
					LineWidth = 0.6f;
					StrokeStyleScaleX = 30.0f;
					StrokeStyleScaleY = ((float)-38.0f / 2048.0f);
					StrokeStyleOffsetY = (1412.0f / 2048.0f);
					break;
				case LineType.DoubleSingleDashedWhite:
					LineWidth = 0.9f;
					StrokeStyleScaleX = 36.4f;
					StrokeStyleScaleY = (43.0f / 2048.0f);
					StrokeStyleOffsetY = (316.0f / 2048.0f);
					break;
				case LineType.DoubleSingleDashedWhite2:
					LineWidth = 1.2f;
					StrokeStyleScaleX = 36.4f;
					StrokeStyleScaleY = (57.0f / 2048.0f);
					StrokeStyleOffsetY = (1306.0f / 2048.0f);
					break;
				case LineType.RunwayThreshold:
					LineWidth = 2.4f;
					StrokeStyleScaleX = 24.0f;
					StrokeStyleScaleY = (55.0f / 2048.0f);
					StrokeStyleOffsetY = (503.0f / 2048.0f);
					break;
				case LineType.RunwayThreshold2:
					LineWidth = 2.7f;
					StrokeStyleScaleX = 24.0f;
					StrokeStyleScaleY = (63.0f / 2048.0f);
					StrokeStyleOffsetY = (1495.0f / 2048.0f);
					break;
				case LineType.RunwayThresholdWhite:
					LineWidth = 0.45f;
					StrokeStyleScaleX = 12.0f;
					StrokeStyleScaleY = (55.0f / 2048.0f);
					StrokeStyleOffsetY = (588.0f / 2048.0f);
					break;
				case LineType.RunwayThresholdLight:
					LineWidth = 0.75f;
					StrokeStyleScaleX = 12.0f;
					StrokeStyleScaleY = (83.0f / 2048.0f);
					StrokeStyleOffsetY = (1570.0f / 2048.0f);
					break;
				case LineType.DoubleSolidWhite:
					LineWidth = 0.75f;
					StrokeStyleScaleX = 18.0f;
					StrokeStyleOffsetY = (798.0f / 2048.0f);
					StrokeStyleScaleY = ((float)-48.0f / 2048.0f);
					break;
				case LineType.DoubleSolidBlack:
					LineWidth = 0.45f;
					StrokeStyleScaleX = 18.0f;
					StrokeStyleOffsetY = (1814.0f / 2048.0f);
					StrokeStyleScaleY = ((float)-88.0f / 2048.0f);
					break;
				case LineType.RunwaySurfaceTypeConcrete:
					LineWidth = 2.1f;
					StrokeStyleScaleX = 18.0f;
					StrokeStyleOffsetY = (938.0f / 2048.0f);
					StrokeStyleScaleY = ((float)-108.0f / 2048.0f);
					break;
				case LineType.Hatched:
					LineWidth = 2.7f;
					StrokeStyleScaleX = 18.0f;
					StrokeStyleOffsetY = (1949.0f / 2048.0f);
					StrokeStyleScaleY = ((float)-137.0f / 2048.0f);
					break;
				case LineType.DottedGreen:
					LineWidth = 0.45f;
					StrokeStyleScaleX = 100.0f;
					StrokeStyleScaleY = (19.0f / 2048.0f);
					StrokeStyleOffsetY = (139.0f / 2048.0f);
					break;
				case LineType.DottedWhite3Dot:
					LineWidth = 0.45f;
					StrokeStyleScaleX = 30.0f;
					StrokeStyleScaleY = (22.0f / 2048.0f);
					StrokeStyleOffsetY = (970.0f / 2048.0f);
					break;
				case LineType.DottedWhite:
					LineWidth = 0.75f;
					StrokeStyleScaleX = 30.0f;
					StrokeStyleScaleY = ((float)-33.0f / 2048.0f);
					StrokeStyleOffsetY = (1995.0f / 2048.0f);
					break;
			}	// switch()
		}

		/// <summary>
		/// Static and shared by every builder. BuidLines loads all three on first use;
		/// AddSatelliteTile and BuildPavements pass whatever the PBR and emissive fields hold at
		/// their call, so those carry the textures only once BuidLines has run.
		/// </summary>
		public static Texture2D markingsTextureAlbedo = null;
		static Texture2D markingsTexturePBR = null;
		static Texture2D markingsTextureEmissive = null;
		public void BuildLine(SceneryManagerTaxiwayLine objectInfo)
		{
			// A line needs at least two points to form one segment.
			if (objectInfo.BezierPoints.Count <= 1)
			{
				return;
			}

			// Makes EnsureDrawCommand open a separate draw command for this line even when its
			// texture, layer and output match the previous one.
			forceNewDrawCall = true;

			// Remembers the first vertex of this line so the polygon count below covers only what
			// BuidLines adds.
			int start = vertexCount;

			pointCount = 0;

			// Build the list of points
			int numNodes = objectInfo.BezierPoints.Count;
			for (int frameIndex = 0; frameIndex < numNodes; ++frameIndex)
			{
				Vector3D p = objectInfo.BezierPoints[frameIndex];

				// Create more space if we need to
				if (pointCount + 1 > points.Length)
				{
					// Grows by ArrayGrowthFactor, or to exactly what is needed if that is larger:
					// 256 slots become 384.
					Array.Resize(ref points, Math.Max(pointCount + 1, (int)(points.Length * ArrayGrowthFactor)));
				}

				// Transform the point to local space
				TransformPoint(ref p, ref state.InvTransform, ref p);

				// Should this point be added to the list?
				bool addPoint = true;
				if (pointCount >= 1)
				{
					var lastPoint = points[pointCount - 1];
					// Only exact coordinate matches are dropped, so consecutive duplicates never
					// produce a zero-length segment; near-equal points are kept.
					if (lastPoint.X == p.X &&
						lastPoint.Y == p.Y &&
						lastPoint.Z == p.Z)
					{
						// Not added as it's too close to the last point
						addPoint = false;
					}
				}

				if (addPoint)
				{
					// Add the point to the list
					points[pointCount].X = p.X;
					points[pointCount].Y = p.Y;
					points[pointCount].Z = p.Z;
					pointCount++;
				}
			}

			// Receives the deduplicated count, which can be smaller than BezierPoints.Count, and
			// reads points[0..pointCount).
			BuidLines(objectInfo, pointCount);

			int lineSection_boundingCount = vertexCount - start;
			// Integer division of the added vertex count: three points give two segments and 8
			// vertices, so 8 / 3 adds 2 to PolygonCount.
			int polyCount = (int)(lineSection_boundingCount / 3);
			objectInfo.PolygonCount += polyCount;
		}

		/// <summary>
		/// Returns a copy of the ring in clockwise order on a longitude/latitude plane. Each world
		/// point is converted to degrees and the shoelace-style sum of (lon2 - lon1) * (lat2 +
		/// lat1) is taken over every edge, including the closing one. A negative sum means
		/// counter-clockwise, so the copy is reversed.
		/// </summary>
		Vector3D[] CheckWindingOrder(Vector3D[] inputCcoordinates)
		{
			bool reverse = true;
			int index = 1;
			int prev = 0;
			// Starting with prev at the last point and index at 0 makes the first pair the closing
			// edge from the last point back to the first, so every edge of the ring is summed
			// exactly once. An empty array skips the loop and returns an empty array.
			if (reverse)
			{
				prev = inputCcoordinates.Length - 1;
				index = 0;
			}

			var coords = new Vector3D[inputCcoordinates.Length];

			double area = 0.0;
			while (index < inputCcoordinates.Length)
			{
				var p1 = inputCcoordinates[prev];
				var p2 = inputCcoordinates[index];

				// Only the angles are used; the elevation outputs are ignored, so winding is
				// judged on the ellipsoid surface.
				Geodesy.WorldToLatLon(Ellipsoid.Default, ref p1, out var lat1, out var lon1, out var elev1);
				Geodesy.WorldToLatLon(Ellipsoid.Default, ref p2, out var lat2, out var lon2, out var elev2);

				coords[index] = p2;
				// Example with corners (lon, lat) (0,0), (1,0), (1,1), (0,1): the only nonzero
				// term is the edge (1,1) to (0,1), giving (0 - 1) * (1 + 1) = -2, so that
				// counter-clockwise ring gets reversed.
				double angle = (MathHelperD.ToDegrees(lon2) - MathHelperD.ToDegrees(lon1)) * (MathHelperD.ToDegrees(lat2) + MathHelperD.ToDegrees(lat1));
				area += angle;

				prev = index++;
			}

			// A zero sum, as for degenerate or collinear rings, keeps the input order.
			if (area < 0.0)
			{
				Array.Reverse(coords);
			}

			return coords;
		}

		/// <summary>
		/// Adds one quad covering the given bounds at a fixed altitude, textured with the whole
		/// satellite image. The corners are converted to world positions, then to local space, and
		/// written as four vertices and two triangles into the current batch.
		/// </summary>
		internal void AddSatelliteTile(
			Texture2D currentSatelliteTile,
			RectangleD currentSatelliteTileBounds,
			double altitude)
		{

			// Declare variables including only once outside loops
			Vector3D A;
			Vector3D desiredOffsetFromCenter;

			// Corner order is Left-Bottom, Left-Top, Right-Top, Right-Bottom, which the texture
			// coordinates below rely on.
			PathNode[] pathCoords = new PathNode[4];
			pathCoords[0] = new PathNode()
			{
				Location = new Coordinate(currentSatelliteTileBounds.Left, currentSatelliteTileBounds.Bottom),
			};
			pathCoords[1] = new PathNode()
			{
				Location = new Coordinate(currentSatelliteTileBounds.Left, currentSatelliteTileBounds.Top),
			};
			pathCoords[2] = new PathNode()
			{
				Location = new Coordinate(currentSatelliteTileBounds.Right, currentSatelliteTileBounds.Top),
			};
			pathCoords[3] = new PathNode()
			{
				Location = new Coordinate(currentSatelliteTileBounds.Right, currentSatelliteTileBounds.Bottom),
			};

			bool closedLoop = false;
			pointCount = 0;

			// Build the list of points
			int numNodes = pathCoords.Length;
			var start_node = pathCoords[0];
			var end_node = pathCoords[numNodes - 1];

			if (start_node == end_node)
			{
				// Last node is also the start node
				closedLoop = true;
				numNodes--;
			}
			else
			{
				closedLoop = false;
			}


			for (int frameIndex = 0; frameIndex < numNodes; ++frameIndex)
			{
				PathNode p_node = pathCoords[frameIndex];
				// The first output is the world position used below; the second is not read here.
				Geodesy.LatLonToWorld(Ellipsoid.Default, p_node.Location.LatitudeRad, p_node.Location.LongitudeRad, altitude, out A, out desiredOffsetFromCenter);

				var p = A;

				// Create more space if we need to
				if (pointCount + 1 > points.Length)
				{
					Array.Resize(ref points, Math.Max(pointCount + 1, (int)(points.Length * ArrayGrowthFactor)));
				}

				// Transform the point to local space
				TransformPoint(ref p, ref state.InvTransform, ref p);

				// Should this point be added to the list?
				bool addPoint = true;
				if (pointCount >= 1)
				{
					var lastPoint = points[pointCount - 1];
					if (lastPoint.X == p.X &&
						lastPoint.Y == p.Y &&
						lastPoint.Z == p.Z)
					{
						// Not added as it's too close to the last point
						addPoint = false;
					}
				}

				if (addPoint)
				{
					// Add the point to the list
					points[pointCount].X = p.X;
					points[pointCount].Y = p.Y;
					points[pointCount].Z = p.Z;
					pointCount++;
				}
			}

			// From here the four corners are treated as an open strip, whatever the comparison
			// above decided.
			int n = pathCoords.Length;
			closedLoop = false;

			// With n = 4, this reserves the 4 vertices and 6 indices that are written for the
			// tile's two triangles.
			int vertCount = n;
			int idxCount = 6;
			// Not preceded by forceNewDrawCall, so the quad can share the previous draw command
			// when the tile texture, layer 255 and ColorPBR output match it and the vertex limit
			// is not reached.
			int startVertex = EnsureDrawCommand(PrimitiveType.TriangleList, vertCount, idxCount, currentSatelliteTile, markingsTexturePBR, markingsTextureEmissive, 255, EffectFeature.Output.ColorPBR);
			drawCommands[drawCommandCount - 1].TransformToWorld = state.Transform;

			int prevIndex = 0;
			int nextIndex = 1;

			if (closedLoop)
			{
				prevIndex = n - 1;
				nextIndex = 0;
			}

			double miterLength = 0.0;

			// Fills each corner's unit direction toward the next one and the segment length in the
			// X/Z plane; this and the next pass follow the same scheme as BuidLines.
			while (nextIndex < n)
			{
				var prev = points[prevIndex];
				var next = points[nextIndex];

				prev.dx = next.X - prev.X;
				prev.dz = next.Z - prev.Z;
				double d2 = prev.dx * prev.dx + prev.dz * prev.dz;

				// Normalise
				prev.Length = 0.0;
				double scaleFactor = 1.0;

				if (d2 > 0.0)
				{
					prev.Length = Math.Sqrt(d2);
					scaleFactor = 1.0 / prev.Length;
				}

				miterLength += prev.Length;

				prev.dx = prev.dx * scaleFactor;
				prev.dz = prev.dz * scaleFactor;
				points[prevIndex] = prev;

				prevIndex = nextIndex++;
			}

			// Clear unused so as to miter joins.
			if (!closedLoop)
			{
				if (nextIndex > 1)
				{
					points[nextIndex - 1].dx = points[nextIndex - 2].dx;
					points[nextIndex - 1].dz = points[nextIndex - 2].dz;
				}

				points[0].dmx = points[0].dz;
				points[0].dmz = -points[0].dx;

				prevIndex = 0;
				nextIndex = 1;
			}
			else
			{
				prevIndex = n - 1;
				nextIndex = 0;
			}

			while (nextIndex < n)
			{
				var prev = points[prevIndex];
				var next = points[nextIndex];

				// Unrotate prev segment
				double p1x = prev.dz;
				double p1z = -prev.dx;

				// Rotate next segment
				double p0x = next.dz;
				double p0z = -next.dx;

				// Averages the two perpendiculars and divides by their squared length, giving a
				// miter of length 1 / cos(half the turn); see BuidLines for a worked 90° case.
				next.dmx = (p0x + p1x) * 0.5;
				next.dmz = (p0z + p1z) * 0.5;
				double dmr2 = next.dmx * next.dmx + next.dmz * next.dmz;
				if (dmr2 > 0.000001)
				{
					double scale = 1.0 / dmr2;
					if (scale > 600.0)
					{
						scale = 600.0;
					}
					next.dmx *= scale;
					next.dmz *= scale;

					double cosAngle = next.dx * next.dmx + next.dz * next.dmz;
					next.CosAngle = cosAngle;
				}

				points[nextIndex].dmx = next.dmx;
				points[nextIndex].dmz = next.dmz;
				points[nextIndex].CosAngle = next.CosAngle;

				prevIndex = nextIndex++;
			}

			// Triangles (0,1,2) and (2,3,0) fan from the first corner to cover the quad.
			indices[indexCount++] = (startVertex + 0);
			indices[indexCount++] = (startVertex + 1);
			indices[indexCount++] = (startVertex + 2);
			indices[indexCount++] = (startVertex + 2);
			indices[indexCount++] = (startVertex + 3);
			indices[indexCount++] = (startVertex + 0);

			// The vertex slots start at vertexCount, which equals the startVertex returned above,
			// so these match the indices just written. They read points[0..3] directly, so the
			// four corners must stay distinct after transformation.
			ref VertexPositionNormalTexture v0 = ref vertices[vertexCount];
			ref VertexPositionNormalTexture v1 = ref vertices[vertexCount + 1];
			ref VertexPositionNormalTexture v2 = ref vertices[vertexCount + 2];
			ref VertexPositionNormalTexture v3 = ref vertices[vertexCount + 3];

			v0.Position.X = (float)points[0].X;
			v0.Position.Y = (float)points[0].Y;
			v0.Position.Z = (float)points[0].Z;
			v0.Normal.X = 0.0f;
			v0.Normal.Y = 1.0f;
			v0.Normal.Z = 0.0f;
			// UVs map Left to U = 0 and Right to U = 1, and Top to V = 0 and Bottom to V = 1, so
			// the image's first row lies along the Top edge.
			v0.TextureCoordinate.X = 0.0f;
			v0.TextureCoordinate.Y = 1.0f;

			v1.Position.X = (float)points[1].X;
			v1.Position.Y = (float)points[1].Y;
			v1.Position.Z = (float)points[1].Z;
			v1.Normal.X = 0.0f;
			v1.Normal.Y = 1.0f;
			v1.Normal.Z = 0.0f;
			v1.TextureCoordinate.X = 0.0f;
			v1.TextureCoordinate.Y = 0.0f;

			v2.Position.X = (float)points[2].X;
			v2.Position.Y = (float)points[2].Y;
			v2.Position.Z = (float)points[2].Z;
			v2.Normal.X = 0.0f;
			v2.Normal.Y = 1.0f;
			v2.Normal.Z = 0.0f;
			v2.TextureCoordinate.X = 1.0f;
			v2.TextureCoordinate.Y = 0.0f;

			v3.Position.X = (float)points[3].X;
			v3.Position.Y = (float)points[3].Y;
			v3.Position.Z = (float)points[3].Z;
			v3.Normal.X = 0.0f;
			v3.Normal.Y = 1.0f;
			v3.Normal.Z = 0.0f;
			v3.TextureCoordinate.X = 1.0f;
			v3.TextureCoordinate.Y = 1.0f;

			// Increment counters.
			vertexCount += 4;

			// Update stats
			ref var min = ref drawCommands[drawCommandCount - 1].Min;
			ref var max = ref drawCommands[drawCommandCount - 1].Max;

			// Grows the command's box to include each corner; the box starts inverted in
			// EnsureDrawCommand so the first vertex sets it.
			min.X = (v0.Position.X < min.X) ? v0.Position.X : min.X;
			min.Y = (v0.Position.Y < min.Y) ? v0.Position.Y : min.Y;
			min.Z = (v0.Position.Z < min.Z) ? v0.Position.Z : min.Z;
			max.X = (v0.Position.X > max.X) ? v0.Position.X : max.X;
			max.Y = (v0.Position.Y > max.Y) ? v0.Position.Y : max.Y;
			max.Z = (v0.Position.Z > max.Z) ? v0.Position.Z : max.Z;

			min.X = (v1.Position.X < min.X) ? v1.Position.X : min.X;
			min.Y = (v1.Position.Y < min.Y) ? v1.Position.Y : min.Y;
			min.Z = (v1.Position.Z < min.Z) ? v1.Position.Z : min.Z;
			max.X = (v1.Position.X > max.X) ? v1.Position.X : max.X;
			max.Y = (v1.Position.Y > max.Y) ? v1.Position.Y : max.Y;
			max.Z = (v1.Position.Z > max.Z) ? v1.Position.Z : max.Z;

			min.X = (v2.Position.X < min.X) ? v2.Position.X : min.X;
			min.Y = (v2.Position.Y < min.Y) ? v2.Position.Y : min.Y;
			min.Z = (v2.Position.Z < min.Z) ? v2.Position.Z : min.Z;
			max.X = (v2.Position.X > max.X) ? v2.Position.X : max.X;
			max.Y = (v2.Position.Y > max.Y) ? v2.Position.Y : max.Y;
			max.Z = (v2.Position.Z > max.Z) ? v2.Position.Z : max.Z;

			min.X = (v3.Position.X < min.X) ? v3.Position.X : min.X;
			min.Y = (v3.Position.Y < min.Y) ? v3.Position.Y : min.Y;
			min.Z = (v3.Position.Z < min.Z) ? v3.Position.Z : min.Z;
			max.X = (v3.Position.X > max.X) ? v3.Position.X : max.X;
			max.Y = (v3.Position.Y > max.Y) ? v3.Position.Y : max.Y;
			max.Z = (v3.Position.Z > max.Z) ? v3.Position.Z : max.Z;
		}

		/// <summary>
		/// Tessellates all of an item's outline paths together into one triangle mesh, with UVs
		/// derived from X/Z position rotated by the grain orientation. Paths that lie inside others
		/// become holes under the even-odd rule.
		/// </summary>
		public void BuildPavements(SceneryManagerPavementItem objectInfo)
		{
			if (objectInfo.Paths == null || objectInfo.Paths.Count <= 0)
			{
				return;
			}

			// A fresh tessellator per call, so contours from earlier items never mix with this
			// one.
			tess = new Tess();

			double minX = double.MaxValue;
			double minZ = double.MaxValue;
			double maxX = double.MinValue;
			double maxZ = double.MinValue;

			for (int polyIndex = 0; polyIndex < objectInfo.Paths.Count; polyIndex++)
			{
				var arrayPointsRaw = objectInfo.Paths[polyIndex].ToArray();

				if (arrayPointsRaw.Length <= 0)
				{
					continue;
				}

				// Each ring is normalised to clockwise order before it is transformed to local
				// space.
				Vector3D[] arrayPoints = CheckWindingOrder(arrayPointsRaw);

				int numPoints = arrayPoints.Length;

				bool closedLoop = false;

				// Pavement outlines are always treated as closed rings.
				closedLoop = true;

				int prevIndex;
				int nextIndex;
				if (closedLoop)
				{
					prevIndex = numPoints - 1;
					nextIndex = 0;
				}
				else
				{
					prevIndex = 0;
					nextIndex = 1;
				}

				// pointCount is not reset here, so each contour is appended at points[start..]
				// after whatever the array already holds, and all indexing below is offset by
				// start.
				int start = pointCount;

				for (int j = 0; j < numPoints; j++)
				{
					var p0 = arrayPoints[j];

					// Checks room for the whole contour plus one at once rather than per point.
					if (start + numPoints + 1 > points.Length)
					{
						Array.Resize(ref points, Math.Max(pointCount + 1, (int)(points.Length * ArrayGrowthFactor)));
					}

					// Transform the point to local space
					TransformPoint(ref p0, ref state.InvTransform, ref p0);

					// Should this point be added to the list?
					bool addPoint = true;
					if (pointCount >= 1)
					{
						var lastPoint = points[pointCount - 1];
						// j != 0 keeps each contour's first point even if it equals the previous
						// contour's last point, so every contour keeps at least one point.
						if (lastPoint.X == p0.X &&
							lastPoint.Y == p0.Y &&
							lastPoint.Z == p0.Z &&
							j != 0)
						{
							// Not added as it's too close to the last point
							addPoint = false;
						}
					}

					if (addPoint)
					{
						// Add the point to the list
						points[pointCount].X = p0.X;
						points[pointCount].Y = p0.Y;
						points[pointCount].Z = p0.Z;
						pointCount++;
					}
				}

				// Counts only the points kept by the duplicate check.
				numPoints = pointCount - start;

				double miterLength = 0.0; // Total length of all strokes

				{
					prevIndex = 0;
					nextIndex = 1;
					if (closedLoop)
					{
						// Closed ring: the first step pairs the last point with the first, so
						// every point, including the last, gets a direction to its successor.
						prevIndex = numPoints - 1;
						nextIndex = 0;
					}

					miterLength = 0.0;
					while (nextIndex < numPoints)
					{
						var prev = points[start + prevIndex];
						var next = points[start + nextIndex];

						// Compute this normal (dx,dy)
						prev.dx = next.X - prev.X;
						prev.dz = next.Z - prev.Z;
						double d2 = prev.dx * prev.dx + prev.dz * prev.dz;

						// Normalise
						prev.Length = 0.0;
						double scaleFactor = 1.0;
						if (d2 > 0.0)
						{
							prev.Length = Math.Sqrt(d2);
							scaleFactor = 1.0 / prev.Length;
						}

						miterLength += prev.Length;
						prev.dx = prev.dx * scaleFactor;
						prev.dz = prev.dz * scaleFactor;
						points[start + prevIndex] = prev;

						prevIndex = nextIndex++;
					}

					// Clear unused so as to miter joins.
					if (!closedLoop)
					{
						if (nextIndex > 1)
						{
							points[start + nextIndex - 1].dx = points[start + nextIndex - 2].dx;
							points[start + nextIndex - 1].dz = points[start + nextIndex - 2].dz;
						}

						points[start + 0].dmx = points[start + 0].dz;
						points[start + 0].dmz = -points[start + 0].dx;

						prevIndex = 0;
						nextIndex = 1;
					}
					else
					{
						prevIndex = numPoints - 1;
						nextIndex = 0;
					}

					while (nextIndex < numPoints)
					{
						var prev = points[start + prevIndex];
						var next = points[start + nextIndex];

						// Unrotate prev segment.
						double p1x = prev.dz;
						double p1z = -prev.dx;

						// Rotate next segment.
						double p0x = next.dz;
						double p0z = -next.dx;

						next.dmx = (p0x + p1x) * 0.5f;
						next.dmz = (p0z + p1z) * 0.5f;
						double dmr2 = next.dmx * next.dmx + next.dmz * next.dmz;
						if (dmr2 > 0.000001)
						{
							double scale = 1.0 / dmr2;
							if (scale > 600.0)
							{
								scale = 600.0;
							}
							next.dmx *= scale;
							next.dmz *= scale;

							double cosAngle = next.dx * next.dmx + next.dz * next.dmz;
							next.CosAngle = cosAngle;
						}

						points[start + nextIndex].dmx = next.dmx;
						points[start + nextIndex].dmz = next.dmz;
						points[start + nextIndex].CosAngle = next.CosAngle;

						prevIndex = nextIndex++;
					}

					InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>().SetTransform(state.Transform);

					// The loop below starts at the last point and then walks 0, 1, 2 and so on, so
					// the contour handed to LibTess is the same ring rotated by one position.
					ContourVertex[] tess_arrayPoints = new ContourVertex[numPoints];

					if (closedLoop)
					{
						prevIndex = numPoints - 1;
						nextIndex = 0;
					}

					for (int i = 0; i < numPoints; i++)
					{
						var prev = points[start + prevIndex];

						tess_arrayPoints[i] = new ContourVertex
						{
							Position = new Vec3 { X = (float)prev.X, Y = (float)prev.Y, Z = (float)prev.Z }
						};

						minX = Math.Min(tess_arrayPoints[prevIndex].Position.X, minX);
						minZ = Math.Min(tess_arrayPoints[prevIndex].Position.Z, minZ);
						maxX = Math.Max(tess_arrayPoints[prevIndex].Position.X, maxX);
						maxZ = Math.Max(tess_arrayPoints[prevIndex].Position.Z, maxZ);

						prevIndex = nextIndex;
						nextIndex = (nextIndex + 1) % numPoints;
					}

					tess.AddContour(tess_arrayPoints);
				}
			}

			// EvenOdd makes regions covered an odd number of times solid, so a contour nested in
			// another cuts a hole; Polygons with size 3 asks for triangles.
			tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);

			// A failed or empty tessellation adds nothing, and the draw command is not created.
			if (tess.Vertices == null || tess.Elements == null)
			{
				return;
			}

			// Pavements sample their own surface texture as albedo, drawn at layer 0.
			var currentSurfaceTypeTex = Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.AirportManager.GetTextureForPavementSurfaceType(objectInfo.SurfaceType);

			byte layer = 0;

			// The returned start vertex is added to each 0-based tessellator index in the loop at
			// the end.
			int startVertex = EnsureDrawCommand(PrimitiveType.TriangleList, tess.Vertices.Length, tess.Elements.Length, currentSurfaceTypeTex, markingsTexturePBR, markingsTextureEmissive, layer, EffectFeature.Output.ColorPBR);
			drawCommands[drawCommandCount - 1].TransformToWorld = state.Transform;

			float textureScaleionU = 1.0f;
			float textureScaleionV = 1.0f;

			if (objectInfo.SurfaceType == SurfaceType.Asphalt_Asp_Dirty)
			{
				textureScaleionU = 1.0f * 20;
				textureScaleionV = 1.0f * 20;
			}

			double textureGridScale_d = 1 / textureScaleionU;
			double invTextureGridScale_d = 1 / textureScaleionV;

			// Together with the 0.001 factor below this sets the tiling rate: 0.001 * 40 = 0.04,
			// one texture repeat per 25 units.
			double shaderGridScaleX = 40;
			double shaderGridScaleY = 40;

			if (objectInfo.SurfaceType == SurfaceType.Asphalt_Asp_Dirty)
			{
				shaderGridScaleX = 40;
				shaderGridScaleY = 40;
			}

			// Rotates the planar UVs about Y so the texture grain follows TextureGrainOrientation
			// degrees.
			var textureRot = MatrixD.CreateRotationY(Alvatec.Framework.MathHelperD.ToRadians(objectInfo.TextureGrainOrientation));

			for (int i = 0; i < tess.Vertices.Length; i++)
			{
				// Example with minX = -100, maxX = 100 and a vertex at x = 50: (100 - 150) * 0.001
				// = -0.05, which with no rotation becomes -0.05 * 40 = -2.0 in U.
				double uCoordScaled = (maxX - (tess.Vertices[i].Position.X - minX)) * 0.001;
				double vCoordScaled = (maxZ - (tess.Vertices[i].Position.Z - minZ)) * 0.001;
				var ws_TextureCoord = Alvatec.Framework.Vector3D.Transform(new Vector3D(uCoordScaled, 0.0, vCoordScaled), textureRot);
				uCoordScaled = ws_TextureCoord.X;
				vCoordScaled = ws_TextureCoord.Z;

				uCoordScaled *= shaderGridScaleX;
				vCoordScaled *= shaderGridScaleY;

				// Writes the tessellator's vertices straight into the slots reserved at
				// vertexCount; their Y comes from the outline points, and every normal points
				// straight up.
				ref var v0 = ref vertices[vertexCount + i];

				v0.Position.X = tess.Vertices[i].Position.X;
				v0.Position.Y = tess.Vertices[i].Position.Y;
				v0.Position.Z = tess.Vertices[i].Position.Z;
				v0.Normal.X = 0.0f;
				v0.Normal.Y = 1.0f;
				v0.Normal.Z = 0.0f;
				v0.TextureCoordinate.X = (float)uCoordScaled;
				v0.TextureCoordinate.Y = (float)vCoordScaled;

				// Update stats
				ref var min = ref drawCommands[drawCommandCount - 1].Min;
				ref var max = ref drawCommands[drawCommandCount - 1].Max;

				min.X = (v0.Position.X < min.X) ? v0.Position.X : min.X;
				min.Y = (v0.Position.Y < min.Y) ? v0.Position.Y : min.Y;
				min.Z = (v0.Position.Z < min.Z) ? v0.Position.Z : min.Z;
				max.X = (v0.Position.X > max.X) ? v0.Position.X : max.X;
				max.Y = (v0.Position.Y > max.Y) ? v0.Position.Y : max.Y;
				max.Z = (v0.Position.Z > max.Z) ? v0.Position.Z : max.Z;
			}

			// Sanity check on bounding box
			// Enlarge it only if too small
			ref var draw_min = ref drawCommands[drawCommandCount - 1].Min;
			ref var draw_max = ref drawCommands[drawCommandCount - 1].Max;
			{
				// A box thinner than 0.01 on any axis, as for a flat pavement in Y, is widened to
				// 50000 in total, 25000 on each side of its edges.
				float BOX_TOL = 0.01f;
				float BOX_DIM = 50000;
				if (Math.Abs(draw_max.X - draw_min.X) < BOX_TOL)
				{
					draw_max.X = draw_max.X + BOX_DIM * 0.5f;
					draw_min.X = draw_min.X - BOX_DIM * 0.5f;
				}
				if (Math.Abs(draw_max.Y - draw_min.Y) < BOX_TOL)
				{
					draw_max.Y = draw_max.Y + BOX_DIM * 0.5f;
					draw_min.Y = draw_min.Y - BOX_DIM * 0.5f;
				}
				if (Math.Abs(draw_max.Z - draw_min.Z) < BOX_TOL)
				{
					draw_max.Z = draw_max.Z + BOX_DIM * 0.5f;
					draw_min.Z = draw_min.Z - BOX_DIM * 0.5f;
				}

				// Offsets each triangle index by startVertex so it addresses the shared vertex
				// array.
				for (int i = 0; i < tess.Elements.Length; i++)
				{
					indices[indexCount++] = startVertex + tess.Elements[i];
				}

				vertexCount += tess.Vertices.Length;
			}
		}


		/// <summary>
		/// Both buffers are rented from the static pools and stay owned by this builder until the
		/// next Build or Dispose.
		/// </summary>
		public VertexBuffer MainVertexBuffer { get; private set; } = null;
		public IndexBuffer MainIndexBuffer { get; private set; } = null;
		/// <summary>
		/// Uploads the CPU arrays to pooled GPU buffers. It must run after building and before
		/// Draw, which uses these buffers.
		/// </summary>
		public void Build()
		{
			var graphicsDevice = InfiniteRunwayGame.Instance.GraphicsDevice;

			// The pools are static, so they are created once with the first builder's graphics
			// device and shared by every builder after that.
			if (vertexBufferPool == null)
			{
				vertexBufferPool = new VertexBufferPool<VertexPositionNormalTexture>(graphicsDevice, BufferUsage.None);
			}
			if (indexBufferPool == null)
			{
				indexBufferPool = new IndexBufferPool(graphicsDevice, IndexElementSize.ThirtyTwoBits, BufferUsage.None);
			}

			// Release the previous buffer back to the pool
			if (MainVertexBuffer != null)
			{
				vertexBufferPool.Return(MainVertexBuffer);
				MainVertexBuffer = null;
			}

			// Rent a new vertex buffer from the pool and fill it out
			MainVertexBuffer = vertexBufferPool.Rent(vertices.Length);
			// The buffer is rented for vertices.Length, the full array capacity rather than
			// vertexCount, and SetData copies the whole array.
			MainVertexBuffer.SetData(vertices);

			// Release the previous buffer back to the pool
			if (MainIndexBuffer != null)
			{
				indexBufferPool.Return(MainIndexBuffer);
				MainIndexBuffer = null;
			}

			// Rent a new index buffer from the pool and fill it out
			MainIndexBuffer = indexBufferPool.Rent(indices.Length);
			MainIndexBuffer.SetData(indices);
		}
		/// <summary>
		/// Cleanup the Taxiway
		/// </summary>
		public void Dispose()
		{
			// Release buffers
			if (MainVertexBuffer != null)
			{
				// Returns the buffers to the shared pools so later Build calls can rent them
				// again.
				vertexBufferPool.Return(MainVertexBuffer);
				MainVertexBuffer = null;
			}

			if (MainIndexBuffer != null)
			{
				indexBufferPool.Return(MainIndexBuffer);
				MainIndexBuffer = null;
			}
		}

		/// <summary>
		/// Builds one ribbon from points[0..sectionPointCount). Each segment gets its own four
		/// vertices offset sideways by the miter vectors at both ends, and texture coordinates
		/// depend on the paint type. It is called by BuildLine after that method has filled and
		/// deduplicated the points.
		/// </summary>
		void BuidLines(SceneryManagerTaxiwayLine modelInfo, int sectionPointCount)
		{
			// Loads the three static marking textures once; every later builder reuses them.
			if (markingsTextureAlbedo == null)
			{
				markingsTextureAlbedo = InfiniteRunwayGame.Instance.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Scenery\\1.0\\Textures\\AirportMarkings");
			}
			if (markingsTexturePBR == null)
			{
				markingsTexturePBR = InfiniteRunwayGame.Instance.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Scenery\\1.0\\Textures\\AirportMarkings_PBR");
			}
			if (markingsTextureEmissive == null)
			{
				markingsTextureEmissive = InfiniteRunwayGame.Instance.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Scenery\\1.0\\Textures\\AirportMarkings_Emissive");
			}

			// Lifts every ribbon vertex 0.01 above its point so markings sit above the surface.
			const double line_depth = 0.01;
			Vector3 line_up = Vector3.Up;

			InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>().SetTransform(state.Transform);

			// Allocate space
			int vertCount = (sectionPointCount - 1) * 4;
			// Reserves four vertices and six indices per segment: two points give one segment, 4
			// vertices and 6 indices.
			int idxCount = (sectionPointCount - 1) * 6;

			Texture2D texture = markingsTextureAlbedo;
			Texture2D texture_pbr = markingsTexturePBR;
			Texture2D texture_emissive = markingsTextureEmissive;

			// Markings draw at layer 254 with emissive and alpha output. Designation text and
			// runway surface strips use layer 255, and those branches also switch the albedo
			// texture, which starts a new draw command.
			byte layer = 254;
			EffectFeature.Output output = EffectFeature.Output.ColorEmissiveAlpha;

			if (modelInfo.PaintLineType == LineType.DottedText)
			{
				layer = 255;
				output = EffectFeature.Output.ColorEmissiveAlpha;
				texture = AirportPackageDataModel.runwayDesignationFontTexture;
			}
			else if (modelInfo.PaintLineType == LineType.RunwaySurfaceType)
			{
				layer = 255;
				output = EffectFeature.Output.ColorPBR;
				texture = Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.AirportManager.GetTextureForRunwaySurfaceType(modelInfo.Surface);
			}
			else if (modelInfo.PaintLineType == LineType.PavementSurfaceType)
			{
				layer = 254;
				output = EffectFeature.Output.ColorPBR;
				texture = Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.AirportManager.GetTextureForPavementSurfaceType(modelInfo.Surface);
			}

			int startVertex = EnsureDrawCommand(PrimitiveType.TriangleList, vertCount, idxCount, texture, texture_pbr, texture_emissive, layer, output);
			drawCommands[drawCommandCount - 1].TransformToWorld = state.Transform;

			// Lines are always built as open polylines, so the closed-loop branches below are not
			// taken.
			bool closedLoop = false;
			int prevIndex = 0;
			int nextIndex = 1;

			if (closedLoop)
			{
				prevIndex = sectionPointCount - 1;
				nextIndex = 0;
			}

			double miterLength = 0.0;
			// For points 0 to n-2 this stores the unit direction toward the next point and the
			// segment length in X/Z, and totals those lengths in miterLength.
			while (nextIndex < sectionPointCount)
			{
				var prev = points[prevIndex];
				var next = points[nextIndex];

				prev.dx = next.X - prev.X;
				prev.dz = next.Z - prev.Z;
				double d2 = prev.dx * prev.dx + prev.dz * prev.dz;

				// Normalise
				prev.Length = 0.0;
				double scaleFactor = 1.0;

				if (d2 > 0.0)
				{
					prev.Length = Math.Sqrt(d2);
					scaleFactor = 1.0 / prev.Length;
				}

				miterLength += prev.Length;
				prev.dx = prev.dx * scaleFactor;
				prev.dz = prev.dz * scaleFactor;
				points[prevIndex] = prev;

				prevIndex = nextIndex++;
			}

			// Clear unused so as to miter joins.
			if (!closedLoop)
			{
				// The last point has no successor, so it copies the previous direction; an end
				// point then gets a miter perpendicular to its own segment.
				if (nextIndex > 1)
				{
					points[nextIndex - 1].dx = points[nextIndex - 2].dx;
					points[nextIndex - 1].dz = points[nextIndex - 2].dz;
				}

				// The first point's miter is the plain right-hand perpendicular (dz, -dx) of its
				// segment.
				points[0].dmx = points[0].dz;
				points[0].dmz = -points[0].dx;

				prevIndex = 0;
				nextIndex = 1;
			}
			else
			{
				prevIndex = sectionPointCount - 1;
				nextIndex = 0;
			}

			while (nextIndex < sectionPointCount)
			{
				var prev = points[prevIndex];
				var next = points[nextIndex];

				// Unrotate prev segment
				double p1x = prev.dz;
				double p1z = -prev.dx;

				// Rotate next segment
				double p0x = next.dz;
				double p0z = -next.dx;

				// Averages the perpendiculars of the incoming and outgoing segments. For a turn
				// from direction (1,0) to (0,1) they are (0,-1) and (1,0), giving (0.5,-0.5).
				next.dmx = (p0x + p1x) * 0.5;
				next.dmz = (p0z + p1z) * 0.5;
				double dmr2 = next.dmx * next.dmx + next.dmz * next.dmz;
				// Near a full reversal the average is almost zero; below this threshold the miter
				// is left unscaled and CosAngle is not recomputed.
				if (dmr2 > 0.000001)
				{
					// Dividing by the squared length gives a vector of length 1 / cos(half turn):
					// (0.5,-0.5) has dmr2 = 0.5, so scale 2 gives (1,-1), length √2. The 600 cap
					// limits the spike on sharp turns.
					double scale = 1.0 / dmr2;
					if (scale > 600.0)
					{
						scale = 600.0;
					}
					next.dmx *= scale;
					next.dmz *= scale;

					// Projects the miter onto the outgoing direction; in the example this is 0*1 +
					// 1*(-1) = -1. A straight line gives 0, and the value shifts the U coordinate
					// at mitred corners.
					double cosAngle = next.dx * next.dmx + next.dz * next.dmz;
					next.CosAngle = cosAngle;
				}

				points[nextIndex].dmx = next.dmx;
				points[nextIndex].dmz = next.dmz;
				points[nextIndex].CosAngle = next.CosAngle;

				prevIndex = nextIndex++;
			}

			prevIndex = 0;
			nextIndex = 1;

			if (closedLoop)
			{
				prevIndex = sectionPointCount - 1;
				nextIndex = 0;
			}

			// Styles come from the paint type; for DottedText and the surface types only the width
			// matters, because those branches set their own texture coordinates.
			GetStrokeStyle(modelInfo.PaintLineType, out float lineWidth, out float strokeScaleX, out float strokeScaleY, out float strokeOffsetY);
			// -1 means use the style width; any other value, including 0, overrides it.
			if (modelInfo.Width != -1.0f)
			{
				lineWidth = modelInfo.Width;
			}

			// Example: SolidYellow with Width -1 gives 0.15, so each side is offset by 0.075 times
			// the miter.
			double line_halfWidth = lineWidth * 0.5;
			double stripe_sx = 0.0;

			while (nextIndex < sectionPointCount)
			{
				var prev = points[prevIndex];
				var next = points[nextIndex];

				// px, pz and nx, nz are the sideways offsets at the segment's start and end; ca0
				// and ca1 are the along-line shifts of the mitred corners in the same units.
				double px = prev.dmx * line_halfWidth;
				double pz = prev.dmz * line_halfWidth;
				double nx = next.dmx * line_halfWidth;
				double nz = next.dmz * line_halfWidth;
				double ca0 = prev.CosAngle * line_halfWidth;
				double ca1 = next.CosAngle * line_halfWidth;

				// Triangles (0,1,2) and (1,3,2) cover the segment quad. startVertex is advanced by
				// 4 with vertexCount each pass, so the indices keep pointing at these four
				// vertices.
				indices[indexCount++] = startVertex + 0;
				indices[indexCount++] = startVertex + 1;
				indices[indexCount++] = startVertex + 2;
				indices[indexCount++] = startVertex + 1;
				indices[indexCount++] = startVertex + 3;
				indices[indexCount++] = startVertex + 2;

				ref var v0 = ref vertices[vertexCount];
				ref var v1 = ref vertices[vertexCount + 1];
				ref var v2 = ref vertices[vertexCount + 2];
				ref var v3 = ref vertices[vertexCount + 3];

				// v0 and v2 lie on the minus side of the miter and v1 and v3 on the plus side;
				// segments share no vertices, so mitred ends overlap rather than weld.
				v0.Position.X = (float)(prev.X - px);
				v0.Position.Y = (float)(prev.Y + line_depth);
				v0.Position.Z = (float)(prev.Z - pz);
				v0.Normal.X = (float)line_up.X;
				v0.Normal.Y = (float)line_up.Y;
				v0.Normal.Z = (float)line_up.Z;

				// Surface strips repeat 30 times along each segment in V; pavement strips span
				// lineWidth * 0.02 in U, for example 2.1 * 0.02 = 0.042.
				float surfaceScaleV = 30.0f;
				float surfaceScaleU = lineWidth * 0.02f;

				// Designation text maps the whole TextureCoordinates rectangle onto each segment:
				// X to Right across the width and Y to Bottom along its length.
				if (modelInfo.PaintLineType == LineType.DottedText)
				{
					v0.TextureCoordinate.X = modelInfo.TextureCoordinates.X;
					v0.TextureCoordinate.Y = modelInfo.TextureCoordinates.Y;
				}
				else if (modelInfo.PaintLineType == LineType.RunwaySurfaceType)
				{
					v0.TextureCoordinate.X = 1.0f;
					v0.TextureCoordinate.Y = 1.0f * surfaceScaleV;
				}
				else if (modelInfo.PaintLineType == LineType.PavementSurfaceType)
				{
					v0.TextureCoordinate.X = 1.0f * surfaceScaleU;
					v0.TextureCoordinate.Y = 1.0f * surfaceScaleV;
				}
				else
				{
					// U is the distance along the line divided by the repeat length, shifted by
					// the corner's miter slant. For SolidYellow 10 units in with no slant, U = 10
					// / 18 ≈ 0.556; V spans the style's band across the width.
					v0.TextureCoordinate.X = (float)((stripe_sx - ca0) / strokeScaleX);
					v0.TextureCoordinate.Y = (float)strokeOffsetY;
				}

				v1.Position.X = (float)(prev.X + px);
				v1.Position.Y = (float)(prev.Y + line_depth);
				v1.Position.Z = (float)(prev.Z + pz);
				v1.Normal.X = (float)line_up.X;
				v1.Normal.Y = (float)line_up.Y;
				v1.Normal.Z = (float)line_up.Z;

				if (modelInfo.PaintLineType == LineType.DottedText)
				{
					v1.TextureCoordinate.X = modelInfo.TextureCoordinates.Right;
					v1.TextureCoordinate.Y = modelInfo.TextureCoordinates.Y;
				}
				else if (modelInfo.PaintLineType == LineType.RunwaySurfaceType)
				{
					v1.TextureCoordinate.X = 0.0f;
					v1.TextureCoordinate.Y = 1.0f * surfaceScaleV;
				}
				else if (modelInfo.PaintLineType == LineType.PavementSurfaceType)
				{
					v1.TextureCoordinate.X = 0.0f;
					v1.TextureCoordinate.Y = 1.0f * surfaceScaleV;
				}
				else
				{
					v1.TextureCoordinate.X = (float)((stripe_sx + ca0) / strokeScaleX);
					v1.TextureCoordinate.Y = (float)(strokeOffsetY + strokeScaleY);
				}

				// Advanced between the start and end vertices, so v2 and v3 take the distance at
				// the segment's far end.
				stripe_sx += prev.Length;

				v2.Position.X = (float)(next.X - nx);
				v2.Position.Y = (float)(next.Y + line_depth);
				v2.Position.Z = (float)(next.Z - nz);
				v2.Normal.X = (float)line_up.X;
				v2.Normal.Y = (float)line_up.Y;
				v2.Normal.Z = (float)line_up.Z;

				if (modelInfo.PaintLineType == LineType.DottedText)
				{
					v2.TextureCoordinate.X = modelInfo.TextureCoordinates.X;
					v2.TextureCoordinate.Y = modelInfo.TextureCoordinates.Bottom;
				}
				else if (modelInfo.PaintLineType == LineType.RunwaySurfaceType)
				{
					v2.TextureCoordinate.X = 1.0f;
					v2.TextureCoordinate.Y = 0.0f;
				}
				else if (modelInfo.PaintLineType == LineType.PavementSurfaceType)
				{
					v2.TextureCoordinate.X = 1.0f * surfaceScaleU;
					v2.TextureCoordinate.Y = 0.0f;
				}
				else
				{
					v2.TextureCoordinate.X = (float)((stripe_sx + ca1) / strokeScaleX);
					v2.TextureCoordinate.Y = (float)strokeOffsetY;
				}

				v3.Position.X = (float)(next.X + nx);
				v3.Position.Y = (float)(next.Y + line_depth);
				v3.Position.Z = (float)(next.Z + nz);
				v3.Normal.X = (float)line_up.X;
				v3.Normal.Y = (float)line_up.Y;
				v3.Normal.Z = (float)line_up.Z;

				if (modelInfo.PaintLineType == LineType.DottedText)
				{
					v3.TextureCoordinate.X = modelInfo.TextureCoordinates.Right;
					v3.TextureCoordinate.Y = modelInfo.TextureCoordinates.Bottom;
				}
				else if (modelInfo.PaintLineType == LineType.RunwaySurfaceType)
				{
					v3.TextureCoordinate.X = 0.0f;
					v3.TextureCoordinate.Y = 0.0f;
				}
				else if (modelInfo.PaintLineType == LineType.PavementSurfaceType)
				{
					v3.TextureCoordinate.X = 0.0f;
					v3.TextureCoordinate.Y = 0.0f;
				}
				else
				{
					v3.TextureCoordinate.X = (float)((stripe_sx - ca1) / strokeScaleX);
					v3.TextureCoordinate.Y = (float)(strokeOffsetY + strokeScaleY);
				}

				// Keeps the running distance below the total line length; it only wraps once the
				// final segment reaches that total.
				stripe_sx %= miterLength;

				// Increment counters.
				vertexCount += 4;
				startVertex += 4;

				// Update stats
				ref var min = ref drawCommands[drawCommandCount - 1].Min;
				ref var max = ref drawCommands[drawCommandCount - 1].Max;

				min.X = (v0.Position.X < min.X) ? v0.Position.X : min.X;
				min.Y = (v0.Position.Y < min.Y) ? v0.Position.Y : min.Y;
				min.Z = (v0.Position.Z < min.Z) ? v0.Position.Z : min.Z;
				max.X = (v0.Position.X > max.X) ? v0.Position.X : max.X;
				max.Y = (v0.Position.Y > max.Y) ? v0.Position.Y : max.Y;
				max.Z = (v0.Position.Z > max.Z) ? v0.Position.Z : max.Z;

				min.X = (v1.Position.X < min.X) ? v1.Position.X : min.X;
				min.Y = (v1.Position.Y < min.Y) ? v1.Position.Y : min.Y;
				min.Z = (v1.Position.Z < min.Z) ? v1.Position.Z : min.Z;
				max.X = (v1.Position.X > max.X) ? v1.Position.X : max.X;
				max.Y = (v1.Position.Y > max.Y) ? v1.Position.Y : max.Y;
				max.Z = (v1.Position.Z > max.Z) ? v1.Position.Z : max.Z;

				min.X = (v2.Position.X < min.X) ? v2.Position.X : min.X;
				min.Y = (v2.Position.Y < min.Y) ? v2.Position.Y : min.Y;
				min.Z = (v2.Position.Z < min.Z) ? v2.Position.Z : min.Z;
				max.X = (v2.Position.X > max.X) ? v2.Position.X : max.X;
				max.Y = (v2.Position.Y > max.Y) ? v2.Position.Y : max.Y;
				max.Z = (v2.Position.Z > max.Z) ? v2.Position.Z : max.Z;

				min.X = (v3.Position.X < min.X) ? v3.Position.X : min.X;
				min.Y = (v3.Position.Y < min.Y) ? v3.Position.Y : min.Y;
				min.Z = (v3.Position.Z < min.Z) ? v3.Position.Z : min.Z;
				max.X = (v3.Position.X > max.X) ? v3.Position.X : max.X;
				max.Y = (v3.Position.Y > max.Y) ? v3.Position.Y : max.Y;
				max.Z = (v3.Position.Z > max.Z) ? v3.Position.Z : max.Z;

				prevIndex = nextIndex++;
			}

			// Enlarge the bounding box if it is too small
			ref var draw_min = ref drawCommands[drawCommandCount - 1].Min;
			ref var draw_max = ref drawCommands[drawCommandCount - 1].Max;
			// Widens any axis thinner than the line's BoundingBoxMinSize, half on each side.
			if (Math.Abs(draw_max.X - draw_min.X) < modelInfo.BoundingBoxMinSize)
			{
				draw_max.X = draw_max.X + modelInfo.BoundingBoxMinSize * 0.5f;
				draw_min.X = draw_min.X - modelInfo.BoundingBoxMinSize * 0.5f;
			}
			if (Math.Abs(draw_max.Y - draw_min.Y) < modelInfo.BoundingBoxMinSize)
			{
				draw_max.Y = draw_max.Y + modelInfo.BoundingBoxMinSize * 0.5f;
				draw_min.Y = draw_min.Y - modelInfo.BoundingBoxMinSize * 0.5f;
			}
			if (Math.Abs(draw_max.Z - draw_min.Z) < modelInfo.BoundingBoxMinSize)
			{
				draw_max.Z = draw_max.Z + modelInfo.BoundingBoxMinSize * 0.5f;
				draw_min.Z = draw_min.Z - modelInfo.BoundingBoxMinSize * 0.5f;
			}
		}


		/// <summary>
		/// Makes room for the given counts and returns the vertex index where the caller must
		/// write. It starts a new draw command when one is forced, when there is none yet, when the
		/// last command's vertices plus these would pass 32767, or when the albedo texture, layer
		/// or output differs. The counts are added to the last command, but the caller still
		/// advances the fields vertexCount and indexCount itself.
		/// </summary>
		int EnsureDrawCommand(PrimitiveType primitiveType, int vertexCount, int indexCount, Texture2D albedoTexture, Texture2D glossOcclusionMetalTexture, Texture2D emissiveTexture, byte layer=0, EffectFeature.Output output = EffectFeature.Output.ColorPBR)
		{
			// Sanity check to ensure we don't overflow these arrays
			if (this.vertexCount + vertexCount > vertices.Length)
			{
				// The vertexCount parameter shadows the field, so this.vertexCount is the number
				// already written and vertexCount is the amount requested.
				Array.Resize(ref vertices, Math.Max(this.vertexCount + vertexCount, (int)(vertices.Length * ArrayGrowthFactor)));
			}
			if (this.indexCount + indexCount > indices.Length)
			{
				Array.Resize(ref indices, Math.Max(this.indexCount + indexCount, (int)(indices.Length * ArrayGrowthFactor)));
			}

			bool newDrawCommand = false;
			// The flag is consumed here, so it forces only the next command.
			if (forceNewDrawCall)
			{
				forceNewDrawCall = false;
				newDrawCommand = true;
			}
			else if (drawCommandCount == 0)
			{
				// First command, needs to be new
				newDrawCommand = true;
			}
			else
			{
				var prevCmd = drawCommands[drawCommandCount - 1];

				// Vertex count exceeded?
				if (prevCmd.VertexCount + vertexCount > 32767)
				{
					// Example: a previous command holding 32760 vertices cannot take an 8-vertex
					// segment, since 32768 passes the limit.
					newDrawCommand = true;
				}
				// Albedo texture change?
				else if (albedoTexture != prevCmd.AlbedoTexture)
				{
					newDrawCommand = true;
				}
				// Layer change?
				if (layer != prevCmd.Layer)
				{
					newDrawCommand = true;
				}
				// Output change?
				if (output != prevCmd.Output)
				{
					newDrawCommand = true;
				}
			}

			if (newDrawCommand)
			{
				// Create a new one
				var drawCommand = new BuildingBuilder.DrawCommand
				{
					StartIndex = this.indexCount,
					StartVertex = 0,
					AlbedoTexture = albedoTexture,
					GlossOcclusionMetalTexture = glossOcclusionMetalTexture,
					EmissiveTexture = emissiveTexture,
					Layer = layer,
					Output = output,
				};
				// Inverted extremes make the first vertex's min/max update set the box.
				drawCommand.Min.X = float.MaxValue;
				drawCommand.Min.Y = float.MaxValue;
				drawCommand.Min.Z = float.MaxValue;
				drawCommand.Max.X = float.MinValue;
				drawCommand.Max.Y = float.MinValue;
				drawCommand.Max.Z = float.MinValue;

				if (drawCommandCount + 1 > drawCommands.Length)
				{
					Array.Resize(ref drawCommands, Math.Max(drawCommandCount + 1, (int)(drawCommands.Length * ArrayGrowthFactor)));
				}
				// Written indices already hold absolute vertex positions, which is why StartVertex
				// is 0 and only StartIndex marks where this command's indices begin.
				drawCommands[drawCommandCount++] = drawCommand;
			}

			// Increment the current draw command with these counters
			drawCommands[drawCommandCount - 1].VertexCount += vertexCount;
			drawCommands[drawCommandCount - 1].IndexCount += indexCount;

			// The caller writes its vertices starting at this slot.
			return this.vertexCount;
		}


		/// <summary>
		/// Renders from the GPU buffers filled by the last Build, passing the current counts;
		/// nothing is drawn when there are no commands.
		/// </summary>
		public void Draw(Action<BuildingBuilder.DrawCommand[], int, VertexBuffer, int, IndexBuffer, int> flushAction)
		{
			if (drawCommandCount > 0)
			{
				flushAction(drawCommands, drawCommandCount, MainVertexBuffer, vertexCount, MainIndexBuffer, indexCount);
			}
		}

		/// <summary>
		/// Flushes the builder to GPU and resets its state
		/// </summary>
		public void Flush(Action<BuildingBuilder.DrawCommand[], int, VertexPositionNormalTexture[], int, int[], int> flushAction)
		{
			// The callback receives the live CPU arrays, and the command slots are cleared
			// afterwards so they hold no texture references.
			if (drawCommandCount > 0)
			{
				flushAction(drawCommands, drawCommandCount, vertices, vertexCount, indices, indexCount);
				Array.Clear(drawCommands, 0, drawCommandCount);
				drawCommandCount = 0;
			}
			// The counts reset even when there were no commands, so the next build starts at slot
			// 0; points and pointCount are untouched.
			vertexCount = 0;
			indexCount = 0;
		}

		/// <summary>
		/// True only when all three components are neither NaN nor infinite.
		/// </summary>
		static bool IsValid(double x, double y, double z)
		{
			return
				!double.IsNaN(x) && !double.IsNaN(y) && !double.IsNaN(z) &&
				!double.IsInfinity(x) && !double.IsInfinity(y) && !double.IsInfinity(z);
		}

		/// <summary>
		/// Compares squared distance against a squared tolerance to avoid a square root: with a
		/// tolerance of 0.01, pass 0.0001, and points 0.005 apart (0.000025) count as equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool PointEquals(ref Vector3D p0, ref Vector3D p1, double distanceToleranceSquared)
		{
			double dx = p1.X - p0.X;
			double dy = p1.Y - p0.Y;
			double dz = p1.Z - p0.Z;

			return (dx * dx + dy * dy + dz * dz) <= distanceToleranceSquared;
		}

		/// <summary>
		/// Build methods call this with p and result as the same variable, so each point is
		/// transformed in place.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		static void TransformPoint(ref Vector3D p, ref MatrixD transform, ref Vector3D result)
		{
			Vector3D.Transform(ref p, ref transform, out result);
		}

		/// <summary>
		/// A working point in local space plus per-point stroke data: Length and dx, dz describe
		/// the segment to the next point in the X/Z plane only, dmx, dmz is the miter offset
		/// direction, and CosAngle is the miter's projection on the segment direction.
		/// </summary>
		struct Point
		{
			public Point(double x, double y, double z)
			{
				X = x;
				Y = y;
				Z = z;
				Length = 0; dx = 0; dz = 0; dmx = 0; dmz = 0; CosAngle = 0;
			}

			public double X;
			public double Y;
			public double Z;

			public double Length;
			public double dx;
			public double dz;
			public double dmx;
			public double dmz;
			public double CosAngle;
		}

		/// <summary>
		/// Transform maps local geometry to world space for draw commands; InvTransform maps
		/// incoming world points into local space.
		/// </summary>
		struct State
		{
			public MatrixD Transform;
			internal MatrixD InvTransform;
		}
		State state;
		/// <summary>
		/// BuildPavements replaces this instance on each call.
		/// </summary>
		Tess tess = new Tess() { UsePooling = false };

		/// <summary>
		/// Scratch list reused by every build. BuildLine and AddSatelliteTile reset pointCount,
		/// while BuildPavements appends after its current value.
		/// </summary>
		Point[] points;
		int pointCount;

		/// <summary>
		/// Accumulated across builds until Flush; vertexCount and indexCount are the filled
		/// lengths, and the arrays may be longer.
		/// </summary>
		VertexPositionNormalTexture[] vertices;
		int vertexCount;

		int[] indices;
		int indexCount;

		/// <summary>
		/// drawCommandCount entries are live; each covers a run of indices starting at StartIndex.
		/// </summary>
		BuildingBuilder.DrawCommand[] drawCommands;
		int drawCommandCount;

		/// <summary>
		/// Set by BuildLine and cleared by the next EnsureDrawCommand.
		/// </summary>
		bool forceNewDrawCall;

		/// <summary>
		/// Static, so every builder rents from and returns to the same pools.
		/// </summary>
		static VertexBufferPool<VertexPositionNormalTexture> vertexBufferPool = null;
		static IndexBufferPool indexBufferPool = null;

		// The array buffers grow by this factor when they fill up.
		static double ArrayGrowthFactor = 1.5;
	}
}
