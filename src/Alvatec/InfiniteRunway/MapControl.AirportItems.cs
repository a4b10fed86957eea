/*
 * Draws the airport layer of the map and handles the controller's taxi route editing on it.
 * RenderAirportItems draws several things: the start locations, the aircraft taxiway lines, the
 * taxi route stored on a flight strip, the current A* routes, and the editor's route points with
 * labels. Two replay helpers draw an aircraft's recorded track and a blinking locator circle. A
 * press hit-tests the editor items, and a long press can pick a requested point or insert one on
 * an A* route. A later move snaps that point onto the nearest taxiway or runway segment. Send
 * turns the editor items into a GroundTaxiResponse on the strip, and every path ends by clearing
 * the shared route fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;

using RenleLix.Cloud.Multiplayer.Shared;

using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public sealed partial class MapControl : Canvas
    {
        /// <summary>
        /// The controller's taxi route editing: the editor of the route items, the points asked
        /// for, the routes found between them, the aircraft they are for, the point being dragged
        /// and the editor item pressed.
        /// </summary>
        private TaxiPathEditor taxiwayPathEditor;
        /// <summary>
        /// Points the controller asked the route to pass through, in route order. They are drawn as
        /// white circles, inserted by a long press and replaced while dragging. Null after
        /// ClearTaxiwayPath.
        /// </summary>
        private List<Coordinate> taxiPathRequestedPoints;
        /// <summary>
        /// Routes found between the requested points, drawn in magenta. While this is null, a long
        /// press neither picks nor inserts a requested point.
        /// </summary>
        private AStarPath[] currentTaxiAStarPaths;
        /// <summary>
        /// Aircraft the route is being edited for. Its category turns too-small taxiway lines red,
        /// and it receives the message when the route ends at parking.
        /// </summary>
        private NetworkedAircraft taxiGraphCurrentAircraft;
        private bool taxiPathUpdatePending;
        /// <summary>
        /// Index in taxiPathRequestedPoints of the point being dragged, or -1 when none. Set by
        /// TaxiwayGraphPressed and read by TaxiwayGraphMoved.
        /// </summary>
        private int movingPointIndex = -1;
        /// <summary>
        /// Editor item found within the press radius on the last press, or null. It is reset at the
        /// start of every press.
        /// </summary>
        private TaxiwayPathItem pressedTaxiwayPathItem;
        private StringBuilder taxiwayPathString = new StringBuilder();

        /// <summary>
        /// Draws the recorded track of a replayed aircraft as one dark gray line in world space,
        /// only for aircraft whose ID is in FilteredUsers and that have a story.
        /// </summary>
        private void RenderReplayFlightTrack(LineGeometryContext lineGeometryContext, NetworkedAircraft aircraft)
        {
            // A null FilteredUsers means no track is drawn for any aircraft.
            if (FilteredUsers != null && FilteredUsers.Contains(aircraft.ID))
            {
                if (LiveReplaySystem.AircraftStories.TryGetValue(aircraft.ID, out var story))
                {
                    // Save and Restore bracket the transform and width changes so that later
                    // drawing with the same context is not affected.
                    lineGeometryContext.Save();
                    lineGeometryContext.SetTransform(mapTilesManager.CameraSpaceWorldD);

                    lineGeometryContext.SetOutlineWidth(0);
                    lineGeometryContext.SetWidth(1);

                    // The index reads both story lists, and the count comes from Longitudes.
                    // Stored values are in degrees and are converted to radians before projection.
                    for (int i = 0; i < story.Longitudes.Count; i++)
                    {
                        Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(story.Latitudes[i]), MathHelperD.ToRadians(story.Longitudes[i]), 0, out var world, out var gradient);

                        if (i == 0)
                        {
                            lineGeometryContext.MoveTo(world.X, world.Y, world.Z);
                        }
                        else
                        {
                            // Each following point is joined along a geodesic on the default
                            // ellipsoid instead of a straight chord.
                            lineGeometryContext.GeodesicTo(world.X, world.Y, world.Z, Ellipsoid.Default);
                        }
                    }

                    lineGeometryContext.SetColor(Color.DarkGray);
                    lineGeometryContext.Stroke();
                    lineGeometryContext.Restore();
                }
            }
        }

        /// <summary>
        /// Draws a violet circle that blinks over the located aircraft for three seconds after
        /// locatePlaneWatch was started.
        /// </summary>
        private void RenderReplayAircraftLocator(RenderingContext context, NetworkedAircraft aircraft, Vector2 screenPosition)
        {
            if (locatedPlaneID == aircraft.ID && locatePlaneWatch.ElapsedMilliseconds < 3000)
            {
                // Dividing by 250 gives 12 phases in 3000 ms, and only the even ones draw. For
                // example, 600 ms gives phase 2 and the circle is shown, while 800 ms gives phase
                // 3 and it is hidden.
                if ((locatePlaneWatch.ElapsedMilliseconds/250)%2==0)
                {
                    context.DrawCircle(screenPosition.X, screenPosition.Y, UIUtils.ScaleForCurrentDPI(50), Color.Violet, 2, 0, 360);
                }
            }
        }

        /// <summary>
        /// Adds the editor to the current page's UI manager only once, so repeated calls do not add
        /// duplicate children, and then shows it.
        /// </summary>
        private void ShowPathEditor()
        {
            if (!WindowContainer.Instance.CurrentPage.UIManager.Children.Contains(taxiwayPathEditor))
            {
                WindowContainer.Instance.CurrentPage.UIManager.AddChild(taxiwayPathEditor);
            }

            taxiwayPathEditor.Visibility = true;
        }

        private void TaxiwayPathEditor_Send(object sender, EventArgs e)
        {
            SendTaxiMessage();
        }

        private void TaxiwayPathEditor_Cancel(object sender, EventArgs e)
        {
            ClearTaxiwayPath();
        }

        /// <summary>
        /// Drops the requested points, the found routes, the target aircraft and the editor's items
        /// together, so that nothing from the old route is drawn or sent. movingPointIndex and
        /// pressedTaxiwayPathItem are left as they are.
        /// </summary>
        private void ClearTaxiwayPath()
        {
            currentTaxiAStarPaths = null;
            taxiGraphCurrentAircraft = null;
            taxiPathRequestedPoints = null;
            // The editor may not exist yet, so its items are reset only when it does.
            if (taxiwayPathEditor != null)
            {
                taxiwayPathEditor.TaxiwayPathItems = null;
            }
        }

        /// <summary>
        /// Shows the editor at the given bounds and asks it to refresh from its current items. The
        /// editor must already exist.
        /// </summary>
        private void UpdatePathEditor(Rectangle bounds)
        {
            taxiwayPathEditor.Visibility = true;
            taxiwayPathEditor.Bounds = bounds;
            taxiwayPathEditor.UpdateData();
        }

        /// <summary>
        /// Picks one airport, then draws its layers. Screen-space items are drawn with context, and
        /// world-space lines are drawn with lineGeometryContext under the camera transform. Each
        /// layer needs the camera altitude to be below its own limit.
        /// </summary>
        private void RenderAirportItems(RenderingContext context, LineGeometryContext lineGeometryContext)
        {
            AirportPackageDataModel airportDataModel = null;
            Airport airport = null;
            // A non-aircraft entity (a controller) uses its own airport. Otherwise the user
            // aircraft's nearest airport is used, but only when that airport has scenery data.
            if (Entity != null && Entity.Type != ATCEntityType.Aircraft)
            {
                AirportDefinition airportDefinition = GetEntityAirport();
                if (airportDefinition != null)
                {
                    airport = InfiniteRunwayCore.Instance.AirportManager.GetAirport(airportDefinition);
                    airportDataModel = airport?.sceneryDataModel;
                }
            }
            else if (UserAircraft.Instance != null && UserAircraft.Instance.State != null && UserAircraft.Instance.State.NearestAirport != null)
            {
                if (UserAircraft.Instance.State.NearestAirport.sceneryDataModel != null)
                {
                    airportDataModel = UserAircraft.Instance.State.NearestAirport.sceneryDataModel;
                    airport = UserAircraft.Instance.State.NearestAirport;
                }
            }

            // Both the airport and its scenery model are needed. Without them nothing at all is
            // drawn.
            if (airport != null && airportDataModel != null)
            {
                int index = -1;

                // The counter is declared outside the loop so that the taxiway loop below can
                // reuse it.
                int i;
                for (i = 0; i < airportDataModel.StartLocations.Count; i++)
                {
                    int objectID = airportDataModel.StartLocations[i];
                    // The object is cast with as, so every ID in StartLocations is taken to map to
                    // a start location.
                    SceneryManagerStartLocation startLocation = airportDataModel.GetObjectInfo(objectID) as SceneryManagerStartLocation;

                    Vector2 startLocationPosition = mapTilesManager.ToMap(new Coordinate(startLocation.longitude, startLocation.latitude), out float gradient);

                    Color color = Color.LightBlue;
                    bool draw = true;
                    // With a user aircraft present, a start location is drawn only when its size
                    // is unknown or, cast to Category, is at least the aircraft's category.
                    // Without a user aircraft, every start location is drawn.
                    if (UserAircraft.Instance != null)
                    {
                        draw = false;
                        if (startLocation.Size == RampSize.Unknown)
                        {
                            draw = true;
                        }

                        if ((Category)startLocation.Size >= UserAircraft.Instance.AircraftDataModel.ConfigurationPackage.Category)
                        {
                            draw = true;
                        }

                        if ((Category)startLocation.Size >= UserAircraft.Instance.AircraftDataModel.ConfigurationPackage.Category)
                        {
                            draw = true;
                        }

                    }

                    if (draw == false)
                    {
                        continue;
                    }

                    // Start location dots appear below 2500 of camera altitude, and name labels
                    // only below 200.
                    if (Camera.Altitude < 2500)
                    {
                        context.FillCircle(startLocationPosition.X, startLocationPosition.Y, UIUtils.ScaleForCurrentDPI(3), Color.LightBlue);
                    }

                    if (Camera.Altitude < 200)
                    {
                        // StartLocationID
                        stringBuilder.Clear();
                        stringBuilder.Append(startLocation.Name);
                        int startLocationFontID = UIUtils.GetFontForCurrentDpi("Consolas", 8);
                        var startLocationFontSize = context.MeasureString(startLocationFontID, stringBuilder);
                        int startLocationPadding = UIUtils.ScaleForCurrentDPI(5);
                        Color startLocationFontColor = Color.White;

                        // The box is centered on the point horizontally and sits above it, with
                        // padding on each side. Its top is one text height plus two paddings above
                        // the point.
                        Rectangle startLocationBounds = new Rectangle((int) (startLocationPosition.X - startLocationFontSize.X / 2 - startLocationPadding),
                            (int) (startLocationPosition.Y - startLocationFontSize.Y - startLocationPadding * 2),
                            (int) startLocationFontSize.X + startLocationPadding * 2, (int) startLocationFontSize.Y + startLocationPadding);
                        context.DrawRectangle(startLocationBounds, new Color(Color.Black, 0.75f), startLocationFontColor, 1, UIUtils.ScaleForCurrentDPI(3));
                        // The black string is drawn one pixel down and right first, then the white
                        // string over it, which gives the name a drop shadow.
                        context.DrawString(stringBuilder, startLocationBounds.X + 1, startLocationBounds.Y + 1, startLocationBounds.Width, startLocationBounds.Height, startLocationFontID, Color.Black, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.Center);
                        context.DrawString(stringBuilder, startLocationBounds.X, startLocationBounds.Y, startLocationBounds.Width, startLocationBounds.Height, startLocationFontID, Color.White, TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter | TextFormatFlags.Center);
                    }
                }

                // Taxiway lines, taxi routes and route points are all drawn only below 10000 of
                // camera altitude.
                if (Camera.Altitude < 10000)
                {
                    lineGeometryContext.Save();
                    lineGeometryContext.SetTransform(mapTilesManager.CameraSpaceWorldD);

                    lineGeometryContext.SetOutlineWidth(0);
                    // An aircraft entity gets thin 0.25 lines. Other entities get width 1.
                    if (entity != null && entity.Type == ATCEntityType.Aircraft)
                    {
                        lineGeometryContext.SetWidth(0.25);
                    }
                    else
                    {
                        lineGeometryContext.SetWidth(1);
                    }

                    // Taxiway lines are batched by color. Consecutive lines of the same color
                    // build one line and are stroked together. A stroke happens only when the
                    // color changes and once more at the end.
                    LineType lastLineType = LineType.None;
                    Color lastColor = Color.Red;
                    lineGeometryContext.BeginLine();

                    // taxiway lines
                    for (i = 0; i < airportDataModel.TaxiwayLines.Count; i++)
                    {
                        int objectID = airportDataModel.TaxiwayLines[i];
                        var taxiwayLine = airportDataModel.GetObjectInfo(objectID) as SceneryManagerTaxiwayLine;

                        // Only lines whose usage is aircraft are drawn. Other lines do not change
                        // the color state.
                        if (taxiwayLine.Usage == Usage.Aircraft)
                        {
                            var color = Color.Orange;
                            // lastLineType still holds the previous aircraft line's paint type
                            // here, because it is updated only below. So the gray or orange choice
                            // follows the line processed just before this one.
                            if (lastLineType == LineType.SmallDash)
                            {
                                color = Color.LightGray;
                            }
                            else
                            {
                                color = Color.Orange;
                            }


                            if (taxiGraphCurrentAircraft != null && taxiGraphCurrentAircraft.AircraftDataModel != null)
                            {
                                // A line whose category is below the route aircraft's category is
                                // drawn red, marking taxiways too small for it.
                                if (taxiwayLine.Category < taxiGraphCurrentAircraft.AircraftDataModel.ConfigurationPackage.Category)
                                {
                                    color = Color.Red;
                                }
                            }
                            lastLineType = taxiwayLine.PaintLineType;

                            // When entry 0 is not an aircraft line, lastColor keeps its red start
                            // value. The first aircraft line then flushes the still empty batch
                            // before switching color.
                            if (i == 0)
                            {
                                lastColor = color;
                            }

                            // On a color change, the batch gathered so far is stroked in the old
                            // color and a new line is begun in the new one.
                            if (lastColor != color && i != 0)
                            {
                                lineGeometryContext.SetColor(lastColor);
                                lineGeometryContext.Stroke();

                                lastColor = color;
                                lineGeometryContext.BeginLine();
                            }

                            bool firstPoint = true;

                            foreach (var pathNode in taxiwayLine.Coordinates)
                            {
                                Geodesy.LatLonToWorld(Ellipsoid.Default, pathNode.Location.LatitudeRad, pathNode.Location.LongitudeRad, 0, out Vector3D world, out Vector3D gradient);

                                // Each taxiway line starts with MoveTo, so separate lines in the
                                // same batch are not joined to each other.
                                if (firstPoint)
                                {
                                    lineGeometryContext.MoveTo(world.X, world.Y, world.Z);
                                    firstPoint = false;
                                }
                                else
                                {
                                    lineGeometryContext.LineTo(world.X, world.Y, world.Z);
                                }
                            }
                        }
                    }
                    // Strokes the last batch, which no color change has flushed.
                    lineGeometryContext.SetColor(lastColor);
                    lineGeometryContext.Stroke();

                    // Taxi paths
                    TaxiwayPathItem[] taxiwayPathItems = null;

                    // The route stored on the ATC manager's current flight strip comes first. Only
                    // when that is missing is the selected aircraft's own strip used.
                    if (InfiniteRunwayCore.Instance.ATCManager.AircraftFlightStrip != null && InfiniteRunwayCore.Instance.ATCManager.AircraftFlightStrip.CurrentTaxiPathItems != null)
                    {
                        taxiwayPathItems = InfiniteRunwayCore.Instance.ATCManager.AircraftFlightStrip.CurrentTaxiPathItems;
                    }
                    else
                    {
                        if (SelectedItem is NetworkedAircraft aircraft)
                        {
                            var fs = ATCFlightStripsManager.GetFlightStrip(aircraft.ID);
                            if (fs != null)
                            {
                                taxiwayPathItems = fs.CurrentTaxiPathItems;
                            }
                        }
                    }

                    if (taxiwayPathItems != null)
                    {
                        stringBuilder.Clear();

                        // The route is drawn as a wide line with a black outline, so it stands out
                        // over the thin taxiway lines.
                        lineGeometryContext.SetOutlineWidth(2);
                        lineGeometryContext.SetWidth(4);
                        lineGeometryContext.BeginLine();

                        if (taxiwayPathItems != null)
                        {
                            // All items are drawn as one continuous polyline. Only the very first
                            // coordinate starts with MoveTo, so the last point of one item joins
                            // the first point of the next.
                            bool first = true;

                            for (int index2 = 0; index2 < taxiwayPathItems.Length; index2++)
                            {
                                TaxiwayPathItem taxiwayPathItem = taxiwayPathItems[index2];

                                if (taxiwayPathItem.Coordinates != null)
                                {
                                    foreach (var pathNode in taxiwayPathItem.Coordinates)
                                    {
                                        Geodesy.LatLonToWorld(Ellipsoid.Default, pathNode.LatitudeRad, pathNode.LongitudeRad, 0, out Vector3D world, out Vector3D gradient);

                                        if (first)
                                        {
                                            lineGeometryContext.MoveTo(world.X, world.Y, world.Z);
                                            first = false;
                                        }
                                        else
                                        {
                                            lineGeometryContext.LineTo(world.X, world.Y, world.Z);
                                        }
                                    }
                                }
                            }
                        }

                        lineGeometryContext.SetOutlineColor(Color.Black);

                        // The stored route is magenta when a user aircraft exists and light green
                        // otherwise.
                        Color color = UserAircraft.Instance != null ? Color.Magenta : Color.LightGreen;

                        lineGeometryContext.SetColor(color);
                        lineGeometryContext.Stroke();
                    }

                    // Taxi paths
                    if (currentTaxiAStarPaths != null)
                    {
                        stringBuilder.Clear();

                        lineGeometryContext.SetOutlineWidth(2);
                        lineGeometryContext.SetWidth(4);
                        lineGeometryContext.BeginLine();

                        if (currentTaxiAStarPaths != null)
                        {
                            bool first = true;

                            // For the first edge, MoveTo its start and LineTo its end. Each later
                            // edge adds only its end point, so the line joins each edge's end to
                            // the next edge's end.
                            for (int index2 = 0; index2 < currentTaxiAStarPaths.Length; index2++)
                            {
                                foreach (var edge in currentTaxiAStarPaths[index2].Edges)
                                {
                                    Geodesy.LatLonToWorld(Ellipsoid.Default, edge.Start.Position.LatitudeRad, edge.Start.Position.LongitudeRad, 0, out Vector3D worldStart, out Vector3D gradient);
                                    Geodesy.LatLonToWorld(Ellipsoid.Default, edge.End.Position.LatitudeRad, edge.End.Position.LongitudeRad, 0, out Vector3D worldEnd, out gradient);

                                    if (first)
                                    {
                                        lineGeometryContext.MoveTo(worldStart.X, worldStart.Y, worldStart.Z);
                                        lineGeometryContext.LineTo(worldEnd.X, worldEnd.Y, worldEnd.Z);
                                        first = false;
                                    }
                                    else
                                    {
                                        lineGeometryContext.LineTo(worldEnd.X, worldEnd.Y, worldEnd.Z);
                                    }
                                }
                            }
                        }

                        lineGeometryContext.SetOutlineColor(Color.Black);

                        Color color = Color.Magenta;

                        lineGeometryContext.SetColor(color);
                        lineGeometryContext.Stroke();
                    }

                    // Restores the state saved before the taxiway lines, so the drawing below
                    // happens in screen space through context.
                    lineGeometryContext.Restore();

                    // Requested points and route labels are drawn only while a route is being
                    // edited, that is, when both the points and the editor's items exist.
                    if (taxiPathRequestedPoints != null && taxiwayPathEditor != null && taxiwayPathEditor.TaxiwayPathItems != null)
                    {
                        // draw requested points
                        for (int requestedPointIndex = 0; requestedPointIndex < taxiPathRequestedPoints.Count; requestedPointIndex++)
                        {
                            Coordinate a = taxiPathRequestedPoints[requestedPointIndex];
                            // ToMap projects the coordinate to map pixels. The gradient it returns
                            // is not needed here.
                            Vector2 m = mapTilesManager.ToMap(a, out _);

                            int taxiwayPointRadius = UIUtils.ScaleForCurrentDPI(3);
                            context.DrawCircle((int) m.X, (int) m.Y, taxiwayPointRadius, Color.White, 2, 0, 360);
                        }

                        // route points
                        int taxiPathFontID = UIUtils.GetFontForCurrentDpi("Consolas", 8);
                        for (int pathIndex = 0; pathIndex < taxiwayPathEditor.TaxiwayPathItems.Count; pathIndex++)
                        {
                            TaxiwayPathItem taxiwayPath = taxiwayPathEditor.TaxiwayPathItems[pathIndex];

                            // Runway edge items get no circle or label, so the Edge branch inside
                            // this block is never reached.
                            if (taxiwayPath.Type != TaxiwayPathItemType.RunwayEdge)
                            {
                                Vector2 pathPosition = mapTilesManager.ToMap(taxiwayPath.Location, out _);

                                int taxiwayPathRadius = UIUtils.ScaleForCurrentDPI(3);
                                context.DrawCircle((int) pathPosition.X, (int) pathPosition.Y, taxiwayPathRadius, Color.LightGreen, 2, 0, 360);

                                stringBuilder.Clear();
                                if (taxiwayPath.Type == TaxiwayPathItemType.DestinationRunway)
                                {
                                    stringBuilder.Append("Runway ");
                                }
                                else if (taxiwayPath.Type == TaxiwayPathItemType.Hold)
                                {
                                    stringBuilder.Append("Hold ");
                                }
                                else if (taxiwayPath.Type == TaxiwayPathItemType.RunwayEdge)
                                {
                                    stringBuilder.Append("Edge ");
                                }

                                stringBuilder.AppendFormat("{0}", taxiwayPath.Name);

                                if (taxiwayPath.Action == PathItemAction.Hold)
                                {
                                    stringBuilder.AppendFormat(" Hold");
                                }

                                var pathNameFontSize = context.MeasureString(taxiPathFontID, stringBuilder);

                                // The label box is first centered above the point. It is then
                                // grown by 2 on each side, lifted 10 DPI-scaled pixels, and
                                // finally moved inside the control's bounds so that labels near
                                // the edge stay visible.
                                var bounds2 = new Rectangle((int) (pathPosition.X - pathNameFontSize.X / 2), (int) (pathPosition.Y - pathNameFontSize.Y),
                                    (int) pathNameFontSize.X, (int) pathNameFontSize.Y);
                                bounds2.Inflate(UIUtils.ScaleForCurrentResolution(2), UIUtils.ScaleForCurrentResolution(2));
                                bounds2.Y -= UIUtils.ScaleForCurrentDPI(10);
                                UIUtils.FitInBounds(ref bounds2, TransformedBounds);
                                context.DrawRectangle(bounds2, Theme.TransparentBackground, Color.Transparent, UIUtils.ScaleForCurrentDPI(2), UIUtils.ScaleForCurrentDPI(5));
                                context.DrawRectangle(bounds2, Theme.TransparentBackground, Color.Transparent, UIUtils.ScaleForCurrentDPI(2), UIUtils.ScaleForCurrentDPI(5));
                                context.DrawRectangle(bounds2, Theme.TransparentBackground, Color.Gray, UIUtils.ScaleForCurrentDPI(2), UIUtils.ScaleForCurrentDPI(5));
                                // The label is drawn in white, aligned to the bottom center of the
                                // box.
                                context.DrawString(stringBuilder, ref bounds2, taxiPathFontID, Color.White, VerticalAlignment.Bottom, HorizontalAlignment.Center);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The airport of the controller's entity, from the aviation data.
        /// </summary>
        private AirportDefinition GetEntityAirport()
        {
            // Resolves the entity's airport through the aviation data by its ICAO code. Returns
            // null when there is no entity or the entity has no airport.
            if (Entity == null || Entity.AirportDefinition == null)
                return null;
            return InfiniteRunwayCore.Instance.AviationDataManager.GetAirportDefinition(Entity.AirportDefinition.ICAO);
        }

        /// <summary>
        /// The controller's strip control of the aircraft, or null.
        /// </summary>
        private ATCFlightProgressStripControl GetFlightProgressStripControl(NetworkedAircraft aircraft)
        {
            // List Find returns the first control whose strip equals the aircraft's strip, or
            // null. A control without a strip never matches.
            return aircraft == null ? null : FlightProgressStripControlsManager.Controls.Find(x => x.FlightProgressStrip != null && x.FlightProgressStrip == aircraft.FlightProgressStrip);
        }

        /// <summary>
        /// Sends the edited route as a taxi clearance, chosen by the type of the last editor item.
        /// The editor items must exist and be non-empty, because Last throws on an empty sequence.
        /// The route is cleared afterward, whether or not a message went out.
        /// </summary>
        private void SendTaxiMessage()
        {
            var lastPath = taxiwayPathEditor.TaxiwayPathItems.Last();

            stringBuilder.Clear();

            // A route ending on a runway is sent to the selected aircraft, which must be a
            // NetworkedAircraft.
            if (lastPath.Type == TaxiwayPathItemType.DestinationRunway && SelectedItem is NetworkedAircraft)
            {
                GroundTaxiResponse response = new GroundTaxiResponse();
                response.PathItems = taxiwayPathEditor.TaxiwayPathItems.ToArray();
                response.Emitter = entity;

                var destinationAircraft = SelectedItem as NetworkedAircraft;
                response.Receiver = destinationAircraft.Entity;
                // UpdateMessageOptions builds the message options from the path, and only the last
                // of them is kept as the selected option.
                response.UpdateMessageOptions();

                var last = response.MessageOptions.Last();
                response.SelectedOptions = new List<MessageOption> { last };

                // The strip control is looked up for vectoredAircraft, not for the receiver. If
                // that aircraft has no control, or the control has no extended view, nothing is
                // stored or sent.
                var flightProgressStripControl = GetFlightProgressStripControl(vectoredAircraft);
                if (flightProgressStripControl != null && flightProgressStripControl.ExtendedView != null)
                {
                    // Storing the path on the strip before sending lets RenderAirportItems keep
                    // drawing it as the current taxi route.
                    flightProgressStripControl.FlightProgressStrip.ATCFlightStrip.CurrentTaxiPathItems = response.PathItems;
                    flightProgressStripControl.ExtendedView.SendMessage(response);
                }

            }
            else if (lastPath.Type == TaxiwayPathItemType.Parking)
            {
                GroundTaxiResponse response = new GroundTaxiResponse();
                response.PathItems = taxiwayPathEditor.TaxiwayPathItems.ToArray();
                response.Emitter = entity;

                response.Receiver = taxiGraphCurrentAircraft.Entity;
                response.UpdateMessageOptions();

                var last = response.MessageOptions.Last();
                response.SelectedOptions = new List<MessageOption> { last };

                var flightProgressStripControl = GetFlightProgressStripControl(vectoredAircraft);
                if (flightProgressStripControl != null && flightProgressStripControl.ExtendedView != null)
                {
                    flightProgressStripControl.FlightProgressStrip.ATCFlightStrip.CurrentTaxiPathItems = response.PathItems;
                    flightProgressStripControl.ExtendedView.SendMessage(response);
                }

            }

            ClearTaxiwayPath();
        }

        /// <summary>
        /// Handles a press on the taxiway graph. A short press only records which editor item was
        /// hit. A long press can also pick a requested point to drag, or insert a new point on an
        /// A* route. mouseDownPosition must have a value.
        /// </summary>
        private void TaxiwayGraphPressed(bool longPress)
        {
            AirportDefinition airportDefinition = GetEntityAirport();
            Airport airport = InfiniteRunwayCore.Instance.AirportManager.GetAirport(airportDefinition);
            // When the airport has no taxiway graph, any editing in progress is dropped and the
            // vectored aircraft is cleared.
            if (airport == null || airport.sceneryDataModel == null || airport.sceneryDataModel.HasTaxiwayGraph == false)
            {
                vectoredAircraft = null;
                ClearTaxiwayPath();
                return;
            }

            // Convert mouse position to world point
            mapTilesManager.FromMap((int) mouseDownPosition.Value.X, (int) mouseDownPosition.Value.Y, out Vector3D worldPosition);
            Geodesy.WorldToLatLon(Ellipsoid.Default, ref worldPosition, out double latitudeRad, out double longitudeRad, out double heightAboveEllipsoid);
            Coordinate mapPosition = Coordinate.FromRad(latitudeRad, longitudeRad);

            bool found = false;
            movingPointIndex = -1;
            pressedTaxiwayPathItem = null;

            if (taxiwayPathEditor != null && taxiwayPathEditor.TaxiwayPathItems != null)
            {
                // Every item within 25 DPI-scaled pixels matches, and later ones overwrite earlier
                // ones, so the last close item in the list wins.
                for (int pathIndex = 0; pathIndex < taxiwayPathEditor.TaxiwayPathItems.Count; pathIndex++)
                {
                    TaxiwayPathItem taxiwayPathItem = taxiwayPathEditor.TaxiwayPathItems[pathIndex];

                    Vector2 distance = mapTilesManager.ToScreen(taxiwayPathItem.Location) - mouseDownPosition.Value;
                    if (distance.Length() < UIUtils.ScaleForCurrentDPI(25))
                    {
                        pressedTaxiwayPathItem = taxiwayPathItem;
                    }
                }
            }

            if (longPress == false)
            {
                return;
            }

            // Requested points can be picked for dragging only while A* routes exist. As with
            // items, the last close point wins.
            if (currentTaxiAStarPaths != null)
            {
                for (int pathNodeIndex = 0; pathNodeIndex < taxiPathRequestedPoints.Count; pathNodeIndex++)
                {
                    Coordinate taxiPathPoint = taxiPathRequestedPoints[pathNodeIndex];

                    Vector2 distance = mapTilesManager.ToScreen(taxiPathPoint) - mouseDownPosition.Value;
                    if (distance.Length() < UIUtils.ScaleForCurrentDPI(25))
                    {
                        movingPointIndex = pathNodeIndex;
                    }
                }
            }

            // Only when the press hit neither a point nor an item is each A* edge searched for a
            // spot to insert a new point.
            if (movingPointIndex == -1 && pressedTaxiwayPathItem == null && currentTaxiAStarPaths != null)
            {
                for (int aStarPathIndex = 0; aStarPathIndex < currentTaxiAStarPaths.Length; aStarPathIndex++)
                {
                    foreach (var edge in currentTaxiAStarPaths[aStarPathIndex].Edges)
                    {
                        Geodesy.LatLonToWorld(Ellipsoid.Default, edge.Start.Position.LatitudeRad, edge.Start.Position.LongitudeRad, 0, out Vector3D worldStart, out Vector3D _);
                        Geodesy.LatLonToWorld(Ellipsoid.Default, edge.End.Position.LatitudeRad, edge.End.Position.LongitudeRad, 0, out Vector3D worldEnd, out Vector3D _);
                        Geodesy.LatLonToWorld(Ellipsoid.Default, mapPosition.LatitudeRad, mapPosition.LongitudeRad, 0, out Vector3D worldPoint, out Vector3D _);

                        double distance = MathUtils.DistanceFromLine(ref worldStart, ref worldEnd, ref worldPoint);

                        // The closest point on the edge is taken back to latitude and longitude.
                        // It is then compared with the press position in screen pixels, so the hit
                        // radius stays the same at any zoom.
                        Vector3D pointOnLine = MathUtils.ClosestPointOnLine(ref worldStart, ref worldEnd, ref worldPoint);
                        Geodesy.WorldToLatLon(Ellipsoid.Default, ref pointOnLine, out double mapLatitudeRad, out double mapLongitudeRad, out heightAboveEllipsoid);

                        Vector2 screenMapPosition = mapTilesManager.ToScreen(mapPosition);
                        Vector2 screenMapLine = mapTilesManager.ToScreen(Coordinate.FromRad(mapLatitudeRad, mapLongitudeRad));
                        Vector2 difference = screenMapPosition - screenMapLine;

                        if (difference.Length() < UIUtils.ScaleForCurrentDPI(25))
                        {
                            // Inserting at aStarPathIndex + 1 puts the new point right after
                            // requested point aStarPathIndex. For example, a press on an edge of
                            // route 0 inserts at index 1 and shifts the old point 1 to index 2.
                            // Coordinate takes longitude first.
                            int insertIndex = aStarPathIndex + 1;
                            taxiPathRequestedPoints.Insert(insertIndex, new Coordinate(MathHelperD.ToDegrees(mapLongitudeRad), MathHelperD.ToDegrees(mapLatitudeRad)));

                            movingPointIndex = insertIndex;

                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }
            }

            // Panning is turned off while a point is held, so that the following moves drag the
            // point instead of the map.
            if (movingPointIndex >= 0)
            {
                DisablePanning = true;
            }

            // Every long press asks for the routes to be found again, including one that hit
            // nothing.
            RequestTaxiwayPathUpdate();
        }

        /// <summary>
        /// Drags the requested point chosen by the last long press. The pointer is snapped to the
        /// closest segment of any aircraft taxiway line or runway, and then the routes are
        /// recomputed.
        /// </summary>
        private void TaxiwayGraphMoved(Vector2 position)
        {
            if (movingPointIndex != -1)
            {
                AirportPackageDataModel airportDataModel = null;
                // The scenery data is loaded only for a non-aircraft entity, and the loops below
                // read it.
                if (Entity != null && Entity.Type != ATCEntityType.Aircraft)
                {
                    AirportDefinition airportDefinition = GetEntityAirport();
                    Airport airport = InfiniteRunwayCore.Instance.AirportManager.GetAirport(airportDefinition);
                    airportDataModel = airport.sceneryDataModel;
                }

                // Convert mouse position to world point
                mapTilesManager.FromMap((int) position.X, (int) position.Y, out Vector3D worldPosition);
                Geodesy.WorldToLatLon(Ellipsoid.Default, ref worldPosition, out double latitudeRad, out double longitudeRad, out double heightAboveEllipsoid);
                Coordinate mapPosition = Coordinate.FromRad(latitudeRad, longitudeRad);

                Coordinate realPosition = default(Coordinate);
                // A single minimum is shared by the taxiway and runway loops, so a runway segment
                // wins only when it is strictly closer than every taxiway segment.
                double minimumDistance = double.MaxValue;

                Geodesy.LatLonToWorld(Ellipsoid.Default, mapPosition.LatitudeRad, mapPosition.LongitudeRad, 0, out Vector3D worldPoint, out Vector3D _);

                // moving on a taxiway?
                bool intersected = false;

                for (int i = 0; i < airportDataModel.TaxiwayLines.Count; i++)
                {
                    int objectID = airportDataModel.TaxiwayLines[i];
                    var taxiwayLine = airportDataModel.GetObjectInfo(objectID) as SceneryManagerTaxiwayLine;

                    if (taxiwayLine.Usage == Usage.Aircraft)
                    {
                        // A line of n nodes gives n - 1 segments. For example, 3 nodes give
                        // segments 0-1 and 1-2, and a single-node line gives none.
                        for (int pathNodeIndex = 0; pathNodeIndex < taxiwayLine.Coordinates.Count - 1; pathNodeIndex++)
                        {
                            PathNode<Coordinate> pathNode = taxiwayLine.Coordinates[pathNodeIndex];
                            PathNode<Coordinate> pathNodeNext = taxiwayLine.Coordinates[pathNodeIndex + 1];

                            Geodesy.LatLonToWorld(Ellipsoid.Default, pathNode.Location.LatitudeRad, pathNode.Location.LongitudeRad, 0, out Vector3D point1, out Vector3D gradient);
                            Geodesy.LatLonToWorld(Ellipsoid.Default, pathNodeNext.Location.LatitudeRad, pathNodeNext.Location.LongitudeRad, 0, out Vector3D point2, out gradient);

                            double distance2 = MathUtils.DistanceFromLine(ref point1, ref point2, ref worldPoint);
                            Vector3D pointOnLine = MathUtils.ClosestPointOnLine(ref point1, ref point2, ref worldPoint);

                            if (distance2 < minimumDistance)
                            {
                                Geodesy.WorldToLatLon(Ellipsoid.Default, ref pointOnLine, out double latitudeRad2, out double longitudeRad2, out heightAboveEllipsoid);

                                realPosition = Coordinate.FromRad(latitudeRad2, longitudeRad2);
                                minimumDistance = distance2;

                                intersected = true;
                            }
                        }
                    }
                }

                // moving on a runway?
                for (int i = 0; i < airportDataModel.Runways.Count; i++)
                {
                    int objectID = airportDataModel.Runways[i];
                    // Runways are checked on all of their centerline segments, with no usage
                    // filter.
                    var taxiwayLine = airportDataModel.GetObjectInfo(objectID) as SceneryManagerRunway;

                    for (int pathNodeIndex = 0; pathNodeIndex < taxiwayLine.Coordinates.Count - 1; pathNodeIndex++)
                    {
                        PathNode<Coordinate> pathNode = taxiwayLine.Coordinates[pathNodeIndex];
                        PathNode<Coordinate> pathNodeNext = taxiwayLine.Coordinates[pathNodeIndex + 1];

                        Geodesy.LatLonToWorld(Ellipsoid.Default, pathNode.Location.LatitudeRad, pathNode.Location.LongitudeRad, 0, out Vector3D point1, out Vector3D gradient);
                        Geodesy.LatLonToWorld(Ellipsoid.Default, pathNodeNext.Location.LatitudeRad, pathNodeNext.Location.LongitudeRad, 0, out Vector3D point2, out gradient);

                        double distance2 = MathUtils.DistanceFromLine(ref point1, ref point2, ref worldPoint);
                        Vector3D pointOnLine = MathUtils.ClosestPointOnLine(ref point1, ref point2, ref worldPoint);

                        if (distance2 < minimumDistance)
                        {
                            Geodesy.WorldToLatLon(Ellipsoid.Default, ref pointOnLine, out double latitudeRad2, out double longitudeRad2, out heightAboveEllipsoid);

                            realPosition = Coordinate.FromRad(latitudeRad2, longitudeRad2);
                            minimumDistance = distance2;

                            intersected = true;
                        }
                    }
                }

                // With no segment found at all, the raw pointer position is used as it is.
                if (intersected)
                {
                    mapPosition = realPosition;
                }

                // Replaces the dragged point in place, keeping its position in the route order,
                // and then asks for the routes to be found again.
                taxiPathRequestedPoints[movingPointIndex] = mapPosition;
                RequestTaxiwayPathUpdate();
            }
        }
    }
}
