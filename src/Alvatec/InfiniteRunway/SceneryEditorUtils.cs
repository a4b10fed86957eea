/*
 * For each ID that resolves to a procedural building in the scenery editor's current airport, sets
 * the roof orientation to the bearing of the building's longest footprint edge. IDs that resolve
 * to anything else are skipped.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    public static class SceneryEditorUtils
    {
        /// <summary>
        /// Turns each building's roof texture to run along its longest footprint side.
        /// </summary>
        public static void AutoOrientRoof(int[] ids)
        {
            foreach (int id in ids)
            {
                if (!(SceneryEditor.CurrentAirport.GetObjectInfo(id) is SceneryManagerProceduralBuildingItem building))
                    continue;
                List<PathNode<Coordinate>> points = building.Coordinates;
                double longest = -1;
                for (int i = 0; i < points.Count; i++)
                {
                    // The modulo closes the footprint: with 4 points the last edge runs from point
                    // 3 back to point 0.
                    Coordinate start = points[i].Location, end = points[(i + 1) % points.Count].Location;
                    double length = Coordinate.Distance(start, end);
                    // The comparison is strict, so the first of several equally long edges wins; a
                    // footprint with no points leaves the roof unchanged.
                    if (length > longest)
                    {
                        longest = length;
                        Coordinate.Bearing(ref start, ref end, out double bearing);
                        building.RoofOrientation = (float)bearing;
                    }
                }
            }
        }
    }
}
