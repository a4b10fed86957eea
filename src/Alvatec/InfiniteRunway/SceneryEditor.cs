/*
 * Static scenery-editor state and helpers that turn mouse positions into selections, keep a
 * manipulation gizmo for the selected objects, and draw 2D overlays and 3D debug lines for the
 * scenery objects of an airport. Screen points are mapped onto the globe by GetProjectedPosition,
 * which casts a ray against a sphere at airport elevation. World or latitude/longitude points go
 * back to pixels through the ProjectCoordinates and ProjectPosition overloads, and picking,
 * snapping and drawing all compare distances in those pixels, treating a projected Z below 1 as
 * visible. Shared static state links the methods: AddObjectSelection stores currentSelectionInfo
 * and builds CurrentGizmo, RenderGizmos writes the gizmo's screen position and bounds that
 * Render2D reads to place labels, and Render2D(context, type) caches the viewport and projection
 * that ProjectPosition, EdgeClicked and part of GetItemsAt reuse. The Show* flags filter picking
 * and drawing alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using static Alvatec.Framework.VectorLayer;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace Alvatec.InfiniteRunway
{
    public static class SceneryEditor
    {
        /// <summary>
        /// Backing field for CurrentGizmo. DeleteObject reads and edits it directly, while the
        /// other methods go through the property. It is null when nothing is selected, is replaced
        /// by AddObjectSelection, and is cleared by ClearSelection or when DeleteObject empties its
        /// ID list.
        /// </summary>
        static GizmoInfo currentGizmo;
        public static GizmoInfo CurrentGizmo
        {
            get { return currentGizmo; }
            set
            {
                currentGizmo = value;
            }
        }

        /// <summary>
        /// Geographic cursor position in degrees, written by both SetCursorPosition overloads. Its
        /// Altitude is only written when an airport is near the camera, so it otherwise keeps its
        /// previous value.
        /// </summary>
        static Coordinate cursorLocation;
        public static Coordinate CursorLocation
        {
            get { return cursorLocation; }
            set { cursorLocation = value; }
        }

        /// <summary>
        /// Quad batch used by RenderLight. It is only created by the static constructor when a game
        /// instance already exists, so RenderLight needs InfiniteRunwayGame.Instance to be set
        /// before this class is first used.
        /// </summary>
        static QuadBatch LightQuadBatch { get; set; }

        /// <summary>
        /// Scratch builder shared by the label code in Render2D and DrawStartLocation2D. Each label
        /// clears it first, so text never carries over from one label to the next.
        /// </summary>
        public static StringBuilder stringBuilder;

        public static bool ShowTaxiwayLines { get; set; } = true;
        public static bool ShowRunways { get; set; } = true;

        /// <summary>
        /// Visibility setting for pavements. Off also keeps pavements out of GetItemsInSelection
        /// and GetItemsAt. Render2D(context, type) draws pavement outlines only in OutlineOnly
        /// mode, unless the pavement is selected or ForceShowPathPoints is set.
        /// </summary>
        public enum ShowMode
        {
            On,
            OutlineOnly,
            Off
        };
        /// <summary>
        /// With the default On, pavements can still be picked, but no outline is drawn for them
        /// until one is selected.
        /// </summary>
        public static ShowMode ShowPavements { get; set; } = ShowMode.On;
        public static bool ShowModels { get; set; } = true;
        public static bool ShowBuildings { get; set; } = true;
        public static bool ShowStartLocations { get; set; } = true;
        public static bool ShowTaxiwayGraph { get; set; } = false;
        public static bool ShowSatelliteBackground { get; set; } = false;

        /// <summary>
        /// World-space point where the last SetCursorPosition(float, float) ray met the ground
        /// sphere. Render and RenderGizmos build a tangent frame at it, and Render draws a
        /// crosshair there while nothing is selected.
        /// </summary>
        static Vector3D cursorPosition = Vector3D.Zero;

        private static Texture2D lightTexture = null;
        /// <summary>
        /// Default size-by-distance table for RenderLight. The first array holds camera distances
        /// in world units and the second the value used at each distance; the values rise up to
        /// 20000 and drop again at 22000. RenderLight multiplies the value by colorScale and 0.5,
        /// so a table value of 30 with colorScale 1 gives a scale of 15.
        /// </summary>
        private static TableInterpolator distanceInterpolator = new TableInterpolator(new double[] { 0, 50, 500, 5000, 20000, 22000}, new double[] { 2, 2, 5, 30,  100, 30});

        /// <summary>
        /// Gates both Render and Render2D(context); when false, neither the 3D gizmo nor any 2D
        /// overlay is drawn.
        /// </summary>
        public static bool ShowHelpers { get; internal set; } = true;
        public static ShapeModifierMode ShapeModifierMode { get; internal set; } = ShapeModifierMode.Selection;

        /// <summary>
        /// Runs once, on first use of the class. The string builder is always created. When no game
        /// instance exists yet, it returns before creating the quad batch and loading the flare
        /// texture, so both stay null.
        /// </summary>
        static SceneryEditor()
        {
            stringBuilder = new StringBuilder();
            if (InfiniteRunwayGame.Instance == null)
            {
                return;
            }
            LightQuadBatch = new QuadBatch(InfiniteRunwayGame.Instance.GraphicsDevice);
            lightTexture = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("Scenery\\1.0\\Textures\\Flare");
        }

        /// <summary>
        /// Draws one light flare as a quad and returns the scale it used, or 1 when the light is
        /// not drawn. Positions are narrowed to single precision before use, and the camera
        /// position comes from the shared ShadingData. A non-null interpolator replaces
        /// distanceInterpolator as the size-by-distance table.
        /// </summary>
        public static float RenderLight(ref Vector3D positionD, Microsoft.Xna.Framework.Color color, ref Vector3D lightDirectionD, bool bidirectional, float colorScale, bool faceCamera, TableInterpolator interpolator = null)
        {
            Microsoft.Xna.Framework.Vector3 cameraPosition = InfiniteRunwayCore.Instance.ShadingData.cameraPositionF;
            interpolator = interpolator == null ? distanceInterpolator : interpolator;

            Microsoft.Xna.Framework.Vector3 position = positionD.ToVector3();
            Microsoft.Xna.Framework.Vector3 up = Microsoft.Xna.Framework.Vector3.UnitY;
            float scale = 1.0f;


            Microsoft.Xna.Framework.Vector3 orient = Microsoft.Xna.Framework.Vector3.Zero;
            Microsoft.Xna.Framework.Vector3 lightDirection = lightDirectionD.ToVector3();

            // orient becomes the unit vector from the light to the camera. Its length before
            // normalising is the camera distance that is looked up in the size table.
            Microsoft.Xna.Framework.Vector3.Subtract(ref cameraPosition, ref position, out orient);
            float distanceFromCamera = orient.Length();
            Microsoft.Xna.Framework.Vector3.Divide(ref orient, distanceFromCamera, out orient);

            // A one-directional light is drawn only when it faces the camera, meaning the dot
            // product of the light-to-camera direction and the light direction is positive. A
            // light aimed straight away (dot -1) or sideways (dot 0) is skipped. Bidirectional
            // lights bypass this test.
            if (bidirectional || Microsoft.Xna.Framework.Vector3.Dot(orient, lightDirection) > 0)
            {
                // With faceCamera set, the quad keeps the camera-facing orientation computed
                // above; otherwise it is aligned with the light's own direction.
                if (!faceCamera)
                {
                    orient = lightDirection;
                }

                // Example: a table value of 5 with colorScale 2 gives a scale of 5 × 2 × 0.5 = 5.
                scale = (float)interpolator.GetValue(distanceFromCamera) * colorScale * 0.5f;
                // Y is raised by a fifth of the scale, so a scale of 5 lifts the quad by 1 unit.
                position.Y += 0.2f * scale;
                LightQuadBatch.Draw(InfiniteRunwayCore.Instance.AirportManager.lightTexture, null, ref position, ref orient, ref up, scale, color);
            }

            return scale;
        }

        /// <summary>
        /// Builds a TaxiwayNode typed as TaxiNode from the given location, altitude and name, and
        /// returns the ID that the new node reports.
        /// </summary>
        internal static int AddTaxiwayNode(Coordinate location, float altitude, string name, RenleLixGeojsonProperties properties)
        {
            TaxiwayNode node = new TaxiwayNode { longitude = location.Longitude, latitude = location.Latitude, Altitude = altitude, Name = name, ObjectType = SceneryObjectType.TaxiNode };
            return node.ID;
        }

        /// <summary>
        /// Source of every object that is picked, snapped or drawn. Elevation and presence checks
        /// in this class use the airport nearest the camera instead.
        /// </summary>
        public static Airport CurrentAirport { get; internal set; }
        public static ShapeEditingMode ShapeEditingMode { get; internal set; }
        public static EditorMode CurrentMode { get; internal set; }
        public static SnappingMode SnappingMode { get; internal set; }

        /// <summary>
        /// Box selection. It finds objects whose projected center lies inside the screen rectangle,
        /// or whose path edges cross or sit inside it. Hidden types (per the Show flags) and frozen
        /// objects are skipped. Segment and point indices are only collected for objects already
        /// listed in currentSelectionInfo: dragging over a selected shape picks its parts, while
        /// dragging over other shapes selects them whole.
        /// </summary>
        internal static void GetItemsInSelection(SelectionInfo currentSelectionInfo, Microsoft.Xna.Framework.Rectangle selectionRectangle, out SelectionInfo selectionInfo)
        {
            // Starts with an empty ID array, so the out value is usable even though the real
            // arrays are only assigned at the end.
            selectionInfo = new SelectionInfo { ObjectIDs = new int[0] };

            List<int> matchingIDs = new List<int>();
            List<int> matchingPointIndices = new List<int>();
            List<int> matchingSegmentIndices = new List<int>();

            for (int objectIndex = 0; objectIndex < CurrentAirport.sceneryDataModel.Objects.Count; objectIndex++)
            {
                int objectID = CurrentAirport.sceneryDataModel.Objects[objectIndex];
                SceneryManagerItemBase objectInfo = CurrentAirport.GetObjectInfo(objectID);
                if (objectInfo.ObjectType == SceneryObjectType.StartLocation && !ShowStartLocations)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Building && !ShowBuildings)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Model && !ShowModels)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Pavement && ShowPavements == ShowMode.Off)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Runway && !ShowRunways)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.TaxiLine && !ShowTaxiwayLines)
                {
                    continue;
                }

                if (objectInfo.Frozen)
                {
                    continue;
                }

                // The object's degree position is converted to radians and projected at its own
                // altitude. The Z below 1 test keeps objects behind the view from being
                // box-selected by their center.
                Vector3D projectedCenter2D = ProjectCoordinates(MathHelperD.ToRadians(objectInfo.latitude), MathHelperD.ToRadians(objectInfo.longitude), objectInfo.Altitude);
                if (selectionRectangle.Contains(new Microsoft.Xna.Framework.Point((int)projectedCenter2D.X, (int)projectedCenter2D.Y)) && projectedCenter2D.Z < 1.0)
                {
                    matchingIDs.Add(objectInfo.ID);
                }

                // Only buildings, taxi lines, model lines and pavements go on to the per-edge
                // test; every other type can only be selected by its center.
                if (objectInfo == null || objectInfo.ObjectType != SceneryObjectType.Building && objectInfo.ObjectType != SceneryObjectType.TaxiLine && objectInfo.ObjectType != SceneryObjectType.ModelLine && objectInfo.ObjectType != SceneryObjectType.Pavement)
                {
                    continue;
                }

                PathBasedSceneryItem pathBasedSceneryItem = objectInfo as PathBasedSceneryItem;
                // Every path type here except TaxiLine is treated as closed. A closed path starts
                // with previousIndex at the last point and currentIndex at 0, which adds the
                // closing edge: for 4 points the edges are (3,0),(0,1),(1,2),(2,3). An open taxi
                // line visits only (0,1),(1,2),(2,3).
                bool closedPath = objectInfo.ObjectType != SceneryObjectType.TaxiLine;
                int previousIndex = 0;
                int currentIndex = 1;
                if (closedPath)
                {
                    previousIndex = pathBasedSceneryItem.Coordinates.Count - 1;
                    currentIndex = 0;
                }

                while (currentIndex < pathBasedSceneryItem.Coordinates.Count)
                {
                    Vector3D projectedPositionA = ProjectCoordinates(pathBasedSceneryItem.Coordinates[previousIndex].Location.LatitudeRad, pathBasedSceneryItem.Coordinates[previousIndex].Location.LongitudeRad, objectInfo.Altitude);
                    Vector3D projectedPositionB = ProjectCoordinates(pathBasedSceneryItem.Coordinates[currentIndex].Location.LatitudeRad, pathBasedSceneryItem.Coordinates[currentIndex].Location.LongitudeRad, objectInfo.Altitude);
                    // An edge is tested only when both of its ends project in front of the camera.
                    if (projectedPositionA.Z < 1.0 && projectedPositionB.Z < 1.0)
                    {
                        RectangleD itemRectanlge = new RectangleD(selectionRectangle.X, selectionRectangle.Y, selectionRectangle.Width, selectionRectangle.Height);
                        bool added = false;

                        // An edge counts when it intersects the rectangle, or when both of its
                        // ends lie inside it.
                        if (itemRectanlge.Intersects(new Vector2D(projectedPositionA.X, projectedPositionA.Y), new Vector2D(projectedPositionB.X, projectedPositionB.Y)) ||
                            (itemRectanlge.Contains(projectedPositionA.X, projectedPositionA.Y) && itemRectanlge.Contains(projectedPositionB.X, projectedPositionB.Y)))
                        {
                            if (currentSelectionInfo != null && currentSelectionInfo.ObjectIDs.Contains(objectInfo.ID))
                            {
                                // A segment is recorded by its start index, previousIndex. For a
                                // closed 4-point path, the closing edge from point 3 to point 0 is
                                // stored as 3.
                                matchingSegmentIndices.Add(previousIndex);
                            }
                            added = true;
                        }

                        // Each point is tested as the start of an edge. Every point of a closed
                        // path starts exactly one edge and so is checked once; the last point of
                        // an open taxi line never starts an edge and is never recorded.
                        if (itemRectanlge.Contains(projectedPositionA.X, projectedPositionA.Y))
                        {
                            if (currentSelectionInfo != null && currentSelectionInfo.ObjectIDs.Contains(objectInfo.ID))
                            {
                                matchingPointIndices.Add(previousIndex);
                            }
                            added = true;
                        }

                        // Same as added && !matchingIDs.Contains(ID). The object is added once
                        // when any edge or point hits, and not again if its center already matched
                        // or an earlier edge added it.
                        if (!(matchingIDs.Contains(objectInfo.ID) || !added))
                        {
                            matchingIDs.Add(objectInfo.ID);
                        }
                    }

                    // previousIndex takes the old currentIndex before the increment, which slides
                    // the edge window forward by one point.
                    previousIndex = currentIndex++;
                }
            }

            selectionInfo.ObjectIDs = matchingIDs.ToArray();
            selectionInfo.SegmentIndices = matchingSegmentIndices.ToArray();
            selectionInfo.PointIndices = matchingPointIndices.ToArray();
        }

        /// <summary>
        /// Click picking at screen point (x, y); selectionInfo stays null when no airport is near
        /// the camera. If an object is already selected in ShapeEditing or BuildingTexturing mode,
        /// its vertices and then its edges are tested first, and a hit returns a Point or Segment
        /// selection for that object alone. Otherwise every visible, unfrozen object is tested, and
        /// their IDs are returned ordered by hit distance, nearest first. An empty array means
        /// nothing was hit.
        /// </summary>
        public static void GetItemsAt(float x, float y, out SelectionInfo selectionInfo)
        {
            selectionInfo = null;

            // This airport is only used as a presence check and for the elevation at which edges
            // are projected; the objects themselves come from CurrentAirport.
            var airport = InfiniteRunwayCore.Instance.AirportManager.GetNearestAirport(InfiniteRunwayCore.Instance.CurrentCamera.Location);
            if (airport == null)
            {
                return;
            }

            selectionInfo = new SelectionInfo();
            // First check to see if we hit a control node
            if (currentSelectionInfo != null && currentSelectionInfo.ObjectIDs?.Length > 0 && (CurrentMode == EditorMode.ShapeEditing || CurrentMode == EditorMode.BuildingTexturing))
            {
                // Only the first selected ID is checked for control-node hits, so with several
                // objects selected, vertices of the others cannot be grabbed here.
                var objectInfo = CurrentAirport.GetObjectInfo(currentSelectionInfo.ObjectIDs[0]);
                if (objectInfo != null && objectInfo is PathBasedSceneryItem)
                {
                    PathBasedSceneryItem pathBasedObjectInfo = objectInfo as PathBasedSceneryItem;
                    int pathItemIndex = -1;
                    // Every vertex is tested and the loop does not stop at a hit. When several
                    // vertices are within 25 DPI-scaled pixels of the click, the one with the
                    // highest index wins.
                    for (int i = 0; i < pathBasedObjectInfo.Coordinates.Count; i++)
                    {
                        Vector3D worldCoord = ProjectCoordinates(pathBasedObjectInfo.Coordinates[i].Location.LatitudeRad, pathBasedObjectInfo.Coordinates[i].Location.LongitudeRad, pathBasedObjectInfo.Altitude);
                        // Distance is measured in screen X and Y only, because the click point
                        // borrows the vertex's projected Z. With a DPI factor of 1, a vertex at
                        // (100, 100) and a click at (115, 120) are exactly 25 pixels apart, which
                        // does not count as a hit.
                        double distance = (worldCoord - new Alvatec.Framework.Vector3D(x, y, worldCoord.Z)).Length();

                        if (distance < UIUtils.ScaleForCurrentDPI(25))
                        {
                            selectionInfo.Type = SelectionType.Point;
                            pathItemIndex = i;
                        }
                    }

                    if (pathItemIndex != -1)
                    {
                        selectionInfo.PointIndices = new int[] { pathItemIndex};
                        selectionInfo.ObjectIDs = new int[] { objectInfo.ID};
                        return;
                    }

                    // Pavement edges come from its Paths lists of world positions rather than from
                    // Coordinates. Each path is walked as an open polyline, and pathIndex counts
                    // edges across all paths without resetting: with paths of 3 and 4 points, the
                    // first path's edges are 0 and 1 and the second path's are 2, 3 and 4. The
                    // first edge within 25 scaled pixels ends the search.
                    if (pathBasedObjectInfo.ObjectType == SceneryObjectType.Pavement)
                    {
                        var spmi = pathBasedObjectInfo as SceneryManagerPavementItem;
                        if (spmi.Paths != null)
                        {
                            int pathIndex = 0;
                            foreach (var path in spmi.Paths)
                            {
                                if (path.Count > 1)
                                {
                                    int i = 0;
                                    int j = 1;
                                    while (j < path.Count)
                                    {
                                        Vector3D infoPositionWorld = path[i];
                                        Vector3D infoPosition2DWorld = path[j];

                                        Vector3D screenPosition = ProjectCoordinates(infoPositionWorld);
                                        Vector3D screenPosition2 = ProjectCoordinates(infoPosition2DWorld);
                                        Vector3D screenPosition3 = new Vector3D(x, y, 0);

                                        var x1 = MathUtils.DistanceFromLine(ref screenPosition, ref screenPosition2, ref screenPosition3);
                                        if (x1 < UIUtils.ScaleForCurrentDPI(25))
                                        {
                                            selectionInfo.SegmentIndices = new int[] { pathIndex };
                                            selectionInfo.Type = SelectionType.Segment;
                                            selectionInfo.ObjectIDs = new int[] { pathBasedObjectInfo.ID };
                                            return;
                                        }

                                        pathIndex++;
                                        i = j++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-pavement paths need at least two points to form an edge. They use
                        // the same walk as GetItemsInSelection (taxi lines open, others closed),
                        // but the ends are projected at the airport's elevation rather than the
                        // object's altitude. The first edge within 25 scaled pixels is returned as
                        // a Segment keyed by its start index.
                        if (pathBasedObjectInfo.Coordinates.Count > 1)
                        {
                            bool continueTraccing = !(pathBasedObjectInfo.ObjectType == SceneryObjectType.TaxiLine);
                            int previousIndex = 0;
                            int currentIndex = 1;
                            if (continueTraccing)
                            {
                                previousIndex = pathBasedObjectInfo.Coordinates.Count - 1;
                                currentIndex = 0;
                            }

                            while (currentIndex < pathBasedObjectInfo.Coordinates.Count)
                            {
                                PathNode<Coordinate> coordinateA = pathBasedObjectInfo.Coordinates[previousIndex];
                                PathNode<Coordinate> coordinateB = pathBasedObjectInfo.Coordinates[currentIndex];

                                Vector3D projectedStartPosition = ProjectCoordinates(coordinateA.Location.LatitudeRad, coordinateA.Location.LongitudeRad, (float)airport.ElevationInMeters);
                                Vector3D projectedEndPosition = ProjectCoordinates(coordinateB.Location.LatitudeRad, coordinateB.Location.LongitudeRad, (float)airport.ElevationInMeters);

                                Vector3D rayPosition = new Vector3D(x, y, 0);

                                var z = MathUtils.DistanceFromLine(ref projectedStartPosition, ref projectedEndPosition, ref rayPosition);

                                if (z < UIUtils.ScaleForCurrentDPI(25))
                                {
                                    selectionInfo.SegmentIndices = new int[] { previousIndex };
                                    selectionInfo.Type = SelectionType.Segment;
                                    selectionInfo.ObjectIDs = new int[] { objectInfo.ID};
                                    return;
                                }

                                previousIndex = currentIndex++;
                            }
                        }
                    }
                }
            }

            // Reached when no vertex or edge of the current selection was hit, or when no shape
            // was being edited; from here the whole-object search fills the ID array.
            selectionInfo.ObjectIDs = new int[0];

            var matchingEntities = new List<Tuple<double, SceneryManagerItemBase>>();
            // Without a scenery data model, the method returns with the empty ID array and the
            // selection type left at its default.
            if (SceneryEditor.CurrentAirport.sceneryDataModel == null)
            {
                return;
            }

            // Uses the same visibility and frozen filters as GetItemsInSelection, so a click never
            // returns a hidden or frozen object.
            for (int index = 0; index <SceneryEditor.CurrentAirport.sceneryDataModel.Objects.Count; index++)
            {
                int objectID = SceneryEditor.CurrentAirport.sceneryDataModel.Objects[index];
                SceneryManagerItemBase objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(objectID);
                if (objectInfo.ObjectType == SceneryObjectType.StartLocation && !ShowStartLocations)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Building && !ShowBuildings)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Model && !ShowModels)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Pavement && ShowPavements == ShowMode.Off)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Runway && !ShowRunways)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.TaxiLine && !ShowTaxiwayLines)
                {
                    continue;
                }

                if (objectInfo.Frozen)
                {
                    continue;
                }

                // center is the ground point under the cursor at the object's own altitude, and
                // latitudeRad/longitudeRad is its geographic position. world is the object's
                // anchor frame. The distance between them ranks polygon and point-like objects. If
                // the ray misses the sphere, center is the zero vector and both angles are 0.
                var center = GetProjectedPosition(x, y, out var latitudeRad, out var longitudeRad, objectInfo.Altitude);
                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(objectInfo.latitude), MathHelperD.ToRadians(objectInfo.longitude), objectInfo.Altitude, 0, 0, 0, out var world);

                var distance = world.Translation - center;
                // Line-like types are picked by how close the click is to an edge, and
                // EdgeClicked's screen distance becomes the sort key, so the nearer edge comes
                // first.
                if (objectInfo.ObjectType == SceneryObjectType.TaxiLine || objectInfo.ObjectType == SceneryObjectType.ModelLine || objectInfo.ObjectType == SceneryObjectType.AirportBoundary || objectInfo.ObjectType == SceneryObjectType.Runway)
                {
                    if (EdgeClicked(x, y, objectInfo as PathBasedSceneryItem, airport.ElevationInMeters, out float distanceFromEdge))
                    {
                        matchingEntities.Add(new Tuple<double, SceneryManagerItemBase>(distanceFromEdge, objectInfo));
                    }
                }
                else if (objectInfo is PathBasedSceneryItem)
                {
                    PathBasedSceneryItem sceneryItem = objectInfo as PathBasedSceneryItem;
                    // The polygon is passed as a flat array of latitude, longitude pairs: points
                    // (a1, o1) and (a2, o2) become [a1, o1, a2, o2].
                    double[] coordinates = new double[sceneryItem.Coordinates.Count * 2];
                    int i = 0;
                    for (int j = 0; j < sceneryItem.Coordinates.Count; j++)
                    {
                        coordinates[i] = sceneryItem.Coordinates[j].Location.Latitude;
                        coordinates[i + 1] = sceneryItem.Coordinates[j].Location.Longitude;
                        i += 2;
                    }

                    // A click inside the outline ranks the object by the world distance between
                    // its anchor and the clicked ground point.
                    if (MathHelperD.PointInCoordinatesPolygon(coordinates, MathHelperD.ToDegrees(longitudeRad), MathHelperD.ToDegrees(latitudeRad)))
                    {
                        matchingEntities.Add(new Tuple<double, SceneryManagerItemBase>(distance.Length(), objectInfo));
                    }
                    else
                    {
                        // A click outside the outline still counts when it falls within 15 scaled
                        // pixels of an edge. Such a hit is ranked 0, ahead of any inside-click or
                        // radius hit with a positive distance. Edges come from BezierPoints,
                        // projected with the pair cached by Render2D, and the loop closes from the
                        // last Bezier point back to the first.
                        if (sceneryItem.Coordinates.Count > 1)
                        {
                            bool continueTraccing = true;

                            if (objectInfo.ObjectType == SceneryObjectType.Runway)
                                continueTraccing = false;

                            int previousIndex = 0;
                            int currentIndex = 1;
                            if (continueTraccing)
                            {
                                previousIndex = sceneryItem.BezierPoints.Count - 1;
                                currentIndex = 0;
                            }

                            while (currentIndex < sceneryItem.BezierPoints.Count)
                            {
                                Vector3D projectedStartPosition = SceneryEditor.ProjectPosition(sceneryItem.BezierPoints[previousIndex]);
                                Vector3D projectedEndPosition = SceneryEditor.ProjectPosition(sceneryItem.BezierPoints[currentIndex]);
                                Vector3D rayPosition = new Vector3D(x, y, 0);

                                var weighting = MathUtils.DistanceFromLine(ref projectedStartPosition, ref projectedEndPosition, ref rayPosition);
                                if (weighting < UIUtils.ScaleForCurrentDPI(15))
                                {
                                    matchingEntities.Add(new Tuple<double, SceneryManagerItemBase>(0, objectInfo));
                                }

                                previousIndex = currentIndex++;
                            }
                        }
                    }

                }
                else
                {
                    // Objects without a path are hit when the clicked ground point lies within
                    // their Radius of the anchor, measured in world units.
                    var radius = objectInfo.Radius;

                    if (distance.Length() < radius)
                    {
                        matchingEntities.Add(new Tuple<double, SceneryManagerItemBase>(distance.Length(), objectInfo));
                    }
                }
            }

            // OrderBy is stable, so matches at equal distance keep their data-model order. Sorting
            // is skipped when there is at most one match.
            if (matchingEntities.Count > 1)
            {
                matchingEntities = matchingEntities.OrderBy(yx => yx.Item1).ToList();
            }

            selectionInfo.ObjectIDs = matchingEntities.Select(t => t.Item2.ID).ToArray();
        }

        /// <summary>
        /// Snap helper that finds the point on the object's outline nearest to location, measured
        /// in screen pixels, and returns it as a coordinate. It fails at once when location lies
        /// outside the object's Bounds, which RebuildObjectCenter sets with longitude as X and
        /// latitude as Y. Edges that start or end exactly at location are skipped, so a vertex
        /// being dragged does not snap onto its own edges. Only edges within 25 DPI-scaled pixels
        /// qualify, and the closest one wins.
        /// </summary>
        public static bool GetNearestEdge(PathBasedSceneryItem objectInfo, Coordinate location, double elevation, out Coordinate outCoordinate)
        {
            if (!objectInfo.Bounds.Contains(location.Longitude, location.Latitude))
            {
                outCoordinate = new Coordinate();
                return false;
            }

            double latitudeA;
            double longitudeA;
            double latitudeB;
            double longitudeB;
            double altitude;
            // Pavements are walked through their Paths of world positions, with each path closed
            // from its last point back to its first. The end points are converted to
            // latitude/longitude only so they can be compared with location.
            if (objectInfo.ObjectType == SceneryObjectType.Pavement)
            {
                SceneryManagerPavementItem paveItem = objectInfo as SceneryManagerPavementItem;

                double nearestDistance = double.MaxValue;
                Coordinate c2 = new Coordinate();
                for (int pathIndex = 0; pathIndex < paveItem.Paths.Count; pathIndex++)
                {
                    var path = paveItem.Paths[pathIndex];
                    if (path.Count > 1)
                    {
                        int i = path.Count - 1;
                        int j = 0;
                        while (j < path.Count)
                        {
                            Vector3D translation = path[i];
                            Vector3D translation2 = path[j];
                            Geodesy.WorldToLatLon(Ellipsoid.Default, ref translation, out latitudeA, out longitudeA, out altitude);
                            Geodesy.WorldToLatLon(Ellipsoid.Default, ref translation2, out latitudeB, out longitudeB, out altitude);
                            Coordinate coordinate3 = Coordinate.FromRad(latitudeA, longitudeA);
                            Coordinate coordinate4 = Coordinate.FromRad(latitudeB, longitudeB);
                            if (!(location == coordinate3) && !(location == coordinate4))
                            {
                                Vector3D vector = ProjectCoordinates(translation);
                                Vector3D vector2 = ProjectCoordinates(translation2);
                                Vector3D vector3 = ProjectCoordinates(location.LatitudeRad, location.LongitudeRad, elevation);
                                double distanceFromLine = MathUtils.DistanceFromLine(ref vector, ref vector2, ref vector3);
                                Vector3D closestPoint = MathUtils.ClosestPointOnLine(ref vector, ref vector2, ref vector3);
                                if (distanceFromLine < UIUtils.ScaleForCurrentDPI(25) && distanceFromLine < nearestDistance)
                                {
                                    // The closest point is found in screen space and then cast
                                    // back onto the ground at the given elevation, so the snapped
                                    // coordinate lands exactly where a click on that pixel would.
                                    GetProjectedPosition((float)closestPoint.X, (float)closestPoint.Y, out var latitudeRad, out var longitudeRad, elevation);

                                    c2 = Coordinate.FromRad(latitudeRad, longitudeRad);
                                    nearestDistance = distanceFromLine;
                                }
                            }
                            i = j++;
                        }
                    }
                }


                // nearestDistance is still MaxValue only when no edge qualified, which is how
                // success is told apart from failure.
                if (nearestDistance != double.MaxValue)
                {
                    outCoordinate = c2;
                    return true;
                }

                outCoordinate = new Coordinate();
                return false;
            }

            if (objectInfo.Coordinates.Count > 1)
            {
                // As in the picking methods, taxi lines are walked open and every other path
                // closed.
                bool continueTraccing = !(objectInfo.ObjectType == SceneryObjectType.TaxiLine);
                int previousIndex = 0;
                int currentIndex = 1;
                if (continueTraccing)
                {
                    previousIndex = objectInfo.Coordinates.Count - 1;
                    currentIndex = 0;
                }

                double nearestDistance = double.MaxValue;
                Coordinate grabSnapLocation = new Coordinate();

                while (currentIndex < objectInfo.Coordinates.Count)
                {
                    var coordinateA = objectInfo.Coordinates[previousIndex];
                    var coordinateB = objectInfo.Coordinates[currentIndex];

                    if (location != coordinateA.Location && location != coordinateB.Location)
                    {
                        Vector3D projectedStartPosition = ProjectCoordinates(coordinateA.Location.LatitudeRad, coordinateA.Location.LongitudeRad, elevation);
                        Vector3D projectedEndPosition = ProjectCoordinates(coordinateB.Location.LatitudeRad, coordinateB.Location.LongitudeRad, elevation);
                        Vector3D rayPosition = ProjectCoordinates(location.LatitudeRad, location.LongitudeRad, elevation);

                        var x = MathUtils.DistanceFromLine(ref projectedStartPosition, ref projectedEndPosition, ref rayPosition);
                        Vector3D v = MathUtils.ClosestPointOnLine(ref projectedStartPosition, ref projectedEndPosition, ref rayPosition);

                        if (x < UIUtils.ScaleForCurrentDPI(25) && x < nearestDistance)
                        {
                            // We will draw the line from the projected location on the line, projected back to a model on the world, in order to ensure updating a line is identical to dragging it
                            double projectedLatitude, projectedLongitude;
                            GetProjectedPosition((float)v.X, (float)v.Y, out projectedLatitude, out projectedLongitude, elevation);
                            grabSnapLocation = Coordinate.FromRad(projectedLatitude, projectedLongitude);

                            nearestDistance = x;
                        }
                    }

                    previousIndex = currentIndex++;
                }

                if (nearestDistance != double.MaxValue)
                {
                    outCoordinate = grabSnapLocation;
                    return true;
                }
            }

            outCoordinate = new Coordinate();
            return false;
        }

        /// <summary>
        /// Tests the click against the object's Bezier-point outline in screen space, using the
        /// projection cached by the last Render2D(context, type) call. It returns true at the first
        /// edge within 15 DPI-scaled pixels. distanceFromEdge is -1 when the object has fewer than
        /// two coordinates. On a hit it holds the distance to that edge, which GetItemsAt uses as
        /// the sort key; on a miss it holds the distance to the last edge tested.
        /// </summary>
        private static bool EdgeClicked(float x, float y, PathBasedSceneryItem sceneryItem, float elevation, out float distanceFromEdge)
        {
            distanceFromEdge = -1;
            if (sceneryItem.Coordinates.Count > 1)
            {
                // Taxi lines are walked open and all other types closed. For 3 Bezier points that
                // gives edges (0,1),(1,2) when open, and (2,0),(0,1),(1,2) when closed.
                bool continueTraccing = !(sceneryItem.ObjectType == SceneryObjectType.TaxiLine);
                int previousIndex = 0;
                int currentIndex = 1;
                if (continueTraccing)
                {
                    previousIndex = sceneryItem.BezierPoints.Count - 1;
                    currentIndex = 0;
                }

                while (currentIndex < sceneryItem.BezierPoints.Count)
                {
                    Vector3D projectedStartPosition = SceneryEditor.ProjectPosition(sceneryItem.BezierPoints[previousIndex]);
                    Vector3D projectedEndPosition = SceneryEditor.ProjectPosition(sceneryItem.BezierPoints[currentIndex]);
                    Vector3D rayPosition = new Vector3D(x, y, 0);

                    distanceFromEdge = (float)MathUtils.DistanceFromLine(ref projectedStartPosition, ref projectedEndPosition, ref rayPosition);
                    if (distanceFromEdge < UIUtils.ScaleForCurrentDPI(15))
                    {
                        return true;
                    }

                    previousIndex = currentIndex++;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the IDs of buildings, taxi lines and model lines whose coordinate polygon
        /// contains the given latitude/longitude (in degrees), in data-model order. Frozen objects
        /// are left out unless includeFrozen is set, and objects of any other type never match.
        /// </summary>
        internal static int[] GetItemsAtLocation(double latitude, double longitude, bool includeFrozen = false)
        {
            var items = new List<int>();

            for (var itemIndex = 0; itemIndex < CurrentAirport.sceneryDataModel.Objects.Count; itemIndex++)
            {
                int objectID = CurrentAirport.sceneryDataModel.Objects[itemIndex];
                SceneryManagerItemBase objectInfo = CurrentAirport.GetObjectInfo(objectID);
                if (includeFrozen || !objectInfo.Frozen)
                {
                    Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(objectInfo.latitude), MathHelperD.ToRadians(objectInfo.longitude), objectInfo.Altitude, 0, 0, 0, out var world);
                    if (objectInfo.ObjectType == SceneryObjectType.Building || objectInfo.ObjectType == SceneryObjectType.TaxiLine || objectInfo.ObjectType == SceneryObjectType.ModelLine)
                    {
                        PathBasedSceneryItem sceneryItem = objectInfo as PathBasedSceneryItem;
                        double[] coordinates = new double[sceneryItem.Coordinates.Count * 2];
                        int i = 0;
                        for (int j = 0; j < sceneryItem.Coordinates.Count; j++)
                        {
                            coordinates[i] = sceneryItem.Coordinates[j].Location.Latitude;
                            coordinates[i + 1] = sceneryItem.Coordinates[j].Location.Longitude;
                            i += 2;
                        }

                        if (MathHelperD.PointInCoordinatesPolygon(coordinates, longitude, latitude))
                        {
                            items.Add(objectInfo.ID);
                        }
                    }
                }
            }

            return items.ToArray();
        }

        /// <summary>
        /// Overload that returns the ground point for a screen position as a world vector. The ray
        /// hit is reduced to latitude/longitude and rebuilt by LatLonToWorld at altitude 0 on the
        /// default ellipsoid. On a miss, the angles are 0 and the result is the world point for
        /// latitude 0, longitude 0.
        /// </summary>
        public static void GetProjectedPosition(float x, float y, out Vector3D pos)
        {
            GetProjectedPosition(x, y, out var latitudeRad, out var longitudeRad);

            Geodesy.LatLonToWorld(Ellipsoid.Default, latitudeRad, longitudeRad, 0, out pos, out var worldNormal);
        }
        /// <summary>
        /// Casts a ray from the camera through screen point (x, y) and intersects it with a sphere
        /// whose radius is the ellipsoid's mean radius plus altitude. It returns the hit in world
        /// coordinates, with its latitude/longitude in radians. The default NegativeInfinity means
        /// no altitude was given and is replaced by the nearest airport's elevation, or 0 when
        /// there is none. On a miss it returns the zero vector with both angles 0.
        /// </summary>
        public static Vector3D GetProjectedPosition(float x, float y, out double latitudeRad, out double longitudeRad, double altitude = double.NegativeInfinity)
        {
            var Camera = InfiniteRunwayCore.Instance.CurrentCamera;

            var v = Camera.View;

            var B = InfiniteRunwayCore.Instance.CurrentCamera.GetProjectionMatrix(InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1, 50000);

            Vector3D goingOut = new Vector3D(x, y, 0.0000);

            // Unprojecting at depth 0 gives a point on the near plane, and the ray runs from the
            // camera position through that point. This projection uses a far plane of 50000, while
            // the ProjectCoordinates overloads use 25000.
            Vector3D one = MathHelperD.Unproject(goingOut, B, v, MatrixD.Identity, 0, 0, InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.Width, InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.Height, 0.0000, 1000);

            var start = Camera.Position;
            var direction = one - start;
            direction.Normalize();
            var ray3 = new RayD(start, direction);

            if (double.IsNegativeInfinity(altitude))
            {
                altitude = 0;
                var airport = InfiniteRunwayCore.Instance.AirportManager.GetNearestAirport(Camera.Location);
                if (airport != null)
                {
                    altitude = airport.ElevationInMeters;
                }
            }

            // The intersection uses a sphere, not the ellipsoid, so every hit lies at a constant
            // radius. WorldToLatLon then reads that point against the ellipsoid, and the altitude
            // it reports is discarded.
            var sphere2 = new BoundingSphereD(Vector3D.Zero, Ellipsoid.Default.MeanRadius + altitude);

            var result = sphere2.Intersects(ray3);

            if (result != null)
            {
                Vector3D worldPosition = start + direction * result.Value;

                Geodesy.WorldToLatLon(Ellipsoid.Default, ref worldPosition, out latitudeRad, out longitudeRad, out var altitudeMSL);
                return worldPosition;
            }
            else
            {
                latitudeRad = 0;
                longitudeRad = 0;
                return Vector3D.Zero;
            }
        }

        /// <summary>
        /// Projects a latitude/longitude in radians, at the given elevation, to screen space. X and
        /// Y are pixels in a viewport the size of the preferred back buffer, and Z is depth, which
        /// callers compare against 1 to keep only visible points. The view matrix comes from
        /// ShadingData, and the projection is rebuilt on every call.
        /// </summary>
        public static Vector3D ProjectCoordinates(double latitudeRad, double longitudeRad, double elevation)
        {
            var viewport2 = new Microsoft.Xna.Framework.Graphics.Viewport(0, 0, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight);

            CameraBase camera = InfiniteRunwayCore.Instance.CurrentCamera;

            var projection = camera.GetProjectionMatrix(InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1, 25000);
            var shading = InfiniteRunwayCore.Instance.ShadingData;
            Geodesy.LatLonToWorld(Ellipsoid.Default, latitudeRad, longitudeRad, elevation, out var world, out var normal);
            return MathHelperD.Project(viewport2, world, projection, shading.viewD, MatrixD.Identity);
        }

        /// <summary>
        /// Same projection for a point that is already in world coordinates.
        /// </summary>
        public static Vector3D ProjectCoordinates(Vector3D world)
        {
            var viewport2 = new Microsoft.Xna.Framework.Graphics.Viewport(0, 0, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight);

            var projection = InfiniteRunwayCore.Instance.CurrentCamera.GetProjectionMatrix(InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1, 25000);
            var shading = InfiniteRunwayCore.Instance.ShadingData;
            return MathHelperD.Project(viewport2, world, projection, shading.viewD, MatrixD.Identity);
        }

        /// <summary>
        /// Viewport and projection cached by each Render2D(context, type) call and read by
        /// ProjectPosition. Until that method has run once they hold default values, and afterwards
        /// they reflect the last 2D pass rather than the current camera.
        /// </summary>
        static Microsoft.Xna.Framework.Graphics.Viewport currentViewport;
        static MatrixD currentProjection;
        /// <summary>
        /// Lighter projection for loops over Bezier and path points. It skips rebuilding the
        /// viewport and projection and uses the cached pair, combined with the current view matrix
        /// from ShadingData.
        /// </summary>
        public static Vector3D ProjectPosition(Vector3D position)
        {
            var shading = InfiniteRunwayCore.Instance.ShadingData;
            return MathHelperD.Project(currentViewport, position, currentProjection, shading.viewD, MatrixD.Identity);
        }

        /// <summary>
        /// Moves the cursor to the ground point under screen position (x, y), intersecting the ray
        /// at the nearest airport's elevation by default. cursorPosition keeps the world hit for
        /// the 3D crosshair, and cursorLocation gets the degrees plus the airport's elevation
        /// converted from feet to meters. A ray that misses the ground puts cursorLocation at
        /// latitude and longitude 0.
        /// </summary>
        internal static void SetCursorPosition(float x, float y)
        {
                double latitudeRad, longitudeRad;
                cursorPosition = GetProjectedPosition(x, y, out latitudeRad, out longitudeRad);

                CameraBase camera = InfiniteRunwayCore.Instance.CurrentCamera;
                var airport = InfiniteRunwayCore.Instance.AirportManager.GetNearestAirport(camera.Location);
                cursorLocation.Latitude = MathHelperD.ToDegrees(latitudeRad);
                cursorLocation.Longitude = MathHelperD.ToDegrees(longitudeRad);
                if (airport != null)
                {
                    cursorLocation.Altitude = FlightSimUtils.ConvertFeetToMeters(airport.Definition.ElevationInFeet);
                }
        }
        /// <summary>
        /// Sets the cursor from known degrees. cursorPosition is not updated, so the 3D crosshair
        /// stays where the last screen-based call put it.
        /// </summary>
        internal static void SetCursorPosition(double latitude, double longitude)
        {
                cursorLocation.Latitude = latitude;
                cursorLocation.Longitude = longitude;

                CameraBase camera = InfiniteRunwayCore.Instance.CurrentCamera;
                var airport = InfiniteRunwayCore.Instance.AirportManager.GetNearestAirport(camera.Location);
                if (airport != null)
                {
                    cursorLocation.Altitude = FlightSimUtils.ConvertFeetToMeters(airport.Definition.ElevationInFeet);
                }
        }

        /// <summary>
        /// Snapshots the state of every gizmo item into the gizmo's Initial fields through
        /// GetItemStates, so CurrentGizmo must be non-null. With no IDs, the fields are cleared
        /// first and InitialPointsPositions is replaced by a fresh dictionary. With IDs, the
        /// existing dictionary is kept and its entries are overwritten per ID; if it is null, no
        /// point positions are stored.
        /// </summary>
        public static void InitializeGizmoItemStates()
        {
            if (CurrentGizmo.IDs.Length == 0)
            {
                CurrentGizmo.InitialPositions = null;
                CurrentGizmo.InitialOrientations = null;
                CurrentGizmo.InitialLocations = null;
                CurrentGizmo.InitialAltitudes = null;
                CurrentGizmo.InitialScales = null;
                CurrentGizmo.InitialPointsPositions = new Dictionary<int, Alvatec.Framework.Vector3D[]>();
            }

            // GetItemStates then replaces every array field, so after an empty selection they end
            // up as empty arrays rather than null.
            GetItemStates(CurrentGizmo.IDs, out CurrentGizmo.InitialPositions, out CurrentGizmo.InitialOrientations, out CurrentGizmo.InitialLocations, out CurrentGizmo.InitialAltitudes, out CurrentGizmo.InitialScales, CurrentGizmo.InitialPointsPositions, out CurrentGizmo.InitialRoofOrientations);
        }

        /// <summary>
        /// Fills arrays parallel to ids: world position, location and altitude; orientation and
        /// scale for models; and for path items, the world position of every coordinate (stored in
        /// the dictionary by ID) plus the roof orientation for procedural buildings. World
        /// positions are built at the gizmo's altitude, while altitudes keeps each item's own
        /// value. Missing items leave their slots at default values. The arrays are sized from
        /// CurrentGizmo.IDs, so ids must not be longer than that list.
        /// </summary>
        public static void GetItemStates(int[] ids, out Vector3D[] positions, out float[] orientations, out Coordinate[] locations, out float[] altitudes, out float[] scales, Dictionary<int, Vector3D[]> initialPointsPositionsDictionary, out float[] roofOrientation)
        {
            positions = new Vector3D[CurrentGizmo.IDs.Length];
            orientations = new float[CurrentGizmo.IDs.Length];
            locations = new Coordinate[CurrentGizmo.IDs.Length];
            altitudes = new float[CurrentGizmo.IDs.Length];
            scales = new float[CurrentGizmo.IDs.Length];
            roofOrientation = new float[CurrentGizmo.IDs.Length];

            for (int i = 0; i < ids.Length; i++)
            {
                var id = ids[i];
                var item = CurrentAirport.GetObjectInfo(id);

                if (item != null)
                {
                    Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(item.latitude), MathHelperD.ToRadians(item.longitude), SceneryEditor.CurrentGizmo.Altitude, out Vector3D position, out Vector3D worldNormal);

                    positions[i] = position;
                    locations[i] = new Coordinate(item.longitude, item.latitude);
                    altitudes[i] = (float)item.Altitude;
                    
                    if (item.ObjectType == SceneryObjectType.Model)
                    {
                        var modelItem = item as SceneryManagerModelItem;
                        // StartOrientation is overwritten by every model, so with several models
                        // it ends up holding the last model's orientation.
                        CurrentGizmo.StartOrientation = modelItem.Orientation;
                        orientations[i] = modelItem.Orientation;
                        scales[i] = modelItem.Scale;
                    }
                    else if (item is PathBasedSceneryItem)
                    {
                        var buildingItem = item as PathBasedSceneryItem;
                        if (item is SceneryManagerProceduralBuildingItem)
                            roofOrientation[i] = (item as SceneryManagerProceduralBuildingItem).RoofOrientation;
                        var positionss = new Vector3D[buildingItem.Coordinates.Count];


                        for (int j = 0; j < buildingItem.Coordinates.Count; j++)
                        {
                            Geodesy.LatLonToWorld(Ellipsoid.Default, buildingItem.Coordinates[j].Location.LatitudeRad, buildingItem.Coordinates[j].Location.LongitudeRad, SceneryEditor.CurrentGizmo.Altitude, out Vector3D position2, out Vector3D worldNormal2);
                            positionss[j] = position2;
                        }

                        if (initialPointsPositionsDictionary != null)
                            initialPointsPositionsDictionary[id] = positionss;
                    }
                }
            }
        }

        /// <summary>
        /// Removes id from the current gizmo's ID list. When the list becomes empty, both the gizmo
        /// and currentSelectionInfo are cleared. Only selection state changes here; with no gizmo
        /// nothing happens, and an ID that is not in the list leaves the list unchanged.
        /// </summary>
        internal static void DeleteObject(int id)
        {
            if (currentGizmo != null)
            {
                if (currentGizmo.IDs.Contains(id))
                {
                    var idss = currentGizmo.IDs.ToList();
                    idss.Remove(id);
                    currentGizmo.IDs = idss.ToArray();
                }

                if (currentGizmo.IDs.Length == 0)
                {
                    currentSelectionInfo = null;
                    CurrentGizmo = null;
                }
            }
        }

        /// <summary>
        /// Last selection passed to AddObjectSelection. GetItemsAt reads it for control-node hits,
        /// and the drawing code reads its ObjectIDs, PointIndices and SegmentIndices for
        /// highlighting. It is null when nothing is selected.
        /// </summary>
        static SelectionInfo currentSelectionInfo;
        /// <summary>
        /// Makes selectionInfo the current selection and builds a new gizmo at the average
        /// latitude, longitude and altitude of its objects, then snapshots their states. A null
        /// argument leaves the selection unchanged. Example: two objects at latitudes 10 and 12,
        /// with altitudes 100 and 110, give a gizmo at latitude 11 and altitude 105.
        /// </summary>
        public static void AddObjectSelection(SelectionInfo selectionInfo)
        {
            if (selectionInfo == null)
                return;

            CurrentGizmo = new GizmoInfo
            {
                IDs = selectionInfo.ObjectIDs,
                StartOrientation = 0,
            };
            
            currentSelectionInfo = selectionInfo;

            CameraBase camera = InfiniteRunwayCore.Instance.CurrentCamera;
            var nearestAirport = InfiniteRunwayCore.Instance.AirportManager.GetNearestAirport(camera.Location);

            // A nearest airport is required here. Its elevation is the default frame altitude, and
            // it is replaced by the item's own altitude when exactly one object is selected.
            float originalAltitude = nearestAirport.ElevationInMeters;
            float altitude = 0;
            double latitude = 0;
            double longitude = 0;
            float orientation = 0;
            for (int i = 0; i < CurrentGizmo.IDs.Length; i++)
            {
                int ID = CurrentGizmo.IDs[i];
                if (ID != -1)
                {
                    var item = CurrentAirport.GetObjectInfo(ID);

                    // Orientation is only taken from a single selected model or start location.
                    // With several objects, or with other types, the gizmo starts at 0 degrees.
                    if (CurrentGizmo.IDs.Length == 1 && item != null)
                    {
                        if (item.ObjectType == SceneryObjectType.Model)
                        {
                            orientation = (item as SceneryManagerModelItem).Orientation;
                        }
                        else if (item.ObjectType == SceneryObjectType.StartLocation)
                        {
                            orientation = (item as SceneryManagerStartLocation).Orientation;
                        }
                    }

                    if (CurrentGizmo.IDs.Length == 1)
                        originalAltitude = item.Altitude;

                    Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(item.latitude), MathHelperD.ToRadians(item.longitude), originalAltitude, MathHelperD.ToRadians(orientation), 0, 0, out var m);

                    latitude = latitude + item.latitude;
                    longitude = longitude + item.longitude;

                    altitude += item.Altitude;
                }
            }

            // Sums are divided by the full ID count to give the gizmo center and altitude.
            CurrentGizmo.Altitude = (double)altitude / CurrentGizmo.IDs.Length;
            CurrentGizmo.Orientation = orientation;
            CurrentGizmo.Latitude = latitude / CurrentGizmo.IDs.Length;
            CurrentGizmo.Longitude = longitude / CurrentGizmo.IDs.Length;

            // Must run after the center and altitude are set, because GetItemStates builds world
            // positions at CurrentGizmo.Altitude.
            InitializeGizmoItemStates();
        }

        /// <summary>
        /// Only clears currentSelectionInfo. The argument is not read, and the gizmo is kept.
        /// </summary>
        public static void AddSubItemSelection(object subitemSelection)
        {
            currentSelectionInfo = null;
        }

        /// <summary>
        /// Clears both the selection and the gizmo; with no selection, Render draws the cursor
        /// crosshair again.
        /// </summary>
        public static void ClearSelection()
        {
            currentSelectionInfo = null;
            CurrentGizmo = null;
        }
        /// <summary>
        /// Recomputes a path item's anchor and Bounds from its coordinates. max collects the
        /// smallest latitude and longitude and min the largest, so Bounds starts at the lowest
        /// corner and has positive width and height. Example: points at (lat 10, lon 20) and (lat
        /// 12, lon 26) give a center at lat 11, lon 23 and Bounds X 20, Y 10, width 6, height 2,
        /// which is then inflated by 0.000001 so even a single-point item gets a non-empty box.
        /// </summary>
        public static void RebuildObjectCenter(PathBasedSceneryItem itemInfo)
        {
            Coordinate max = new Coordinate(double.MaxValue, double.MaxValue);
            Coordinate min = new Coordinate(double.MinValue, double.MinValue);

            for (int j = 0; j < itemInfo.Coordinates.Count; j++)
            {
                var location = itemInfo.Coordinates[j].Location;
                max.Latitude = (float)Math.Min(location.Latitude, max.Latitude);
                max.Longitude = (float)Math.Min(location.Longitude, max.Longitude);

                min.Latitude = (float)Math.Max(location.Latitude, min.Latitude);
                min.Longitude = (float)Math.Max(location.Longitude, min.Longitude);
            }

            itemInfo.longitude = max.Longitude + ((min.Longitude - max.Longitude)) / 2;
            itemInfo.latitude = max.Latitude + ((min.Latitude - max.Latitude)) / 2;

            itemInfo.Bounds = new RectangleD(max.Longitude, max.Latitude, min.Longitude - max.Longitude, min.Latitude - max.Latitude);
            itemInfo.Bounds.Inflate(0.000001, 0.000001);
        }

        /// <summary>
        /// When set, taxi lines and pavements are drawn with a dot at the start of each edge, and
        /// pavement outlines are shown even in On or Off mode.
        /// </summary>
        public static bool ForceShowPathPoints { get; internal set; }

        /// <summary>
        /// Per-frame 2D overlay, skipped when helpers are hidden, there is no camera, or there is
        /// no airport or data model. Markers are drawn one type at a time in a fixed order, so
        /// later types such as models sit on top of pavements. Next come the gizmo's name and
        /// orientation labels, and numbered vertex markers in shape editing. Building outlines
        /// follow when the scenery editor flag is on, and the taxiway network is drawn last when
        /// ShowTaxiwayGraph is set.
        /// </summary>
        internal static void Render2D(RenderingContext context)
        {
            if (!ShowHelpers)
                return;

            if (InfiniteRunwayCore.Instance.CurrentCamera == null)
                return;

            CameraBase camera = InfiniteRunwayCore.Instance.CurrentCamera;
            var viewport2 = new Microsoft.Xna.Framework.Graphics.Viewport(0, 0, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight);
            var projection2 = InfiniteRunwayCore.Instance.CurrentCamera.GetProjectionMatrix(InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1, 25000);
            var shading2 = InfiniteRunwayCore.Instance.ShadingData;

            var mediumFont = UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Normal);
            var font = UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Small);

            var airport = InfiniteRunwayCore.Instance.AirportManager.GetNearestAirport(camera.Location);
            if (airport == null || CurrentAirport.sceneryDataModel == null)
            {
                return;
            }
            // Each pass walks the whole object list again and keeps only the given type.
            Render2D(context, SceneryObjectType.Pavement);
            Render2D(context, SceneryObjectType.AirportBoundary);
            Render2D(context, SceneryObjectType.Runway);
            Render2D(context, SceneryObjectType.TaxiLine);
            Render2D(context, SceneryObjectType.StartLocation);
            Render2D(context, SceneryObjectType.Beacon);
            Render2D(context, SceneryObjectType.LandingGuidanceLight);
            Render2D(context, SceneryObjectType.Viewpoint);
            Render2D(context, SceneryObjectType.PolygonBasedBuilding);
            Render2D(context, SceneryObjectType.Model);

            if (CurrentGizmo != null && CurrentGizmo.IDs.Length >= 1)
            {
                var gizmo = CurrentGizmo;

                // The label defaults to the item count. A single item shows its name instead, or
                // Unnamed with its ID when the name is empty.
                var itemName = $"{CurrentGizmo.IDs.Length} items";
                var displayedOrientation = CurrentGizmo.Orientation;
                if (gizmo.IDs.Length == 1)
                {
                    var info = CurrentAirport.GetObjectInfo(gizmo.IDs[0]);
                    if (info != null)
                    {
                        itemName = info.Name;
                        if (info.ObjectType == SceneryObjectType.Model)
                            displayedOrientation = (info as SceneryManagerModelItem).Orientation;
                        if (string.IsNullOrEmpty(itemName))
                            itemName = $"Unnamed ({gizmo.IDs[0]})";
                    }
                }

                context.Begin();

                stringBuilder.Clear();
                stringBuilder.Append(itemName);
                var size = context.MeasureString(font, stringBuilder);
                var border = UIUtils.ScaleForCurrentDPI(10);
                // The name box is centered on the gizmo's screen X and placed above
                // ProjectedMin.Y, the top of the dial's screen bounds. Both values are written by
                // RenderGizmos, so the box follows the last 3D pass.
                var distanceRectangle = new Microsoft.Xna.Framework.Rectangle((int)(gizmo.ScreenX - size.X / 2 - border), (int)(gizmo.ProjectedMin.Y - size.Y - (border * 2)), (int)size.X + border * 2, (int)(size.Y + (border)));


                context.DrawRectangle(distanceRectangle, new Color(Color.Black, 0.5f), Color.White, 1f, 5);
                context.DrawString(stringBuilder, distanceRectangle.X, distanceRectangle.Y, distanceRectangle.Width, distanceRectangle.Height, font, Color.White, TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);

                if (gizmo.CursorAction == CursorAction.Manipulate)
                {
                    stringBuilder.Clear();
                    // The width is measured from a fixed template so that the orientation box
                    // keeps the same size as the digits change.
                    stringBuilder.Append("000.0°");
                    size = context.MeasureString(mediumFont, stringBuilder);

                    stringBuilder.Clear();

                    // Negative angles are shown in the 0–360 range, so -30 is displayed as 330.0°.
                    if (displayedOrientation < 0)
                        displayedOrientation = 360 + displayedOrientation;

                    stringBuilder.AppendFixedPoint(displayedOrientation, 1);
                    stringBuilder.Append("°");
                    // The orientation box sits to the right of the name box, one border apart.
                    distanceRectangle.X += distanceRectangle.Width + border;
                    distanceRectangle.Width = (int)(size.X + border * 2);
                    context.DrawRectangle(distanceRectangle, new Color(Color.Black, 0.50f), Color.White, 1f, 5);
                    context.DrawString(stringBuilder, distanceRectangle.X, distanceRectangle.Y, distanceRectangle.Width, distanceRectangle.Height, mediumFont, Color.White, TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                }

                context.End(1);

                // Handle discs are filled at 15% opacity and then outlined at full opacity, at the
                // gizmo center and at the rotation handle; both are drawn only while manipulating.
                context.PushOpacity(0.15f);
                if (gizmo.CursorAction == CursorAction.Manipulate)
                {
                    context.FillCircle(gizmo.ScreenX, gizmo.ScreenY, GizmoInfo.TranslationTouchSize, Color.White);
                }
                if (gizmo.CursorAction == CursorAction.Manipulate)
                {
                    context.FillCircle((float)gizmo.RotationHandlePosition2D.X, (float)gizmo.RotationHandlePosition2D.Y, GizmoInfo.TranslationTouchSize, Color.White);
                }
                context.Pop();

                if (gizmo.CursorAction == CursorAction.Manipulate)
                {
                    context.DrawCircle(gizmo.ScreenX, gizmo.ScreenY, GizmoInfo.TranslationTouchSize, Color.White, 1.0f, 0, 360);
                }
                if (gizmo.CursorAction == CursorAction.Manipulate)
                {
                    context.DrawCircle((float)gizmo.RotationHandlePosition2D.X, (float)gizmo.RotationHandlePosition2D.Y, GizmoInfo.TranslationTouchSize, Color.White, 1.0f, 0, 360);
                }

                if (gizmo.IDs.Length == 1)
                {
                    var info = CurrentAirport.GetObjectInfo(gizmo.IDs[0]);

                    if (info != null && CurrentMode == EditorMode.ShapeEditing)
                    {
                        if (info != null && info is PathBasedSceneryItem)
                        {
                            PathBasedSceneryItem pathBasedObjectInfo = info as PathBasedSceneryItem;
                            // Vertices are walked starting with the last point, so the number for
                            // Count-1 is drawn first, then 0, 1, and so on; every vertex is
                            // visited once.
                            int pointIndex = pathBasedObjectInfo.Coordinates.Count - 1;
                            int nextIndex = 0;
                            while (nextIndex < pathBasedObjectInfo.Coordinates.Count)
                            {
                                Coordinate coordinateA = pathBasedObjectInfo.Coordinates[pointIndex].Location;
                                Geodesy.LatLonToWorld(Ellipsoid.Default, coordinateA.LatitudeRad, coordinateA.LongitudeRad, info.Altitude, out var position2D, out var worldNormal);

                                var pointS = MathHelperD.Project(viewport2, position2D, projection2, shading2.viewD, MatrixD.Identity);

                                var cursorDistance = (shading2.cameraPositionD - position2D);
                                var distance = cursorDistance.Length();
                                // Only vertices in front of the camera are drawn. Index numbers
                                // appear within 1000 units of the camera, and circles within 3000.
                                if (pointS.Z < 1)
                                {
                                    if (distance < 1000)
                                    {
                                        stringBuilder.Clear();
                                        stringBuilder.AppendDecimal(pointIndex, 0, false);
                                        var size2 = context.MeasureString(font, stringBuilder);
                                        var border2 = UIUtils.ScaleForCurrentDPI(5);
                                        var pointRectangle = new Microsoft.Xna.Framework.Rectangle((int)(pointS.X - size2.X / 2 - border2), (int)(pointS.Y - size2.Y - (border2 * 2)), (int)size2.X + border2 * 2, (int)(size2.Y + (border2)));

                                        context.DrawRectangle(pointRectangle, new Color(Color.Black, 0.50f), Color.White, 1f, 5);
                                        context.DrawString(stringBuilder, pointRectangle.X,
                                                pointRectangle.Y, pointRectangle.Width, pointRectangle.Height, font, Color.White,
                                                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoClipping);
                                    }
                                    if (distance < 3000)
                                    {
                                        var pointColor = Color.White;
                                        // Vertices listed in the current selection's PointIndices
                                        // are drawn magenta. This relies on currentSelectionInfo
                                        // being set, which AddObjectSelection does together with
                                        // the gizmo.
                                        if (currentSelectionInfo.PointIndices.Contains(pointIndex))
                                        {
                                            pointColor = Color.Magenta;
                                        }

                                        context.DrawCircle((float)pointS.X, (float)pointS.Y, UIUtils.ScaleForCurrentDPI(5), pointColor, UIUtils.ScaleForCurrentDPI(2), 0, 360);
                                    }

                                }

                                pointIndex = nextIndex++;
                            }
                        }
                    }
                }
            }

            // Building and pavement outlines are drawn only while CloudService.SceneryEditor is
            // set.
            if (CloudService.SceneryEditor)
            {
                if (CurrentAirport.sceneryDataModel != null)
                {
                    for (int objectIndex = 0; objectIndex < CurrentAirport.sceneryDataModel.Objects.Count; objectIndex++)
                    {
                        int objectID = CurrentAirport.sceneryDataModel.Objects[objectIndex];
                        SceneryManagerItemBase objectInfo = CurrentAirport.GetObjectInfo(objectID);
                        if (objectInfo == null || double.IsNaN(objectInfo.latitude) || double.IsNaN(objectInfo.longitude))
                        {
                            continue;
                        }

                        if (objectInfo.ObjectType == SceneryObjectType.Building)
                        {
                            var spbi = objectInfo as SceneryManagerProceduralBuildingItem;
                            var spmi = objectInfo as SceneryManagerPavementItem;
                            var spi = objectInfo as PathBasedSceneryItem;
                            // A building outline is drawn when it is selected, when it is a
                            // procedural building without a facade definition, or when it is a
                            // pavement item, and only if it has Bezier points.
                            if (spi != null && ((currentSelectionInfo != null && currentSelectionInfo.ObjectIDs != null && currentSelectionInfo.ObjectIDs.Contains(objectInfo.ID)) || (spbi != null && spbi.FacadeDefinition == null) || spmi != null) && spi.BezierPoints != null)
                            {
                                bool closedPath = objectInfo.ObjectType == SceneryObjectType.PolygonBasedBuilding;
                                int previousIndex = 0;
                                int currentIndex = 1;
                                if (closedPath)
                                {
                                    previousIndex = spi.BezierPoints.Count - 1;
                                    currentIndex = 0;
                                }

                                while (currentIndex < spi.BezierPoints.Count)
                                {
                                    Vector3D v1 = spi.BezierPoints[previousIndex];
                                    Vector3D v2 = spi.BezierPoints[currentIndex];

                                    // The color is decided in steps, each overriding the last:
                                    // light green; grey when buildings are hidden; red when the
                                    // object is selected; and magenta for a segment selection
                                    // whose SegmentIndices contains this edge's start index.
                                    Color color = Color.LightGreen;
                                    if (!ShowBuildings)
                                        color = Color.LightGray;

                                    if (currentSelectionInfo != null && currentSelectionInfo.ObjectIDs.Contains(objectInfo.ID))
                                    {
                                        color = Color.Red;
                                    }

                                    if (currentSelectionInfo?.ObjectIDs != null)
                                    {
                                        if (currentSelectionInfo.Type == SelectionType.Segment)
                                        {
                                            if (currentSelectionInfo.SegmentIndices != null && currentSelectionInfo.SegmentIndices.Length > 0)
                                            {
                                                if (currentSelectionInfo.SegmentIndices.Contains(previousIndex))
                                                    color = Color.Magenta;
                                            }
                                        }
                                    }

                                    Vector3D v1Projected = MathHelperD.Project(viewport2, v1, projection2, shading2.viewD, MatrixD.Identity);
                                    Vector3D v2Projected = MathHelperD.Project(viewport2, v2, projection2, shading2.viewD, MatrixD.Identity);
                                    context.DrawLine(new Vector2((float)v1Projected.X, (float)v1Projected.Y), new Vector2((float)v2Projected.X, (float)v2Projected.Y), color, 1);

                                    previousIndex = currentIndex++;
                                }
                            }
                        }
                        else if (objectInfo.ObjectType == SceneryObjectType.Pavement)
                        {
                            SceneryManagerPavementItem pavement = objectInfo as SceneryManagerPavementItem;
                            DrawPavement(context, pavement);
                        }
                    }
                }
            }

            // Drawn after everything else, so the network sits on top of the other overlays.
            if (ShowTaxiwayGraph)
                CurrentAirport.sceneryDataModel.DrawTaxiwayNetwork(context);
        }

        /// <summary>
        /// Draws markers and outlines for all objects of one type. It also refreshes
        /// currentViewport and currentProjection, which ProjectPosition uses here and in the
        /// picking helpers.
        /// </summary>
        private static void Render2D(RenderingContext context, SceneryObjectType type)
        {
            CameraBase camera = InfiniteRunwayCore.Instance.CurrentCamera;
            currentViewport = new Microsoft.Xna.Framework.Graphics.Viewport(0, 0, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight);
            currentProjection = InfiniteRunwayCore.Instance.CurrentCamera.GetProjectionMatrix(InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1, 25000);
            var shading = InfiniteRunwayCore.Instance.ShadingData;


            UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Normal);
            var font = UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Small);

            var airport = InfiniteRunwayCore.Instance.AirportManager.GetNearestAirport(camera.Location);
            if (airport == null || CurrentAirport.sceneryDataModel == null)
            {
                return;
            }

            for (int objectIndex = 0; objectIndex < CurrentAirport.sceneryDataModel.Objects.Count; objectIndex++)
            {
                int objectID = CurrentAirport.sceneryDataModel.Objects[objectIndex];
                SceneryManagerItemBase objectInfo = CurrentAirport.GetObjectInfo(objectID);
                if (objectInfo == null || objectInfo.ObjectType != type)
                    continue;

                bool selected = false;
                bool forceShow = false;
                // selected is computed before the visibility filters so that the pavement rule
                // below can show a selected pavement even when pavements are not in outline mode.
                if (currentSelectionInfo?.ObjectIDs != null)
                    selected = currentSelectionInfo.ObjectIDs.Contains(objectInfo.ID);

                if (objectInfo.ObjectType == SceneryObjectType.StartLocation && !ShowStartLocations)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Building && !ShowBuildings)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Model && !ShowModels)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Pavement)
                {
                    // Pavements appear only in OutlineOnly mode, when selected, or when
                    // ForceShowPathPoints is set. forceShow then exempts them from the 5000-unit
                    // distance cut below.
                    if (!ForceShowPathPoints && !selected && (ShowPavements == ShowMode.Off || ShowPavements == ShowMode.On))
                    {
                        continue;
                    }
                    forceShow = true;
                }

                if (objectInfo.ObjectType == SceneryObjectType.Runway && !ShowRunways)
                {
                    continue;
                }

                if (objectInfo.ObjectType == SceneryObjectType.TaxiLine && !ShowTaxiwayLines)
                {
                    continue;
                }

                Color color = Color.LightBlue;
                if (selected)
                    color = Color.Magenta;
                // Frozen overrides the selection color, so a frozen object is red even when
                // selected.
                if (objectInfo.Frozen)
                    color = Color.Red;

                // origin is the object's position at the airport's elevation, and newPosition
                // (below) is its position at its own altitude. The marker goes at newPosition with
                // a stem down to origin, and a small ground dot is added when the two altitudes
                // differ.
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(objectInfo.latitude), MathHelperD.ToRadians(objectInfo.longitude), airport.ElevationInMeters, out var origin, out var n);

                var cursorDistance = (shading.cameraPositionD - origin);
                // Objects 5000 or more units from the camera, measured from their ground point,
                // are skipped unless they are selected or force-shown.
                if (cursorDistance.Length() >= 5000 && !selected && !forceShow)
                    continue;

                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(objectInfo.latitude), MathHelperD.ToRadians(objectInfo.longitude), objectInfo.Altitude, out var newPosition, out n);

                var position = MathHelperD.Project(currentViewport, newPosition, currentProjection, shading.viewD, MatrixD.Identity);
                var position2 = MathHelperD.Project(currentViewport, origin, currentProjection, shading.viewD, MatrixD.Identity);

                // Point markers are hidden for taxi lines, pavements and buildings, which are
                // shown by their outlines instead, and for models more than 500 units from the
                // camera.
                bool showMarker = true;
                if (objectInfo.ObjectType == SceneryObjectType.TaxiLine)
                {
                    showMarker = false;
                }
                else if (objectInfo.ObjectType == SceneryObjectType.Pavement)
                {
                    showMarker = false;
                }
                else if (objectInfo.ObjectType == SceneryObjectType.Model)
                {
                    if (!ShowModels || cursorDistance.Length() > 500)
                        showMarker = false;
                }
                else if (objectInfo.ObjectType == SceneryObjectType.Building)
                {
                    showMarker = false;
                }

                // Everything below is drawn only when the marker position projects with Z below 1.
                if (position.Z < 1)
                {
                    if (showMarker)
                    {
                        if (airport.ElevationInMeters != objectInfo.Altitude)
                        {
                            context.DrawCircle((float)position2.X, (float)position2.Y, UIUtils.ScaleForCurrentDPI(2), color, UIUtils.ScaleForCurrentDPI(2), 0, 360);

                        }
                        context.DrawCircle((float)position.X, (float)position.Y, UIUtils.ScaleForCurrentDPI(5), color, UIUtils.ScaleForCurrentDPI(2), 0, 360);
                        context.DrawLine(new Vector2((float)position.X, (float)position.Y), new Vector2((float)position2.X, (float)position2.Y), color, UIUtils.ScaleForCurrentDPI(0.75f));

                    }


                    if (objectInfo.ObjectType == SceneryObjectType.StartLocation && ShowStartLocations)
                    {
                        DrawStartLocation2D(context, currentViewport, currentProjection, shading, font, objectInfo, newPosition, selected);
                    }

                    if (objectInfo.ObjectType == SceneryObjectType.Runway)
                    {
                        PathBasedSceneryItem pathBasedObjectInfo = objectInfo as PathBasedSceneryItem;
                        // Runway Bezier points are drawn as an open red polyline, and each edge
                        // needs both of its ends in front of the camera.
                        for (int i = 0; i < pathBasedObjectInfo.BezierPoints.Count - 1; i++)
                        {
                            Vector3D pointS = ProjectPosition(pathBasedObjectInfo.BezierPoints[i]);
                            Vector3D pointE = ProjectPosition(pathBasedObjectInfo.BezierPoints[i + 1]);
                            if (pointS.Z < 1 && pointE.Z < 1)
                                context.DrawLine(new Vector2((float)pointS.X, (float)pointS.Y), new Vector2((float)pointE.X, (float)pointE.Y), Color.Red, UIUtils.ScaleForCurrentDPI(1.5f));
                        }
                    }

                    // Draw lines
                    if (objectInfo.ObjectType == SceneryObjectType.TaxiLine && ShowTaxiwayLines)
                    {
                        SceneryManagerTaxiwayLine taxiwayLine = objectInfo as SceneryManagerTaxiwayLine;
                        bool shouldDraw = false;
                        // A taxi line is drawn when it is selected, when it is painted as
                        // ClosedSlashes, or, within 750 units, when it is meant for aircraft but
                        // not valid. ForceShowPathPoints draws every taxi line.
                        if (selected || taxiwayLine.PaintLineType == LineType.ClosedSlashes)
                        {
                            shouldDraw = true;
                        }

                        if (taxiwayLine.Usage == Usage.Aircraft && !taxiwayLine.IsValidTaxiwayLine && cursorDistance.Length() < 750)
                            shouldDraw = true;

                        if (shouldDraw || ForceShowPathPoints)
                        {
                            DrawLine(context, objectInfo, selected);
                        }
                    }

                    if (objectInfo.ObjectType == SceneryObjectType.AirportBoundary)
                    {
                        PathBasedSceneryItem pathBasedObjectInfo = objectInfo as PathBasedSceneryItem;
                        // The boundary is a closed loop: the first edge joins the last Bezier
                        // point to the first.
                        int previousIndex = pathBasedObjectInfo.BezierPoints.Count - 1;
                        int currentIndex = 0;
                        while (currentIndex < pathBasedObjectInfo.BezierPoints.Count)
                        {
                            Vector3D pointS = ProjectPosition(pathBasedObjectInfo.BezierPoints[previousIndex]);
                            Vector3D pointE = ProjectPosition(pathBasedObjectInfo.BezierPoints[currentIndex]);
                            if (pointS.Z < 1 && pointE.Z < 1)
                                context.DrawLine(new Vector2((float)pointS.X, (float)pointS.Y), new Vector2((float)pointE.X, (float)pointE.Y), Color.LightGreen, UIUtils.ScaleForCurrentDPI(1.5f));

                            previousIndex = currentIndex++;
                        }
                    }

                    if (objectInfo.ObjectType == SceneryObjectType.Pavement)
                    {
                        SceneryManagerPavementItem pathBasedObjectInfo = objectInfo as SceneryManagerPavementItem;
                        if (pathBasedObjectInfo.Paths != null)
                        {
                            // Each pavement path is drawn as an open polyline, magenta when
                            // selected and light blue otherwise. With ForceShowPathPoints,
                            // unselected pavements also get a dot at every edge start.
                            foreach (var coordinates in pathBasedObjectInfo.Paths)
                            {
                                for (int i = 0; i < coordinates.Count -1; i++)
                                {
                                    Vector3D pointS = ProjectPosition(coordinates[i]);
                                    Vector3D pointE = ProjectPosition(coordinates[i + 1]);
                                    if (pointS.Z < 1 && pointE.Z < 1)
                                        context.DrawLine(new Vector2((float)pointS.X, (float)pointS.Y), new Vector2((float)pointE.X, (float)pointE.Y), selected ? Color.Magenta : Color.LightBlue, UIUtils.ScaleForCurrentDPI(1.5f));

                                    if (ForceShowPathPoints && !selected)
                                    {
                                        context.FillCircle((float)pointS.X, (float)pointS.Y, UIUtils.ScaleForCurrentDPI(3), Color.Magenta);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a taxi line from its Bezier points as an open polyline, taking color and thickness
        /// from the paint type. Selection and validity then override these: a selected line is 3
        /// thick and drawn magenta, and an invalid aircraft line is 3 thick and red unless
        /// selected, because the draw call prefers magenta for selected lines.
        /// </summary>
        private static void DrawLine(RenderingContext context, SceneryManagerItemBase objectInfo, bool selected)
        {
            SceneryManagerTaxiwayLine taxiwayLine = objectInfo as SceneryManagerTaxiwayLine;

            int i = 0;
            int j = 1;
            float lineThickness = 1.0f;
            Color color = Color.White;
            // Black tapelines are shown orange, yellow tapelines white at thickness 1, closed
            // slashes light blue at 3, and any other paint type white at 3.
            switch (taxiwayLine.PaintLineType)
            {
                case LineType.TapelineBlack:
                case LineType.TapelineBlackSolid:
                case LineType.TapelineBlackDotted:
                case LineType.TapelineBlackSinglePulse:
                case LineType.TapelineBlackTriplePulse:
                case LineType.TapelineBlackWithRedReflectors:
                case LineType.TapelineBlackWithBlueReflectors:
                case LineType.TapelineBlackWithGreenReflectors:
                case LineType.TapelineBlackWithIntermittantTxiReflectors:
                case LineType.TapelineBlackWithYellowReflectors:
                case LineType.TapelineBlackWithYellowCenter:
                case LineType.TapelineBlackWithYellowCenterStopBar:
                case LineType.TapelineBlackWithYellowCenterStopBar3Up:
                case LineType.TapelineBlackWithYellowCenterStopBar4Up:
                case LineType.TapelineBlackWithYellowCenterStopBar5Up:
                case LineType.TapelineBlackWithYellowCenterStopBarLitUp:
                    color = Color.Orange;
                    break;
                case LineType.TapelineYellow:
                case LineType.TapelineYellowWithDotsCenterStopBar:
                case LineType.TapelineYellowWithDotsSide:
                    color = Color.White;
                    break;
                case LineType.ClosedSlashes:
                    color = Color.LightBlue;
                    lineThickness = 3f;
                    break;

                default:
                    color = Color.White;
                    lineThickness = 3f;
                    break;
            }

            if (selected)
                lineThickness = 3.0f;

            if (taxiwayLine.Usage == Usage.Aircraft && !taxiwayLine.IsValidTaxiwayLine)
            {
                lineThickness = 3;
                color = Color.Red;
            }

            while (j < taxiwayLine.BezierPoints.Count)
            {
                Vector3D pointS = ProjectPosition(taxiwayLine.BezierPoints[i]);
                Vector3D pointE = ProjectPosition(taxiwayLine.BezierPoints[j]);
                if (pointS.Z < 1 && pointE.Z < 1)
                    context.DrawLine(new Vector2((float)pointS.X, (float)pointS.Y), new Vector2((float)pointE.X, (float)pointE.Y), selected ? Color.Magenta : color, UIUtils.ScaleForCurrentDPI(lineThickness));

                // Dots mark the start of each edge, so the final point of the line gets none.
                if (ForceShowPathPoints && !selected)
                {
                    context.FillCircle((float)pointS.X, (float)pointS.Y, UIUtils.ScaleForCurrentDPI(3), Color.Magenta);
                }
                i = j++;
            }
        }

        /// <summary>
        /// Draws a start location as a T shape, a name label, an optional taxiway-graph status grid
        /// and its stop markers. smallFont is the font handle returned by
        /// UIUtils.GetFontForCurrentDpi. fromPos is the world position at the object's own
        /// altitude.
        /// </summary>
        private static void DrawStartLocation2D(RenderingContext context, Microsoft.Xna.Framework.Graphics.Viewport viewport, MatrixD projection, ShadingData shading, int smallFont, SceneryManagerItemBase objectInfo, Vector3D fromPos, bool selected)
        {
            SceneryManagerStartLocation tempStart = (objectInfo as SceneryManagerStartLocation);
            var color = Color.LightBlue;
            var size = tempStart.Size;
            int lengthY = 5;
            // The ramp size sets the T's length in world units, and sizes not listed use 80.
            // Medium, for example, gives 15.
            switch (size)
            {
                case RampSize.Small:
                    lengthY = 5;
                    break;
                case RampSize.Medium:
                    lengthY = 15;
                    break;
                case RampSize.Large:
                    lengthY = 24;
                    break;
                case RampSize.Heavy:
                    lengthY = 36;
                    break;
                case RampSize.VeryHeavy:
                    lengthY = 52;
                    break;
                case RampSize.Extreme:
                    lengthY = 65;

                    break;
                default:
                    lengthY = 80;
                    break;
            }

            var point3 = MathHelperD.Project(viewport, fromPos, projection, shading.viewD, MatrixD.Identity);
            Vector3D rightOfVector;
            // rightOfVector is a point 0.15 × lengthY behind the location, along heading + 180°;
            // for Medium that is 2.25 units back. The crossbar of the T is built from this point.
            Geodesy.Destination(Ellipsoid.Default, fromPos, lengthY * 0.15, MathHelperD.ToRadians(tempStart.Orientation + 180), out rightOfVector);

            var point2 = MathHelperD.Project(viewport, rightOfVector, projection, shading.viewD, MatrixD.Identity);

            var cursorDistance = (shading.cameraPositionD - rightOfVector);
            // Within 250 units the T is drawn: two arms of 0.5 × lengthY reaching to either side
            // of rightOfVector (heading ±90°), and a stem of the same length running back from
            // fromPos. For Medium, each arm and the stem are 7.5 units long.
            if (cursorDistance.Length() < 250)
            {
                Vector3D forwardStart;
                Geodesy.Destination(Ellipsoid.Default, rightOfVector, lengthY * 0.5, MathHelperD.ToRadians(tempStart.Orientation + 90), out forwardStart);

                var point4 = MathHelperD.Project(viewport, forwardStart, projection, shading.viewD, MatrixD.Identity);
                if (point2.Z < 1 && point4.Z < 1)
                    context.DrawLine(new Vector2((float)point2.X, (float)point2.Y), new Vector2((float)point4.X, (float)point4.Y), color, UIUtils.ScaleForCurrentDPI(2f));

                Geodesy.Destination(Ellipsoid.Default, rightOfVector, lengthY * 0.5, MathHelperD.ToRadians(tempStart.Orientation - 90), out forwardStart);

                point4 = MathHelperD.Project(viewport, forwardStart, projection, shading.viewD, MatrixD.Identity);
                if (point2.Z < 1 && point4.Z < 1)
                    context.DrawLine(new Vector2((float)point2.X, (float)point2.Y), new Vector2((float)point4.X, (float)point4.Y), color, UIUtils.ScaleForCurrentDPI(2f));

                Geodesy.Destination(Ellipsoid.Default, fromPos, lengthY * 0.5, MathHelperD.ToRadians(tempStart.Orientation + 180), out forwardStart);

                var backStart = MathHelperD.Project(viewport, fromPos, projection, shading.viewD, MatrixD.Identity);
                point4 = MathHelperD.Project(viewport, forwardStart, projection, shading.viewD, MatrixD.Identity);
                if (backStart.Z < 1 && point4.Z < 1)
                    context.DrawLine(new Vector2((float)backStart.X, (float)backStart.Y), new Vector2((float)point4.X, (float)point4.Y), color, UIUtils.ScaleForCurrentDPI(2f));

            }

            stringBuilder.Clear();

            color = Color.LightGray;
            // The label text is only filled within 750 units. Beyond that the builder stays empty
            // and nothing is drawn, but the rectangle is still computed because the graph grid is
            // placed relative to it.
            if (cursorDistance.Length() < 750)
            {
                stringBuilder.Clear();
                stringBuilder.Append(objectInfo.Name);
                stringBuilder.AppendFormat("\n{0} - {1} - {2}", tempStart.StartType, tempStart.Size, tempStart.OperationType);

                context.DrawCircle((float)point2.X, (float)point2.Y, UIUtils.ScaleForCurrentDPI(2), color, UIUtils.ScaleForCurrentDPI(2), 0, 360);
            }

            var textSize = context.MeasureString(smallFont, stringBuilder);
            // The label is at least 150 DPI-scaled pixels wide, even for short text.
            textSize = new Vector2(Math.Max(textSize.X, UIUtils.ScaleForCurrentDPI(150)), textSize.Y);
            var border = UIUtils.ScaleForCurrentDPI(5);
            var labelRectangle = new Microsoft.Xna.Framework.Rectangle((int)(point3.X - textSize.X / 2 - border), (int)(point3.Y - textSize.Y - border * 5), (int)textSize.X + border * 2, (int)textSize.Y + border);
            if (cursorDistance.Length() < 750)
            {
                context.DrawRectangle(labelRectangle, new Color(Color.Black, 0.75f), color, 1f, UIUtils.ScaleForCurrentDPI(3));
                // The text is drawn twice, first in black offset by one pixel and then in white,
                // which gives it a drop shadow.
                context.DrawString(stringBuilder, labelRectangle.X + 1, labelRectangle.Y + 1, labelRectangle.Width, labelRectangle.Height, smallFont, Color.Black, TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                context.DrawString(stringBuilder, labelRectangle.X, labelRectangle.Y, labelRectangle.Width, labelRectangle.Height, smallFont, Color.White, TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }

            stringBuilder.Clear();

            if (tempStart.TaxiwayGraphState != null && tempStart.TaxiwayGraphState.Count > 0 && ShowTaxiwayGraph)
            {

                bool foundAll = true;
                bool foundNone = false;
                // Grid layout uses 2 columns for fewer than 4 entries and 4 columns otherwise,
                // with rows rounded up. 5 entries give 4 columns and 2 rows; 3 entries give 2
                // columns and 2 rows.
                int columnCount = (tempStart.TaxiwayGraphState.Count < 4) ? 2 : 4;
                int rowCount = tempStart.TaxiwayGraphState.Count / columnCount;
                if (tempStart.TaxiwayGraphState.Count % columnCount != 0)
                    rowCount += 1;
                var size2 = context.MeasureString(smallFont, "88R");
                var cellBorder = UIUtils.ScaleForCurrentDPI(5);
                // Cell size comes from the measured width of a sample label, and the height
                // calculation uses that width too.
                int fxSize = (int)(size2.X * columnCount + ((columnCount + 1) * cellBorder * 2));
                int fySize = (int)(size2.X * rowCount + ((rowCount + 1) * cellBorder / 2));
                int itemWidth = fxSize / columnCount;
                int itemHeight = fySize / rowCount;
                // The grid is centered under the name label, 40 scaled pixels below it.
                var distanceRectangle = new Microsoft.Xna.Framework.Rectangle(labelRectangle.X + (labelRectangle.Width - fxSize) / 2, labelRectangle.Bottom + UIUtils.ScaleForCurrentDPI(40), fxSize, fySize);

                context.DrawRectangle(distanceRectangle, new Color(Color.Black, 0.75f), Color.LightGray, 1f, UIUtils.ScaleForCurrentDPI(3));
                int counter = 0;
                foreach (var node in tempStart.TaxiwayGraphState)
                {
                    int row = counter / columnCount;
                    int column = counter % columnCount;

                    // foundAll and foundNone are reset for every node, so each cell's color
                    // depends only on its own state: OK is green, Unreachable is red, and anything
                    // else is orange.
                    foundAll = true;
                    foundNone = false;

                    Microsoft.Xna.Framework.Rectangle itemRectangle = new Microsoft.Xna.Framework.Rectangle(distanceRectangle.X + (column * (itemWidth)), distanceRectangle.Y + row * itemHeight, itemWidth, itemHeight);

                    if (node.Value != TaxiwayGraphState.OK)
                    {
                        foundAll = false;
                    }


                    if (node.Value == TaxiwayGraphState.Unreachable)
                    {
                        foundNone = true;
                    }

                    color = foundAll ? Color.LightGreen : foundNone ? new Color(255, 90, 90) : Color.Orange;
                    stringBuilder.Clear();
                    stringBuilder.AppendFormat("{0}", node.Key);
                    context.DrawString(stringBuilder, itemRectangle.X + 1, itemRectangle.Y + 1, itemRectangle.Width, itemRectangle.Height, smallFont, Color.Black, TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                    context.DrawString(stringBuilder, itemRectangle.X, itemRectangle.Y, itemRectangle.Width, itemRectangle.Height, smallFont, color, TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                    counter++;
                }
            }

            // Stops are placed behind the location, along heading + 180°, at each stop's Offset.
            // They reuse the last color set above: light grey, or the last grid cell's color when
            // the grid was drawn. A stop with null Types is labelled Any; otherwise its types are
            // listed, separated by spaces.
            if (tempStart.Stops != null)
            {
                for (int stopIndex = 0; stopIndex < tempStart.Stops.Length; stopIndex++)
                {
                    GateStop stop = tempStart.Stops[stopIndex];
                    if (stop != null)
                    {
                        Geodesy.Destination(Ellipsoid.Default, fromPos, stop.Offset, MathHelperD.ToRadians(tempStart.Orientation + 180), out Vector3D stopPosition);
                        Vector3D stopPoint = MathHelperD.Project(viewport, stopPosition, projection, shading.viewD, MatrixD.Identity);
                        if (stopPoint.Z < 1)
                        {
                            context.DrawCircle((float)stopPoint.X, (float)stopPoint.Y, UIUtils.ScaleForCurrentDPI(5), color, UIUtils.ScaleForCurrentDPI(2), 0, 360);
                            stringBuilder.Clear();
                            if (stop.Types == null)
                            {
                                stringBuilder.Append("Any");
                            }
                            else
                            {
                                foreach (string stopType in stop.Types)
                                {
                                    stringBuilder.Append(stopType);
                                    stringBuilder.Append(' ');
                                }
                            }

                            textSize = context.MeasureString(smallFont, stringBuilder);
                            border = UIUtils.ScaleForCurrentDPI(5);
                            labelRectangle = new Microsoft.Xna.Framework.Rectangle((int)(stopPoint.X - textSize.X / 2 - border), (int)(stopPoint.Y - textSize.Y - border * 2), (int)textSize.X + border * 2, (int)textSize.Y + border);
                            context.DrawRectangle(labelRectangle, new Color(Color.Black, 0.5f), Color.White, 1f, 5);
                            context.DrawString(stringBuilder, labelRectangle.X, labelRectangle.Y, labelRectangle.Width, labelRectangle.Height, smallFont, Color.White, TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                        }
                    }
                }
            }
        }

        private static void DrawPavement(RenderingContext context, SceneryManagerPavementItem pavement)
        {
        }

        /// <summary>
        /// 3D debug pass that needs helpers shown and the scenery editor flag set. It sets the
        /// debug renderer's view and projection, draws a cross at cursorPosition in its tangent
        /// plane while nothing is selected, and then draws the gizmo when one exists.
        /// </summary>
        public static void Render(float dt, ShadingProjection projection)
        {
            if (!ShowHelpers)
                return;


            bool CloudServicez = CloudService.SceneryEditor;
            if (!CloudServicez)
                return;

            var view = InfiniteRunwayCore.Instance.CurrentCamera.View;

            DebugRenderer dz = InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>();
            dz.SetTransform(MatrixD.Identity);
            dz.SetViewTransform(view, projection.projectionD);

            Geodesy.WorldToTangentFrame(Ellipsoid.Default, ref cursorPosition, 0, 0, 0, out var basePosition);

            if (currentSelectionInfo == null || currentSelectionInfo?.ObjectIDs?.Length == 0)
            {
                // Each line runs 10 units either way along the local forward or right axis, making
                // a 20-unit cross.
                dz.DrawLine(cursorPosition - (basePosition.Forward * 10), cursorPosition + (basePosition.Forward * 10), Color.White);
                dz.DrawLine(cursorPosition - (basePosition.Right * 10), cursorPosition + (basePosition.Right * 10), Color.White);
            }


            if (CloudServicez)
            {
                if (CurrentGizmo != null)
                {
                    RenderGizmos(CurrentGizmo);
                }
            }
        }

        /// <summary>
        /// Draws the gizmo in 3D and writes its screen data: ScreenX/Y, ProjectedSize, the rotation
        /// handle positions, and the dial's screen bounds in ProjectedMin/Max, which Render2D
        /// reads. The arms and rotation handle are turned by the gizmo orientation, while the dial
        /// rings use the unrotated frame. It relies on Render having set the debug renderer's view
        /// and projection first.
        /// </summary>
        private static void RenderGizmos(GizmoInfo gizmo)
        {
            CameraBase camera = InfiniteRunwayCore.Instance.CurrentCamera;
            var projM = camera.GetProjectionMatrix(InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.AspectRatio, 1, 25000);

            DebugRenderer debugRenderer = InfiniteRunwayGame.Instance.Services.GetService<DebugRenderer>();
            Geodesy.WorldToTangentFrame(Ellipsoid.Default, ref cursorPosition, 0, 0, 0, out var basePosition);

            debugRenderer.SetTransform(MatrixD.Identity);
            if (gizmo.IDs == null || gizmo.IDs.Length == 0)
                return;

            // objectTransformation is the tangent frame at the gizmo center turned by minus the
            // orientation; worldObjectTransformation is the same frame without rotation.
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(SceneryEditor.CurrentGizmo.Latitude), MathHelperD.ToRadians(SceneryEditor.CurrentGizmo.Longitude), SceneryEditor.CurrentGizmo.Altitude, MathHelperD.ToRadians(-CurrentGizmo.Orientation), 0, 0, out var objectTransformation);

            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(SceneryEditor.CurrentGizmo.Latitude), MathHelperD.ToRadians(SceneryEditor.CurrentGizmo.Longitude), SceneryEditor.CurrentGizmo.Altitude, 0, 0, 0, out var worldObjectTransformation);

            var viewport2 = new Microsoft.Xna.Framework.Graphics.Viewport(0, 0, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferWidth, InfiniteRunwayGame.Instance.Graphics.PreferredBackBufferHeight);

            var shading = InfiniteRunwayCore.Instance.ShadingData;

            var originalPosition = objectTransformation.Translation;

            var tt = camera.Transform;

            var originalPosition2 = (tt).Up * 1;

            originalPosition2 += originalPosition;
            var screenOriginalPosition = MathHelperD.Project(viewport2, originalPosition, projM, shading.viewD, MatrixD.Identity);
            var originalPosition4 = MathHelperD.Project(viewport2, originalPosition2, projM, shading.viewD, MatrixD.Identity);


            // When the center is not in front of the camera, ScreenX/Y are set to -100 so the 2D
            // handle circles land off screen.
            if (screenOriginalPosition.Z < 1)
            {
                gizmo.ScreenX = (float)screenOriginalPosition.X;
                gizmo.ScreenY = (float)screenOriginalPosition.Y;
            }
            else
            {
                gizmo.ScreenX = -100;
                gizmo.ScreenY = -100;
            }

            originalPosition4 -= screenOriginalPosition;
            // ProjectedSize is the screen length of a 1-unit step along the camera's up vector at
            // the gizmo center, as a fraction of the viewport width. For example, if that step
            // spans 19.2 pixels on a 1920-pixel-wide viewport, ProjectedSize is 0.01.
            gizmo.ProjectedSize = (float)originalPosition4.Length() / InfiniteRunwayGame.Instance.GraphicsDevice.Viewport.Width;

            // Arm length in world units is 1 / (ProjectedSize × 15), capped at 200 and then
            // multiplied by 0.95, which keeps the gizmo near a constant screen size. With
            // ProjectedSize 0.01 this is 6.67 × 0.95 ≈ 6.33 units. Arrowheads use 10% of the arm
            // length.
            double gscale = Math.Min(200, ((1 * (1 / (gizmo.ProjectedSize * 15))))) * 0.95;
            double phase = gscale * 0.1f;


            Vector3D scalePoint1 = originalPosition + objectTransformation.Forward * gscale;
            Vector3D scalePoint2 = originalPosition - objectTransformation.Forward * gscale;

            Vector3D scalePoint3 = originalPosition + objectTransformation.Right * gscale;
            Vector3D scalePoint4 = originalPosition - objectTransformation.Right * gscale;
            Color base32 = Color.White;
            if (gizmo.CursorAction == CursorAction.Manipulate)
            {
                debugRenderer.DrawLine(scalePoint1, scalePoint1 - objectTransformation.Forward * (phase) + objectTransformation.Right * phase * .75f, base32);
                debugRenderer.DrawLine(scalePoint1, scalePoint1 - objectTransformation.Forward * (phase) - objectTransformation.Right * phase * .75f, base32);

                debugRenderer.DrawLine(scalePoint2, scalePoint2 - objectTransformation.Backward * (phase) + objectTransformation.Right * phase * .75f, base32);
                debugRenderer.DrawLine(scalePoint2, scalePoint2 - objectTransformation.Backward * (phase) - objectTransformation.Right * phase * .75f, base32);

                debugRenderer.DrawLine(scalePoint3, scalePoint3 - objectTransformation.Right * (phase) + objectTransformation.Forward * phase * .75f, base32);
                debugRenderer.DrawLine(scalePoint3, scalePoint3 - objectTransformation.Right * (phase) - objectTransformation.Forward * phase * .75f, base32);

                debugRenderer.DrawLine(scalePoint4, scalePoint4 - objectTransformation.Left * (phase) + objectTransformation.Forward * phase * .75f, base32);
                debugRenderer.DrawLine(scalePoint4, scalePoint4 - objectTransformation.Left * (phase) - objectTransformation.Forward * phase * .75f, base32);
            }


            // The two crossing arms are always drawn; the arrowheads, the stem to the rotation
            // handle and the dial are drawn only while manipulating.
            debugRenderer.DrawLine(scalePoint2, scalePoint1, Color.White);
            debugRenderer.DrawLine(scalePoint3, scalePoint4, Color.White);

            // The rotation handle sits half an arm length beyond the forward arm's tip, 1.5 arm
            // lengths from the center. Its screen position is where Render2D draws the handle
            // circle.
            gizmo.RotationHandlePosition = scalePoint1 + (objectTransformation.Forward * (gscale * 0.5f));
            gizmo.RotationHandlePosition2D = MathHelperD.Project(viewport2, gizmo.RotationHandlePosition, projM, shading.viewD, MatrixD.Identity);
            if (gizmo.CursorAction == CursorAction.Manipulate)
            {
                debugRenderer.DrawLine(originalPosition, gizmo.RotationHandlePosition, Color.White);
            }


            Vector3D vectorQ = default;
            Vector3D vectorT = default;

            var startPosition = worldObjectTransformation.Forward;

            Color color = new Color(192, 192, 192);

            // Dial radius follows the same scale rule, capped at 20: 6.67 units for ProjectedSize
            // 0.01. Rings at r2 and 1.1 × r2 are sampled every π/20 from 0 up to 2π. The first
            // sample only seeds the previous point, which is why lines are skipped when d is 0.
            double r2 = Math.Min(20, (1 * (1 / (gizmo.ProjectedSize * 15))));

            for (double d = 0; d <= Math.PI * 2.0; d += Math.PI / 20)
            {
                MatrixD matrix = MatrixD.CreateFromAxisAngle(worldObjectTransformation.Up, d);
                Vector3D.TransformNormal(ref startPosition, ref matrix, out Vector3D vectorTT);
                Vector3D.Multiply(ref vectorTT, r2, out Vector3D vectorTTT);
                Vector3D pointTTT = worldObjectTransformation.Translation + vectorTTT;

                if (gizmo.CursorAction == CursorAction.Manipulate && d != 0)
                {
                    debugRenderer.DrawLine(vectorQ, pointTTT, color);
                }


                vectorQ.X = pointTTT.X;
                vectorQ.Y = pointTTT.Y;
                vectorQ.Z = pointTTT.Z;

                Vector3D.Multiply(ref vectorTT, r2 * 1.1, out vectorTTT);
                pointTTT = worldObjectTransformation.Translation + vectorTTT;

                if (gizmo.CursorAction == CursorAction.Manipulate && d != 0)
                {
                    debugRenderer.DrawLine(vectorT, pointTTT, color);
                }

                vectorT.X = pointTTT.X;
                vectorT.Y = pointTTT.Y;
                vectorT.Z = pointTTT.Z;
            }

            gizmo.ProjectedMin = new Vector2(float.MaxValue, float.MaxValue);
            gizmo.ProjectedMax = new Vector2(float.MinValue, float.MinValue);
            // Tick marks run every 5° from 0 to 360, with length 1.1 × r2, or 1.3 × r2 at
            // multiples of 45°. The outer end of every tick is projected whether it is drawn or
            // not, and ProjectedMin/Max collect the screen bounding box of those ends.
            for (double angle = 0; angle <= 360; angle += 5)
            {
                var angleRad = MathHelperD.ToRadians(angle);
                MatrixD rotation = MatrixD.CreateFromAxisAngle(objectTransformation.Up, angleRad);
                Vector3D.TransformNormal(ref startPosition, ref rotation, out Vector3D tickDirection);
                Vector3D.Multiply(ref tickDirection, r2, out Vector3D innerOffset);
                Vector3D innerPoint = objectTransformation.Translation + innerOffset;

                double tickLength = r2 * 1.1;
                if (angle % 45 == 0)
                    tickLength = r2 * 1.3;

                Vector3D.Multiply(ref tickDirection, tickLength, out Vector3D outerOffset);
                Vector3D outerPoint = objectTransformation.Translation + outerOffset;

                if (gizmo.CursorAction == CursorAction.Manipulate)
                {
                    debugRenderer.DrawLine(innerPoint, outerPoint, Color.White);
                }

                Vector3D projectedPoint = MathHelperD.Project(viewport2, outerPoint, projM, shading.viewD, MatrixD.Identity);
                gizmo.ProjectedMin.X = (float)Math.Min(projectedPoint.X, gizmo.ProjectedMin.X);
                gizmo.ProjectedMin.Y = (float)Math.Min(projectedPoint.Y, gizmo.ProjectedMin.Y);
                gizmo.ProjectedMax.X = (float)Math.Max(projectedPoint.X, gizmo.ProjectedMax.X);
                gizmo.ProjectedMax.Y = (float)Math.Max(projectedPoint.Y, gizmo.ProjectedMax.Y);
            }
        }

        /// <summary>
        /// Moves vertices of a building, taxi line or model line, where pointIndices[i] receives
        /// position[i]; both arrays must be parallel and every index must be valid for Coordinates.
        /// Afterwards the shape is rebuilt, buildings are invalidated and the editor is marked
        /// dirty. Other object types and unknown IDs are left unchanged.
        /// </summary>
        internal static void MovePoint(int objectID, int[] pointIndices, Coordinate[] position)
        {
            var objectInfo = CurrentAirport.GetObjectInfo(objectID);
            if (objectInfo != null && (objectInfo.ObjectType == SceneryObjectType.Building || objectInfo.ObjectType == SceneryObjectType.TaxiLine || objectInfo.ObjectType == SceneryObjectType.ModelLine))
            {
                var pathBasedObjectInfo = objectInfo as PathBasedSceneryItem;

                for (int i = 0; i < pointIndices.Length; i++)
                {
                    pathBasedObjectInfo.Coordinates[pointIndices[i]].Location = position[i];
                }

                SceneryUtils.UpdateObjectShape(pathBasedObjectInfo);
                InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                AirportEditorControl.SetDirty();
            }
        }

        public static void Update(float dt)
        {
        }

        /// <summary>
        /// Display label for a scenery type; any type not listed in the switch returns Unknown.
        /// </summary>
        internal static object GetTypeFriendlyName(SceneryObjectType objectType)
        {
            switch (objectType)
            {
                case SceneryObjectType.PolygonBasedBuilding: return "Building";
                case SceneryObjectType.Model: return "Model";
                case SceneryObjectType.ModelLine: return "Model Line";
                case SceneryObjectType.Marking: return "Marking";
                case SceneryObjectType.TaxiNode: return "Taxi Node";
                case SceneryObjectType.TaxiLine: return "Taxiway Line";
                case SceneryObjectType.StartLocation: return "Start Location";
                case SceneryObjectType.Pavement: return "Pavement";
                case SceneryObjectType.Runway: return "Runway";
                case SceneryObjectType.AirportProperties: return "Airport Properties";
                case SceneryObjectType.None: return "None";
                case SceneryObjectType.Viewpoint: return "View Point";
                case SceneryObjectType.AirportBoundary: return "Bounrady";
                case SceneryObjectType.Beacon: return "Beacon";
                case SceneryObjectType.LandingGuidanceLight: return "Landing Guidance Light";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Ordered list of pavement drawing commands. AddCommand appends in call order, and the
        /// overload without a point leaves position at its default value.
        /// </summary>
        public class PavementFeature
        {
            internal void AddCommand(CommandType command, Vector3D p0)
            {
                this.commands.Add(new PavementCommand { commandType = command, position = p0 });
            }

            internal void AddCommand(CommandType command)
            {
                this.commands.Add(new PavementCommand { commandType = command });
            }

            public List<PavementCommand> commands = new List<PavementCommand>();
        };

        /// <summary>
        /// One entry of a PavementFeature: the command type and the world point it uses.
        /// </summary>
        public struct PavementCommand
        {
            public CommandType commandType;
            public Vector3D position;
        }
    }
}
