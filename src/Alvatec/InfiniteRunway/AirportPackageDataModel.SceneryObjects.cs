/*
 * Turns airport scenery input into runtime objects and drives their rebuild and drawing. GeoJSON
 * rings enter through LoadObjectFromCoordinates, which fixes their winding and widens the package
 * bounds. AddSceneryObject then routes each shape by object type to taxiway lines, runways, the
 * airport boundary or procedural buildings. Each building gets a unique ID and is stored in
 * allItemsArray, in a packed buildings array reached through instanceIDtoLocalBuildingIDs, and in
 * the objects list that snapping searches. Invalidate replays the stored taxiway lines and
 * pavements into the building manager and resets its reference frame, while Render pushes
 * animation changes, packed model transforms, buildings and lights.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using GeoJSON.Net.Feature;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportPackageDataModel
    {
        /// <summary>
        /// Rebuilds generated airport geometry from the current taxiway line and pavement lists. A
        /// fast pass keeps the existing airport features and asks the building manager for a fast
        /// invalidate. A full pass also recreates the airport features.
        /// </summary>
        internal void Invalidate(bool fast = false)
        {
            // DisableFastInvalidate turns any requested fast pass into a full one.
            if(DisableFastInvalidate)
            {
                fast = false;
            }
            // Nothing is rebuilt without a running core or while the game is in the main menu.
            if (Core.InfiniteRunwayCore.Instance == null || Core.InfiniteRunwayCore.Instance.GameState == GameState.MainMenu)
            {
                return;
            }

            // Old features and generation data are cleared first, so the loops below add every
            // line and pavement into an empty set rather than on top of earlier output.
            DestroyAirportFeatures();
            BuildingManager.ClearTaxiwayAndPavementsGenerationData();

            // Each stored instance ID is looked up and its taxiway line is handed back to the
            // building manager.
            for (int i = 0; i < TaxiwayLines.Count; i++)
            {
                int instanceId = TaxiwayLines[i];
                SceneryManagerTaxiwayLine lineData = GetObjectInfo(instanceId) as SceneryManagerTaxiwayLine;
                BuildingManager.AddPaintedLine(lineData, -1);
            }

            for (int i = 0; i < Pavements.Count; i++)
            {
                int instanceId = Pavements[i];
                SceneryManagerPavementItem lineData = GetObjectInfo(instanceId) as SceneryManagerPavementItem;
                BuildingManager.AddPavement(lineData);
            }

            // The tangent frame is anchored at the airport reference point. The airport definition
            // stores elevation in feet, which is converted to meters, while AirportProperties
            // supplies its elevation as is. The frame is assigned before InvalidateBuildings runs.
            if (airport != null)
            {
                MatrixD m = MatrixD.Identity;
                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(airport.Definition.Location.Latitude), MathHelperD.ToRadians(airport.Definition.Location.Longitude), FlightSimUtils.ConvertFeetToMeters(airport.Definition.ElevationInFeet), 0, 0, 0, out m);
                buildingManager.ReferenceTangentFrame = m;
            }
            else if (AirportProperties != null)
            {
                if(AirportProperties != null)
                {
                    MatrixD m = MatrixD.Identity;
                    Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(AirportProperties.Latitude), MathHelperD.ToRadians(AirportProperties.Longitude), AirportProperties.Elevation, 0, 0, 0, out m);
                    buildingManager.ReferenceTangentFrame = m;
                }
            }

            if(!fast)
            {
                CreateAirportFeatures();
            }
            buildingManager.InvalidateBuildings(fast);
            // Lights are invalidated on both fast and full passes.
            airportLightsBuilder.InvalidateLights();
        }

        /// <summary>
        /// Adds one shape and returns its ID, or -1 when it is rejected as a duplicate or no runway
        /// could be read. On rejection loadStatus reports Duplicate; otherwise it reports OK.
        /// </summary>
        public int AddSceneryObject(List<PathNode<Coordinate>> points, double elevation, string name, float height, RenleLixGeojsonProperties properties, int osmID, Feature feature, ref OSMLoadStatus loadStatus, bool allowDuplicates = false)
        {

            // GeoJSON rings repeat the first point at the end, so for buildings that closing point
            // is dropped and each corner appears once. Example: the points A, B, C, D, A become A,
            // B, C, D.
            if (points.Count != 0 && properties.ObjectType == SceneryObjectType.Building)
            {
                if (points[0].Location == points[points.Count - 1].Location)
                {
                    points.RemoveAt(points.Count - 1);
                }
            }

            // The center and radius are taken from the points after the closing point has been
            // removed.
            SceneryUtils.GetCenterOfCoordinates(points, elevation, out double centerLongitude, out double centerLatitude, out float radius);
            int id = -1;
            // Duplicate checks run only in scenery editor mode when allowDuplicates is false. A
            // match on the point list adds nothing.
            if (CloudService.SceneryEditor)
            {
                if (!allowDuplicates)
                {
                    if (CheckForDuplicate(points,name))
                    {
                        loadStatus = OSMLoadStatus.Duplicate;
                        return -1;
                    }
                }
            }
            if(properties.ObjectType == SceneryObjectType.TaxiLine)
            {
                // A taxiway line carries its settings as JSON text under renlelix_taxiline.
                // Without that property, every point becomes a taxi point with a dual broken paint
                // line. The line then gets no lights, unknown usage, two-way direction and
                // category F.
                if(feature.Properties.TryGetValue("renlelix_taxiline", out object lineData))
                {
                    var lineProperties = Alvatec.Framework.Serializer.DeserializeJson<RenleLixTaxiwayLineGeojsonProperties>(lineData.ToString());
                    id = AddTaxiwayLine(points, name, lineProperties.PaintLineType, lineProperties.LightsType, lineProperties.Usage, lineProperties.Direction, lineProperties.Category);
                }
                else {
                    for(int i=0; i<points.Count; i++)
                    {
                        points[i].NodeType = NodeType.Taxipoint;
                        points[i].PaintLineType = LineType.DualBroken;
                    }
                    id = AddTaxiwayLine(points, name, points[0].PaintLineType, TaxiwayLightType.None, Usage.Unknown, GraphEdgeDirection.TwoWay, Category.F);
                }
            }
            else if (properties.ObjectType == SceneryObjectType.Runway)
            {
                // Runways are built only from the serialized RunwayDefinition in renlelix_runway.
                // Without that property no runway is added and id stays -1.
                if (feature.Properties.TryGetValue("renlelix_runway", out object runwayData))
                {
                    var def = Alvatec.Framework.Serializer.DeserializeJson<RunwayDefinition>(runwayData.ToString());
                    id = AddRunway(def);
                }
            }
            else if (properties.ObjectType == SceneryObjectType.AirportBoundary)
            {
                id = AddAirportBoundary(points);
            }
            else
            {
                // Every other object type becomes a procedural building.
                PathBasedSceneryItem sceneryPackageItem = null;

                List<Vector3D> bezierPoints = new List<Vector3D>();

                // AltitudeAGL is the height above the airport elevation: 130 m against an airport
                // at 100 m gives 30.
                sceneryPackageItem = new SceneryManagerProceduralBuildingItem()
                {
                    Coordinates = points,
                    BezierPoints = bezierPoints,
                    longitude = centerLongitude,
                    latitude = centerLatitude,
                    Altitude = (float)elevation,
                    AltitudeAGL = (float)elevation - Airport.ElevationInMeters,
                    Name = name,
                    Radius = radius,
                    Height = height,
                    FacadeAssignmemts = properties.FacadeAssignments,
                    RoofOrientation = properties.RoofOrientation,
                    RoofDepth = properties.RoofDepth,
                    ObjectType = properties.ObjectType
                };
                sceneryPackageItem.ID = UniqueIDHelper.GetUniqueID();

                // The building manager creates a model from the facade and returns its ID, which
                // is kept on the item as ModelID.
                int modelID = buildingManager.AddBuilding(properties.Facade, sceneryPackageItem as SceneryManagerProceduralBuildingItem);
                sceneryPackageItem.ModelID = modelID;

                SceneryUtils.UpdateObjectShape(sceneryPackageItem);

                //add the new item to the all items list                
                this.EnsureAllItemsCapacity(sceneryPackageItem.ID + 1);
                // allItemsArray is indexed directly by the unique ID, after being grown to at
                // least ID + 1 entries.
                allItemsArray[sceneryPackageItem.ID] = sceneryPackageItem;

                //add the new item to the buildings collection                
                int instanceId = buildingIndexPool.Rent();
                // Buildings also live in a dense buildingsArray at a slot rented from
                // buildingIndexPool. The sparse array maps the unique ID to that slot, and both
                // arrays are grown before writing. Example: ID 500 with rented slot 3 gives
                // instanceIDtoLocalBuildingIDs[500] = 3 and buildingsArray[3] = item.
                this.EnsureBuildingsPackedArrayCapacity(instanceId + 1);
                this.EnsureSparseArrayCapacity(sceneryPackageItem.ID + 1);
                this.instanceIDtoLocalBuildingIDs[sceneryPackageItem.ID] = instanceId;
                this.buildingsArray[instanceId] = sceneryPackageItem;

                allItemsCount++;
                id = sceneryPackageItem.ID;
                // objects holds the IDs that FindClosestPoint searches.
                objects.Add(sceneryPackageItem.ID);
            }
            loadStatus = OSMLoadStatus.OK;
            return id;
        }

        /// <summary>
        /// Returns true when some stored building has exactly the same number of points, in the
        /// same order, with identical latitude and longitude. The name is not compared.
        /// </summary>
        internal bool CheckForDuplicate(List<PathNode<Coordinate>> points, string name)
        {
            for (int i = 0; i < buildingsArray.Length; i++)
            {
                PathBasedSceneryItem building = buildingsArray[i];
                if (building != null)
                {
                    if(points.Count == building.Coordinates.Count)
                    {
                        // dupFound marks a mismatch, so it stays false only when every pair of
                        // points agreed.
                        bool dupFound = false;
                        if(building.Coordinates.Count != 0)
                        {
                            for (int j = 0; j < building.Coordinates.Count; j++)
                            {
                                if (building.Coordinates[j].Location.Latitude != points[j].Location.Latitude || building.Coordinates[j].Location.Longitude != points[j].Location.Longitude)
                                {
                                    dupFound = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // A building with no points never counts as a match, even against an
                            // empty list.
                            dupFound = true;
                        }
                        if (!dupFound)
                        {
                            return true;
                        }
                    }                    
                }
            }
            
            return false;
        }

        /// <summary>
        /// Scans the packed models for one whose bank reference, longitude, latitude, orientation
        /// and altitude all equal the arguments. It returns false as soon as one matches and true
        /// when none does. The doubles are compared with ==, so any rounding difference means no
        /// match.
        /// </summary>
        internal bool CheckForDuplicate(string bankRef, double elevation, double latitude, double longitude, double orientation)
        {
            for (int i = 0; i < packedModelsArray.Length; i++)
            {
                SceneryManagerModelItem model = packedModelsArray[i];
                if (model != null)
                {
                    if(longitude == model.longitude && latitude == model.latitude && orientation == model.Orientation && elevation == model.Altitude && bankRef == model.ModelRefName)
                    {
                        return false;
                    }
                    
                }
            }
            
            return true;
        }

        /// <summary>
        /// Entry for shapes given with a facade name and no feature. It widens the package's
        /// latitude and longitude bounds to cover every point and updates the bounding box with the
        /// altitude. It then adds the shape through the general overload, with properties that
        /// carry only the facade.
        /// </summary>
        public int AddSceneryObject(List<PathNode<Coordinate>> points, double altitude, double height, string name, string facade, int osmID, ref OSMLoadStatus loadStatus, bool allowDuplicates = false)
        {
            for (int i = 0; i < points.Count; i++)
            {
                var coordinate = points[i].Location;
                MinBounds.Latitude = Math.Min(coordinate.Latitude, MinBounds.Latitude);
                MinBounds.Longitude = Math.Min(coordinate.Longitude, MinBounds.Longitude);
                MaxBounds.Latitude = Math.Max(coordinate.Latitude, MaxBounds.Latitude);
                MaxBounds.Longitude = Math.Max(coordinate.Longitude, MaxBounds.Longitude);
            }
            UpdateBoundingBox((float)altitude);
            var id = AddSceneryObject(points, altitude, name, (float)height, new RenleLixGeojsonProperties() { Facade = facade }, osmID, null, ref loadStatus, allowDuplicates);
            loadStatus = OSMLoadStatus.OK;
            return id;
        }
        /// <summary>
        /// Converts a GeoJSON ring to path nodes in a fixed winding, widens the package bounds and
        /// adds the result. A height of zero or less becomes 10.
        /// </summary>
        protected int LoadObjectFromCoordinates(double elevation,string name, float height, System.Collections.ObjectModel.ReadOnlyCollection<GeoJSON.Net.Geometry.IPosition> inputCcoordinates, RenleLixGeojsonProperties properties, int osmID, Feature feature, ref OSMLoadStatus loadStatus)
        {
            if (height <= 0)
            {
                height = 10f;
            }

            PathNode<Coordinate>[] coordinates = new PathNode<Coordinate>[inputCcoordinates.Count];
            // With rotateReference set, the walk starts at index 0 with the last point as its
            // predecessor. This includes the closing edge, from last to first, in the sum.
            bool rotateReference = true;
            int i = 1;
            int lastIndex = 0;
            if (rotateReference)
            {
                lastIndex = inputCcoordinates.Count - 1;
                i = 0;
            }

            // sum is the shoelace term (x2 - x1)(y2 + y1) over each edge, with longitude as x and
            // latitude as y, and it is negative for a counter-clockwise ring. Example: (0,0),
            // (1,0), (1,1), (0,1) gives 0 + 0 + 0 + (0 - 1)(1 + 1) = -2.
            double sum = 0.0;
            while (i < inputCcoordinates.Count)
            {
                var p1 = inputCcoordinates[lastIndex];
                var p2 = inputCcoordinates[i];
                PathNode<Coordinate> coordinate = new PathNode<Coordinate>();
                coordinate.Location = new Coordinate(p2.Longitude, p2.Latitude);
                coordinates[i] = coordinate;

                var next = (p2.Longitude - p1.Longitude) * (p2.Latitude + p1.Latitude);
                sum += next;
                lastIndex = i++;
            }
            
            // A negative sum reverses the nodes into clockwise order; a zero sum keeps the input
            // order.
            if (sum < 0)
            {
                Array.Reverse(coordinates);
            }            
            
            // The bounds are widened from the stored nodes after any reversal. Reversal does not
            // change the extents.
            for(int j=0; j<coordinates.Length; j++)
            {
                var coordinate = coordinates[j].Location;
                MinBounds.Latitude = Math.Min(coordinate.Latitude, MinBounds.Latitude);
                MinBounds.Longitude = Math.Min(coordinate.Longitude, MinBounds.Longitude);
                MaxBounds.Latitude = Math.Max(coordinate.Latitude, MaxBounds.Latitude);
                MaxBounds.Longitude = Math.Max(coordinate.Longitude, MaxBounds.Longitude);
            }
            UpdateBoundingBox((float)elevation);
            return AddSceneryObject(coordinates.ToList(), elevation, name, height,  properties, osmID, feature, ref loadStatus);
        }

        /// <summary>
        /// Copies four node fields into serializable nodes: control point, location, node type and
        /// paint line type. GetPathNodesFromSerializablePathNodes below copies the same four fields
        /// back, so any other PathNode state is not carried across a round trip.
        /// </summary>
        private CoordinatePathNode[] GetSerializablePathNodes(List<PathNode<Coordinate>> coordinates)
        {
            CoordinatePathNode[] pathNodes = new CoordinatePathNode[coordinates.Count];
            for(int i=0; i<coordinates.Count; i++)
            {
                PathNode<Coordinate> coordinate = coordinates[i];
                pathNodes[i] = new CoordinatePathNode()
                {
                    ControlPoint = coordinate.ControlPoint,
                    Location = coordinate.Location,
                    NodeType = coordinate.NodeType,
                    PaintLineType = coordinate.PaintLineType
                };
            }
            return pathNodes;
        }

        private List<PathNode<Coordinate>> GetPathNodesFromSerializablePathNodes(CoordinatePathNode[] pathNodes)
        {
            List<PathNode<Coordinate>> coordinates = new List<PathNode<Coordinate>>();
            for (int i = 0; i < pathNodes.Length; i++)
            {

                coordinates.Add(new PathNode<Coordinate>()
                {
                    ControlPoint = pathNodes[i].ControlPoint,
                    Location = pathNodes[i].Location,
                    NodeType = pathNodes[i].NodeType,
                    PaintLineType = pathNodes[i].PaintLineType
                });
            }
            return coordinates;
        }

        /// <summary>
        /// Pushes scene state to the renderers in this order: animation changes, packed model
        /// instances, buildings with their taxiway and pavement lines, then a lights build from the
        /// airport definition.
        /// </summary>
        internal void Render()
        {
            for (int i = 0; i < animatedInstances.Count; i++)
            {
                SceneryManagerModelItem modelItem = animatedInstances[i];
                foreach (AnimationState state in modelItem.Animations)
                {
                    // Autoplay animations are left alone. For the others, a negative percentage is
                    // clamped to 0. A dirty state is sent once and its flag is cleared, so
                    // unchanged states make no call.
                    if (!state.Autoplay)
                    {
                        if (state.Percentage < 0f) { state.Percentage = 0f; }
                        if (state.IsDirty)
                        {
                            SceneryModelManager.SetAnimationPercentage(modelItem.ModelID, state.AnimationIndex, state.Percentage);
                            state.IsDirty = false;
                        }
                    }
                }
            }
            // Model IDs, transforms and ground elevations go out as parallel packed arrays
            // together with their count.
            SceneryModelManager.Submit(packedModelIDs, packedModelTransforms, packedGroundElevations, packedModelsCount);

            buildingManager.Render(); //Buildings and taxiway and pavement lines

            airportLightsBuilder.Build(this, Airport.Definition);
        }

        public void RenderLights(float dt)
        {
            airportLightsBuilder.Render(dt);
        }

        /// <summary>
        /// Finds a snap target for the coordinate among objects: the nearest vertex of any saved
        /// path object within a DPI-scaled radius of 25, or else a point on an object's nearest
        /// edge. ignoreID skips one object, and currentPointIndex skips that vertex index in every
        /// object. On success it returns true with the point and the owner's ID; otherwise it
        /// returns an empty Coordinate and -1.
        /// </summary>
        internal bool FindClosestPoint(SceneryManagerItemBase sourceObject, Coordinate coordinate, SceneryObjectType taxiLine, out Coordinate snappedPoint, out int closestObjectID, int ignoreID = -1, int currentPointIndex = -1)
        {
            double closestDistance = double.MaxValue;
            // The scaled radius is compared directly with distances between positions projected at
            // the airport elevation.
            int xDistance = UIUtils.ScaleForCurrentDPI(25);
            Coordinate closestPoint = new Coordinate();
            PathBasedSceneryItem closestEntity = null;
            for (int i = 0; i < objects.Count; i++)
            {
                if (ignoreID != objects[i])
                {
                    PathBasedSceneryItem lineData = GetObjectInfo(objects[i]) as PathBasedSceneryItem;
                    if (lineData != null)
                    {
                        // Objects flagged SkipSaving are never snap targets.
                        if (lineData.SkipSaving == false)
                        {
                            bool foundNodePoint = false;
                            for (int j = 0; j < lineData.Coordinates.Count; j++)
                            {
                                if (currentPointIndex != j)
                                {
                                    PathNode<Coordinate> loc = lineData.Coordinates[j];
                                    Vector3D point = SceneryEditor.ProjectCoordinates(coordinate.LatitudeRad, coordinate.LongitudeRad, airport.ElevationInMeters);
                                    Vector3D projected = SceneryEditor.ProjectCoordinates(loc.Location.LatitudeRad, loc.Location.LongitudeRad, airport.ElevationInMeters);
                                    Vector3D xVector = point - projected;
                                    double dist = xVector.Length();

                                    if (dist < xDistance)
                                    {
                                        // A vertex replaces the best result only when it is closer
                                        // than every earlier vertex hit.
                                        if (dist < closestDistance)
                                        {
                                            closestDistance = dist;
                                            closestPoint = loc.Location;
                                            closestEntity = lineData;
                                            foundNodePoint = true;
                                        }
                                    }
                                }
                            }
                            // When no vertex of this object was in range and it is not the source
                            // object, its nearest edge is tried. An edge hit replaces the best
                            // result without updating closestDistance.
                            if(!foundNodePoint)
                            {
                                if (lineData.ID != sourceObject.ID)
                                {
                                    if(SceneryEditor.GetNearestEdge(lineData, coordinate, airport.ElevationInMeters, out var snapPoint))
                                    {
                                        closestEntity = lineData;
                                        closestPoint = snapPoint;
                                    }
                                    
                                }
                            }
                        }
                    }
                }
            }
            if (closestEntity != null)
            {
                snappedPoint = closestPoint;
                closestObjectID = closestEntity.ID;
                return true;
            }

            snappedPoint = new Coordinate();
            closestObjectID = -1;
            return false;
        }

        public bool HasTaxiwayGraph { get; set; }
    }
}
