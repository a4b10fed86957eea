/*
 * Handles touch input for the airport editor. A press tests whether the finger hits the current
 * gizmo's centre, its rotation handle or a path point. On a hit it captures the finger, records an
 * UpdateObjectTransform with the starting state, and sets the gizmo to rotate or translate. Moves
 * add up the distance travelled, reshape a pending selection rectangle, and while movingSelected
 * is set they drag or rotate objects or path points relative to the states saved by
 * InitializeGizmoItemStates. A release either executes and pushes the pending undo action after a
 * real drag or treats the touch as a tap that selects by editor mode. The three handlers share
 * _fingerDown, totalMoved, previousPosition, movingSelected, offsetLats/offsetLons and
 * currentAction, which FingerPressed resets.
 */
using Alvatec.Framework;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Input;
using Alvatec.InfiniteRunway.UI;


namespace Alvatec.InfiniteRunway
{
    public partial class AirportEditorControl : Grid
    {
        /// <summary>
        /// Runs on every finger move. It works from the values saved by the last press and the last
        /// move, and its edits always start from the gizmo's saved initial states, not from the
        /// previous move's result.
        /// </summary>
        private void Instance_FingerMoved(object sender, TouchActionEventArgs e)
        {
            // A hack because new UI Managerment system do not capture event while sliding
            var capturedBy = UIManager.GetControlCapturedByFingerID(e.ID);
            // A finger captured by any control whose runtime type is not exactly
            // JoystickPanningArea ends the handler here, so nothing moves and previousPosition is
            // not updated; an uncaptured finger goes on.
            if (capturedBy != null)
            {
                if(capturedBy.GetType() != typeof(JoystickPanningArea) )
                    return;
            }

            // clearSelected becomes true only on the move where totalMoved first rises above zero.
            // That is the start of a drag, and grab offsets, tempOrientation and item start states
            // are captured only then.
            bool clearSelected = false;
            int previousTotalMoved = this.totalMoved;
            if (_fingerDown)
            {
                var delta = previousPosition - e.Position;
                // The distance is cut to an int before it is added, so a move of (3,4) adds 5 but
                // a 0.8 pixel jitter adds 0 and does not count as a drag.
                this.totalMoved += ((int)delta.Length());
            }


             if (selectionRectanglePending )
            {

                SelectionRectangle.X = (int)e.Position.X;
                SelectionRectangle.Y = (int)e.Position.Y;

                // The corners are sorted so that width and height are never negative, whatever the
                // drag direction. For example, a start at (100,50) and a finger at (40,80) give
                // the rectangle (40,50,60,30).
                float minX = (float)Math.Min(SelectionStart.X, e.Position.X);
                float maxX = (float)Math.Max(SelectionStart.X, e.Position.X);
                float minY = (float)Math.Min(SelectionStart.Y, e.Position.Y);
                float maxY = (float)Math.Max(SelectionStart.Y, e.Position.Y);


                SelectionRectangle = new Rectangle((int)minX, (int)minY, (int)(maxX - minX), (int)(maxY - minY));
                 
            }



            // Dragging needs movingSelected, which FingerPressed sets only after a gizmo or point
            // hit, and a non-zero travelled distance.
            if (_fingerDown && movingSelected && totalMoved > 0)
            {
                e.Handled = true;
                
                if (previousTotalMoved == 0)
                {
                    if (totalMoved > 0)
                    {
                        clearSelected = true;
                    }
                }


                // The gizmo can be null. In that case the object branch below is skipped and only
                // the single-object point editing branch can run.
                GizmoInfo gizmoInfo = SceneryEditor.CurrentGizmo;


                // Move center  
                if (gizmoInfo != null && CurrentSelectionInfo.Type == SelectionType.Object)
                {
                    double x, y;
                    // x receives the latitude and y the longitude of the finger's ground point in
                    // radians, projected at the gizmo's altitude; both are converted with
                    // ToDegrees below.
                    SceneryEditor.GetProjectedPosition(e.Position.X, e.Position.Y, out x, out y, gizmoInfo.Altitude);

                    if (cursorAction == CursorAction.Manipulate)
                    {
                        // Rotate or Translate was chosen in FingerPressed, depending on which
                        // handle the finger was closest to.
                        if (gizmoInfo.CurrentAction == GizmoInfo.TransformAction.Rotate)
                        {
                            double bearing = Geodesy.Bearing(MathHelperD.ToRadians(gizmoInfo.Latitude), MathHelperD.ToRadians(gizmoInfo.Longitude), x, y);
                          
                            if (clearSelected)
                                tempOrientation = gizmoInfo.Orientation;
                           
                            // The gizmo's orientation is set to the bearing from its centre to the
                            // finger first, so rot below becomes -(current - start). For example,
                            // a start of 30 and a finger bearing of 75 give rot = -45.
                            gizmoInfo.Orientation = Geodesy.Bearing(MathHelperD.ToRadians(gizmoInfo.Latitude), MathHelperD.ToRadians(gizmoInfo.Longitude), x, y);


                            if (gizmoInfo.IDs.Length == 1)
                            {
                                SceneryManagerItemBase item = SceneryDataModel.GetObjectInfo(gizmoInfo.IDs[0]);
                                if (item != null)
                                {
                                    if (item is PathBasedSceneryItem)
                                    {
                                        PathBasedSceneryItem pathItem = (PathBasedSceneryItem)item;
                                        var rot = -(gizmoInfo.Orientation - gizmoInfo.StartOrientation);

                                        for(int i = 0; i < pathItem.Coordinates.Count;i++)
                                        {
                                            // Path points move only if InitializeGizmoItemStates
                                            // stored their start positions; with no stored
                                            // positions the coordinates stay as they are.
                                            if (gizmoInfo.InitialPointsPositions != null)
                                            {
                                                var latRadians = MathHelperD.ToRadians(gizmoInfo.Latitude);
                                                var longRadians = MathHelperD.ToRadians(gizmoInfo.Longitude);

                                                MatrixD mowd;
                                                // mowd is the tangent frame at the gizmo centre,
                                                // turned by the start orientation. Each point's
                                                // stored world position is expressed in this frame
                                                // and turned about Up by rot, then mapped back to
                                                // the world.
                                                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, latRadians, longRadians, gizmoInfo.Altitude, MathHelperD.ToRadians(gizmoInfo.StartOrientation), 0, 0, out mowd);

                                                MatrixD worldTransform;
                                                var latitudeRad = MathHelperD.ToRadians(gizmoInfo.Latitude);
                                                var longitudeRad = MathHelperD.ToRadians(gizmoInfo.Longitude);
                                                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, latitudeRad, longitudeRad, gizmoInfo.Altitude, MathHelperD.ToRadians(gizmoInfo.Orientation), 0, 0, out worldTransform);

                                                // The stored array for this item is indexed by
                                                // coordinate position, so it must have at least as
                                                // many entries as pathItem.Coordinates.
                                                Vector3D viv = MatrixUtils.TransformVectorToLocalObject(gizmoInfo.InitialPointsPositions[pathItem.ID][i], mowd);

                                                viv.Y = 0; // For taxilines

                                                // The rotation is applied to the flattened local
                                                // offset, so points turn only in the horizontal
                                                // plane around the gizmo centre.
                                                MatrixD rotationMatrix = MatrixD.CreateFromAxisAngle(Vector3D.Up, MathHelperD.ToRadians(rot));
                                                Vector3D v = Vector3D.Transform(Vector3D.TransformNormal(viv,rotationMatrix), mowd);

                                                double lat, lon, alt;
                                                // The altitude from the conversion is not used.
                                                // Coordinate takes longitude first, then latitude,
                                                // in degrees.
                                                Geodesy.WorldToLatLon(Ellipsoid.Default, ref v, out lat, out lon, out alt);

                                                pathItem.Coordinates[i].Location = new Coordinate(MathHelperD.ToDegrees(lon), MathHelperD.ToDegrees(lat));
                                            }
                                        }
                                        
                                        // A procedural building's roof turns by the same angle,
                                        // measured from the first saved roof orientation. For
                                        // example, a roof at 10 and a rot of -45 give 55.
                                        if(pathItem is SceneryManagerProceduralBuildingItem)
                                            (pathItem as SceneryManagerProceduralBuildingItem).RoofOrientation = gizmoInfo.InitialRoofOrientations[0] - (float)rot;
                                        // The shape is rebuilt from the new coordinates before the
                                        // whole data model is invalidated, so the rendered item
                                        // matches the moved points.
                                        SceneryUtils.UpdateObjectShape(pathItem);
                                        SceneryDataModel.Invalidate(true);

                                        // The gizmo orientation is written again as a float, so it
                                        // ends this move equal to the finger bearing.
                                        gizmoInfo.Orientation = (float)bearing;
                                    }
                                    else if (item.ObjectType == SceneryObjectType.Model)
                                    {
                                        ((item as SceneryManagerModelItem)).Orientation = (float)bearing;
                                        // A model takes the bearing as its absolute orientation,
                                        // and UpdateTransform refreshes its stored transform. Item
                                        // types not listed in these branches are not rotated.
                                        gizmoInfo.Orientation = (float)bearing;
                                        SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(item.ID);
                                    }
                                    else if (item.ObjectType == SceneryObjectType.StartLocation)
                                    {
                                        ((item as SceneryManagerStartLocation)).Orientation = (float)bearing;
                                        // Start locations only store the new orientation; unlike
                                        // models, no transform update is requested.
                                        gizmoInfo.Orientation = (float)bearing;
                                    }
                                    else if (item.ObjectType == SceneryObjectType.LandingGuidanceLight)
                                    {
                                        ((item as SceneryManagerLandingGuidanceLight)).Orientation = (float)bearing;
                                        // Landing guidance lights are handled like start
                                        // locations: only the orientation changes.
                                        gizmoInfo.Orientation = (float)bearing;
                                    }
                                }

                            }
                            else
                            {
                                // Rotate group
                                for (int i = 0; i < gizmoInfo.IDs.Length; i++)
                                {
                                    int id = gizmoInfo.IDs[i];
                                    // Only model items take part in a group rotation; any other
                                    // selected type gives null here and is skipped.
                                    SceneryManagerModelItem item = SceneryDataModel.GetObjectInfo(id) as SceneryManagerModelItem;
                                    if (item != null)
                                    {
                                        // InitialPositions and InitialOrientations are parallel to
                                        // gizmoInfo.IDs, so index i matches the item being
                                        // processed.
                                        if(gizmoInfo.InitialPositions != null)
                                        {
                                            

                                            var latRadians = MathHelperD.ToRadians(gizmoInfo.Latitude);
                                            var longRadians = MathHelperD.ToRadians(gizmoInfo.Longitude);

                                            MatrixD mowd;
                                            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, latRadians, longRadians, gizmoInfo.Altitude, MathHelperD.ToRadians(gizmoInfo.StartOrientation), 0, 0, out mowd);

                                            MatrixD worldTransform;
                                            var latitudeRad = MathHelperD.ToRadians(gizmoInfo.Latitude);
                                            var longitudeRad = MathHelperD.ToRadians(gizmoInfo.Longitude);
                                            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, latitudeRad, longitudeRad, gizmoInfo.Altitude, MathHelperD.ToRadians(gizmoInfo.Orientation), 0, 0, out worldTransform);


                                            Vector3D itemLocalPosition = gizmoInfo.InitialPositions[i];
                                            var rot = -(gizmoInfo.Orientation - gizmoInfo.StartOrientation);
                                            // Each model's start position is rotated around the
                                            // gizmo centre in the gizmo's start frame, in the same
                                            // way as the single path item above.
                                            Vector3D viv = MatrixUtils.TransformVectorToLocalObject(itemLocalPosition, mowd);
                                            viv.Y = 0;

                                            MatrixD rotationMatrix = MatrixD.CreateFromAxisAngle(Vector3D.Up, MathHelperD.ToRadians(rot));
                                            Vector3D v = Vector3D.Transform(Vector3D.TransformNormal(viv, rotationMatrix), mowd);

                                            double lat, lon, alt;
                                            Geodesy.WorldToLatLon(Ellipsoid.Default, ref v, out lat, out lon, out alt);

                                            // Each model turns by the same amount as the group.
                                            // For example, a start orientation of 10 with rot =
                                            // -45 gives 55.
                                            item.Orientation = (float)(gizmoInfo.InitialOrientations[i] - rot);
                                            item.latitude = MathHelperD.ToDegrees(lat);
                                            item.longitude = MathHelperD.ToDegrees(lon);
                                            SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(item.ID);
                                        }   
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (clearSelected) // Means we have sarted dragging the object...
                            {
                                // The offset arrays are reset to null on every press, so they are
                                // created once for each drag.
                                if (offsetLats == null)
                                {
                                    offsetLats = new double[1];
                                    offsetLons = new double[1];
                                }
                                // The offset keeps the grab point's distance from the gizmo
                                // centre, so the object does not jump to the finger. For example,
                                // a gizmo at latitude 47.0010 grabbed at 47.0000 keeps an offset
                                // of 0.0010.
                                offsetLats[0] = gizmoInfo.Latitude - MathHelperD.ToDegrees(x);
                                offsetLons[0] = gizmoInfo.Longitude - MathHelperD.ToDegrees(y);

                                // StartPosition is the finger's world point at the start of the
                                // drag, not the gizmo centre, so every later translation is
                                // measured from where the finger grabbed.
                                Geodesy.LatLonToWorld(Ellipsoid.Default, x, y, gizmoInfo.Altitude, out Vector3D worldPosition, out Vector3D normal);
                                gizmoInfo.StartPosition = worldPosition;
                                // The item states are saved again here, at the moment the drag
                                // begins; the loops below add the translation to these saved
                                // positions.
                                SceneryEditor.InitializeGizmoItemStates();
                            }

                            gizmoInfo.Latitude = MathHelperD.ToDegrees(x) + offsetLats[0];
                            gizmoInfo.Longitude = MathHelperD.ToDegrees(y) + offsetLons[0];

                            if (gizmoInfo.IDs.Length > 0)
                            {
                                if (gizmoInfo.IDs.Length > 0)
                                {
                                    for (int p = 0; p < gizmoInfo.IDs.Length; p++)
                                    {
                                        SceneryManagerItemBase item = SceneryDataModel.GetObjectInfo(gizmoInfo.IDs[p]);
                                        if (item is PathBasedSceneryItem)
                                        {
                                            PathBasedSceneryItem pathItem = (PathBasedSceneryItem)item;
                                            // This lookup expects start point positions for every
                                            // path item in the gizmo; they come from the
                                            // InitializeGizmoItemStates call above.
                                            Vector3D[] localPositions = gizmoInfo.InitialPointsPositions[gizmoInfo.IDs[p]];
                                            for (int i = 0; i < pathItem.Coordinates.Count; i++)
                                            {
                                                Coordinate c1 = pathItem.Coordinates[i].Location;
                                                Geodesy.LatLonToWorld(Ellipsoid.Default, x, y, gizmoInfo.Altitude, out Vector3D wc1, out Vector3D normal1);
                                                Geodesy.LatLonToWorld(Ellipsoid.Default, c1.LatitudeRad, c1.LongitudeRad, gizmoInfo.Altitude, out Vector3D wc2, out normal1);

                                                // tr is the world-space translation of the finger
                                                // since the drag began. Adding it to each saved
                                                // point position moves the whole path rigidly.
                                                Vector3D tr = wc1 - gizmoInfo.StartPosition;
                                                Vector3D ep = localPositions[i] + tr;

                                                Geodesy.WorldToLatLon(Ellipsoid.Default, ref ep, out double lat, out double lon, out double alt);
                                                pathItem.Coordinates[i].Location = new Coordinate(MathHelperD.ToDegrees(lon), MathHelperD.ToDegrees(lat));
                                            }
                                            // The object centre is rebuilt from the moved
                                            // coordinates before the shape is updated.
                                            SceneryEditor.RebuildObjectCenter(pathItem);
                                            SceneryUtils.UpdateObjectShape(pathItem);

                                            // When only one item moves, Invalidate gets false;
                                            // when several items move, it gets true.
                                            bool invalidateAll = false;
                                            if (gizmoInfo.IDs.Length > 1)
                                                invalidateAll = true;
                                            SceneryDataModel.Invalidate(invalidateAll);
                                        }
                                    }

                                    // This loop moves the reference latitude and longitude of
                                    // every selected item, path items included, by the same
                                    // translation. It uses InitialPositions[p], which is parallel
                                    // to IDs.
                                    for (int p = 0; p < gizmoInfo.IDs.Length; p++)
                                    {
                                        int id = gizmoInfo.IDs[p];
                                        SceneryManagerItemBase objectInfo = SceneryDataModel.GetObjectInfo(id);

                                        var objectBase = objectInfo;
                                        if (objectBase != null)
                                        {
                                            if (gizmoInfo.InitialPositions != null)
                                            {
                                                Vector3D itemWorldCenter, normal;
                                                Geodesy.LatLonToWorld(Ellipsoid.Default, x, y, gizmoInfo.Altitude, out itemWorldCenter, out normal);
                                                Vector3D initialLocalPosition = gizmoInfo.InitialPositions[p];
                                                Vector3D initialItemWorldCenter, initialItemNormal;
                                                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(objectInfo.latitude), MathHelperD.ToRadians(objectInfo.longitude), gizmoInfo.Altitude, out initialItemWorldCenter, out initialItemNormal);

                                                var translation = (itemWorldCenter - gizmoInfo.StartPosition);
                                                Vector3D newPosition = gizmoInfo.InitialPositions[p] + translation;


                                                Geodesy.WorldToLatLon(Ellipsoid.Default, ref newPosition, out double lat, out double lon, out double alt);
                                                objectBase.latitude = MathHelperD.ToDegrees(lat);
                                                objectBase.longitude = MathHelperD.ToDegrees(lon);

                                                // Only models have a transform to rebuild; for other
                                                // types, updating latitude and longitude is enough.
                                                if (objectBase.ObjectType == SceneryObjectType.Model)
                                                {
                                                    SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(objectBase.ID);
                                                }
                                                SetDirty();
                                            }
                                        }
                                    }
                                    SetDirty();
                                }
                                
                            }
                        }
                    }
                }
                else if (CurrentSelectionInfo.ObjectIDs.Length == 1)
                {
                    // Single-object point editing. The finger drags the selected path points or
                    // their control points instead of the whole object.
                    if (CurrentSelectionInfo.Type == SelectionType.Point || CurrentSelectionInfo.Type == SelectionType.ControlPoint)
                    {


                        SceneryManagerItemBase item = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]);
                        PathBasedSceneryItem itemShape = item as PathBasedSceneryItem;


                        // The projection uses the item's own altitude because this branch may run
                        // with no gizmo.
                        SceneryEditor.GetProjectedPosition(e.Position.X, e.Position.Y, out double x, out double y, item.Altitude);

                        if (cursorAction == CursorAction.Manipulate)
                        {

                            for (int i = 0; i < CurrentSelectionInfo.PointIndices.Length; i++)
                            {
                                int pathpointindex = CurrentSelectionInfo.PointIndices[i];
                                PathNode<Coordinate> p = itemShape.Coordinates[pathpointindex];

                                // Begin moving
                                if (clearSelected)
                                {
                                    // This is probably the first iteratoin                        
                                    if (offsetLats == null)
                                    {
                                        // The arrays get one slot per selected point. They start
                                        // at zero, so a dragged control point sits right under the
                                        // finger.
                                        offsetLats = new double[CurrentSelectionInfo.PointIndices.Length];
                                        offsetLons = new double[CurrentSelectionInfo.PointIndices.Length];
                                    }

                                    // Grab offsets are kept only for Point selections; control
                                    // points keep the zero offsets.
                                    if (CurrentSelectionInfo.Type == SelectionType.Point)
                                    {
                                        offsetLats[i] = p.Location.Latitude - MathHelperD.ToDegrees(x);
                                        offsetLons[i] = p.Location.Longitude - MathHelperD.ToDegrees(y);
                                    }
                                }

                                if (CurrentSelectionInfo.Type == SelectionType.Point)
                                {
                                    // The control point's offset from its node is saved before the
                                    // node moves, so the curve handle moves along with it.
                                    var latompoffset = p.ControlPoint.Latitude - p.Location.Latitude;
                                    var lonompoffset = p.ControlPoint.Longitude - p.Location.Longitude;
                                    p.Location = new Coordinate(MathHelperD.ToDegrees(y) + offsetLons[i], MathHelperD.ToDegrees(x) + offsetLats[i]);

                                    // Snap if in snap mode.
                                    Coordinate snapLocation;
                                    int snapPointIndex;
                                    // Snapping happens only in Snap mode with exactly one point
                                    // dragged. A closest TaxiLine point that is found replaces the
                                    // location computed from the finger.
                                    if (SceneryEditor.SnappingMode == SnappingMode.Snap && CurrentSelectionInfo.PointIndices.Length == 1 && SceneryDataModel.FindClosestPoint(item, p.Location, SceneryObjectType.TaxiLine, out snapLocation, out snapPointIndex, -1, pathpointindex))
                                    {
                                        p.Location = snapLocation;
                                        
                                    }
                                    
                                    // A control point whose latitude is 0 is left unchanged. Any
                                    // other control point is moved back to its saved offset from
                                    // the new location.
                                    if (p.ControlPoint.Latitude != 0)
                                        p.ControlPoint = new Coordinate(p.Location.Longitude + lonompoffset, p.Location.Latitude + latompoffset);
                                }
                                else if (CurrentSelectionInfo.Type == SelectionType.ControlPoint)
                                {
                                    p.ControlPoint = new Coordinate(MathHelperD.ToDegrees(y) + offsetLons[i], MathHelperD.ToDegrees(x) + offsetLats[i]);
                                }
                                // Writing p back stores the change even if PathNode<Coordinate> is
                                // a value type.
                                itemShape.Coordinates[CurrentSelectionInfo.PointIndices[i]] = p;

                                // The gizmo centre follows the first selected point.
                                if (i == 0)
                                {
                                    gizmoInfo.Latitude = p.Location.Latitude;
                                    gizmoInfo.Longitude = p.Location.Longitude;
                                }
                            }


                            SceneryEditor.RebuildObjectCenter(itemShape);
                            // RebuildObjectCenter always runs. Updating the shape and invalidating
                            // the model happen only when a gizmo exists.
                            if (gizmoInfo != null)
                            {
                                SceneryUtils.UpdateObjectShape(itemShape);
                                SceneryDataModel.Invalidate(true);
                            }
                        }
                    }
                }
            }

            // Every move that gets past the capture check records its position, and the next move
            // measures its distance from here.
            previousPosition = e.Position;

        }

        /// <summary>
        /// Starts a gesture. It resets the distance, the offsets and the pending action, then
        /// checks whether the press should begin dragging the current gizmo or a path point.
        /// </summary>
        private void Instance_FingerPressed(object sender, TouchActionEventArgs e)
        {
            e.Handled = true;
            pressedFingerPosition = e.Position;
            totalMoved = 0;
            _fingerDown = true;
            previousPosition = e.Position;
            currentAction = null;
            offsetLats = null;
            offsetLons = null;


            SelectionInfo gizmoSelectionInfo;
            // The hit test at the finger is used both to detect a point hit and to list the object
            // IDs for the undo action.
            SceneryEditor.GetItemsAt(e.Position.X, e.Position.Y, out gizmoSelectionInfo);
            if (SceneryEditor.CurrentGizmo != null && SceneryEditor.CurrentGizmo.IDs != null && SceneryEditor.CurrentGizmo.IDs.Length > 0)
            {
                // dl is the screen distance to the gizmo centre and dl2 the distance to the
                // rotation handle. Both are compared with the same TranslationTouchSize.
                Vector2 dist = new Vector2(SceneryEditor.CurrentGizmo.ScreenX, SceneryEditor.CurrentGizmo.ScreenY) - e.Position;
                float dl = dist.Length();
                Vector2 dist2 = new Vector2((float)SceneryEditor.CurrentGizmo.RotationHandlePosition2D.X, (float)SceneryEditor.CurrentGizmo.RotationHandlePosition2D.Y) - e.Position;
                float dl2 = dist2.Length();

                if (dl < GizmoInfo.TranslationTouchSize || dl2 < GizmoInfo.TranslationTouchSize || gizmoSelectionInfo.PointIndices.Length > 0)
                {
                    if (cursorAction == CursorAction.Manipulate)
                    {
                        bool canStartMovingGizmo = true;
                        if (cursorAction == CursorAction.Manipulate)
                        {
                            // Pressing a path point other than the first selected point does not
                            // start a drag, so the release can select that point with a tap
                            // instead.
                            if (gizmoSelectionInfo.Type == SelectionType.Point)
                            {
                                PathBasedSceneryItem sceneryObject = (PathBasedSceneryItem)SceneryDataModel.GetObjectInfo(gizmoSelectionInfo.ObjectIDs[0]);
                                if (gizmoSelectionInfo.PointIndices.Length != 0)
                                    if (CurrentSelectionInfo.PointIndices.Length != 0)
                                        if (gizmoSelectionInfo.PointIndices[0] != CurrentSelectionInfo.PointIndices[0])
                                            canStartMovingGizmo = false;
                            }
                            // The starting state is saved now, before anything moves.
                            // FingerReleased fills in the final state and pushes the action onto
                            // the undo stack.
                            currentAction = new UpdateObjectTransform
                            {
                                ObjectIDs = gizmoSelectionInfo.ObjectIDs,
                                FromScale = SceneryEditor.CurrentGizmo.InitialScales.ToArray(),
                                FromLocation = SceneryEditor.CurrentGizmo.InitialLocations.ToArray(),
                                FromOrientation = SceneryEditor.CurrentGizmo.InitialOrientations.ToArray(),
                                FromAltitude = SceneryEditor.CurrentGizmo.InitialAltitudes.ToArray(),
                                FromPointPositions = SceneryEditor.CurrentGizmo.InitialPointsPositions,
                            };

                        }

                        if (canStartMovingGizmo)
                        {
                            // Capturing the finger here keeps the following moves and the release
                            // of this gesture tied to this control.
                            UIManager.CaptureInput(e.ID, sender as UIControl);
                            movingSelected = true;
                            if (gizmoSelectionInfo.Type == SelectionType.Point)
                                SceneryEditor.ForceShowPathPoints = SceneryEditor.SnappingMode == SnappingMode.Snap;
                            else
                                SceneryEditor.ForceShowPathPoints = false;
                            // The item states saved here are what the move handler transforms.
                            // They are saved again when the drag actually starts.
                            SceneryEditor.InitializeGizmoItemStates();
                            // When the finger is in reach of both handles, rotation wins because
                            // the rotation handle is tested first.
                            if (dl2 < GizmoInfo.TranslationTouchSize)
                                SceneryEditor.CurrentGizmo.CurrentAction = GizmoInfo.TransformAction.Rotate;
                            else
                                SceneryEditor.CurrentGizmo.CurrentAction = GizmoInfo.TransformAction.Translate;
                            // After a successful hit the handler returns at once; a press that
                            // misses leaves movingSelected unchanged.
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a gesture. It ignores releases with no matching press, finishes any rectangle
        /// selection, and then either commits a drag or handles a tap.
        /// </summary>
        private void Instance_FingerReleased(object sender, TouchActionEventArgs e)
        {
            if (!_fingerDown) return;

            // The context menu is created lazily and only once, so its event handlers are attached
            // only once.
            if(selectionMenu == null)
            {
                selectionMenu = new ContextMenuEx();
                selectionMenu.ItemClicked += SelectionMenu_ItemClicked;
                selectionMenu.RenderingItem += SelectionMenu_RenderingItem;
            }

            if(selectionRectanglePending)
            {
                // The items inside the rectangle are gathered against the current selection and
                // then applied with the modifier chosen below.
                SceneryEditor.GetItemsInSelection(CurrentSelectionInfo, SelectionRectangle, out SelectionInfo selectionInfo);

                var insertButtonState = InputService.Instance.Keyboard.GetKeyState(Key.Insert);
                var deleteButtonState = InputService.Instance.Keyboard.GetKeyState(Key.Delete);

                // The same rule as GetSelectionModifier: Add is checked last, so Insert or the add
                // button wins over Delete or the remove button.
                var mode = SelectionModifiers.Replace;

                if (InputService.Instance.Keyboard.GetKeyState(Key.Delete) == eButtonState.Pressed || (removeToSelectionButton != null && removeToSelectionButton.Checked))
                {
                    mode = SelectionModifiers.Remove;
                }
                if (InputService.Instance.Keyboard.GetKeyState(Key.Insert) == eButtonState.Pressed || (addToSelectionButton != null && addToSelectionButton.Checked))
                {
                    mode = SelectionModifiers.Add;
                }

                if(SceneryEditor.CurrentMode == EditorMode.BuildingPlacement)
                {

                    // In building placement, the rectangle's IDs are copied into a new selection
                    // of whole objects.
                    SelectItems(new SelectionInfo
                    {
                        ObjectIDs = selectionInfo.ObjectIDs.ToArray(),
                        Type = SelectionType.Object
                    }, mode);


                }
                else if (SceneryEditor.CurrentMode == EditorMode.BuildingTexturing)
                {
                    
                    selectionInfo.Type = SelectionType.Segment;
                    SelectItems(selectionInfo, mode);

                    if (CurrentSelectionInfo != null)
                    {
                        CurrentSelectionInfo.Type = SelectionType.Segment;
                    }

                }
                else if (SceneryEditor.CurrentMode == EditorMode.ShapeEditing)
                {
                    // In shape editing, the hit is treated as point selection and is applied only
                    // if it contains at least one object.
                    selectionInfo.Type = SelectionType.Point;
                    if(selectionInfo.ObjectIDs.Length > 0)
                    {
                        SelectItems(selectionInfo, mode);

                        if (CurrentSelectionInfo != null)
                        {
                            CurrentSelectionInfo.Type = SelectionType.Point;
                        }
                    }
                }
            }
            // The rectangle is cleared on every release, whether or not a selection was made.
            SelectionRectangle = Rectangle.Empty;
            selectionRectanglePending = false;

            _fingerDown = false;

            GizmoInfo gizmoInfo = SceneryEditor.CurrentGizmo;

            // Only a drag longer than 5 DPI-scaled pixels is committed. Below that, the gesture
            // falls through to the tap branch.
            if (movingSelected && totalMoved > UIUtils.ScaleForCurrentDPI(5))
            {
                e.Handled = true;
                UIManager.ReleaseCapture(e.ID, sender as UIControl);
                movingSelected = false;
                SceneryEditor.ForceShowPathPoints = false;
              
                if (currentAction != null)
                {
                    // For a point move, the final locations of the moved points are read back from
                    // the item into the action's To list.
                    if(currentAction is MovePointAction)
                    {
                        MovePointAction act = currentAction as MovePointAction;
                        PathBasedSceneryItem item = (PathBasedSceneryItem)SceneryDataModel.GetObjectInfo(act.ObjectIDs[0]);
                        Coordinate[] to = new Coordinate[act.PointIndices.Length];
                        for (int i = 0; i < act.PointIndices.Length; i++)
                        {
                            to[i] = item.Coordinates[act.PointIndices[i]].Location;
                        }
                        act.To = to;
                    }
                    else if( currentAction is UpdateObjectTransform)
                    {
                        UpdateObjectTransform act = currentAction as UpdateObjectTransform;

                        Vector3D[] fromPos;
                        float[] fromorien;
                        Coordinate[] fromloc;
                        float[] fromalt;
                        float[] fromscale;
                        float[] fromroof;
                        // GetItemStates fills pointPos with the path items' final point positions.
                        Dictionary<int, Vector3D[]> pointPos = new Dictionary<int, Vector3D[]>();
                        // GetItemStates reads the current, already moved state of the selection,
                        // so these outputs become the action's To values despite their names.
                        SceneryEditor.GetItemStates(CurrentSelectionInfo.ObjectIDs,
                            out fromPos, out fromorien,
                            out fromloc, out fromalt, out fromscale,
                            pointPos, out fromroof);

                        act.ObjectIDs = CurrentSelectionInfo.ObjectIDs;
                        act.ToScale = fromscale;
                        act.ToLocation = fromloc;
                        act.ToOrientation = fromorien;
                        act.ToAltitude = fromalt;
                        act.ToPointPositions = pointPos;
                    }
                    // The action is executed and then pushed onto the undo stack, and
                    // currentAction is cleared so the next press starts without a leftover action.
                    currentAction.Execute();
                    UndoRedoStack.Push(currentAction);
                    currentAction = null;
                }
            }
            else if (totalMoved < UIUtils.ScaleForCurrentDPI(5))
            {
                AirportEditorControl.SelectionModifiers mode = GetSelectionModifier();
                // The cursor is moved to the tap first, because the Add-point branch below inserts
                // the point at SceneryEditor.CursorLocation.
                SceneryEditor.SetCursorPosition(e.Position.X, e.Position.Y);
                SelectionInfo selectionInfo;
                SceneryEditor.GetItemsAt(e.Position.X, e.Position.Y, out selectionInfo);

                if (SceneryEditor.CurrentMode == EditorMode.BuildingPlacement)
                {
                    if (selectionInfo.Type == SelectionType.Object)
                    {
                        // A tap on nothing clears the editor selection and still passes the empty
                        // selection to SelectItems with the current modifier.
                        if (selectionInfo == null || selectionInfo.ObjectIDs == null || selectionInfo.ObjectIDs.Length == 0)
                        {
                            SceneryEditor.ClearSelection();
                            SelectItems(selectionInfo, mode);

                        }
                        else if (selectionInfo.ObjectIDs.Length == 1)
                        {
                            // A single hit replaces the selection and moves the cursor to the
                            // object's latitude and longitude.
                            SceneryEditor.ClearSelection();
                            SelectItems(selectionInfo, mode);

                            SceneryManagerItemBase objectInfo = SceneryDataModel.GetObjectInfo(selectionInfo.ObjectIDs[0]);
                            if (objectInfo != null)
                                SceneryEditor.SetCursorPosition(objectInfo.latitude, objectInfo.longitude);
                        }
                        else
                        {
                            // Several overlapping hits open a menu of their IDs, boxed as objects.
                            // Currently selected IDs are pre-marked, and Tag keeps the int array
                            // so a click can map the menu index back to an ID.
                            object[] arry = new object[selectionInfo.ObjectIDs.Length];
                            for (int i = 0; i < selectionInfo.ObjectIDs.Length; i++)
                            {
                                arry[i] = selectionInfo.ObjectIDs[i];
                            }

                            var ll = new List<object>();
                            if (CurrentSelectionInfo != null)
                                if (CurrentSelectionInfo.ObjectIDs != null)
                                {
                                    for (int i = 0; i < CurrentSelectionInfo.ObjectIDs.Length; i++)
                                    {
                                        ll.Add(CurrentSelectionInfo.ObjectIDs[i]);
                                    }
                                }

                            selectionMenu.SelectedItems = ll;
                            selectionMenu.ItemsSource = arry;
                            selectionMenu.Tag = selectionInfo.ObjectIDs;
                            selectionMenu.Open(e.Position);
                        }
                    }
                }
                else if (SceneryEditor.CurrentMode == EditorMode.BuildingTexturing)
                {
                    // In building texturing, only segment hits change the selection, and the
                    // result is kept as a Segment selection.
                    if (selectionInfo.Type == SelectionType.Segment)
                    {
                        SelectItems(selectionInfo, mode);
                        if (CurrentSelectionInfo != null)
                        {
                            CurrentSelectionInfo.Type = SelectionType.Segment;
                        }
                       
                    }

                }
                else if (SceneryEditor.CurrentMode == EditorMode.ShapeEditing)
                {
                    if (selectionInfo.Type == SelectionType.Point)
                    {
                        SelectItems(selectionInfo, mode);
                        if (CurrentSelectionInfo != null)
                        {
                            CurrentSelectionInfo.Type = SelectionType.Point;
                        }
                    }
                    else
                    {
                        // A tap that misses every point can add a point to the first selected
                        // object, but only in Add shape mode.
                        if (CurrentSelectionInfo != null)
                        {
                            PathBasedSceneryItem item = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) as PathBasedSceneryItem;
                            if (item != null)
                            {
                                if (SceneryEditor.ShapeModifierMode == ShapeModifierMode.Add)
                                {
                                    if (selectionInfo.Type == SelectionType.Segment)
                                    {
                                        // A segment hit inserts the point at that segment's index;
                                        // any other tap appends it at Coordinates.Count, the end
                                        // of the path.
                                        AddPoint(SceneryEditor.CursorLocation, item, selectionInfo.SegmentIndices[0]);
                                        if (CurrentSelectionInfo != null)
                                        {
                                            CurrentSelectionInfo.Type = SelectionType.Point;
                                        }
                                    }
                                    else
                                    {
                                        AddPoint(SceneryEditor.CursorLocation, item, item.Coordinates.Count);
                                        if (CurrentSelectionInfo != null)
                                        {
                                            CurrentSelectionInfo.Type = SelectionType.Point;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The drag flag and the forced point display are reset on every release that gets past
            // the _fingerDown check.
            movingSelected = false;
            SceneryEditor.ForceShowPathPoints = false;
        }

        /// <summary>
        /// Draws one context menu row: a black box with a gray underline, a selection glyph at the
        /// right and the object's name with its type.
        /// </summary>
        private void SelectionMenu_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            var citem = item as ContextMenuItemEx;
            context.DrawRectangle(new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height), Color.Black, Color.Black, 1, 0);
            context.DrawLine(new Vector2(bounds.X + 10, bounds.Y + bounds.Height),
                new Vector2(bounds.X + bounds.Width, bounds.Y + bounds.Height),
                Color.Gray, 1);



            var UIFont10p = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.Large);

            var gh = bounds.Height / 5;
            // The glyph box is a square inset by a fifth of the row height. For example, a row 50
            // high gives gh = 10 and a 30 by 30 box at the right edge, 10 below the top.
            var bound = new Rectangle(bounds.X + bounds.Width - (bounds.Height - gh * 2), bounds.Y + gh, (bounds.Height - gh * 2), (bounds.Height - gh * 2));
            if (citem.IsSelected)
                context.DrawString(citem.SelectedGlyph, ref bound,
                   UIFont10p, Theme.OrangeColor, VerticalAlignment.Center, HorizontalAlignment.Center);
            else
                context.DrawString(citem.UnselectedGlyph, ref bound,
                    UIFont10p, Color.White, VerticalAlignment.Center, HorizontalAlignment.Center);


            var UIFont = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Medium);


            string name = String.Empty;
            // DataContext holds the object ID boxed by FingerReleased. An ID with no object draws
            // an empty name.
            SceneryManagerItemBase obj = SceneryDataModel.GetObjectInfo((int)citem.DataContext);
            if (obj != null)
            {
                name = $"{obj.Name} ({SceneryEditor.GetTypeFriendlyName(obj.ObjectType)})";
            }

            context.DrawString(name, bounds.X + (bounds.Height / 3), bounds.Y, bounds.Width, bounds.Height,
            UIFont, Color.White, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);

        }

        /// <summary>
        /// Returns Replace by default and Remove when Delete or the remove button is active. Add is
        /// checked last, so it wins when both modifiers are active.
        /// </summary>
        private SelectionModifiers GetSelectionModifier()
        {
            AirportEditorControl.SelectionModifiers mode = AirportEditorControl.SelectionModifiers.Replace;

            if (InputService.Instance.Keyboard.GetKeyState(Key.Delete) == eButtonState.Pressed || (removeToSelectionButton != null && removeToSelectionButton.Checked))
            {
                mode = AirportEditorControl.SelectionModifiers.Remove;
            }
            if (InputService.Instance.Keyboard.GetKeyState(Key.Insert) == eButtonState.Pressed || (addToSelectionButton != null && addToSelectionButton.Checked))
            {
                mode = AirportEditorControl.SelectionModifiers.Add;
            }

            return mode;
        }

        private void SelectionMenu_ItemClicked(object sender, EventArgs e)
        {
            // Tag holds the same int array that filled ItemsSource, so SelectedIndex maps directly
            // to the clicked object's ID.
            var ids = selectionMenu.Tag as int[];
            var idValue = ids[selectionMenu.SelectedIndex];
            var mode = GetSelectionModifier();
            SelectionInfo sl = new SelectionInfo();
            sl.ObjectIDs = new int[] { idValue };
            sl.Type = SelectionType.Object;
            SelectItems(sl, mode);
        }

        /// <summary>
        /// Clears the selection in the editor, in this control's state and in the list box and
        /// property grid.
        /// </summary>
        private void ClearSelection()
        {
            SceneryEditor.ClearSelection();
            CurrentSelectionInfo = null;
            currentItemsListbox.SelectedItem = null;
            objectPropertyGrid.SelectedObjects = null;
        }
    }
}
