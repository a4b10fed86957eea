/*
 * Produces elevation tiles as TileSize x TileSize float grids with a two-sample border, plus each
 * tile's minimum and maximum elevation. For levels up to 11, Load decodes LZ4-compressed heights
 * quantized to 16 bits from the tile source. Where that yields nothing, it fetches the parent tile
 * through Fetch and upsamples the matching quarter bicubically, which can recurse up the quadtree.
 * From level 8 upward, grid points inside polygons from aviation vector tiles are then overwritten
 * with those polygons' flat elevation. Scratch buffers are ThreadLocal, so each thread running
 * Load reuses its own set.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using LZ4;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class TerrainElevationTileSampler : TileSampler<float, float, TerrainElevationTileMetadata>
    {
        public bool Flatten { get; set; }
        private int tileBorderSize;

        public TerrainElevationTileSampler(TileSource tileSource,
            string tileSet,
            int tileSize,
            int tileCacheCapacity,
            int maxDegreeOfParallelism = 2) :
            base(tileSize, tileCacheCapacity, tileSize * tileSize, maxDegreeOfParallelism)
        {
            this.Flatten = false;

            // The number of extra pixels on the edge of the terrain tiles.
            // This must be the same as set in the tileserver properties file. 
            this.tileBorderSize = 2;

            // drillhole at level 22 so sampling must stop above this.
            this.MaximumLevel = 20;

            this.scratchVectorTiles =
                new ThreadLocal<VectorTile[]>(() => new VectorTile[1]);
            // The decoded buffer holds an 8-byte min/max header plus 2 bytes per vertex; tileSize
            // 65 gives 8458 bytes. The encoded stream starts at twice that size.
            this.scratchEncodedStream =
                new ThreadLocal<MemoryStream>(() => new MemoryStream(
                    (tileSize * tileSize * 2 + 8) * 2));
                    // two floats encoded(LZ4) to 16 bits per vertex, 2d array
            this.scratchDecodedStream =
                new ThreadLocal<MemoryStream>(() => new MemoryStream(
                    tileSize * tileSize * 2 + 8));
                    // one 16 bit float per vertex, 2d array
            this.scratchTileData =
                new ThreadLocal<float[]>(() => new float[tileSize * tileSize]);
            this.scratchBoundaryPoints =
                new ThreadLocal<List<Vector2D>>(() => new List<Vector2D>(4));

            this.tileSource = tileSource;
            this.tileSet = tileSet;
        }

        // Buffer is pre-filled with 0.
        protected override bool Load(
            TileKey tileKey,
            float[] tileData,
            ref TerrainElevationTileMetadata tileMetadata)
        {
            tileMetadata.MinElevation = 0;
            tileMetadata.MaxElevation = 0;

            // A tile side is 1/2^level coordinate units, split into TileSize-1-2*border intervals.
            // With TileSize 65 and border 2 that is 60 intervals, so at level 3 the spacing is
            // 0.125/60.
            var elementCount = TileSize * TileSize;

            // area of earth covered by this tile:
            var llTileSideDegrees = 1.0 / (1 << tileKey.Level);

            // sampling distance:
            var samplingDistance = llTileSideDegrees / (TileSize - 1 - 2 * tileBorderSize);

            // top-left of tile including border:
            double originLonDegrees = tileKey.X * llTileSideDegrees - samplingDistance * tileBorderSize;
            // The origin steps back two spacings so the border samples lie outside the tile
            // proper; the airport pass below uses this grid.
            double originLatDegrees = tileKey.Y * llTileSideDegrees - samplingDistance * tileBorderSize;

            // First check that pregenerated data in vrts is avaliable for this tilekey before continuing.
            bool isFilled = false;
            if (tileKey.Level <= 11) // Pregenerated data is to level 12 for border+center tiles.
            {
                var tileServerMetadata = 0; // This gives the number of encoded elements in response.
                // The stream is reset and reused per thread. The server's out value becomes the
                // LZ4 input length below.
                var encodedStream = scratchEncodedStream.Value;
                encodedStream.SetLength(0);
                var response = tileSource.Load(tileSet, tileKey, encodedStream, out tileServerMetadata, false);

                if (response == TileSourceResponseCode.Ok)
                {
                    if (tileServerMetadata > 0) // No data in range and 0 encoded elements are returned from tile server.
                    {
                        // Decoded layout: bytes 0-3 hold the minimum and bytes 4-7 the maximum as
                        // floats, then one ushort per element starting at byte 8.
                        var decodedBuffer = scratchDecodedStream.Value.GetBuffer();
                        LZ4Codec.Decode(
                            encodedStream.GetBuffer(),
                            0,
                            tileServerMetadata,
                            decodedBuffer,
                            0,
                            decodedBuffer.Length,
                            true);

                        // Extract min max heights:
                        tileMetadata.MinElevation = BitConverter.ToSingle(decodedBuffer, 0);
                        tileMetadata.MaxElevation = BitConverter.ToSingle(decodedBuffer, 4);
                        // Heights are min + value*(max-min)/65535. With min 100 and max 1100, 0
                        // maps to 100, 65535 to 1100 and 32768 to about 600. With Flatten set the
                        // grid becomes 0, but the metadata keeps the header's min and max.
                        var rcpRange = (tileMetadata.MaxElevation - tileMetadata.MinElevation) / 65535.0f;
                        var minElevation = tileMetadata.MinElevation;

                        // Extract elevations:
                        for (var i = 0; i < tileData.Length; i++)
                        {
                            var dataValue = BitConverter.ToUInt16(decodedBuffer, 8 + i * 2);
                            var height = dataValue * rcpRange + minElevation;

                            tileData[i] = Flatten ? 0 : height;
                        }
                        isFilled = true;
                    }
                    // An Ok response that carried no data still marks the server healthy, and Load
                    // falls through to parent upsampling.
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.OK);
                }
                else if (response ==
                         TileSourceResponseCode.DiskException) // Tile server is around 200 seconds shutdown delay before it exits so this gives plenty warning
                {
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.Error,
                        ErrorManager.TileSystemDiskFull);
                    return false;
                }
                else
                {
                    // Any other error response ignore
                    SystemStatusService.Instance.SetSystemStatus(SystemStatusType.TileServer, SystemStatus.Error);
                    return false;
                }
            }
            // Crude bi-cubic interpolation
            if (!isFilled) // if not filled check for lowerlevel tile - if still no luck then return false and keep waiting
            {
                // The parent's indices are the child's halved. Level 0 has no parent, so Load
                // fails there.
                var lowerTileKey = new TileKey(tileKey.Face,
                    tileKey.Level - 1,
                    tileKey.X / 2,
                    tileKey.Y / 2); // This gets tile above in quad tree.
                if (lowerTileKey.Level < 0)
                    return false;

                var lowerTileData = tileData;
                // Fetch writes the parent's grid into tileData itself. Because tileData is then
                // read as the source, interpolated values go to tempData and are copied back only
                // after every sample is taken; writing in place would corrupt source values not
                // yet read.
                if (Fetch(lowerTileKey, lowerTileData, out tileMetadata))
                {
                    // this tiles frac of total
                    var tileSize = TileSize; // The square the tilekey points to not the data

                    const double llTileSidePicDegrees = 0.5;

                    var llTileSidePicDegreesNoBorder = llTileSidePicDegrees / (tileSize - 1 - 2 * tileBorderSize);
                    // The child covers half of the parent in each axis, and the parity of X or Y
                    // picks which half.
                    var tileXFrac = llTileSidePicDegrees * (tileKey.X % 2);
                    var tileYFrac = llTileSidePicDegrees * (tileKey.Y % 2);

                    // Min and max are rebuilt from the interpolated values, replacing the parent
                    // metadata that Fetch wrote.
                    tileMetadata.MinElevation = float.MaxValue;
                    tileMetadata.MaxElevation = float.MinValue;

                    // Important these are scratch so requires cleanup at end to make sure data copied to tile is correct.
                    var tempData = scratchTileData.Value;

                    for (var y = 0; y < tileSize; y++)
                    {
                        var yFrac = tileYFrac + y * llTileSidePicDegreesNoBorder;
                        // Parent pixel = b/2 + parity*0.5*N + index*0.5, with N = tileSize-1-2b.
                        // With N 60 and b 2, an even child's x 2 (its first interior sample) lands
                        // on parent pixel 2 and x 64 on 33, while an odd child's x 0 starts at 31.
                        var sizey = 0.5 * tileBorderSize + yFrac * (tileSize - 1 - 2 * tileBorderSize);
                        for (var x = 0; x < tileSize; x++)
                        {
                            var xFrac = tileXFrac + x * llTileSidePicDegreesNoBorder;
                            var sizex = 0.5 * tileBorderSize + xFrac * (tileSize - 1 - 2 * tileBorderSize);

                            var value = SampleBicubic(lowerTileData, tileSize, tileSize, sizex, sizey);

                            tempData[y * tileSize + x] = value;

                            tileMetadata.MinElevation = Math.Min(value, tileMetadata.MinElevation);
                            tileMetadata.MaxElevation = Math.Max(value, tileMetadata.MaxElevation);
                        }
                    }
                    Array.Copy(tempData, tileData, tileData.Length);
                }
                else
                {
                    return false;
                }
            }

            // In data to here is an interpolation from lower level tile
            // but some samples will be outside available data - for tile borders these are interpolated as best they can but for center tiles interpolated fractal data used.
            // Fractal neighbour data could still be searched for with adjacent tilekey but need to be careful with corners too.

            // Inject aiport data without upscaling:
            var vectorTileFetcher = InfiniteRunwayCore.Instance.AviationDataManager.VectorAviationTileFetcher;
            // Airport vector tiles are read only at levels whose remainder modulo
            // TileLevelIncrement equals restLevel.
            var restLevel = vectorTileFetcher.MaxTileLevel % vectorTileFetcher.TileLevelIncrement; // The tiles levels never hit these values but intermediates are always there
            // Ignore airports for lower levels because they merge
            if (!Flatten && tileKey.Level >= 8)
            {
                // The loop climbs to the highest level at or below 8 that has that remainder.
                // Example: increment 3 and MaxTileLevel 14 give remainder 2, so a level 12 tile
                // climbs to level 8.
                var aiportTileKey = tileKey;
                // Find underlying tilekey thats actually contains airport data to inject
                while (aiportTileKey.Level > 8 || aiportTileKey.Level % vectorTileFetcher.TileLevelIncrement != restLevel)
                    aiportTileKey = new TileKey(aiportTileKey.Face, aiportTileKey.Level - 1, aiportTileKey.X / 2,
                        aiportTileKey.Y / 2);

                var vectorTiles = scratchVectorTiles.Value;

                if (vectorTileFetcher.Fetch(aiportTileKey, vectorTiles))
                {
                    var boundaryPoints = scratchBoundaryPoints.Value;
                    boundaryPoints.Clear();

                    for (var i = 0; i < vectorTiles.Length; i++)
                    {
                        var layer = vectorTiles[i].Layers[2];

                        var border = 1.0 / (1 << aiportTileKey.Level) / 2; // The border is missing 0.5 pixel and visible line is actually between tiles
                        var offsetU = vectorTiles[i].U + border;
                        var offsetV = vectorTiles[i].V + border;

                        // Layers are flat arrays. Element e consumes AttributeOffsets[e] entries,
                        // read as key/value index pairs, and CommandOffsets[e] commands, and each
                        // command other than ClosePath consumes two vertex values. The three
                        // running offsets advance together.
                        uint attributeOffset = 0;
                        uint commandOffset = 0;
                        uint vertexOffset = 0;
                        // elevation is set once per vector tile, so an element without tag 19
                        // keeps the previous element's value.
                        var elevation = 0.0f;
                        var multiplyer = vectorTiles[i].Multiplier;
                        if (layer.AttributeOffsets != null)
                            for (var elementIdx = 0; elementIdx < layer.AttributeOffsets.Length; elementIdx++)
                            {
                                var attributeCount = layer.AttributeOffsets[elementIdx];
                                for (var p = attributeOffset; p < attributeOffset + attributeCount; p += 2)
                                {
                                    var key = layer.Attributes[p];
                                    var value = layer.Attributes[p + 1];

                                    var tag = layer.AttributeKeys[key]; // height
                                    var val = layer.AttributeValues[value];

                                    if (tag == 19)
                                        elevation = (float)val;
                                }
                                attributeOffset += attributeCount;

                                var commandCount = layer.CommandOffsets[elementIdx];

                                for (uint k = commandOffset; k < commandOffset + commandCount; k++)
                                {
                                    var command = layer.Commands[k];
                                    if (command == VectorLayer.CommandType.ClosePath) // close path command
                                    {
                                        // Rings with fewer than three points are dropped. The
                                        // bounds test against the tile rectangle, border included,
                                        // skips rings that lie elsewhere. Otherwise every grid
                                        // point inside the ring, indexed j = y*TileSize + x, takes
                                        // the ring's elevation and widens min and max.
                                        if (boundaryPoints.Count > 2)
                                        {
                                            var bounds = MathHelperD.GetBounds(boundaryPoints);
                                            var tile = new RectangleD(originLonDegrees, originLatDegrees, TileSize * samplingDistance, TileSize * samplingDistance);
                                            if (bounds.Intersects(tile)) // Skip if the tile doesn't intersect with the border
                                            {
                                                var testPoint = Vector2D.Zero;
                                                for (var j = 0; j < elementCount; j++)
                                                {
                                                    testPoint.X = originLonDegrees + j % TileSize * samplingDistance;
                                                    testPoint.Y = originLatDegrees + j / TileSize * samplingDistance;
                                                    if (MathHelperD.PointInPolygon(ref testPoint, boundaryPoints))
                                                    {
                                                        tileData[j] = elevation;
                                                        tileMetadata.MinElevation =
                                                            Math.Min(elevation, tileMetadata.MinElevation);
                                                        tileMetadata.MaxElevation =
                                                            Math.Max(elevation, tileMetadata.MaxElevation);
                                                    }
                                                }
                                            }
                                        }

                                        boundaryPoints.Clear();
                                    }
                                    else
                                    {
                                        // MoveTo starts a new ring and discards any points that
                                        // were never closed.
                                        if (command == VectorLayer.CommandType.MoveTo) // move command
                                            boundaryPoints.Clear();

                                        boundaryPoints.Add(new Vector2D(
                                            layer.Vertices[vertexOffset] / multiplyer + offsetU,
                                            layer.Vertices[vertexOffset + 1] / multiplyer + offsetV));
                                        vertexOffset += 2;
                                        // Not handling elements scales here - nothing in dataset uses them.
                                    }
                                }

                                commandOffset += commandCount;
                            }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Coordinates outside the grid clamp to the nearest edge (x -1 reads column 0), so the 4x4
        /// stencil needs no bounds checks.
        /// </summary>
        private static float GetDataClamped(float[] data, int width, int height, int x, int y)
        {
            var tempX = MathHelper.Clamp(x, 0, width - 1);
            var tempY = MathHelper.Clamp(y, 0, height - 1);
            return (data[tempY * width + tempX]);
        }

        /// <summary>
        /// Catmull-Rom cubic that passes through B at t = 0 and C at t = 1, with A and D shaping
        /// the slopes. Its result can overshoot the range of its inputs.
        /// </summary>
        private static double CubicHermite(double A, double B, double C, double D, double t)
        {
            var a = (-A / 2.0f + (3.0f * B) / 2.0f - (3.0f * C) / 2.0f + D / 2.0f);
            var b =        (A - (5.0f * B) / 2.0f + 2.0f * C - D / 2.0f);
            var c =                                       (-A / 2.0f + C / 2.0f);
            var d =                                                              (B);
            return a * t * t * t + b * t * t + c * t + d;
        }

        // x and y are in pixel coordinates.
        public static float SampleBicubic(float[] data, int width, int height, double x, double y)
        {
            // Reads the 4x4 neighbourhood from (ix-1, iy-1) to (ix+2, iy+2), interpolates each row
            // across x, then interpolates the four row results across y. The truncating cast and
            // Floor agree for the non-negative coordinates Load passes.
            var ix = (int)(x);
            var xFract = x - (Math.Floor(x));

            var iy = (int)(y);
            var yFract = y - (Math.Floor(y));

            var p00 = GetDataClamped(data, width, height, ix - 1, iy - 1);
            var p10 = GetDataClamped(data, width, height, ix + 0, iy - 1);
            var p20 = GetDataClamped(data, width, height, ix + 1, iy - 1);
            var p30 = GetDataClamped(data, width, height, ix + 2, iy - 1);

            var p01 = GetDataClamped(data, width, height, ix - 1, iy + 0);
            var p11 = GetDataClamped(data, width, height, ix + 0, iy + 0);
            var p21 = GetDataClamped(data, width, height, ix + 1, iy + 0);
            var p31 = GetDataClamped(data, width, height, ix + 2, iy + 0);

            var p02 = GetDataClamped(data, width, height, ix - 1, iy + 1);
            var p12 = GetDataClamped(data, width, height, ix + 0, iy + 1);
            var p22 = GetDataClamped(data, width, height, ix + 1, iy + 1);
            var p32 = GetDataClamped(data, width, height, ix + 2, iy + 1);

            var p03 = GetDataClamped(data, width, height, ix - 1, iy + 2);
            var p13 = GetDataClamped(data, width, height, ix + 0, iy + 2);
            var p23 = GetDataClamped(data, width, height, ix + 1, iy + 2);
            var p33 = GetDataClamped(data, width, height, ix + 2, iy + 2);

            var col0 = CubicHermite(p00, p10, p20, p30, xFract);
            var col1 = CubicHermite(p01, p11, p21, p31, xFract);
            var col2 = CubicHermite(p02, p12, p22, p32, xFract);
            var col3 = CubicHermite(p03, p13, p23, p33, xFract);
            return (float)(CubicHermite(col0, col1, col2, col3, yFract));
        }

        /// <summary>
        /// latlon holds latitude then longitude per sample. Geodesy.LatlonToCubeface supplies each
        /// sample's cube face and its face-local u and v.
        /// </summary>
        protected override void LatLonToFaceUV(double[] latlon, int[] face, double[] uv, int sampleCount)
        {
            for (var i = 0; i < sampleCount; i++)
            {
                var u = 0.0;
                var v = 0.0;
                Geodesy.LatlonToCubeface(latlon[i * 2 + 0], latlon[i * 2 + 1], out face[i], out u, out v);
                uv[i * 2 + 0] = u;
                uv[i * 2 + 1] = v;
            }
        }

        /// <summary>
        /// Bilinear weights sum to 1; dx = dy = 0.5 gives each sample 0.25, the plain average.
        /// </summary>
        protected override void ResolveSamples(float[] multisamples,
            double[] dxdy,
            float[] samples,
            int sampleCount)
        {
            for (var i = 0; i < sampleCount; i++)
            {
                var s1 = multisamples[i * 4 + 0];
                var s2 = multisamples[i * 4 + 1];
                var s3 = multisamples[i * 4 + 2];
                var s4 = multisamples[i * 4 + 3];
                var dx = dxdy[i * 2 + 0];
                var dy = dxdy[i * 2 + 1];
                var oneMinusDx = (1.0 - dx);
                var oneMinusDy = (1.0 - dy);
                var d11 = oneMinusDx * oneMinusDy;
                var d12 = dx * oneMinusDy;
                var d21 = oneMinusDx * dy;
                var d22 = dx * dy;

                samples[i] = (float)(s1 * d11 + s2 * d12 + s3 * d21 + s4 * d22);
            }
        }

        private TileSource tileSource;
        private string tileSet;
        /// <summary>
        /// The constructor creates these per-thread buffers. The encoded stream and the boundary
        /// list are cleared before each use, and the scratch tile data is fully overwritten before
        /// it is copied.
        /// </summary>
        private ThreadLocal<MemoryStream> scratchEncodedStream, scratchDecodedStream;
        private ThreadLocal<VectorTile[]> scratchVectorTiles;
        private ThreadLocal<float[]> scratchTileData;
        private ThreadLocal<List<Vector2D>> scratchBoundaryPoints;
    }
}
