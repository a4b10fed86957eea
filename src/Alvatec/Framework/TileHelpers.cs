/*
 * Finds the cube-face tiles that overlap a polygon of unit vectors or a latitude/longitude box. A
 * tile's level, x and y give a square in its face's 0 to 1 range, whose corners Geodesy turns into
 * vectors and tests against the polygon. The search starts from the six face roots and,
 * breadth-first, splits each overlapping tile into four children down to maxLevel.
 */
using System.Collections.Generic;

namespace Alvatec.Framework
{
    public class TileHelpers
    {
        /// <summary>
        /// At level L a tile spans d = 1/2^L of the face, starting at x·d and y·d. For example,
        /// level 2, x 1, y 3 gives d 0.25 and corners (0.25, 0.75), (0.5, 0.75), (0.5, 1.0) and
        /// (0.25, 1.0).
        /// </summary>
        public static bool IntersectsPolygon(TileKey tile, Vector3D[] polygon)
        {
            double d = 1.0 / (1 << tile.Level);
            double s = tile.X * d;
            double t = tile.Y * d;
            double sNext = s + d;
            double tNext = t + d;

            // The corners are packed as four s,t pairs in order around the square.
            var st = new double[8];
            st[0] = s;
            st[1] = t;
            st[2] = sNext;
            st[3] = t;
            st[4] = sNext;
            st[5] = tNext;
            st[6] = s;
            st[7] = tNext;

            var tilePolygon = new Vector3D[4];
            Geodesy.CubefaceToNormal(tile.Face, st, tilePolygon);

            return Geodesy.Intersects(tilePolygon, polygon);
        }

        /// <summary>
        /// Clears the list and refills it in breadth-first order, so every tile of one level comes
        /// before the next. A tile at maxLevel is added, and its children are queued and tested but
        /// then rejected by the level check.
        /// </summary>
        public static void GetTilesIntersectingPolygon(Vector3D[] polygon, int maxLevel, List<TileKey> tiles)
        {
            tiles.Clear();

            var queue = new Queue<TileKey>();

            for (int face = 0; face < 6; face++)
            {
                var root = new TileKey(face, 0, 0, 0);
                queue.Enqueue(root);
            }

            while (queue.Count > 0)
            {
                var tile = queue.Dequeue();

                if (IntersectsPolygon(tile, polygon))
                {
                    if (tile.Level <= maxLevel)
                    {
                        tiles.Add(tile);

                        // Child indices double the parent's: tile (x, y) at level L covers
                        // (2x..2x+1, 2y..2y+1) at level L+1.
                        var tile1 = new TileKey(tile.Face, tile.Level + 1, tile.X * 2, tile.Y * 2);
                        var tile2 = new TileKey(tile.Face, tile.Level + 1, tile.X * 2 + 1, tile.Y * 2);
                        var tile3 = new TileKey(tile.Face, tile.Level + 1, tile.X * 2, tile.Y * 2 + 1);
                        var tile4 = new TileKey(tile.Face, tile.Level + 1, tile.X * 2 + 1, tile.Y * 2 + 1);

                        queue.Enqueue(tile1);
                        queue.Enqueue(tile2);
                        queue.Enqueue(tile3);
                        queue.Enqueue(tile4);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the box as four corners in the order (lat0, lon0), (lat0, lon1), (lat1, lon1),
        /// (lat1, lon0), walking around it.
        /// </summary>
        public static void GetTilesIntersectingRegion(double lat0, double lon0, double lat1, double lon1, int maxLevel, List<TileKey> tiles)
        {
            var polygon = new Vector3D[4];
            Geodesy.LatLonToNormal(lat0, lon0, out polygon[0]);
            Geodesy.LatLonToNormal(lat0, lon1, out polygon[1]);
            Geodesy.LatLonToNormal(lat1, lon1, out polygon[2]);
            Geodesy.LatLonToNormal(lat1, lon0, out polygon[3]);

            GetTilesIntersectingPolygon(polygon, maxLevel, tiles);
        }
    }
}
