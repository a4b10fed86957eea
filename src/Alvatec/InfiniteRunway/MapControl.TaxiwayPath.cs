/*
 * Drives the map's taxi-route editor and draws flight-plan and autopilot guides. A tap on a route
 * item flips a destination runway's end or toggles a hold. A "Taxi to" command searches, in
 * parallel, a route from the aircraft to each entry point of the named runway and keeps the one
 * ending nearest that runway end's threshold. The command fills taxiPathRequestedPoints and calls
 * RequestTaxiwayPathUpdate, which defers UpdateTaxiwayPath to the dispatcher behind the
 * taxiPathUpdatePending flag. UpdateTaxiwayPath searches a path through the requested points and
 * turns it into the ordered list in taxiwayPathEditor.TaxiwayPathItems, reusing items found at the
 * same place in the previous list so their user-set state survives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Framework;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public sealed partial class MapControl : Canvas
    {
        /// <summary>
        /// Ends a press on a route item. When the press moved less than the tap threshold, a
        /// destination runway switches to its other end and takes that end's identifier as its
        /// name. Any item other than a start, parking or runway edge toggles between Hold and None,
        /// and an Action that is neither is left unchanged. movingPointIndex is reset to -1
        /// afterwards whether or not the press counted as a tap.
        /// </summary>
        void TaxiwayGraphReleased(TouchActionEventArgs e)
        {
            Airport airport = null;
            // The airport is looked up only when Entity is set and is not an aircraft; it is
            // needed below to read the runway identifier after the end flips.
            if (Entity != null && Entity.Type != ATCEntityType.Aircraft)
            {
                AirportDefinition airportDefinition = GetEntityAirport();
                airport = InfiniteRunwayCore.Instance.AirportManager.GetAirport(airportDefinition);
                var dataModel = airport.sceneryDataModel;
            }

            if (pressedTaxiwayPathItem != null)
            {
                // TotalTraveledDistance is compared against 25 units passed through
                // UIUtils.ScaleForCurrentDPI, so the tap threshold follows screen density; a
                // longer movement counts as a drag and changes nothing here.
                if (TotalTraveledDistance < UIUtils.ScaleForCurrentDPI(25))
                {
                    if (pressedTaxiwayPathItem.Type == TaxiwayPathItemType.DestinationRunway)
                    {
                        // RunwayEndIndex is 0 for the low end and 1 for the high end, the same
                        // encoding UpdateTaxiwayPath writes; 0 becomes 1 and any other value
                        // becomes 0.
                        if (pressedTaxiwayPathItem.RunwayEndIndex == 0)
                        {
                            pressedTaxiwayPathItem.RunwayEndIndex = 1;
                        }
                        else
                        {
                            pressedTaxiwayPathItem.RunwayEndIndex = 0;
                        }

                        var runway = airport.Runways[pressedTaxiwayPathItem.RunwayIndex];
                        RunwayEndDefinition runwayEndDef = pressedTaxiwayPathItem.RunwayEndIndex == 0 ? runway.Definition.LowEnd : runway.Definition.HighEnd;
                        // The name is replaced so the editor shows the identifier of the newly
                        // chosen end, for example the low end's identifier after the index flips
                        // from 1 to 0.
                        pressedTaxiwayPathItem.Name = runwayEndDef.Identifier;
                    }
                    else if (pressedTaxiwayPathItem.Type != TaxiwayPathItemType.Start &&
                        pressedTaxiwayPathItem.Type != TaxiwayPathItemType.Parking &&
                        pressedTaxiwayPathItem.Type != TaxiwayPathItemType.RunwayEdge)
                    {
                        if (pressedTaxiwayPathItem.Action == PathItemAction.Hold)
                        {
                            pressedTaxiwayPathItem.Action = PathItemAction.None;
                        }
                        else if (pressedTaxiwayPathItem.Action == PathItemAction.None)
                        {
                            pressedTaxiwayPathItem.Action = PathItemAction.Hold;
                        }
                    }
                }
                // Clearing movingPointIndex ends any point drag begun by this press.
                movingPointIndex = -1;
            }
        }

        /// <summary>
        /// Builds a taxi route to the runway named in itemString. The name is matched against both
        /// ends of every runway of the entity's airport. For an aircraft selection, one path is
        /// then searched from the aircraft to each entry location of that runway, and the path that
        /// touches a runway edge and ends closest to the chosen end wins. Its final node becomes
        /// the second requested point and a path update is requested. Nothing is requested when no
        /// runway end matches or no candidate reaches a runway edge.
        /// </summary>
        void AutoCreateTaxiInstructions(string itemString, NetworkedAircraft aircraft)
        {
            Airport airport = null;
            AirportPackageDataModel dataModel = null;
            var airportDefinition = GetEntityAirport();

            airport = InfiniteRunwayCore.Instance.AirportManager.GetAirport(airportDefinition);
            dataModel = airport.sceneryDataModel;
            // Every occurrence of "Taxi to " is removed, case-sensitively, so "Taxi to 27L" yields
            // "27L"; whatever remains must equal an identifier to match.
            string runwayName = itemString.Replace("Taxi to ", string.Empty);

            RunwayEndDefinition runwayEndDefinition = null;

            RunwayDefinition foundDefinition = null;

            // The loop has no break, so if several runways carry a matching identifier the last
            // one in airportDefinition.Runways wins; the comparison ignores case, so "27l" matches
            // "27L".
            foreach (RunwayDefinition definition in airportDefinition.Runways)
            {
                if (string.Compare(definition.HighEnd.Identifier, runwayName, true) == 0)
                {
                    runwayEndDefinition = definition.HighEnd;
                    foundDefinition = definition;
                }
                else if (string.Compare(definition.LowEnd.Identifier, runwayName, true) == 0)
                {
                    runwayEndDefinition = definition.LowEnd;
                    foundDefinition = definition;
                }
            }

            if (runwayEndDefinition != null)
            {
                // The requested points are reset as soon as a runway end matches, before the
                // selection check below.
                taxiPathRequestedPoints = new List<Coordinate>();
                taxiPathRequestedPoints.Clear();
                // Routes are built only when the selected map item is a NetworkedAircraft;
                // otherwise the requested points stay empty.
                if (SelectedItem is NetworkedAircraft)
                {
                    var paths = new List<AStarPath>();
                    var entryLocations = dataModel.GetRunwayEntryLocations(foundDefinition);
                    // Each entry location is searched on its own worker. The iterations share only
                    // paths, which the lock guards, so its order follows completion order and not
                    // the order of entryLocations.
                    Parallel.For(0, entryLocations.Length, i =>
                    {
                        var location = entryLocations[i];

                        // Each search has two requested points, the aircraft position and one
                        // entry location.
                        var points = new List<Coordinate>();
                        points.Clear();
                        points.Add(aircraft.Location);
                        points.Add(location);
                        // Category.A is the fallback when the current aircraft or its data model
                        // is unknown; otherwise the aircraft's configured category is passed on to
                        // the search.
                        Category category = Category.A;
                        if (taxiGraphCurrentAircraft != null && taxiGraphCurrentAircraft.AircraftDataModel != null)
                        {
                            category = taxiGraphCurrentAircraft.AircraftDataModel.ConfigurationPackage.Category;
                        }

                        var path = dataModel.GetPath(points, 100, category);
                        // A null or empty result means no route to this entry; returning leaves
                        // only this iteration, and the other entries still run.
                        if (path == null || !path.Any())
                        {
                            return;
                        }

                        lock (paths)
                        {
                            // Only the first path of each result is kept, so paths holds at most
                            // one candidate per entry location.
                            paths.Add(path[0]);
                        }
                    });

                    AStarPath selectedPath = null;
                    var shortestSoFar = double.MaxValue;
                    // Only candidates that reach a runway edge are scored, so a route that stops
                    // short of the runway is never chosen.
                    for (int i = 0; i < paths.Count; i++)
                    {
                        var path = paths[i];
                        var found = false;
                        for (int j = 0; j < path.Edges.Count; j++)
                        {
                            // The node Tag holds a GraphNodeType. found is set by any runway-edge
                            // node on the path, and later edges do not clear it.
                            if ((GraphNodeType)path.Edges[j].End.Tag == GraphNodeType.RunwayEdge)
                            {
                                found = true;
                            }
                        }
                        if (found)
                        {
                            // found being true implies at least one edge, so Last() has an
                            // element; the end of the final edge is the node the route finishes
                            // on.
                            var lastNode = path.Edges.Last().End;
                            // The score is the geodesic distance from the chosen runway end's
                            // location to that final node, so with two candidates ending 300 and
                            // 1800 from the threshold the first is picked.
                            var distanceFromRunwayExitToRunwayThreshold = Geodesy.Distance(Ellipsoid.Default, runwayEndDefinition.Location.LatitudeRad, runwayEndDefinition.Location.LongitudeRad, lastNode.Position.LatitudeRad, lastNode.Position.LongitudeRad);
                            // A strict comparison keeps the earlier candidate in paths on a tie,
                            // and that order depends on which worker finished first.
                            if (distanceFromRunwayExitToRunwayThreshold < shortestSoFar)
                            {
                                selectedPath = path;
                                shortestSoFar = distanceFromRunwayExitToRunwayThreshold;
                            }
                        }
                    }

                    // The route is rebuilt from just two points, the aircraft and the final node,
                    // and UpdateTaxiwayPath then searches the full path between them again.
                    if (selectedPath != null)
                    {
                        var lastEdge = selectedPath.Edges.Last();
                        taxiPathRequestedPoints.Clear();
                        taxiPathRequestedPoints.Add(aircraft.Location);
                        taxiPathRequestedPoints.Add(lastEdge.End.Position);
                        RequestTaxiwayPathUpdate();
                    }
                }
            }
        }

        void RequestTaxiwayPathUpdate()
        {
            // Only one path computation is pending at a time. Any request made while one is
            // pending is dropped rather than queued.
            if (taxiPathUpdatePending)
            {
                return;
            }

            // The flag is set before dispatching, so calls made before the callback runs return
            // early; UpdateTaxiwayPath clears it as its last step.
            taxiPathUpdatePending = true;
            // The path search runs on the game's thread at the next frame, the thread that draws
            // and edits taxiwayPathEditor.TaxiwayPathItems and the requested points.
            Dispatcher.BeginInvoke(()=>
            {
                UpdateTaxiwayPath();
            });
        }

        /// <summary>
        /// Recomputes the displayed taxi route from taxiPathRequestedPoints. It searches a path
        /// through all requested points and makes one item per requested point. It then walks the
        /// edges and inserts an item at each hold-short, runway edge and change of taxiway name,
        /// giving each item the simplified geometry of its leg. Short plain legs are dropped,
        /// neighbours with the same name merged, and the first hold is marked when there are
        /// several, before the path editor is shown. Items within 0.1 of an item in the previous
        /// list are reused, keeping their Action and runway choice.
        /// </summary>
        void UpdateTaxiwayPath()
        {
            // Any exception is swallowed so the flag reset after the block still runs; otherwise
            // one failed search would leave taxiPathUpdatePending set and every later request
            // would be dropped.
            try
            {
                Airport airport = null;
                AirportPackageDataModel dataModel = null;
                // airport and dataModel are filled only when Entity is set and is not an aircraft;
                // the search and runway lookups below read them.
                if (this.Entity != null && this.Entity.Type != ATCEntityType.Aircraft)
                {
                    var airportDefinition = GetEntityAirport();

                    airport = InfiniteRunwayCore.Instance.AirportManager.GetAirport(airportDefinition);
                    dataModel = airport.sceneryDataModel;
                }

                // At least one requested point is needed; the last one is the destination and is
                // also used for the parking search.
                if (taxiPathRequestedPoints != null && taxiPathRequestedPoints.Count >= 1)
                {
                    var endLocation = taxiPathRequestedPoints[taxiPathRequestedPoints.Count - 1];

                    // The old list is kept only for FindNearbyTaxiwayItem lookups; a fresh list is
                    // assigned before building, so lookups never see items added in this pass.
                    var previousTaxiwayPathItems = taxiwayPathEditor.TaxiwayPathItems;
                    taxiwayPathEditor.TaxiwayPathItems = new List<TaxiwayPathItem>();

                    Category category = Category.A;
                    if (taxiGraphCurrentAircraft != null && taxiGraphCurrentAircraft.AircraftDataModel != null)
                    {
                        category = taxiGraphCurrentAircraft.AircraftDataModel.ConfigurationPackage.Category;
                    }

                    // The result is stored in currentTaxiAStarPaths; when it is null the editor
                    // list stays empty and ShowPathEditor is not called.
                    currentTaxiAStarPaths = dataModel.GetPath(taxiPathRequestedPoints, 100, category);

                    if (currentTaxiAStarPaths != null)
                    {
                        stringBuilder.Clear();
                        string previousTaxiwayName = string.Empty;
                        // One item is made per requested point, in order; with a single requested
                        // point that item is both the start and the destination.
                        for (int i = 0; i < taxiPathRequestedPoints.Count; i++)
                        {
                            // A reused item keeps its Action, RunwayIndex and RunwayEndIndex,
                            // which is how a runway end flipped by a tap survives a recompute.
                            var taxiwayItem = FindNearbyTaxiwayItem(previousTaxiwayPathItems, taxiPathRequestedPoints[i]);
                            if (taxiwayItem == null)
                            {
                                taxiwayItem = new TaxiwayPathItem
                                {
                                    Name = string.Format("Waypoint"),
                                    Action = PathItemAction.None,
                                    Location = taxiPathRequestedPoints[i],
                                    RunwayIndex = -1
                                };
                            }

                            // The first point is always renamed "Start", even when a reused item
                            // carried another name.
                            if (i == 0)
                            {
                                taxiwayItem.Name = "Start";
                                taxiwayItem.Type = TaxiwayPathItemType.Start;
                            }

                            if (i == taxiPathRequestedPoints.Count - 1)
                            {
                                int foundIndex = 0;
                                RunwayEnd runwayEnd;
                                // foundIndex is -1 when the point lies within no runway's width of
                                // its centreline; the destination is then looked for among parking
                                // start locations instead.
                                GetNearestRunway(taxiwayItem.Location, airport.Runways, out foundIndex, out runwayEnd);

                                if (foundIndex != -1)
                                {
                                    // Only an item with RunwayIndex -1 takes the runway found
                                    // here; an item that already carries a runway keeps its end,
                                    // name and index.
                                    if (taxiwayItem.RunwayIndex == -1)
                                    {
                                        var runway = airport.Runways[foundIndex];
                                        RunwayEndDefinition runwayEndDef = runwayEnd == RunwayEnd.High ? runway.Definition.HighEnd : runway.Definition.LowEnd;
                                        taxiwayItem.Name = runwayEndDef.Identifier;
                                        taxiwayItem.RunwayIndex = foundIndex;
                                        // 1 encodes the high end and 0 the low end, matching how
                                        // TaxiwayGraphReleased reads RunwayEndIndex.
                                        taxiwayItem.RunwayEndIndex = runwayEnd == RunwayEnd.High ? 1 : 0;
                                        taxiwayItem.Type = TaxiwayPathItemType.DestinationRunway;
                                    }
                                }
                                else
                                {
                                    // Parking is matched in map-projected space: a start location
                                    // counts only within 25 DPI-scaled units of the destination,
                                    // and the nearest such one wins.
                                    var shortestDistance = float.MaxValue;
                                    SceneryManagerStartLocation closestMapLocation = null;
                                    int closestIndex = -1;

                                    for (int j = 0; j < dataModel.StartLocations.Count; j++)
                                    {
                                        var startLoc = (dataModel.GetObjectInfo(dataModel.StartLocations[j]) as SceneryManagerStartLocation);
                                        float z;
                                        var locationMapPos = mapTilesManager.ToMap(new Coordinate(startLoc.longitude,
                                                                                                           startLoc.latitude), out z);

                                        var endLocationMapPos = mapTilesManager.ToMap(new Coordinate(endLocation.Longitude, endLocation.Latitude), out z);
                                        var diff = locationMapPos - endLocationMapPos;
                                        var distance = diff.Length();
                                        if (distance < UIUtils.ScaleForCurrentDPI(25) &&
                                            distance < shortestDistance)
                                        {
                                            closestMapLocation = startLoc;
                                            shortestDistance = distance;
                                            closestIndex = j;
                                        }
                                    }
                                    // With no parking in range the item keeps its existing name
                                    // and type, for example "Waypoint" when it was just created.
                                    if (closestMapLocation != null)
                                    {
                                        taxiwayItem.Name = closestMapLocation.Name;
                                        taxiwayItem.StartLocationIndex = closestIndex;
                                        taxiwayItem.Type = TaxiwayPathItemType.Parking;
                                    }
                                    taxiwayItem.RunwayIndex = -1;
                                }
                            }
                            else
                            {
                                // Every non-final point loses any runway assignment, so a reused
                                // item that was once the destination no longer counts as a runway.
                                taxiwayItem.RunwayIndex = -1;
                            }

                            taxiwayPathEditor.TaxiwayPathItems.Add(taxiwayItem);
                        }

                        // Edges of all legs are joined into one sequence so the walk below treats
                        // the route as one continuous line.
                        var edges = new List<AStarEdge>();
                        foreach (var path in currentTaxiAStarPaths)
                        {
                            edges.AddRange(path.Edges);
                        }

                        // currentWaypoint is the item whose leg is being gathered; coordinatesList
                        // holds the plain node positions since the last descriptive node.
                        TaxiwayPathItem currentWaypoint = null;
                        var coordinatesList = new List<Coordinate>();
                        for (int i = 0; i < edges.Count; i++)
                        {
                            var edge = edges[i];
                            var foundDescription = false;
                            var type = (GraphNodeType)edge.End.Tag;
                            TaxiwayPathItemType itemType = TaxiwayPathItemType.None;
                            var description = string.Empty;
                            Coordinate descriptionCoord = new Coordinate();
                            // A hold-short is labelled with the runway it leads onto: the scan
                            // looks ahead for the next runway-edge node and stops at another
                            // hold-short. For edges ending at hold-short H, a plain node, then
                            // runway edge R, the label becomes R's name; with no runway edge ahead
                            // it keeps H's own name.
                            if (type == GraphNodeType.Holdshort)
                            {
                                var runwayEdgeName = edge.End.Name;
                                for (int j = i + 1; j < edges.Count; j++)
                                {
                                    var edg = edges[j];
                                    if ((GraphNodeType)edg.End.Tag == GraphNodeType.RunwayEdge)
                                    {
                                        runwayEdgeName = edg.End.Name;
                                        break;
                                    }
                                    if ((GraphNodeType)edg.End.Tag == GraphNodeType.Holdshort)
                                    {
                                        break;
                                    }
                                }
                                description = string.Format("{0}", runwayEdgeName);
                                descriptionCoord = edge.End.Position;
                                itemType = TaxiwayPathItemType.Hold;
                                foundDescription = true;
                            }
                            else if (type == GraphNodeType.RunwayEdge)
                            {
                                description = string.Format("{0}", edge.End.Name);
                                descriptionCoord = edge.End.Position;
                                itemType = TaxiwayPathItemType.RunwayEdge;
                                foundDescription = true;
                            }
                            else if (previousTaxiwayName != edge.Name && !string.IsNullOrEmpty(edge.Name))
                            {
                                description = string.Format("{0}", edge.Name);
                                descriptionCoord = edge.End.Position;
                                previousTaxiwayName = edge.Name;
                                itemType = TaxiwayPathItemType.None;

                                foundDescription = true;
                            }
                            else
                            {
                                // Plain nodes feed the current leg; descriptive nodes become item
                                // locations and are not added to the leg geometry.
                                descriptionCoord = edge.End.Position;
                                coordinatesList.Add(descriptionCoord);
                            }

                            if (foundDescription)
                            {
                                stringBuilder.Append(description);
                                stringBuilder.Append(", ");

                                // Coordinates gathered before the first descriptive node are not
                                // cleared, since there is no current waypoint yet, so they end up
                                // in the first waypoint's leg.
                                if (currentWaypoint != null)
                                {
                                    var simpleount = new List<Vector2D>();
                                    foreach (var c in coordinatesList)
                                    {
                                        simpleount.Add(new Vector2D(c.Longitude, c.Latitude));
                                    }
                                    var simplePath = new List<Vector2D>();
                                    // Douglas-Peucker reduction drops points lying within
                                    // 0.0000125 of the simplified line, measured in the same
                                    // longitude and latitude units as the coordinates, passed as X
                                    // = longitude and Y = latitude.
                                    PathSimplificationUtils.DouglasPeuckerReduction(simpleount, 0, simpleount.Count - 1, 0.0000125, ref simplePath);

                                    coordinatesList.Clear();
                                    foreach (var v in simplePath)
                                    {
                                        coordinatesList.Add(new Coordinate(v.X, v.Y));
                                    }
                                    // The finished leg belongs to the previous descriptive item,
                                    // and ComputeLegDistance updates its distance from the new
                                    // coordinates.
                                    currentWaypoint.Coordinates = coordinatesList.ToArray();
                                    currentWaypoint.ComputeLegDistance();
                                    coordinatesList.Clear();
                                }

                                // A previous item at this spot is reused and only renamed, so its
                                // Action and Type carry over; otherwise a new item of the detected
                                // type is made.
                                currentWaypoint = FindNearbyTaxiwayItem(previousTaxiwayPathItems, descriptionCoord);
                                if (currentWaypoint == null)
                                {
                                    currentWaypoint = new TaxiwayPathItem
                                    {
                                        Name = description,
                                        Action = PathItemAction.None,
                                        Location = descriptionCoord,
                                        Type = itemType
                                    };
                                }
                                else
                                {
                                    currentWaypoint.Name = description;
                                }

                                // Inserting before the last entry keeps the destination item at
                                // the end while route items accumulate after the start in edge
                                // order.
                                taxiwayPathEditor.TaxiwayPathItems.Insert(taxiwayPathEditor.TaxiwayPathItems.Count - 1, currentWaypoint);
                            }
                        }

                        // The leg after the last descriptive node is assigned without
                        // simplification.
                        if (coordinatesList.Count > 0)
                        {
                            if (currentWaypoint != null)
                            {
                                currentWaypoint.Coordinates = coordinatesList.ToArray();
                                currentWaypoint.ComputeLegDistance();
                            }
                        }

                        // Items are filtered and merged into a new list. An item is kept when its
                        // TotalDistance is not below 2.5 or its type is destination, hold,
                        // parking, runway edge or start, so a plain taxiway item with a 1.0 leg is
                        // dropped. A kept item whose name equals the previous kept one, ignoring
                        // case, is folded into it.
                        var tmpTaxiwayPathItems = new List<TaxiwayPathItem>();
                        for (int i = 0; i < taxiwayPathEditor.TaxiwayPathItems.Count; i++)
                        {
                            var ti = taxiwayPathEditor.TaxiwayPathItems[i];

                            if (!(ti.TotalDistance < 2.5) ||
                                ti.Type == TaxiwayPathItemType.DestinationRunway ||
                                ti.Type == TaxiwayPathItemType.Hold ||
                                ti.Type == TaxiwayPathItemType.Parking ||
                                ti.Type == TaxiwayPathItemType.RunwayEdge ||
                                ti.Type == TaxiwayPathItemType.Start)
                            {
                                // Index 0 is added without a name comparison because there is
                                // nothing yet to merge with.
                                if (i == 0)
                                {
                                    tmpTaxiwayPathItems.Add(ti);
                                }
                                else
                                {
                                    var last = tmpTaxiwayPathItems[tmpTaxiwayPathItems.Count - 1];
                                    // Two consecutive "B" items, for example, become one item
                                    // whose coordinates are the first's followed by the second's,
                                    // with its leg distance recomputed; the second item itself,
                                    // with its Action, is not added.
                                    if (string.Compare(last.Name, ti.Name, true) == 0)
                                    {
                                        var coords = new List<Coordinate>();

                                        if (last.Coordinates != null)
                                        {
                                            coords.AddRange(last.Coordinates);
                                        }
                                        if (ti.Coordinates != null)
                                        {
                                            coords.AddRange(ti.Coordinates);
                                        }

                                        last.Coordinates = coords.ToArray();
                                        last.ComputeLegDistance();
                                    }
                                    else
                                    {
                                        tmpTaxiwayPathItems.Add(ti);
                                    }
                                }
                            }
                        }

                        taxiwayPathEditor.TaxiwayPathItems = tmpTaxiwayPathItems;

                        // With more than one hold position the first is set to Hold, and with
                        // exactly one it is set to None; later holds keep whatever Action they
                        // had, including a reused setting.
                        var holdPositions = new List<TaxiwayPathItem>();
                        for (int i = 0; i < taxiwayPathEditor.TaxiwayPathItems.Count; i++)
                        {
                            if (taxiwayPathEditor.TaxiwayPathItems[i].Type == TaxiwayPathItemType.Hold)
                            {
                                holdPositions.Add(taxiwayPathEditor.TaxiwayPathItems[i]);
                            }
                        }
                        if (holdPositions.Count > 1)
                        {
                            holdPositions[0].Action = PathItemAction.Hold;
                        }
                        else if (holdPositions.Count >= 1)
                        {
                            holdPositions[0].Action = PathItemAction.None;
                        }
                        stringBuilder.ToString().Trim().Trim(new char[] { ',' });
                        stringBuilder.Clear();

                        taxiwayPathString.Clear();
                        taxiwayPathString.Append(stringBuilder);

                        ShowPathEditor();
                        // The editor sits in the lower-left corner of the control's bounds: if
                        // ScaleForCurrentDPI returns its argument unchanged, bounds X 0 and Bottom
                        // 1000 give a 300 by 400 rectangle at (5, 595).
                        var xMargin = UIUtils.ScaleForCurrentDPI(5);
                        UpdatePathEditor(new Rectangle(TransformedBounds.X + xMargin,
                                                            TransformedBounds.Bottom - UIUtils.ScaleForCurrentDPI(400) - xMargin,
                                                            UIUtils.ScaleForCurrentDPI(300),
                                                            UIUtils.ScaleForCurrentDPI(400)));
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached after both success and a swallowed exception, so a new request is accepted
            // from here on.
            taxiPathUpdatePending = false;
        }

        /// <summary>
        /// Picks the runway whose centreline lies closest to location, counting only runways whose
        /// width exceeds the point's distance from the line through both ends. Both ends and the
        /// point are converted to world coordinates at the airport elevation, so distances are
        /// measured in 3D. foundIndex is -1 when no runway qualifies; runwayEnd starts as High.
        /// </summary>
        void GetNearestRunway(Coordinate location, Runway[] runways, out int foundIndex, out RunwayEnd runwayEnd)
        {
            double runwayDistance = double.MaxValue;
            runwayEnd = RunwayEnd.High;
            foundIndex = 0;
            var found = false;
            var index = 0;

            foreach (var runway in runways)
            {
                RunwayEndDefinition endDef;
                Vector3D high;
                Vector3D low;
                Vector3D p, tmp;

                endDef = runway.Definition.HighEnd;
                Geodesy.LatLonToWorld(Ellipsoid.Default, endDef.Location.LatitudeRad, endDef.Location.LongitudeRad, FlightSimUtils.ConvertFeetToMeters(runway.Airport.Definition.ElevationInFeet), out high, out tmp);
                endDef = runway.Definition.LowEnd;
                Geodesy.LatLonToWorld(Ellipsoid.Default, endDef.Location.LatitudeRad, endDef.Location.LongitudeRad, FlightSimUtils.ConvertFeetToMeters(runway.Airport.Definition.ElevationInFeet), out low, out tmp);
                // The point is placed at the same elevation as the runway ends, so height
                // differences do not add to its distance from the line.
                Geodesy.LatLonToWorld(Ellipsoid.Default, location.LatitudeRad, location.LongitudeRad, FlightSimUtils.ConvertFeetToMeters(runway.Airport.Definition.ElevationInFeet), out p, out tmp);

                // With a width of 45, a point 30 from the line qualifies and one 50 away does not;
                // among qualifiers the smallest distance wins, and the earlier runway wins a tie.
                var dist = MathUtils.DistanceFromLine(ref low, ref high, ref p);
                var closestPointOnLine = MathUtils.ClosestPointOnLine(ref low, ref high, ref p);

                if (dist < runway.Definition.Width && dist < runwayDistance)
                {
                    var highDist = Geodesy.DistanceW(Ellipsoid.Default, p, high);
                    var lowDist = Geodesy.DistanceW(Ellipsoid.Default, p, low);

                    // runwayEnd becomes Low when the point is farther from the high end than from
                    // the low end.
                    if (highDist > lowDist)
                    {
                        runwayEnd = RunwayEnd.Low;
                    }
                    foundIndex = index;
                    runwayDistance = dist;
                    found = true;
                }

                index++;
            }
            if (!found)
            {
                foundIndex = -1;
            }
        }

        /// <summary>
        /// Returns the item of previousItems whose Location lies within 0.1 of position by geodesic
        /// distance, or null. When several qualify the last one in the list is returned, since
        /// later matches overwrite earlier ones.
        /// </summary>
        TaxiwayPathItem FindNearbyTaxiwayItem(List<TaxiwayPathItem> previousItems, Coordinate position)
        {
            if (previousItems == null)
            {
                return null;
            }
            TaxiwayPathItem foundIem = null;

            foreach (var ti in previousItems)
            {
                var distance = Geodesy.Distance(Ellipsoid.Default, ti.Location.LatitudeRad, ti.Location.LongitudeRad, position.LatitudeRad, position.LongitudeRad);
                if (distance < 0.1)
                {
                    foundIem = ti;
                }
            }
            return foundIem;
        }

        /// <summary>
        /// Draws the flight plan: each waypoint's symbol first, then a white, black-outlined line
        /// through the waypoints placed on the ellipsoid at altitude 0 and joined by geodesic
        /// segments. When both a previous and a next waypoint are set, the white line breaks after
        /// the previous waypoint and the leg to the next one is drawn in violet instead. Save and
        /// Restore bracket the style and transform changes.
        /// </summary>
        void RenderFlightPlan(RenderingContext context, LineGeometryContext lineGeometryContext, FlightPlan flightPlan)
        {
            foreach (var wp in flightPlan.Waypoints)
            {
                mapTilesManager.RenderMapItem(context, lineGeometryContext, wp.WaypointInfo, wp.Altitude);
            }

            lineGeometryContext.Save();
            lineGeometryContext.BeginLine();

            lineGeometryContext.SetWidth(2);
            lineGeometryContext.SetOutlineWidth(1);
            lineGeometryContext.SetColor(Microsoft.Xna.Framework.Color.White);
            lineGeometryContext.SetOutlineColor(Microsoft.Xna.Framework.Color.Black);
            // Points are passed in world coordinates, and this camera-space transform maps them
            // onto the screen for both lines.
            lineGeometryContext.SetTransform(mapTilesManager.CameraSpaceWorldD);
            bool first = true;

            Vector3D tap;
            Vector3D tan;

            foreach (var wp in flightPlan.Waypoints)
            {
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(wp.Location.Latitude),
                                                       MathHelperD.ToRadians(wp.Location.Longitude),
                                                       0, out tap, out tan);

                // lastWaypointBeforeNext holds only for the previous waypoint of an active leg,
                // and only when both ends of that leg exist.
                var lastWaypointBeforeNext = (flightPlan.PreviousWaypoint != null &&
                                              flightPlan.NextWaypoint != null &&
                                              wp == flightPlan.PreviousWaypoint);

                // With waypoints W1, W2 as previous, W3 as next and W4: W1 starts the line and W2
                // is joined; first then turns true, so W3 starts a new line and W4 is joined,
                // leaving the W2 to W3 gap for the violet leg. If W1 is itself the previous
                // waypoint, no line starts there and the white line begins at W2.
                if (first)
                {
                    if (!lastWaypointBeforeNext)
                    {
                        first = false;
                        lineGeometryContext.MoveTo(tap.X, tap.Y, tap.Z);
                    }
                }
                else
                {
                    lineGeometryContext.GeodesicTo(tap.X, tap.Y, tap.Z, Ellipsoid.Default);
                }
                first |= lastWaypointBeforeNext;
            }

            lineGeometryContext.Stroke();

            Vector3D purple;
            Vector3D targetPurple;
            Vector3D tmp;
            // The violet line marks the active leg and is drawn only when both its previous and
            // next waypoints are known.
            if (flightPlan.PreviousWaypoint != null && flightPlan.NextWaypoint != null)
            {
                lineGeometryContext.BeginLine();
                lineGeometryContext.SetWidth(2);
                lineGeometryContext.SetOutlineWidth(1);
                lineGeometryContext.SetColor(Microsoft.Xna.Framework.Color.Violet);
                lineGeometryContext.SetOutlineColor(Microsoft.Xna.Framework.Color.Black);

                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(flightPlan.PreviousWaypoint.Location.Latitude),
                                                       MathHelperD.ToRadians(flightPlan.PreviousWaypoint.Location.Longitude),
                                                       0, out purple, out tmp);
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(flightPlan.NextWaypoint.Location.Latitude),
                                                       MathHelperD.ToRadians(flightPlan.NextWaypoint.Location.Longitude),
                                                       0, out targetPurple, out tmp);


                lineGeometryContext.MoveTo(purple.X, purple.Y, purple.Z);
                lineGeometryContext.GeodesicTo(targetPurple.X, targetPurple.Y, targetPurple.Z, Ellipsoid.Default);
                lineGeometryContext.Stroke();
            }

            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Draws two autopilot guides for the current aircraft. With altitude hold on, an arc
        /// across the course marks where the target altitude would be reached at the current
        /// vertical and ground speeds. With heading mode on and neither approach nor LNAV active, a
        /// line runs from the aircraft along the selected heading. Both read live aircraft state
        /// each call and keep smoothing and fade state in fields.
        /// </summary>
        void RenderAutopilotHelpers(RenderingContext context)
        {
            if (InfiniteRunwayCore.Instance.CurrentAircraft != null &&
                InfiniteRunwayCore.Instance.CurrentAircraft.Systems != null &&
                InfiniteRunwayCore.Instance.CurrentAircraft.State != null &&
                InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot != null)
            {
                if (InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.EnableAltitude)
                {
                    var vertSpeedFeet = FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(InfiniteRunwayCore.Instance.CurrentAircraft.State.VerticalSpeed);
                    // targetAltDiff is unsigned, so climbs and descents are handled alike.
                    var targetAltDiff = Math.Abs(InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.TargetAltitude -
                                                 InfiniteRunwayCore.Instance.CurrentAircraft.State.AltitudeMSL);

                    // When vertical speed is zero this divides by zero and yields infinity, and
                    // that frame's estimate is left out of the smoothing. The comparison then decides
                    // whether anything is drawn.
                    var minutesRequiredToReachTarget = targetAltDiff / Math.Abs(vertSpeedFeet);

                    // Ground speed times minutes to target, scaled by the constant, gives the
                    // distance ahead; a ground speed of 300 and 2 minutes give about 18524.
                    var distanceToAltitude = (float)(InfiniteRunwayCore.Instance.CurrentAircraft.State.GroundSpeedKts * minutesRequiredToReachTarget * 30.87320574162679);

                    if (!float.IsInfinity(distanceToAltitude) && !float.IsNaN(distanceToAltitude))
                    {
                        // Exponential smoothing: each accepted frame moves the stored distance
                        // 1.6% of the way to the new estimate, so 1000 with a new estimate of 2000
                        // becomes 1016, damping jitter in vertical speed.
                        altitudeReachPointDistance += (distanceToAltitude - altitudeReachPointDistance) * 0.016f;
                    }

                    // Nothing is drawn while the smoothed distance is 500 or less or the aircraft
                    // is within 100 of the target altitude.
                    if (altitudeReachPointDistance > 500 && targetAltDiff > 100)
                    {
                        double lat;
                        double lon;
                        // The reach point lies altitudeReachPointDistance ahead along the true
                        // course; its projected distance from the aircraft on the map becomes the
                        // arc radius.
                        Geodesy.Destination(MathHelperD.ToRadians(InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Latitude),
                                            MathHelperD.ToRadians(InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Longitude),
                                            altitudeReachPointDistance,
                                            MathHelperD.ToRadians(InfiniteRunwayCore.Instance.CurrentAircraft.State.CourseTrue),
                                            out lat, out lon);

                        var altitudeReachPoint = this.mapTilesManager.ToMap(MathHelperD.ToDegrees(lat), MathHelperD.ToDegrees(lon), out float mz);
                        var acPos = this.mapTilesManager.ToMap(InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Latitude,
                                                    InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Longitude, out mz);

                        var heading = MathHelperD.ToRadians(InfiniteRunwayCore.Instance.CurrentAircraft.State.CourseTrue);
                        var radius = (altitudeReachPoint - acPos).Length();
                        context.BeginPath();
                        // alpha is the arc's half-width in radians, capped at 0.25: a distance of
                        // 8000 gives 1/(8000 × 0.0005) = 0.25, while 20000 gives 0.1, so the arc
                        // narrows as the point gets farther away.
                        var alpha = Math.Min(0.25f, 1.0f / (this.altitudeReachPointDistance * 0.0005f));
                        var arcRadius = radius;
                        // The arc spans alpha either side of the heading, with both bounds shifted
                        // by π/2 before AddArc receives them.
                        context.AddArc(acPos.X, acPos.Y, arcRadius, (float)(heading - alpha - (Math.PI / 2)), (float)(heading + alpha - (Math.PI / 2)));
                        context.Stroke(Microsoft.Xna.Framework.Color.LightBlue, 2);
                        context.ClosePath(false);
                    }
                }

                // Heading guidance is drawn only when the autopilot follows the heading bug
                // itself, not an approach or LNAV.
                if (InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.EnableHeading &&
                    !InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.EnableApproach &&
                    !InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.EnableLNAV)
                {
                    var autopilotCourse = InfiniteRunwayCore.Instance.CurrentAircraft.Systems.Autopilot.TargetHeading;

                    var acPos = this.mapTilesManager.ToMap(InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Latitude,
                                                InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Longitude, out float mz);

                    // The line length follows zoom: a camera altitude of 100000 gives 50000, and
                    // anything above 300000 hits the 150000 cap.
                    var hdgLength = Math.Min(150000.0, Camera.Altitude * 0.5);

                    double lat;
                    double lon;
                    // The selected magnetic heading is converted to true, matching the true course
                    // used for the altitude arc.
                    Geodesy.Destination(MathHelperD.ToRadians(InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Latitude),
                                        MathHelperD.ToRadians(InfiniteRunwayCore.Instance.CurrentAircraft.State.Location.Longitude),
                                        hdgLength,
                                        MathHelperD.ToRadians(FlightSimUtils.ConvertMagneticHeadingToTrue(autopilotCourse)),
                                        out lat, out lon);

                    var trueHeadingPoint = this.mapTilesManager.ToMap(MathHelperD.ToDegrees(lat), MathHelperD.ToDegrees(lon), out mz);

                    // After headingTrackIndicatorTime passes 1.5 the target opacity drops to 0;
                    // this method only resets the timer and never advances it.
                    if (this.headingTrackIndicatorTime > 1.5f)
                    {
                        this.apHeadingTargetOpacity = 0.0f;
                    }

                    // A changed heading bug restarts the timer and sets the target opacity to 1
                    // after the timeout check, so a change in the same call the timer expired
                    // still ends with the target at 1.
                    if (this.lastAPHeading != autopilotCourse)
                    {
                        //this code gets run once when the autopilot heading bug is first changed
                        this.headingTrackIndicatorTime = 0.0f;
                        this.apHeadingTargetOpacity = 1.0f;
                        this.lastAPHeading = autopilotCourse;
                    }
                    // The line is drawn with apHeadingOpacity, not the target value set above, and
                    // is skipped entirely at 0.05 or below.
                    if (this.apHeadingOpacity > 0.05f)
                    {
                        context.PushOpacity(this.apHeadingOpacity);
                        context.BeginPath();
                        context.AddLine(acPos.X, acPos.Y, trueHeadingPoint.X, trueHeadingPoint.Y);
                        context.Stroke(Microsoft.Xna.Framework.Color.LightBlue, 2);
                        context.ClosePath(false);
                        context.Pop();
                    }
                }
            }
        }
    }
}
