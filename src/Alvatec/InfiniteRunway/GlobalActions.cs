/*
 * Provides the scenery editor's undoable edit actions, each an ActionBase subclass that sets its
 * Name in the constructor, applies a change in Execute and reverses it in Undo. Every action finds
 * its target objects by ID through SceneryEditor.CurrentAirport, reports an Analytics event on
 * each Execute and Undo, and then asks the data model, the object shape or the building manager to
 * refresh. The actions transform whole objects, move, add or remove vertices of path-based items,
 * and add or delete objects. The vertex actions keep deep-copied From snapshots taken at
 * construction and rebuild the To state from them on every Execute, so an Execute after an Undo
 * gives the same result. The vertex actions also shift the StartIndex and Length of facade
 * assignments so they follow the changed vertex indices.
 */
using Alvatec.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Holds parallel arrays in which entry i of every From and To array belongs to ObjectIDs[i].
    /// Each array must therefore be at least as long as ObjectIDs, or Execute and Undo index past
    /// its end.
    /// </summary>
    public class UpdateObjectTransform : ActionBase
    {
        /// <summary>
        /// From values are written back by Undo; To values are applied by Execute.
        /// </summary>
        public Coordinate[] FromLocation { get; set; }
        public Coordinate[] ToLocation { get; set; }
        public float[] FromOrientation { get; set; }
        public float[] ToOrientation { get; set; }
        public float[] FromScale { get; set; }
        public float[] ToScale { get; set; }
        public float[] ToAltitude { get; set; }
        public float[] FromAltitude { get; set; }

        /// <summary>
        /// Sets the iteration order for Execute and Undo, and gives the position that selects each
        /// object's values in the parallel arrays.
        /// </summary>
        public int[] ObjectIDs { get; internal set; }

        /// <summary>
        /// World-space vertex positions keyed by object ID, in the order of the item's Coordinates
        /// list; Undo uses them to restore path-based items.
        /// </summary>
        public Dictionary<int,Vector3D[]> FromPointPositions { get; internal set; }

        /// <summary>
        /// May be null. Execute checks for null, and a path item with no entry only has its
        /// location and altitude changed.
        /// </summary>
        public Dictionary<int,Vector3D[]> ToPointPositions { get; internal set; }


        public UpdateObjectTransform()
        {
            Name = "Transform";
        }

        /// <summary>
        /// Applies the To values to every listed object, pushes model transforms to the data model
        /// one by one, and invalidates the data model once after the whole batch.
        /// </summary>
        public override void Execute()
        {
            Analytics.TrackEvent("UpdateObjectTransform.Execute");
            for (int i = 0; i < ObjectIDs.Length; i++)
            {
                var objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(ObjectIDs[i]);

                objectInfo.latitude = ToLocation[i].Latitude;
                objectInfo.longitude = ToLocation[i].Longitude;
                objectInfo.Altitude = ToAltitude[i];

                // Scale and orientation only apply to model items; other kinds get their
                // position and altitude set, and path-based items also get their points placed.
                if (objectInfo is SceneryManagerModelItem)
                {
                    var modelInfo = (SceneryManagerModelItem)objectInfo;
                    modelInfo.Scale = ToScale[i];
                    modelInfo.Orientation = ToOrientation[i];
                    
                    // Called after Scale and Orientation are set, so the data model picks up the
                    // new values for this model.
                    SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(modelInfo.ID);
                }
                else if (objectInfo is PathBasedSceneryItem)
                {
                    Vector3D[] points;
                    if (this.ToPointPositions != null && this.ToPointPositions.TryGetValue(objectInfo.ID, out points))
                        PlacePoints(objectInfo as PathBasedSceneryItem, points);
                }
                
            }

            // Runs once after the loop, not once per object, so a multi-object move causes only
            // one refresh.
            SceneryEditor.CurrentAirport.sceneryDataModel.Invalidate();
            
        }

        /// <summary>
        /// Mirrors Execute with the From values, but skips any ID that no longer resolves to an
        /// object.
        /// </summary>
        public override void Undo()
        {
            Analytics.TrackEvent("UpdateObjectTransform.Undo");
            for (int i = 0; i < ObjectIDs.Length; i++)
            {
                var objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(ObjectIDs[i]);
                if (objectInfo != null)
                {
                    objectInfo.latitude = FromLocation[i].Latitude;
                    objectInfo.longitude = FromLocation[i].Longitude;
                    objectInfo.Altitude = FromAltitude[i];

                    if (objectInfo is SceneryManagerModelItem)
                    {
                        var modelInfo = (SceneryManagerModelItem)objectInfo;
                        modelInfo.Scale = FromScale[i];
                        modelInfo.Orientation = FromOrientation[i];

                        SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(modelInfo.ID);
                    }
                    else if (objectInfo is PathBasedSceneryItem)
                    {
                        Vector3D[] points;
                        if (this.FromPointPositions.TryGetValue(objectInfo.ID, out points))
                            PlacePoints(objectInfo as PathBasedSceneryItem, points);
                    }
                }
            }

            SceneryEditor.CurrentAirport.sceneryDataModel.Invalidate();
        }

        /// <summary>
        /// Converts each world-space position back to geodetic coordinates on the default ellipsoid
        /// and writes it into the matching vertex, then rebuilds the item's shape. The loop runs
        /// over the item's vertex count, so points must hold at least that many entries.
        /// </summary>
        static void PlacePoints(PathBasedSceneryItem pathBasedSceneryItem, Vector3D[] points)
        {
            for (int pointIndex = 0; pointIndex < pathBasedSceneryItem.Coordinates.Count; pointIndex++)
            {
                var position = points[pointIndex];
                double lat = 0, lon = 0, h = 0;
                // Latitude and longitude come back in radians and are converted to degrees below.
                Geodesy.WorldToLatLon(Ellipsoid.Default, ref position, out lat, out lon, out h);
                // The Coordinate is built with longitude first, then latitude and height; the same
                // order is used when AddPointAction builds a midpoint.
                pathBasedSceneryItem.Coordinates[pointIndex].Location = new Coordinate(MathHelperD.ToDegrees(lon), MathHelperD.ToDegrees(lat), h);
            }

            SceneryUtils.UpdateObjectShape(pathBasedSceneryItem);
        }
    }

    /// <summary>
    /// Moves the points at PointIndices of the first listed object to the To coordinates, and moves
    /// them back to From on Undo. Only ObjectIDs[0] is ever used.
    /// </summary>
    public class MovePointAction : ActionBase
    {

        public int[] ObjectIDs { get; internal set; }
        public int[] PointIndices { get; set; }
        public Coordinate[] From { get; set; }

        public Coordinate[] To { get; set; }
        public int ControlPointIndex { get; internal set; }
        public SelectionType Type { get; internal set; }

        public MovePointAction()
        {
            Name = "Move Point";
        }

        public override void Execute()
        {
            Analytics.TrackEvent("MovePointAction.Execute");

            SceneryManagerItemBase objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(ObjectIDs[0]);
            // Execute only moves points of procedural building items; for any other kind of object
            // it does nothing.
            if (objectInfo != null && objectInfo is SceneryManagerProceduralBuildingItem)
            {
                SceneryEditor.MovePoint(ObjectIDs[0], PointIndices, To);
            }

        }
        public override void Undo()
        {
            Analytics.TrackEvent("MovePointAction.Undo");
            // Undo has no type check and calls MovePoint for the object whatever its kind.
            SceneryEditor.MovePoint(ObjectIDs[0], PointIndices, From);
        }
    }



    /// <summary>
    /// The runtime type of Item chooses what is added: a ModelInfo adds one model, a ModelBundle
    /// adds several objects, and a string names a special asset. Everything is placed at
    /// SceneryEditor.CursorLocation. The IDs returned are stored so Undo can delete them, so Undo
    /// must follow an Execute.
    /// </summary>
    public class AddObjectAction : ActionBase
    {

       
        public AirportEditorControl airportEditorControl;
        public Coordinate Location { get; set; }
        public object Item { get; set; }


        private int[] objectIDs;

        public AddObjectAction()
        {
            Name = "Add Object";
        }

        public override void Execute()
        {
            Analytics.TrackEvent("AddObjectAction.Execute");
            if (Item is ModelInfo)
            {
                ModelInfo modelInfo = Item as ModelInfo;
                double lat = SceneryEditor.CursorLocation.Latitude;
                double lon = SceneryEditor.CursorLocation.Longitude;
                double h = SceneryEditor.CursorLocation.Altitude;
                double orientation = 0;
                // A single model is placed with orientation 0 and an entry name of "new " plus the
                // model's name.
                string entryName = "new " + modelInfo.Name;
                int objectId = airportEditorControl.AddObject(modelInfo.ModelRefName, lat, lon, h, orientation, entryName);

                this.objectIDs = new int[] { objectId };
            }
            else if (Item is ModelBundle)
            {
                ModelBundle modelBundle = Item as ModelBundle;
                double lat = SceneryEditor.CursorLocation.Latitude;
                double lon = SceneryEditor.CursorLocation.Longitude;
                double h = SceneryEditor.CursorLocation.Altitude;
                int tabIndex = 0;
                // A bundle yields one ID per added object, and all of them are stored so Undo
                // removes the whole bundle.
                this.objectIDs = airportEditorControl.AddBundle(modelBundle, lat, lon, h, tabIndex);
            }
            else
            {
                // Any Item that is not a ModelInfo, a ModelBundle or a string makes this cast
                // throw. A name that matches none of the branches adds nothing and leaves
                // objectIDs as it was.
                var assetName = (string)Item;

                if (assetName == "Start Location")
                {
                    double lat = SceneryEditor.CursorLocation.Latitude;
                    double lon = SceneryEditor.CursorLocation.Longitude;
                    var h = SceneryEditor.CursorLocation;

                    // A start location is created with fixed ramp type, size and start settings,
                    // and with the cursor's latitude and longitude only.
                    var id = SceneryEditor.CurrentAirport.sceneryDataModel.AddStartLocation(lat, lon, "Start Location", string.Empty, RampOperationType.PilotReportBlastPushback, 0, RampSize.HeavyAirliner, RampStartType.OtherActive, 0, null);
                    this.objectIDs = new int[] { id };
                }
                else if (assetName == "View Point")
                {
                    double lat = SceneryEditor.CursorLocation.Latitude;
                    double lon = SceneryEditor.CursorLocation.Longitude;
                    double h = SceneryEditor.CursorLocation.Altitude;
                   
                    // A view point is stored at the cursor altitude plus 25, converted to float.
                    var id = SceneryEditor.CurrentAirport.sceneryDataModel.AddViewPoint(lat,lon,"View Point",(float) h +25.0f);
                    this.objectIDs = new int[] { id };
                }
                else if (assetName == "Landing Guidance System")
                {
                    double lat = SceneryEditor.CursorLocation.Latitude;
                    double lon = SceneryEditor.CursorLocation.Longitude;
                    var h = SceneryEditor.CursorLocation;
                    var id = SceneryEditor.CurrentAirport.sceneryDataModel.AddLandingGuidanceLight(lat, lon, LightingObjectType.AirFieldIdentificationLight, 3 , 0,"31R");
                    this.objectIDs = new int[] { id };
                }
                else if (assetName == "Beacon")
                {
                    double lat = SceneryEditor.CursorLocation.Latitude;
                    double lon = SceneryEditor.CursorLocation.Longitude;
                    var h = SceneryEditor.CursorLocation;
                    var id = SceneryEditor.CurrentAirport.sceneryDataModel.AddBeacon(lat, lon, BeconType.AirportBeacon, "Beacon");
                    this.objectIDs = new int[] { id };
                }

                // Runs for every string asset, including a name that matched no branch, but not
                // for models or bundles.
                Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
            }
        }

        public override void Undo()
        {
            Analytics.TrackEvent("AddObjectAction.Undo");
            // Deletes exactly the IDs that the last Execute recorded.
            AirportEditorControl.DeleteObjects(this.objectIDs);
        }
    }

    /// <summary>
    /// Deletes the objects whose IDs are in IDs.
    /// </summary>
    public class DeleteObjectAction : ActionBase
    {
       
        public Coordinate Location { get; set; }
        public object Item { get; set; }

        public AirportEditorControl airportEditorControl;
        public int[] IDs { get; internal set; }

        private object[] objects;

        public DeleteObjectAction()
        {
            Name = "Delete Object";
        }

        public override void Execute()
        {
            Analytics.TrackEvent("DeleteObjectAction.Execute");
            // Looks up each object's info and keeps it in objects before DeleteObjects runs, one
            // slot per ID in the same order.
            this.objects = new object[IDs.Length];

            for (int i = 0; i < IDs.Length; i++)
            {
                var item = AirportEditorControl.SceneryDataModel.GetObjectInfo(IDs[i]);
              
                this.objects[i] = item;
            }
            AirportEditorControl.DeleteObjects(IDs);
        }

        public override void Undo()
        {
            Analytics.TrackEvent("DeleteObjectAction.Undo");
        }
    }

    /// <summary>
    /// Removes the vertices at PointIndices from the first listed path-based object. A building
    /// also has its facade assignments re-indexed, and Undo restores the snapshots taken in the
    /// constructor.
    /// </summary>
    public class DeletePointAction : ActionBase
    {

        public int[] ObjectIDs { get; internal set; }
        public int[] PointIndices { get; set; }

        public FacadeAssignmentItem[] ToFacadeAssignments { get; set; }

        public FacadeAssignmentItem[] FromFacadeAssignments { get; set; }
        public int ControlPointIndex { get; internal set; }
        public SelectionType Type { get; internal set; }
        public List<PathNode<Coordinate>> FromCoordinates { get; set; }
        public List<PathNode<Coordinate>> ToCoordinates { get; set; }


        /// <summary>
        /// Takes deep copies of the given coordinates and assignments, so later edits to the live
        /// item cannot change what Undo restores. With no assignments, FromFacadeAssignments stays
        /// null and facade handling is skipped.
        /// </summary>
        public DeletePointAction(int[] objectIds,int[] pointIndices,List<PathNode<Coordinate>> coordinates,FacadeAssignmentItem[] facadeAssignments)
        {
            Name = "Delete Point";
            this.ObjectIDs = objectIds;
            this.PointIndices = pointIndices;

            this.FromCoordinates = new List<PathNode<Coordinate>>();
            this.ToCoordinates = new List<PathNode<Coordinate>>();
            CopyCoordinates(coordinates, FromCoordinates);

            if (facadeAssignments != null)
            {
                FromFacadeAssignments = new FacadeAssignmentItem[facadeAssignments.Length];
                CopyAssignments(facadeAssignments, FromFacadeAssignments);
            }
        }

        /// <summary>
        /// Writes new assignment objects into the existing destination array by index. The
        /// destination must be at least as long as the source, and any entries past the source
        /// length are left as they were.
        /// </summary>
        private void CopyAssignments(FacadeAssignmentItem[] fromFcadeAssignments, FacadeAssignmentItem[] toFacadeAssignments)
        {
            for (int i = 0; i < fromFcadeAssignments.Length; i++)
            {
                var fromAssignment = fromFcadeAssignments[i];
                

                toFacadeAssignments[i] = new FacadeAssignmentItem()
                {
                    FacadeIndex = fromAssignment.FacadeIndex,
                    Length = fromAssignment.Length,
                    StartIndex = fromAssignment.StartIndex
                };
            }
        }

        /// <summary>
        /// Clears the destination and then adds a new node for each source node, copying its four
        /// fields. Passing the same list as source and destination therefore leaves it empty.
        /// </summary>
        private void CopyCoordinates(List<PathNode<Coordinate>> fromCoordinates,List<PathNode<Coordinate>> toCoordinates)
        {
            toCoordinates.Clear();
            for (int i = 0; i < fromCoordinates.Count; i++)
            {
                var fromNode = fromCoordinates[i];

                var toNode = new PathNode<Coordinate>();
                toNode.ControlPoint = fromNode.ControlPoint;
                toNode.Location = fromNode.Location;
                toNode.NodeType = fromNode.NodeType;
                toNode.PaintLineType = fromNode.PaintLineType;
                toCoordinates.Add(toNode);
            }
        }


        /// <summary>
        /// Processes the indices in ascending order against a working list, shortening the list and
        /// lowering the later indices after each removal. Example: deleting [4, 1] sorts to [1, 4];
        /// removing 1 turns 4 into 3, which is still the original fourth point.
        /// </summary>
        public override void Execute()
        {
            Analytics.TrackEvent("DeletePointAction.Execute");
            SceneryManagerItemBase objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(ObjectIDs[0]);
            if (objectInfo != null && objectInfo is SceneryManagerProceduralBuildingItem)
            {
                var pathBasedItem = (SceneryManagerProceduralBuildingItem)objectInfo;

                List<PathNode<Coordinate>> preVerticiesList = new List<PathNode<Coordinate>>();


                this.PointIndices = PointIndices.OrderBy(x => x).ToArray();
                // In this branch only the working copy is lowered, so this.PointIndices keeps the
                // sorted original indices.
                var pointIndices = this.PointIndices.ToArray();

               
                CopyCoordinates(FromCoordinates, preVerticiesList);
                // Starts from the shared From array; the first rebuild below replaces it with a
                // new array, so From is not modified.
                this.ToFacadeAssignments = FromFacadeAssignments;

                for (int i = 0; i < pointIndices.Length; i++)
                {
                    var pointId = pointIndices[i];

                    var newFacedeAssignmentItems = new List<FacadeAssignmentItem>();
                    // Each pass rebuilds the assignments from ToFacadeAssignments, the result of
                    // the passes before, so every removed point is reflected in ToFacadeAssignments.
                    if (FromFacadeAssignments != null)
                    {
                        foreach (var assingnment in ToFacadeAssignments)
                        {
                            var newAssingment = new FacadeAssignmentItem()
                            {
                                FacadeIndex = assingnment.FacadeIndex,
                                Length = assingnment.Length,
                                StartIndex = assingnment.StartIndex
                            };

                            // Example, deleting point 3: start 5 becomes 4; start 3 is dropped;
                            // start 1 with length 3 (covering up to 4) becomes length 2; start 0
                            // with length 1 is kept unchanged.
                            if (newAssingment.StartIndex > pointId)
                            {
                                newAssingment.StartIndex -= 1;
                                newFacedeAssignmentItems.Add(newAssingment);
                            }
                            else if (newAssingment.StartIndex == pointId)
                            {
                                
                            }
                            else
                            {
                                // The removed point lies after this assignment's start and within
                                // StartIndex plus Length, so the span loses one vertex.
                                if (pointId > newAssingment.StartIndex && pointId <= newAssingment.StartIndex + newAssingment.Length)
                                {
                                    newAssingment.Length--;
                                    newFacedeAssignmentItems.Add(newAssingment);
                                }
                                else
                                {
                                    newFacedeAssignmentItems.Add(newAssingment);
                                }
                            }


                        }

                        this.ToFacadeAssignments = newFacedeAssignmentItems.ToArray();

                        // Copies the rebuilt assignments into the building's own array by index
                        // after each removal.
                        CopyAssignments(this.ToFacadeAssignments, pathBasedItem.FacadeAssignmemts);
                    }

                    

                    // Copies the working list, removes one vertex and copies the result back, so
                    // the next pass indexes into the already shortened list; ToCoordinates holds
                    // the final list once the loop ends.
                    CopyCoordinates(preVerticiesList, ToCoordinates);
                    this.ToCoordinates.RemoveAt(pointId);
                    CopyCoordinates(ToCoordinates, preVerticiesList);


                    // Every later index moves down by one because one vertex before it is now
                    // gone.
                    for (int j = i + 1; j < pointIndices.Length; j++)
                    {
                        pointIndices[j] -= 1;
                    }
                   
                }

                pathBasedItem.Coordinates.Clear();
                CopyCoordinates(ToCoordinates, pathBasedItem.Coordinates);
                SceneryUtils.UpdateObjectShape(pathBasedItem);
                Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();

                // The selection's point indices are cleared because they refer to the old
                // numbering.
                AirportEditorControl.CurrentSelectionInfo.PointIndices = new int[0];
            }
            else if (objectInfo != null && objectInfo is PathBasedSceneryItem)
            {
                PathBasedSceneryItem pathBasedItem = (PathBasedSceneryItem)objectInfo;

                List<PathNode<Coordinate>> preVerticiesList = new List<PathNode<Coordinate>>();


                // In this branch PointIndices itself is sorted and then lowered in place below, so
                // the stored indices change.
                this.PointIndices = PointIndices.OrderBy(x => x).ToArray();

                CopyCoordinates(FromCoordinates, preVerticiesList);

                for (int i = 0; i < PointIndices.Length; i++)
                {
                    var pointId = PointIndices[i];

                    // An index outside the current list is skipped and does not lower the indices
                    // after it.
                    if (pointId < preVerticiesList.Count && pointId >= 0)
                    {
                        CopyCoordinates(preVerticiesList, ToCoordinates);


                        // When the removed vertex is marked Last and has a predecessor, the
                        // predecessor takes over the Last mark so the sequence still ends with a
                        // Last node.
                        if (this.ToCoordinates[pointId].NodeType == NodeType.Last && pointId > 0)
                        {
                            var previousNode = this.ToCoordinates[pointId - 1];
                            previousNode.NodeType = NodeType.Last;
                            this.ToCoordinates[pointId - 1] = previousNode;
                        }
                        this.ToCoordinates.RemoveAt(pointId);
                        CopyCoordinates(ToCoordinates, preVerticiesList);


                        for (int j = i + 1; j < PointIndices.Length; j++)
                        {
                            PointIndices[j] -= 1;
                        }
                    }
                }

                // Unlike the building branch, this branch does not invalidate buildings.
                pathBasedItem.Coordinates.Clear();
                CopyCoordinates(ToCoordinates, pathBasedItem.Coordinates);
                SceneryUtils.UpdateObjectShape(pathBasedItem);
              
                AirportEditorControl.CurrentSelectionInfo.PointIndices = new int[0];
            }

        }

        /// <summary>
        /// Restores the constructor's coordinate snapshot. Facade assignments are restored only for
        /// a building when both its own array and the snapshot exist, and they are copied into its
        /// existing array by index.
        /// </summary>
        public override void Undo()
        {
            Analytics.TrackEvent("DeletePointAction.Undo");
            SceneryManagerItemBase objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(ObjectIDs[0]);
            if (objectInfo != null && objectInfo is PathBasedSceneryItem)
            {
                PathBasedSceneryItem pathBasedItem = (PathBasedSceneryItem)objectInfo;

                pathBasedItem.Coordinates.Clear();

                var buildingObject = objectInfo as SceneryManagerProceduralBuildingItem;

                CopyCoordinates(FromCoordinates, pathBasedItem.Coordinates);
                if (buildingObject != null)
                {
                    if (buildingObject.FacadeAssignmemts != null)
                    {
                        if (this.FromFacadeAssignments != null)
                        {
                            CopyAssignments(this.FromFacadeAssignments, buildingObject.FacadeAssignmemts);
                        }
                    }
                }


                SceneryUtils.UpdateObjectShape(pathBasedItem);
                Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
            }
        }
    }

    /// <summary>
    /// Inserts one vertex into a path-based object, either appended at the end or placed after
    /// InsertIndex, with building facade assignments shifted to match. Undo restores the
    /// coordinates and assignments captured in the constructor.
    /// </summary>
    public class AddPointAction : ActionBase
    {
        public bool NewInnerShape { get; set; }
        /// <summary>
        /// Read-only and set only in the constructor; the new vertex goes after this index, or is
        /// appended when it equals the current vertex count.
        /// </summary>
        private int InsertIndex { get; }
        public int ObjectID { get; internal set; }
        public Coordinate Location { get; private set; }
        public FacadeAssignmentItem[] ToFacadeAssignments { get; set; }

        public FacadeAssignmentItem[] FromFacadeAssignments { get; set; }
        public int PointIndex { get; internal set; }
        public SelectionType Type { get; internal set; }
        public List<PathNode<Coordinate>> FromCoordinates { get; set; }
        public List<PathNode<Coordinate>> ToCoordinates { get; set; }

        public AddPointAction(int objectId, Coordinate location, int insertIndex, FacadeAssignmentItem[] facadeAssignments)
        {
            Name = "Add Point";

            this.ObjectID = objectId;
            this.Location = location;
            InsertIndex = insertIndex;
            this.FromCoordinates = new List<PathNode<Coordinate>>();
            this.ToCoordinates = new List<PathNode<Coordinate>>();

            // Snapshots the live coordinates now; if the object is not path-based, FromCoordinates
            // stays empty.
            SceneryManagerItemBase objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(this.ObjectID);
            if (objectInfo != null && objectInfo is PathBasedSceneryItem)
            {
                CopyCoordinates(((PathBasedSceneryItem)objectInfo).Coordinates, FromCoordinates);

                if (facadeAssignments != null)
                {
                    FromFacadeAssignments = new FacadeAssignmentItem[facadeAssignments.Length];
                    CopyAssignments(facadeAssignments, FromFacadeAssignments);
                }
            }
        }

        private void CopyAssignments(FacadeAssignmentItem[] fromFcadeAssignments, FacadeAssignmentItem[] toFacadeAssignments)
        {
            for (int i = 0; i < fromFcadeAssignments.Length; i++)
            {
                var fromAssignment = fromFcadeAssignments[i];


                toFacadeAssignments[i] = new FacadeAssignmentItem()
                {
                    FacadeIndex = fromAssignment.FacadeIndex,
                    Length = fromAssignment.Length,
                    StartIndex = fromAssignment.StartIndex
                };
            }
        }


        private void CopyCoordinates(List<PathNode<Coordinate>> fromCoordinates, List<PathNode<Coordinate>> toCoordinates)
        {
            toCoordinates.Clear();
            for (int i = 0; i < fromCoordinates.Count; i++)
            {
                var fromNode = fromCoordinates[i];

                var toNode = new PathNode<Coordinate>();
                toNode.ControlPoint = fromNode.ControlPoint;
                toNode.Location = fromNode.Location;
                toNode.NodeType = fromNode.NodeType;
                toNode.PaintLineType = fromNode.PaintLineType;
                toCoordinates.Add(toNode);
            }
        }

        public override void Execute()
        {
            Analytics.TrackEvent("AddPointAction.Execute");
            PathBasedSceneryItem objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(this.ObjectID) as PathBasedSceneryItem;
            if (objectInfo != null)
            {
                // Rebuilt from the snapshot on every Execute, so an Execute after an Undo starts
                // from the same state.
                this.ToCoordinates.Clear();
                CopyCoordinates(this.FromCoordinates, this.ToCoordinates);
                var pointIndex = InsertIndex;
                if (InsertIndex == -1)
                {
                   
                }
                else
                {
                    // Each new vertex is End unless a case below changes it.
                    NodeType nodeType = NodeType.End;
                    // Compares against the live vertex count: an equal index means the vertex is
                    // appended.
                    if (InsertIndex == objectInfo.Coordinates.Count)
                    {
                        // With NewInnerShape and at least three points, the current final node is
                        // marked Last before the new End node is appended. Example: with 4 points,
                        // point 3 becomes Last and the new point 4 is End. Otherwise the final
                        // node is set to End.
                        if (NewInnerShape && ToCoordinates.Count >= 3)
                        {
                            ToCoordinates[ToCoordinates.Count - 1].NodeType = NodeType.Last;
                        }
                        else if (ToCoordinates.Count != 0)
                        {
                            ToCoordinates[ToCoordinates.Count - 1].NodeType = NodeType.End;
                        }
                        ToCoordinates.Add(new PathNode<Coordinate>() { Location = Location, NodeType = nodeType });
                    }
                    else
                    {
                        // Inserts between InsertIndex and the next vertex, wrapping to vertex 0
                        // after the last one. Example: with 5 points and InsertIndex 3, the new
                        // vertex sits between points 3 and 4.
                        int firstIndex = InsertIndex;
                        int secondIndex = InsertIndex + 1;
                        if (secondIndex >= objectInfo.Coordinates.Count)
                        {
                            secondIndex = 0;
                        }

                        var first = objectInfo.Coordinates[firstIndex];
                        var second = objectInfo.Coordinates[secondIndex];


                        var newVertex = new PathNode<Coordinate>() { NodeType = nodeType };

                        // first is the live node, so it is changed in objectInfo.Coordinates too
                        // until that list is replaced below. The new vertex takes over the Last
                        // mark and first becomes End.
                        if (first.NodeType == NodeType.Last)
                        {
                            first.NodeType = NodeType.End;
                            this.ToCoordinates[firstIndex] = first;
                            newVertex.NodeType = NodeType.Last;
                        }

                        // A location of exactly (0, 0) asks for the midpoint: the vertex is placed
                        // half the geodesic distance from first along the initial bearing toward
                        // second. Example: two points 100 apart give a vertex 50 from first.
                        if (Location.Latitude == 0 && Location.Longitude == 0)
                        {
                            // Calculate Between
                            var distance = Geodesy.Distance(Ellipsoid.Default, first.Location.LatitudeRad, first.Location.LongitudeRad, second.Location.LatitudeRad, second.Location.LongitudeRad) / 2.0f;
                            // The bearing result is passed through ToRadians, so Geodesy.Bearing
                            // returns degrees here.
                            var bearing = MathHelperD.ToRadians(Geodesy.Bearing(first.Location.LatitudeRad, first.Location.LongitudeRad, second.Location.LatitudeRad, second.Location.LongitudeRad));

                            double newLat;
                            double newLon;

                            Geodesy.Destination(first.Location.LatitudeRad, first.Location.LongitudeRad, distance, bearing, out newLat, out newLon);
                            newVertex.Location = new Coordinate(MathHelperD.ToDegrees(newLon), MathHelperD.ToDegrees(newLat));
                        }
                        else
                        {
                            newVertex.Location = Location;
                        }

                        // Edits the live assignment objects in place, and only Undo's copy of
                        // FromFacadeAssignments reverses it. The new vertex index is InsertIndex
                        // plus 1.
                        var proceduralBuildingITem = objectInfo as SceneryManagerProceduralBuildingItem;
                        if (proceduralBuildingITem != null)
                        {
                            if (proceduralBuildingITem.FacadeAssignmemts != null)
                            {
                                foreach (var facadeAssigment in proceduralBuildingITem.FacadeAssignmemts)
                                {
                                    // Example, InsertIndex 2 (new index 3): start 3 becomes 4;
                                    // start 1 with length 2 (reaching 3) becomes length 3; start 0
                                    // with length 1 is unchanged.
                                    if (facadeAssigment.StartIndex >= (InsertIndex + 1))
                                    {
                                        facadeAssigment.StartIndex += 1;
                                    }
                                    else if (facadeAssigment.StartIndex < (InsertIndex + 1) && ((facadeAssigment.StartIndex + facadeAssigment.Length) >= (InsertIndex + 1)))
                                    {
                                        facadeAssigment.Length += 1;
                                    }
                                }
                            }
                        }

                        // The inserted vertex becomes the selected point below.
                        ToCoordinates.Insert(InsertIndex + 1, newVertex);
                        pointIndex = InsertIndex + 1;
                    }

                    objectInfo.Coordinates.Clear();
                    CopyCoordinates(this.ToCoordinates, objectInfo.Coordinates);
                    // The object center is rebuilt from the new coordinates before the shape is
                    // updated.
                    SceneryEditor.RebuildObjectCenter(objectInfo);
                    SceneryUtils.UpdateObjectShape(objectInfo);
                    Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();

                    AirportEditorControl.CurrentSelectionInfo.PointIndices = new int[] { pointIndex };
                }
            }
        }

        /// <summary>
        /// Restores the coordinate snapshot and, for a building that has both arrays, copies the
        /// original assignments back into its existing array by index.
        /// </summary>
        public override void Undo()
        {
            Analytics.TrackEvent("AddPointAction.Undo");
            PathBasedSceneryItem objectInfo = SceneryEditor.CurrentAirport.GetObjectInfo(this.ObjectID) as PathBasedSceneryItem;
            if (objectInfo != null)
            {
                objectInfo.Coordinates.Clear();
                CopyCoordinates(this.FromCoordinates, objectInfo.Coordinates);
                var pathBasedItem = objectInfo as SceneryManagerProceduralBuildingItem;
                if (pathBasedItem != null)
                {
                    if (pathBasedItem.FacadeAssignmemts != null)
                    {
                        if (this.FromFacadeAssignments != null)
                        {
                            CopyAssignments(this.FromFacadeAssignments, pathBasedItem.FacadeAssignmemts);
                        }
                    }
                }
                SceneryUtils.UpdateObjectShape(objectInfo);
                Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
            }
        }
    }
}
