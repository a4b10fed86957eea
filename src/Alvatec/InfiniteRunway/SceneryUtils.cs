/*
 * Turns the node lists of path-based scenery items into world-space geometry and bounds.
 * UpdateObjectShape sends pavement to CreatePavementBezierCurve, which writes polylines to Paths,
 * and flattens any other item into BezierPoints. Both kinds then get Bounds from the raw nodes.
 * Curves are flattened in cube-face UV space by BezierCurveTo and TesselateCubicBezier before they
 * are mapped to world space at the item's altitude.
 */
using System;
using System.Collections.Generic;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class SceneryUtils
    {
        /// <summary>
        /// Commands for AddCommand: MoveTo opens a new polyline, LineTo appends a point, and
        /// ClosePath repeats the polyline's first point.
        /// </summary>
        private enum CommandType
        {
            MoveTo,
            LineTo,
            ClosePath
        }

        /// <summary>
        /// Holds the polylines of the pavement item being built. Each CreatePavementBezierCurve
        /// call replaces it with a new list and, unless the call returns early, hands that same
        /// object to info.Paths. currentPath is the polyline that LineTo, ClosePath and
        /// tessellation append to.
        /// </summary>
        private static List<List<Vector3D>> pathsList3D;
        private static List<Vector3D> currentPath;

        /// <summary>
        /// For a non-pavement item, BezierPoints is rebuilt in place, so it must already hold a
        /// list when the item has nodes. An item with no nodes returns before Bounds is computed
        /// and keeps its old bounds.
        /// </summary>
        public static void UpdateObjectShape(PathBasedSceneryItem info)
        {
            Vector3D bezier3d = new Vector3D();

            if (info is SceneryManagerPavementItem)
            {
                CreatePavementBezierCurve(info as SceneryManagerPavementItem);
            }
            else
            {
                // The list is cleared rather than replaced, so holders of this list see the
                // rebuilt points.
                if (info.BezierPoints != null)
                {
                    info.BezierPoints.Clear();
                }
                if (info.Coordinates.Count == 0)
                {
                    return;
                }

                if (info is SceneryManagerRunway)
                {
                    UpdateRunwayPosition(info as SceneryManagerRunway);
                }
                var origCoordinates = info.Coordinates;
                var altitude = info.Altitude;
                var newCoordinates = info.BezierPoints;
                var checkClosed = false;
                // True when the next node that draws opens a sub-path, so that node's own location
                // is written before any segment leaves it.
                var first = true;
                // The first node after the latest Start, StartCurve or closed sub-path; a Stop or
                // StopCurve connects back to it.
                int index = 0;
                // X and Y hold the cube-face UV used for drawing; Z is later read as the cube
                // face.
                List<PathNode<Vector3D>> normalised = new List<PathNode<Vector3D>>();
                for (int i = 0; i < origCoordinates.Count; i++)
                {
                    normalised.Add(new PathNode<Vector3D>
                    {
                        Location = origCoordinates[i].Location.ToUV(),
                        ControlPoint = origCoordinates[i].ControlPoint.ToUV(),
                        NodeType = origCoordinates[i].NodeType
                    });
                }
                List<Vector3D> positions = new List<Vector3D>();
                for (int i = 0; i < normalised.Count; i++)
                {
                    PathNode<Vector3D> current = normalised[i];
                    // A Start or StartCurve node emits no point. It only makes the next node the
                    // sub-path's first point and closing target.
                    if (current.NodeType == NodeType.Start || current.NodeType == NodeType.StartCurve)
                    {
                        first = true;
                        index = i + 1;
                        continue;
                    }

                    PathNode<Vector3D> nextCoordinate = default;
                    var currentCoordinate = current.Location;
                    if (first)
                    {
                        // BezierCurveTo starts from the last point in the list, and every segment
                        // appends only its end, so the opening point has to go in first.
                        positions.Add(currentCoordinate);
                        first = false;
                    }

                    // For items other than taxi lines, a Stop closes the sub-path. If the first
                    // node is a Curve, the closing leg is a curve; otherwise the first node's
                    // location is appended and the next node starts a new sub-path.
                    if (current.NodeType == NodeType.Stop && info.ObjectType != SceneryObjectType.TaxiLine)
                    {
                        if (origCoordinates[index].NodeType == NodeType.Curve)
                        {
                            nextCoordinate = normalised[index];
                            index = i + 1;
                        }
                        else
                        {
                            if (!checkClosed && info.ObjectType != SceneryObjectType.TaxiLine)
                            {
                                positions.Add(normalised[index].Location);
                            }
                            first = true;
                            index = i + 1;
                            continue;
                        }
                    }
                    else if (current.NodeType == NodeType.StopCurve)
                    {
                        nextCoordinate = normalised[index];
                        index = i + 1;
                    }
                    else
                    {
                        // Only taxi lines reach this branch with a Stop. Their Stop appends its
                        // own location and then the sub-path's first point.
                        if (current.NodeType == NodeType.StopCurve || current.NodeType == NodeType.Stop)
                        {
                            positions.Add(current.Location);
                            positions.Add(normalised[index].Location);
                        }
                        if (i + 1 >= normalised.Count) 
                        {
                            continue;
                        }

                        nextCoordinate = normalised[i + 1];
                    }
                    Vector3D nextLocation = nextCoordinate.Location;
                    // The handles default to the endpoints, which gives a straight leg. cp2
                    // becomes BezierCurveTo's first control point and cp1 its second.
                    Vector3D cp2 = currentCoordinate;
                    Vector3D cp1 = nextLocation;

                    if (current.NodeType == NodeType.Curve || current.NodeType == NodeType.StartCurve || current.NodeType == NodeType.StopCurve)
                    {

                        cp2 = current.ControlPoint;
                    }

                    if (nextCoordinate.NodeType == NodeType.Curve || nextCoordinate.NodeType == NodeType.StartCurve || nextCoordinate.NodeType == NodeType.StopCurve)
                    {
                        // The next node's handle is mirrored through its location to get the
                        // incoming handle. For example, location (10, 0) with ControlPoint (12, 1)
                        // gives (8, -1).
                        cp1.X = (nextLocation.X - (nextCoordinate.ControlPoint.X - nextLocation.X));
                        cp1.Y = (nextLocation.Y - (nextCoordinate.ControlPoint.Y - nextLocation.Y));
                    }
                    if (currentCoordinate == cp2 && nextLocation == cp1)
                    {
                        positions.Add(nextLocation);
                    }
                    else
                    {
                        BezierCurveTo(positions, cp2, cp1, nextLocation, 0.00001);
                    }
                    first |= current.NodeType == NodeType.Stop || current.NodeType == NodeType.StopCurve;
                }
                // Every point is mapped from its X and Y using the first node's cube face, so the
                // Z of 0 that tessellated points carry does not matter.
                int cubeface = (int)normalised[0].Location.Z;
                for (int i = 0; i < positions.Count; i++)
                {
                    var p = positions[i];
                    Geodesy.CubefaceToWorld(Ellipsoid.Default, cubeface, p.X, p.Y, altitude, out bezier3d);
                    newCoordinates.Add(bezier3d);
                }
            }

            var min = new Coordinate(double.MaxValue, double.MaxValue);
            var max = new Coordinate(double.MinValue, double.MinValue);

            for (int i = 0; i < info.Coordinates.Count; i++)
            {
                var loc = info.Coordinates[i].Location;
                min.Latitude = (float)Math.Min(loc.Latitude, min.Latitude);
                min.Longitude = (float)Math.Min(loc.Longitude, min.Longitude);
                max.Latitude = (float)Math.Max(loc.Latitude, max.Latitude);
                max.Longitude = (float)Math.Max(loc.Longitude, max.Longitude);
            }

            // x is the minimum longitude, y the minimum latitude, and width and height are the
            // spans, taken from node locations only. For example, latitudes 10 to 10.5 and
            // longitudes 20 to 21 give (20, 10, 1, 0.5).
            info.Bounds = new RectangleD(min.Longitude, min.Latitude, max.Longitude - min.Longitude, max.Latitude - min.Latitude);
            info.Bounds.Inflate(0.000001, 0.000001);

        }
        /// <summary>
        /// Needs at least two nodes and a Runway. Node 0 becomes the low end and node 1 the high
        /// end. Length and headings come from Geodesy.Distance and Geodesy.Bearing between them;
        /// the high end's heading is the bearing plus 180, with no wrapping.
        /// </summary>
        private static void UpdateRunwayPosition(SceneryManagerRunway info)
        {
            var startCoordinate = info.Coordinates[0];
            var endCoordinate = info.Coordinates[1];
            info.Runway.LowEnd.Location = startCoordinate.Location;
            info.Runway.HighEnd.Location = endCoordinate.Location;
            double dist = Geodesy.Distance(Ellipsoid.Default, info.Runway.LowEnd.Location.LatitudeRad, info.Runway.LowEnd.Location.LongitudeRad, info.Runway.HighEnd.Location.LatitudeRad, info.Runway.HighEnd.Location.LongitudeRad);
            double hdg = Geodesy.Bearing(info.Runway.LowEnd.Location.LatitudeRad, info.Runway.LowEnd.Location.LongitudeRad, info.Runway.HighEnd.Location.LatitudeRad, info.Runway.HighEnd.Location.LongitudeRad);
            info.Runway.LowEnd.Heading = (float)hdg;
            info.Runway.HighEnd.Heading = (float)hdg + 180.0f;
            info.Runway.Length = (float)dist;
        }

        /// <summary>
        /// The center is the midpoint of the nodes' latitude/longitude box. The radius is the world
        /// distance from the midpoint of the two corner positions to the maximum corner, so corners
        /// at (0,0,0) and (6,8,0) give a radius of 5.
        /// </summary>
        public static void GetCenterOfCoordinates(List<PathNode<Coordinate>> points, double elevation, out double centerLongitude, out double centerLatitude, out float radius)
        {
            var min = new Coordinate(double.MaxValue, double.MaxValue);
            var max = new Coordinate(double.MinValue, double.MinValue);

            Vector3D minWorld;
            Vector3D maxWorld;

            for (int i = 0; i < points.Count; i++)
            {
                var pos = points[i].Location;
                min.Latitude = (float)Math.Min(pos.Latitude, min.Latitude);
                min.Longitude = (float)Math.Min(pos.Longitude, min.Longitude);
                max.Latitude = (float)Math.Max(pos.Latitude, max.Latitude);
                max.Longitude = (float)Math.Max(pos.Longitude, max.Longitude);
            }

            Vector3D up;
            Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(min.Latitude), MathHelperD.ToRadians(min.Longitude), elevation, out minWorld, out up);
            Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(max.Latitude), MathHelperD.ToRadians(max.Longitude), elevation, out maxWorld, out up);

            Vector3D.Add(ref minWorld, ref maxWorld, out Vector3D sum);

            Vector3D.Multiply(ref sum, 0.5, out Vector3D center);

            Vector3D.Subtract(ref maxWorld, ref center, out Vector3D diff);

            centerLongitude = min.Longitude + (max.Longitude - min.Longitude) / 2;
            centerLatitude = min.Latitude + (max.Latitude - min.Latitude) / 2;
            radius = (float)diff.Length();
            
        }
        /// <summary>
        /// Drops each node whose location equals the last kept node, so A, A, B, A becomes A, B, A.
        /// The result is a new list assigned to Coordinates.
        /// </summary>
        internal static void RemoveDuplicatePoints(SceneryManagerPavementItem pavementItem)
        {
            if (pavementItem.Coordinates.Count == 0)
            {
                return;
            }
            List<PathNode<Coordinate>> output = new List<PathNode<Coordinate>>();

            var c = pavementItem.Coordinates;

            var po = c[0];
            output.Add(po);

            for (int i = 1; i < c.Count; i++)
            {
                var p1 = c[i];
                if (po.Location != p1.Location)
                {
                    output.Add(p1);
                    po = p1;
                }
                else if (po.NodeType != p1.NodeType && p1.NodeType == NodeType.Stop)
                {
                    po.NodeType = NodeType.Stop;
                }
            }
            pavementItem.Coordinates = output;
        }

        /// <summary>
        /// If any node is a curve type, the nodes are replayed as path commands with tessellated
        /// curves in UV space and then mapped to world space in place; BezierPoints is cleared but
        /// not refilled. Otherwise the nodes convert directly from latitude/longitude into
        /// BezierPoints and into rings split at Stop nodes.
        /// </summary>
        private static void CreatePavementBezierCurve(SceneryManagerPavementItem info)
        {
            Vector3D bezier3d = new Vector3D(), position3d = new Vector3D();
            var hasCurve = false;
            // A single curve-type node anywhere sends the whole item to the tessellating branch.
            for (int i = 0; i < info.Coordinates.Count; i++)
            {
                var nodeType = info.Coordinates[i].NodeType;
                if (nodeType == NodeType.StopCurve || nodeType == NodeType.StartCurve || nodeType == NodeType.Curve)
                {
                    hasCurve = true;
                }
            }
            pathsList3D = new List<List<Vector3D>>();

            if (hasCurve)
            {
                
                if (info.BezierPoints != null)
                {
                    info.BezierPoints.Clear();
                }
                // Two or fewer nodes return here, leaving info.Paths as it was.
                if (info.Coordinates.Count <= 2)
                {
                    return;
                }
                var origCoordinates = info.Coordinates;
                var altitude = info.Altitude;
                var checkClosed = false;
                var first = true;
                int index = 0;
                List<PathNode<Vector3D>> normalised = new List<PathNode<Vector3D>>();

                for (int i = 0; i < origCoordinates.Count; i++)
                {
                    normalised.Add(new PathNode<Vector3D>
                    {
                        Location = origCoordinates[i].Location.ToUV(),
                        ControlPoint = origCoordinates[i].ControlPoint.ToUV(),
                        NodeType = origCoordinates[i].NodeType
                    });
                }

                for (int i = 0; i < normalised.Count; i++)
                {
                    PathNode<Vector3D> current = normalised[i];
                    Vector3D currentCoordinate = current.Location;

                    if (current.NodeType == NodeType.Start || current.NodeType == NodeType.StartCurve)
                    {
                        first = true;
                        index = i + 1;
                        continue;
                    }

                    PathNode<Vector3D> nextCoordinate = default;

                    if (first)
                    {
                        AddCommand(CommandType.MoveTo, currentCoordinate);
                        first = false;
                    }

                    // A Stop closes with a curve leg if its sub-path starts at a Curve node.
                    // Otherwise ClosePath repeats the polyline's first point, and the next node
                    // starts a new polyline.
                    if (current.NodeType == NodeType.Stop)
                    {
                        if (origCoordinates[index].NodeType == NodeType.Curve)
                        {
                            nextCoordinate = normalised[index];
                            index = i + 1;
                        }
                        else
                        {
                            AddCommand(CommandType.ClosePath, Vector3D.Zero);
                            first = true;
                            index = i + 1;
                            continue;
                        }
                    }
                    else if (current.NodeType == NodeType.StopCurve)
                    {
                        nextCoordinate = normalised[index];
                        index = i + 1;
                    }
                    else if (i + 1 >= normalised.Count)
                    {
                        // A last node that is neither Stop nor StopCurve connects back to the
                        // sub-path's first node, which closes the final sub-path even without a
                        // Stop.
                        nextCoordinate = normalised[index];
                    }
                    else
                    {
                        nextCoordinate = normalised[i + 1];
                    }

                    Vector3D nextLocation = nextCoordinate.Location;
                    Vector3D cp2 = currentCoordinate;
                    Vector3D cp1 = nextLocation;

                    if (current.NodeType == NodeType.Curve || current.NodeType == NodeType.StartCurve || current.NodeType == NodeType.StopCurve)
                    {

                        cp2 = current.ControlPoint;
                    }

                    if (nextCoordinate.NodeType == NodeType.Curve || nextCoordinate.NodeType == NodeType.StartCurve || nextCoordinate.NodeType == NodeType.StopCurve)
                    {
                        cp1.X = (nextLocation.X - (nextCoordinate.ControlPoint.X - nextLocation.X));
                        cp1.Y = (nextLocation.Y - (nextCoordinate.ControlPoint.Y - nextLocation.Y));
                    }
                    // Straight legs go through LineTo; curved legs are tessellated directly into
                    // currentPath, starting from its last point.
                    if (currentCoordinate == cp2 && nextLocation == cp1)
                    {
                        AddCommand(CommandType.LineTo, nextLocation);
                    }
                    else
                    {
                        BezierCurveTo(currentPath, cp2, cp1, nextLocation, 0.00001);

                        if ((current.NodeType == NodeType.StopCurve || current.NodeType == NodeType.Stop) && (currentPath.Count > 0) && currentPath[currentPath.Count - 1] == new Vector3D(nextLocation.X, nextLocation.Y, 0) && checkClosed)
                        {
                            currentPath.RemoveAt(currentPath.Count - 1);
                            AddCommand(CommandType.ClosePath, Vector3D.Zero);
                        }
                    }
                    first |= current.NodeType == NodeType.Stop || current.NodeType == NodeType.StopCurve;
                }
                // Points are replaced in place with world positions, so info.Paths receives these
                // same lists.
                int cubeface = (int)normalised[0].Location.Z;
                foreach (var list in pathsList3D)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        var p = list[i];
                        Geodesy.CubefaceToWorld(Ellipsoid.Default, cubeface, p.X, p.Y, altitude, out bezier3d);
                        list[i] = bezier3d;
                    }
                }

                info.Paths = pathsList3D;

            }
            else
            {
                pathsList3D.Clear();
                currentPath = new List<Vector3D>();
                pathsList3D.Add(currentPath);
                info.BezierPoints.Clear();
                for (int i = 0; i < info.Coordinates.Count; i++)
                {
                    var currentPoint = info.Coordinates[i];
                    var nodeType = currentPoint.NodeType;
                    // The second output receives the up vector, which is not used.
                    Geodesy.LatLonToWorld(Ellipsoid.Default, currentPoint.Location.LatitudeRad, currentPoint.Location.LongitudeRad, info.Altitude, out position3d, out bezier3d);
                    info.BezierPoints.Add(position3d);
                    currentPath.Add(position3d);
                    // A Stop before the last node closes its ring and starts another. For example,
                    // A, B, C(Stop), D, E, F gives A, B, C, A and, after the check below, D, E, F,
                    // D.
                    if (nodeType == NodeType.Stop && i != info.Coordinates.Count - 1)
                    {
                        currentPath.Add(currentPath[0]);
                        currentPath = new List<Vector3D>();
                        pathsList3D.Add(currentPath);
                    }
                    
                }
                // Closes the final ring unless it is empty or already ends on its first point.
                if (currentPath.Count != 0 && currentPath[0] != currentPath[currentPath.Count - 1])
                {
                    currentPath.Add(currentPath[0]);
                }
                info.Paths = pathsList3D;
            }

        }
        /// <summary>
        /// Tessellates a cubic starting from the list's last point, so the list must not be empty.
        /// A NaN or infinite X or Y in any of the points skips the segment, end point included.
        /// </summary>
        private static void BezierCurveTo(List<Vector3D> points, Vector3D cp1, Vector3D cp2, Vector3D cp, double distanceToleranceSquared)
        {
            //prevent infinit loops - just point back
            if (double.IsNaN(cp1.X) || double.IsNaN(cp1.Y)
               || double.IsNaN(cp2.X) || double.IsNaN(cp2.Y)
               || double.IsNaN(cp.X) || double.IsNaN(cp.Y))
            {
                return;
            }
            if (double.IsInfinity(cp1.X) || double.IsInfinity(cp1.Y)
               || double.IsInfinity(cp2.X) || double.IsInfinity(cp2.Y)
               || double.IsInfinity(cp.X) || double.IsInfinity(cp.Y))
            {
                return;
            }
            var start = points[points.Count - 1];
            TesselateCubicBezier(points, start.X, start.Y, cp1.X, cp1.Y, cp2.X, cp2.Y, cp.X, cp.Y, 0, distanceToleranceSquared);
        }
        /// <summary>
        /// Splits the curve at t = 0.5 until the pieces are flat. A flat piece adds only its end
        /// point, and the first half runs before the second, which keeps the points in curve order.
        /// </summary>
        static void TesselateCubicBezier(List<Vector3D> points, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, int level, double distanceToleranceSquared)
        {
            // Pieces past level 10 return, so one curve yields at most 1024 points, and a piece
            // that is still not flat at level 10 adds none.
            if (level > 10)
            {
                return;
            }
            var deltaX = x4 - x1;
            var deltaY = y4 - y1;
            // d2 and d3 are each inner control point's distance from the chord times the chord
            // length. The test below therefore means those distances sum to at most 1e-7 UV units,
            // the square root of 1e-14.
            var d2 = Math.Abs(((x2 - x4) * deltaY - (y2 - y4) * deltaX));
            var d3 = Math.Abs(((x3 - x4) * deltaY - (y3 - y4) * deltaX));
            distanceToleranceSquared = 0.00000000000001;
            // A zero-length chord makes both sides 0, so a curve that starts and ends at the same
            // point yields just that point.
            if ((d2 + d3) * (d2 + d3) <= distanceToleranceSquared * (deltaX * deltaX + deltaY * deltaY))
            {
                points.Add(new Vector3D(x4, y4, 0));
                return;
            }

            // For x values 0, 0, 4, 4 these give x12 0, x23 2, x34 4, x123 1, x234 3 and the
            // on-curve midpoint x1234 2.
            var x12 = (x1 + x2) * 0.5;
            var y12 = (y1 + y2) * 0.5;
            var x23 = (x2 + x3) * 0.5;
            var y23 = (y2 + y3) * 0.5;
            var x34 = (x3 + x4) * 0.5;
            var y34 = (y3 + y4) * 0.5;
            var x123 = (x12 + x23) * 0.5;
            var y123 = (y12 + y23) * 0.5;
            var x234 = (x23 + x34) * 0.5;
            var y234 = (y23 + y34) * 0.5;
            var x1234 = (x123 + x234) * 0.5;
            var y1234 = (y123 + y234) * 0.5;
            TesselateCubicBezier(points, x1, y1, x12, y12, x123, y123, x1234, y1234, level + 1, distanceToleranceSquared);
            TesselateCubicBezier(points, x1234, y1234, x234, y234, x34, y34, x4, y4, level + 1, distanceToleranceSquared);
        }

        /// <summary>
        /// MoveTo must come first, since LineTo and ClosePath append to currentPath and ClosePath
        /// reads its first point.
        /// </summary>
        private static void AddCommand(CommandType command, Vector3D position)
        {
            List<Vector3D> line0;
            switch (command)
            {
                case CommandType.MoveTo:
                    line0 = new List<Vector3D>();
                    currentPath = line0;
                    pathsList3D.Add(line0);
                    currentPath.Add(position);
                    break;
                case CommandType.LineTo:

                    currentPath.Add(position);

                    break;
                case CommandType.ClosePath:
                    currentPath.Add(currentPath[0]);
                    break;
                default:
                    break;
            }
        }
    }
}
