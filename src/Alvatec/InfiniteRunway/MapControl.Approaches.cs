/*
 * Draws the map's aviation overlays: airspace outlines, selected procedure routes with their
 * labels and waypoints, outlines of available cloud regions, start-location markers coloured by
 * wind, runway numbers and NOTAM circles. Routes, outlines and circles are turned from latitude
 * and longitude into world positions with Geodesy.LatLonToWorld and stroked through a
 * LineGeometryContext under the camera transform, each inside its own Save/Restore pair. Point
 * markers and labels instead go through mapTilesManager.ToMap to screen coordinates and are drawn
 * on the RenderingContext. Several members reused on every frame are shared between methods:
 * stringBuilder for label text, the bounds array for label collision boxes, and foundNearby for
 * the visible item IDs. The procedure routines also read the SelectedProcedures,
 * SelectedTransition and SelectedRunwayTransition state, so all of them filter by the same
 * selection.
 */
using System;
using Alvatec.Framework;
using Alvatec.Framework.AviationData;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace Alvatec.InfiniteRunway
{
    public sealed partial class MapControl : Canvas
    {
        /// <summary>
        /// Strokes one airspace as a closed geodesic polygon, picking the colour from its class and
        /// a thicker green line with a black outline when its ID is listed in ActiveAirspaceIDs.
        /// </summary>
        private void RenderAirspace(RenderingContext context, LineGeometryContext lineGeometryContext, Airspace airspace, bool showNames)
        {
            // A null airspace draws nothing, and no Save is made, so nothing needs restoring.
            if (airspace == null)
                return;

            // Light green is kept for any class the switch does not list; aerial refuelling areas
            // are red, ClassB and ClassD have their own theme colours, ClassC and every ClassE
            // variant share the ClassC colour, and FIR and UIR share the FIR colour.
            Color color = Color.LightGreen;
            switch (airspace.Class)
            {
                case AirspaceClass.AerialRefuelingArea:
                    color = Color.Red;
                    break;

                case AirspaceClass.ClassB:
                    color = Theme.AirspaceBColor;
                    break;

                case AirspaceClass.ClassC:
                    color = Theme.AirspaceCColor;
                    break;

                case AirspaceClass.ClassD:
                    color = Theme.AirspaceDColor;
                    break;

                case AirspaceClass.ClassE:
                    color = Theme.AirspaceCColor;
                    break;

                case AirspaceClass.ClassE2:
                    color = Theme.AirspaceCColor;
                    break;

                case AirspaceClass.ClassE3:
                    color = Theme.AirspaceCColor;
                    break;

                case AirspaceClass.ClassE4:
                    color = Theme.AirspaceCColor;
                    break;

                case AirspaceClass.ClassE5:
                    color = Theme.AirspaceCColor;
                    break;

                case AirspaceClass.ClassE6:
                    color = Theme.AirspaceCColor;
                    break;

                case AirspaceClass.FIR:
                    color = Theme.FIRColor;
                    break;

                case AirspaceClass.UIR:
                    color = Theme.FIRColor;
                    break;
            }

            int liWidth = 3;
            int liOutlineWidth = 1;

            Color colorOutline = Color.White;

            // Checking stays on after a match, but every match writes the same values, so a
            // duplicate ID has no further effect and the class colour is replaced either way.
            if (ActiveAirspaceIDs != null)
            {
                for (int i = 0; i < ActiveAirspaceIDs.Length; i++)
                {
                    if (ActiveAirspaceIDs[i] == airspace.ID)
                    {
                        color = Color.LightGreen;
                        colorOutline = Color.Black;
                        liOutlineWidth = 1;
                        liWidth = 5;
                    }
                }
            }

            // Save and Restore wrap the style changes below so they do not carry over into the
            // next airspace or overlay drawn on the same context.
            lineGeometryContext.Save();
            lineGeometryContext.BeginLine();

            lineGeometryContext.SetWidth(liWidth);
            lineGeometryContext.SetOutlineWidth(liOutlineWidth);
            lineGeometryContext.SetColor(color);
            lineGeometryContext.SetOutlineColor(colorOutline);
            lineGeometryContext.SetTransform(mapTilesManager.CameraSpaceWorldD);

            bool liFirst = true;
            // Coordinates is a flat array of latitude and longitude pairs in degrees; integer
            // division drops a trailing unpaired value, so a length of 7 gives 3 points.
            for (int i = 0; i < airspace.Coordinates.Length / 2; i++)
            {
                double latitude = airspace.Coordinates[i * 2];
                double longitude = airspace.Coordinates[i * 2 + 1];
                Vector3D positionECEF = Vector3D.Zero;
                Vector3D normal = Vector3D.Zero;
                // Each point is projected onto the default ellipsoid at height zero, so the
                // outline lies on the surface whatever the airspace limits are.
                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(latitude), MathHelperD.ToRadians(longitude), 0, out positionECEF, out normal);
                // The first vertex starts the path, and each later one is joined to the previous
                // one along the ellipsoid geodesic rather than a straight chord.
                if (liFirst)
                {
                    liFirst = false;
                    lineGeometryContext.MoveTo(positionECEF.X, positionECEF.Y, positionECEF.Z);
                }
                else
                {
                    lineGeometryContext.GeodesicTo(positionECEF.X, positionECEF.Y, positionECEF.Z, Ellipsoid.Default);
                }
            }

            // Closing joins the last vertex back to the first, so the data does not have to repeat
            // the first point.
            lineGeometryContext.CloseLine();
            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        public bool ShowProcedures { get; set; }

        public ProcedureType[] ProcedureFilter { get; set; }

        public ProcedureTransition SelectedTransition { get; set; }
        public ProcedureTransition SelectedRunwayTransition { get; set; }

        /// <summary>
        /// Linear scan of ProcedureFilter; it returns false for an empty filter, which hides every
        /// procedure, and ProcedureFilter must be non-null whenever procedures are shown.
        /// </summary>
        private bool ContainsProcedureFilter(ProcedureType type)
        {
            for (int i = 0; i < ProcedureFilter.Length; i++)
            {
                if (ProcedureFilter[i] == type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Draws selected procedures in three passes: the route lines, then identifier labels
        /// placed away from each other, then waypoint markers. All three run under one pushed
        /// opacity.
        /// </summary>
        private void RenderApproaches(RenderingContext context, LineGeometryContext lineGeometryContext)
        {
            if (!ShowProcedures)
            {
                return;
            }

            // The opacity pushed here is popped at the end of the method, so every return after
            // this point has to pass through that Pop.
            context.PushOpacity(ProceduresOpacity);

            foreach (Procedure procedure in this.SelectedProcedures)
            {
                // Colours cycle through the palette by procedure index; for example, index 7 with
                // a five-colour palette picks colour 2.
                Color lineColor = UIUtils.ProcedureColors[procedure.Index % UIUtils.ProcedureColors.Length];

                if (ContainsProcedureFilter(procedure.ProcedureType))
                {
                    lineGeometryContext.Save();
                    // One line is begun per procedure, so its common route and its shown
                    // transitions are stroked together in a single pass.
                    lineGeometryContext.BeginLine();

                    lineGeometryContext.SetWidth(5);
                    lineGeometryContext.SetOutlineWidth(1);
                    lineGeometryContext.SetColor(new Color(lineColor, ProceduresOpacity));
                    lineGeometryContext.SetOutlineColor(new Color(Color.Black, ProceduresOpacity));
                    lineGeometryContext.SetTransform(mapTilesManager.CameraSpaceWorldD);

                    bool isFirst = true;

                    // apply common route
                    foreach (ProcedureLeg leg in procedure.CommonRoute)
                    {
                        // Legs at exactly 0,0 latitude and longitude carry no position, so they
                        // are skipped and the line joins the surrounding legs directly.
                        if (leg.Latitude == 0 && leg.Longitude == 0)
                        {
                            continue;
                        }

                        Vector3D positionECEF = Vector3D.Zero;
                        Vector3D normal = Vector3D.Zero;
                        Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(leg.Latitude), MathHelperD.ToRadians(leg.Longitude), 0, out positionECEF, out normal);
                        if (isFirst)
                        {
                            isFirst = false;
                            lineGeometryContext.MoveTo(positionECEF.X, positionECEF.Y, positionECEF.Z);
                        }
                        else
                        {
                            lineGeometryContext.GeodesicTo(positionECEF.X, positionECEF.Y, positionECEF.Z, Ellipsoid.Default);
                        }
                    }

                    foreach (ProcedureTransition transition in procedure.Transitions)
                    {
                        bool renderTransition = false;

                        // Transitions whose identifier starts with "RW" are runway transitions.
                        // They are drawn only when they equal the selected runway transition, or
                        // when the procedure has no common route, because otherwise nothing would
                        // be drawn for it.
                        if (transition.TransitionIdentifier.StartsWith("RW"))
                        {
                            if (SelectedRunwayTransition != null && transition.Equals(SelectedRunwayTransition))
                            {
                                renderTransition = true;
                            }
                            if (procedure.CommonRoute.Length == 0)
                            {
                                renderTransition = true;
                            }
                        }
                        else
                        {
                            // Other transitions are all drawn while no transition is selected;
                            // once one is selected, only that one is drawn.
                            if (SelectedTransition != null)
                            {
                                if (transition.Equals(SelectedTransition))
                                {
                                    renderTransition = true;
                                }
                            }
                            else
                            {
                                renderTransition = true;
                            }
                        }

                        if (renderTransition)
                        {
                            // Resetting the flag makes each shown transition begin with MoveTo, so
                            // it becomes its own sub-path and is not joined to the end of the
                            // common route or to the previous transition.
                            isFirst = true;

                            foreach (ProcedureLeg leg in transition.Legs)
                            {
                                if (leg.Latitude == 0 && leg.Longitude == 0)
                                {
                                    continue;
                                }

                                Vector3D positionECEF = Vector3D.Zero;
                                Vector3D normal = Vector3D.Zero;
                                Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(leg.Latitude), MathHelperD.ToRadians(leg.Longitude), 0, out positionECEF, out normal);
                                if (isFirst)
                                {
                                    isFirst = false;
                                    lineGeometryContext.MoveTo(positionECEF.X, positionECEF.Y, positionECEF.Z);
                                }
                                else
                                {
                                    lineGeometryContext.GeodesicTo(positionECEF.X, positionECEF.Y, positionECEF.Z, Ellipsoid.Default);
                                }
                            }
                        }
                    }

                    lineGeometryContext.Stroke();
                    lineGeometryContext.Restore();
                }
            }

            // The label collision boxes are rebuilt every frame; zeroing the widths clears the
            // previous frame's entries before boundUsed counts the new ones from zero.
            for (int i = 0; i < this.bounds.Length; i++)
            {
                this.bounds[i].Width = 0;
            }

            int boundUsed = 0;
            foreach (Procedure procedure in this.SelectedProcedures)
            {
                Color lineColor = UIUtils.ProcedureColors[procedure.Index % UIUtils.ProcedureColors.Length];
                if (ContainsProcedureFilter(procedure.ProcedureType))
                {
                    int coordinateCount = 0;
                    double x_avg = 0;
                    double y_avg = 0;

                    // Decides whether the procedure has only runway transitions. Runway
                    // transitions take part in the label position only in that case, so a
                    // procedure with named entry transitions is labelled at those entries.
                    bool allRunwayTransitions = true;
                    foreach (ProcedureTransition transition in procedure.Transitions)
                    {
                        if (!transition.TransitionIdentifier.StartsWith("RW"))
                        {
                            allRunwayTransitions = false;
                        }
                    }
                    foreach (ProcedureTransition transition in procedure.Transitions)
                    {
                        // For a named transition the label point is its first leg, or its last leg
                        // for a SID, where the transition leaves the common route. For example,
                        // entries at 10,20 and 12,22 average to 11,21.
                        if (!transition.TransitionIdentifier.StartsWith("RW"))
                        {
                            if (transition.Legs.Length == 0)
                                continue;
                            ProcedureLeg leg = transition.Legs[0];
                            if (procedure.ProcedureType == ProcedureType.SID)
                            {
                                leg = transition.Legs[transition.Legs.Length - 1];
                            }
                            if (leg.Latitude == 0 && leg.Longitude == 0)
                            {
                                continue;
                            }
                            x_avg += leg.Latitude;
                            y_avg += leg.Longitude;
                            coordinateCount++;
                        }
                        else if (allRunwayTransitions)
                        {
                            if (transition.Legs.Length == 0)
                                continue;

                            ProcedureLeg leg = transition.Legs[0];
                            if (leg.Latitude == 0 && leg.Longitude == 0)
                            {
                                continue;
                            }
                            x_avg += leg.Latitude;
                            y_avg += leg.Longitude;
                            coordinateCount++;
                        }
                    }

                    // A STAR or SID without transitions is labelled at one end of its common route
                    // instead: the first leg for a STAR, the last leg for a SID. The sums
                    // collected above are replaced by this single point.
                    if (procedure.ProcedureType == ProcedureType.STAR || procedure.ProcedureType == ProcedureType.SID)
                    {
                        if (procedure.Transitions.Length == 0 && procedure.CommonRoute.Length != 0)
                        {
                            int entryIndex = 0;
                            if (procedure.ProcedureType == ProcedureType.STAR)
                            {
                                entryIndex = 0;
                            }
                            else
                            {
                                entryIndex = procedure.CommonRoute.Length - 1;
                            }
                            x_avg = procedure.CommonRoute[entryIndex].Latitude;
                            y_avg = procedure.CommonRoute[entryIndex].Longitude;
                            coordinateCount = 1;
                        }
                    }

                    if (procedure.ProcedureType == ProcedureType.STAR || procedure.ProcedureType == ProcedureType.SID)
                    {
                        // Labels are only placed while the camera is below this altitude, so the
                        // globe view stays free of procedure names.
                        if (Camera.Altitude < 8100000)
                        {
                            x_avg = x_avg / coordinateCount;
                            y_avg = y_avg / coordinateCount;
                            Vector2 mapCoord = mapTilesManager.ToMap(x_avg, y_avg, out float heading);

                            int textFont = UIUtils.GetFontForCurrentDpi("SegoeWP", 9);
                            stringBuilder.Clear();
                            stringBuilder.AppendFormat("{0}", procedure.Identifier);
                            string text = stringBuilder.ToString();
                            int plusy = UIUtils.ScaleForCurrentDPI(10);
                            Vector2 textSize = context.MeasureString(textFont, text);
                            // The measured width is widened by 20 percent for padding. The box is
                            // centred horizontally on the point and raised by ten DPI-scaled
                            // pixels above it.
                            textSize.X *= 1.2f;

                            Rectangle rectangle = new Rectangle();
                            rectangle.X = (int)Math.Floor(mapCoord.X - textSize.X / 2);
                            rectangle.Y = (int)Math.Floor(mapCoord.Y - plusy - textSize.Y / 2);

                            rectangle.Width = (int)Math.Floor(textSize.X);
                            rectangle.Height = (int)Math.Floor(textSize.Y);

                            int moved = 0;
                            // Each time the box overlaps a box placed earlier this frame, it is
                            // pushed down by its own height plus a small DPI-scaled gap, and the
                            // scan restarts. After three or more pushes, the first box that does
                            // not overlap turns the text into "More...".
                            for (int j = 0; j < boundUsed; j++)
                            {
                                if (bounds[j].Intersects(rectangle))
                                {
                                    rectangle.Y += rectangle.Height + UIUtils.ScaleForCurrentDPI(4);
                                    j = 0;
                                    moved++;
                                }
                                else if (moved >= 3)
                                {
                                    text = "More...";
                                    break;
                                }
                            }

                            // The box is recorded even when the label is not drawn, so later
                            // labels still avoid that spot.
                            bounds[boundUsed].X = rectangle.X;
                            bounds[boundUsed].Y = rectangle.Y;
                            bounds[boundUsed].Width = rectangle.Width;
                            bounds[boundUsed].Height = rectangle.Height;
                            boundUsed++;

                            // Labels pushed more than three times are not drawn at all, which
                            // keeps each stack of labels to a few entries.
                            if (moved <= 3)
                            {
                                context.DrawRectangle(rectangle, lineColor, Color.Black, UIUtils.ScaleForCurrentDPI(2), 3);
                                context.DrawString(text, ref rectangle, textFont, Color.Black, VerticalAlignment.Center, HorizontalAlignment.Center);
                            }
                        }
                    }

                    lineGeometryContext.Save();
                    lineGeometryContext.Stroke();
                    lineGeometryContext.Restore();
                }
            }

            // The third pass draws waypoint icons for the same legs that the first pass drew as
            // lines.
            if (this.SelectedProcedures.Count != 0)
            {
                // render vor, ndb, etc.
                foreach (Procedure procedure in this.SelectedProcedures)
                {
                    if (ContainsProcedureFilter(procedure.ProcedureType))
                    {
                        // Common-route waypoints get icons only once a transition has been
                        // selected.
                        if (this.SelectedTransition != null)
                        {
                            // render vor, ndb
                            this.RenderProcedureLegWaypoints(context, procedure.CommonRoute);
                        }

                        foreach (ProcedureTransition transition in procedure.Transitions)
                        {
                            bool renderTransition = false;
                            // Unlike the line pass, a runway transition here needs an explicit
                            // match with SelectedRunwayTransition; a procedure with no common
                            // route does not bring its runway transitions in.
                            if (transition.TransitionIdentifier.StartsWith("RW"))
                            {
                                if (this.SelectedRunwayTransition != null && transition.Equals(this.SelectedRunwayTransition))
                                {
                                    renderTransition = true;
                                }
                            }
                            else
                            {
                                if (this.SelectedTransition != null)
                                {
                                    if (transition.Equals(this.SelectedTransition))
                                    {
                                        renderTransition = true;
                                    }
                                }
                                else
                                {
                                    renderTransition = true;
                                }
                            }

                            if (renderTransition)
                            {
                                this.RenderProcedureLegWaypoints(context, transition.Legs);
                            }
                        }
                    }
                }
            }

            context.Pop();
        }

        /// <summary>
        /// Draws an icon and a label for the legs in the array. With no transition selected, a SID
        /// shows only its last leg, and any other type shows only its first drawable leg. The type
        /// is read from the first selected procedure.
        /// </summary>
        private void RenderProcedureLegWaypoints(RenderingContext context, ProcedureLeg[] legs)
        {
            for (int j = 0; j < legs.Length; j++)
            {
                ProcedureLeg leg = legs[j];

                // With no transition selected and a SID as the first selected procedure, every leg
                // but the last is skipped.
                if (this.SelectedTransition == null && this.SelectedProcedures[0].ProcedureType == ProcedureType.SID && j != legs.Length - 1)
                {
                    continue;
                }

                // A leg is skipped when either coordinate is zero, not only at 0,0.
                if (leg.Latitude == 0 || leg.Longitude == 0)
                {
                    continue;
                }

                Vector2 mapCoord = mapTilesManager.ToMap(leg.Latitude, leg.Longitude, out float heading);

                IconType iconType = IconType.FixTriangle;

                stringBuilder.Clear();

                // The leg's Type picks the icon: NDB and VOR have their own icons, and everything
                // else uses the fix triangle. The label is the leg identifier in all three cases.
                if (leg.Type == typeof(NDB))
                {
                    iconType = IconType.NDB;
                    stringBuilder.Append(leg.Identifier);
                }
                else if (leg.Type == typeof(VOR))
                {
                    iconType = IconType.VOR;
                    stringBuilder.Append(leg.Identifier);
                }
                else
                {
                    iconType = IconType.FixTriangle;
                    stringBuilder.Append(leg.Identifier);
                }

                // A positive minimum altitude is added to the label. Above 18000 feet it is shown
                // as a flight level, so 24000 becomes " @ FL240"; at or below that, 5000 becomes "
                // @ 5000ft".
                if (leg.MinAltitude > 0)
                {
                    int altitude = leg.MinAltitude;
                    if (leg.MinAltitude > 18000)
                    {
                        stringBuilder.Append(" @ FL");
                        stringBuilder.AppendDecimal(altitude / 100, 0);
                    }
                    else
                    {
                        stringBuilder.Append(" @ ");
                        stringBuilder.AppendDecimal(altitude, 0);
                        stringBuilder.Append("ft");
                    }
                }

                MapTilesManager.MapTile.RenderWaypoint(context, new Vector2(mapCoord.X, mapCoord.Y), iconType, 10, stringBuilder, MapTilesManager.MapTile.SELECTED_ITEM_COLOR, Color.White);

                // For a non-SID with no transition selected, the loop stops after the first leg
                // that was actually drawn; legs skipped above do not end it.
                if (this.SelectedProcedures[0].ProcedureType != ProcedureType.SID && this.SelectedTransition == null)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Outlines every available cloud region as a latitude and longitude box, all in one
        /// stroke, and draws nothing once the service reports that it has all regions.
        /// </summary>
        private void RenderRegions(LineGeometryContext context)
        {
            var cloudService = InfiniteRunwayGame.Instance.CloudService;

            if (cloudService.HasAllRegions)
            {
                return;
            }

            context.Save();

            context.BeginLine();
            context.SetWidth(4);
            context.SetColor(Color.LightGreen);
            context.SetTransform(mapTilesManager.CameraSpaceWorldD);

            var positionEcef = new Vector3D();
            var normal = new Vector3D();

            foreach (var region in cloudService.RegionsList)
            {
                if (region.Available)
                {
                    // Corners go from max/max to max/min, then min/min, then min/max, with each
                    // side a geodesic. CloseGeodesic then draws the fourth side back to the start,
                    // and the next region's MoveTo starts a new sub-path.
                    Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(region.MaxLatitude), MathHelperD.ToRadians(region.MaxLongitude), 0, out positionEcef, out normal);
                    context.MoveTo(positionEcef.X, positionEcef.Y, positionEcef.Z);
                    Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(region.MaxLatitude), MathHelperD.ToRadians(region.MinLongitude), 0, out positionEcef, out normal);
                    context.GeodesicTo(positionEcef.X, positionEcef.Y, positionEcef.Z, Ellipsoid.Default);

                    Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(region.MinLatitude), MathHelperD.ToRadians(region.MinLongitude), 0, out positionEcef, out normal);
                    context.GeodesicTo(positionEcef.X, positionEcef.Y, positionEcef.Z, Ellipsoid.Default);
                    Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(region.MinLatitude), MathHelperD.ToRadians(region.MaxLongitude), 0, out positionEcef, out normal);
                    context.GeodesicTo(positionEcef.X, positionEcef.Y, positionEcef.Z, Ellipsoid.Default);
                    context.CloseGeodesic(Ellipsoid.Default);
                }
            }

            context.Stroke();
            context.Restore();
        }

        /// <summary>
        /// Start locations are shown only when the setting is on and the camera is below the
        /// start-location altitude.
        /// </summary>
        private bool StartLocationVisible()
        {
            return this.Settings.ShowStartLocation && Camera.Altitude < START_LOCATIONS_VISIBLE_ALTITUDE;
        }

        /// <summary>
        /// Draws the selected start location with an aircraft glyph, rotated to its heading, and a
        /// violet label. The selection can be a parking spot or a runway end.
        /// </summary>
        private void RenderSelectedStartLocation(RenderingContext context, object selectedItem)
        {
            if (!(selectedItem is StartLocation) || !StartLocationVisible())
            {
                return;
            }

            int valueFont = UIUtils.GetFontForCurrentDpi("SegoeWP", 12);

            StartLocation startLocation = (StartLocation)selectedItem;
            Alvatec.InfiniteRunway.StartLocation parkingSpot = startLocation.StartLoc as Alvatec.InfiniteRunway.StartLocation;
            RunwayEndDefinition runwayEnd = startLocation.StartLoc as RunwayEndDefinition;

            // Default glyph, replaced with the glyph for the current aircraft model's class when a
            // model is set.
            string glyph = "\uE8C8";
            if (InfiniteRunwayCore.Instance.CurrentSituation.AircraftModel != null)
            {
                glyph = Theme.Glyphs.Aircraft.FromClass(InfiniteRunwayCore.Instance.CurrentSituation.AircraftModel.Class);
            }

            Coordinate coordinate = new Coordinate();
            string name = null;
            float orientation = 0;
            if (parkingSpot != null)
            {
                coordinate = parkingSpot.Location;
                name = parkingSpot.Name;
                orientation = parkingSpot.Orientation;
            }

            // A runway end is checked after the parking spot and would override it. When the
            // final-approach option is chosen, the marker sits at a point projected out along the
            // approach by the UI approach distance, and otherwise it sits at the runway end
            // itself.
            if (runwayEnd != null)
            {
                if (startLocation.IsFinalApproach)
                {
                    coordinate = Runway.ProjectFinalApproach(runwayEnd, Runway.UIApproachDistanceMeters);
                }
                else
                {
                    coordinate = runwayEnd.Location;
                }
                name = runwayEnd.Identifier;
                orientation = runwayEnd.Heading;
            }

            // Nothing is drawn when the selection resolved to neither kind, which leaves name
            // null.
            if (name != null)
            {
                RenderStartLocation(context, coordinate, glyph, imageGlyphFont, Color.White, name, valueFont, Color.Violet, orientation);
            }
        }

        /// <summary>
        /// Draws a glyph centred on the map position and rotated by the given degrees, with an
        /// optional text label whose bottom edge sits 10 pixels above the point.
        /// </summary>
        private void RenderStartLocation(RenderingContext context, Coordinate location, string glyph, int glyphFont, Color glyphColor, string text, int textFont, Color textColor, float glyphRotationDegrees = 0)
        {
            Vector2 coordinate = mapTilesManager.ToMap(location, out float heading);

            var glyphSize = context.MeasureString(glyphFont, glyph);

            // The translation is pushed before the rotation, so the glyph turns about its own
            // centre at the map point; the two pushes are popped in reverse order.
            context.PushTranslation(coordinate.X, coordinate.Y);
            context.PushRotation(MathHelper.ToRadians(glyphRotationDegrees));
            context.DrawString(glyph, -glyphSize.X / 2, -glyphSize.Y / 2, glyphFont, glyphColor);
            context.Pop();
            context.Pop();

            if (text != null)
            {
                var stringSize = context.MeasureString(textFont, text);

                // Violet text is the selected-item style and gets a black rounded box behind it,
                // padded by five DPI-scaled pixels on each side.
                if (textColor == Color.Violet)
                {
                    int plusWidth = UIUtils.ScaleForCurrentDPI(5);
                    context.DrawRectangle(coordinate.X - stringSize.X / 2 - plusWidth, coordinate.Y - stringSize.Y - 10, stringSize.X + plusWidth * 2, stringSize.Y, Color.Black, textColor, 1, 4, 4, 4, 4);
                }

                context.DrawString(text, coordinate.X - stringSize.X / 2, coordinate.Y - stringSize.Y - 10, textFont, textColor, true, Color.Black, 1);
            }
        }

        /// <summary>
        /// Draws markers for the parking spots and runway ends of airports visible on the map.
        /// Runway-end colours come from the airport's current wind, and the positions already drawn
        /// as the selected start location are left out.
        /// </summary>
        private void RenderStartLocations(RenderingContext context, object selectedItem)
        {
            // A new StartLocation stands in when nothing of that kind is selected, so the
            // comparisons below need no null check on the selection.
            StartLocation parkingSpot = new StartLocation();
            if (selectedItem is StartLocation)
            {
                parkingSpot = (StartLocation)selectedItem;
            }

            var selectedStartLocation = parkingSpot.StartLoc as Alvatec.InfiniteRunway.StartLocation;
            var selectedRunwayEnd = parkingSpot.StartLoc as RunwayEndDefinition;

            if (!StartLocationVisible())
            {
                return;
            }

            int valueFont = UIUtils.GetFontForCurrentDpi("SegoeWP", 12);

            context.MeasureString(imageGlyphFontTiny, "\uE845");
            AviationDataManager dataManager = InfiniteRunwayCore.Instance.AviationDataManager;

            this.foundNearby.Clear();
            // Visible item IDs at or above the airport count, and IDs with no airport, are
            // skipped.
            mapTilesManager.FindVisibleItems(foundNearby);
            uint count = dataManager.AirportDefinitions.AirportCount;

            foreach (uint r in foundNearby)
            {
                if (r >= count)
                {
                    continue;
                }

                Alvatec.InfiniteRunway.AirportDefinition ar = dataManager.AirportDefinitions.GetAirportFromId((int)r);
                if (ar == null)
                {
                    continue;
                }

                var weather = InfiniteRunwayGame.Instance.WeatherManagerService.GetWeatherReport(ar.Id);
                // Magnetic variation at the airport is used below to compare the runway heading
                // with the reported wind direction.
                double m = MagneticVariation.GetMagneticVariation(ar.Location);
                float windSpeed = 0;
                if (weather.Status == WeatherReportStatus.Available)
                {
                    windSpeed = FlightSimUtils.ConvertKnotsToMetersPerSecond(weather.WindSpeed);
                }

                for (int j = 0; j < ar.StartLocations.Count; j++)
                {
                    Alvatec.InfiniteRunway.StartLocation n = ar.StartLocations[j];
                    bool valid = Airport.IsStartLocationCompatibleWithAircraft(n, Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.CurrentSituation.AircraftModel, false);

                    // The selected parking spot is left to RenderSelectedStartLocation. Every
                    // other spot gets an unlabelled marker, coloured by whether it suits the
                    // current aircraft.
                    if (n != selectedStartLocation)
                    {
                        RenderStartLocation(context, n.Location, "\uE845", imageGlyphFontTiny, valid ? Theme.ValidParkingColor : Theme.InvalidParkingColor, null, valueFont, Color.White);
                    }
                }

                for (int k = 0; k < ar.Runways.Count; k++)
                {
                    RunwayDefinition t = ar.Runways[k];

                    for (int h = 0; h < t.RunwayEnds.Length; h++)
                    {
                        RunwayEndDefinition runwayEnd = t.RunwayEnds[h];
                        float windAngle = 0;
                        Color color = Color.LightBlue;
                        Color textColor = Color.White;
                        // Without a weather report the runway is light blue. With one, the wind
                        // angle is the absolute wrapped difference between wind direction and
                        // runway heading minus variation; above 2.5 m/s it turns orange beyond 45
                        // degrees and red beyond 90. For example, wind from 200 on a 090 runway
                        // with no variation gives 110, which is red.
                        if (weather.Status == WeatherReportStatus.Available)
                        {
                            color = Color.LightGreen;
                            windAngle = System.Math.Abs(MathHelper.ToDegrees(MathHelper.WrapAngle(MathHelper.ToRadians((float)weather.WindDirection) - MathHelper.ToRadians(runwayEnd.Heading - (float)m))));
                            if (windSpeed > 2.5 && windAngle > 45.0)
                            {
                                color = windAngle > 90 ? Color.Red : Color.Orange;
                            }
                            textColor = color;
                        }

                        // Final-approach markers are offered only outside live mode. That marker
                        // is skipped for the selected runway end only when the selection is its
                        // final approach.
                        if (!CloudService.LiveMode)
                        {
                            Coordinate closePositionCoordinate = Runway.ProjectFinalApproach(runwayEnd, Runway.UIApproachDistanceMeters);

                            if (selectedRunwayEnd != runwayEnd || !parkingSpot.IsFinalApproach)
                            {
                                RenderStartLocation(context, closePositionCoordinate, "\uE845", imageGlyphFontTiny, color, runwayEnd.Identifier, valueFont, textColor);
                            }
                        }

                        // The threshold marker is skipped only when this runway end is selected
                        // for a start on the runway, not on final approach.
                        if (selectedRunwayEnd != runwayEnd || parkingSpot.IsFinalApproach)
                        {
                            RenderStartLocation(context, runwayEnd.Location, "\uE845", imageGlyphFontTiny, color, runwayEnd.Identifier, valueFont, textColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runway numbers from the map tiles take the place of start locations below that altitude
        /// when the start-location setting is off, since StartLocationVisible then fails only
        /// because of the setting.
        /// </summary>
        private void RenderRunwayNumbers(RenderingContext context)
        {
            if (!StartLocationVisible() && Camera.Altitude < START_LOCATIONS_VISIBLE_ALTITUDE)
            {
                mapTilesManager.RenderRunwayNumbers(context);
            }
        }

        /// <summary>
        /// Draws NOTAMs for the current cloud session only, and only in multiplayer or ATC play,
        /// when the user is logged in and a NOTAM manager with a list is registered.
        /// </summary>
        private void RenderNotams(RenderingContext context, LineGeometryContext lineGeometryContext)
        {
            var notamsManager = InfiniteRunwayGame.Instance.Services.GetService(typeof(NotamsManager)) as NotamsManager;
            if (InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn && notamsManager != null && notamsManager.Notams != null && RenleLixCloudService.CurrentSession != null)
            {
                foreach (Cloud.Notam notam in notamsManager.Notams)
                {
                    // The session Id string is parsed as a Guid for each NOTAM; Guid.Parse throws
                    // if that string is not in a valid Guid format.
                    if (notam.SessionId == Guid.Parse(RenleLixCloudService.CurrentSession.Id))
                    {
                        if (RenleLixCloudService.PlayMode == PlayMode.Multiplayer || RenleLixCloudService.PlayMode == PlayMode.ATC)
                        {
                            RenderNotam(context, lineGeometryContext, notam);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws one NOTAM as a circle of its radius around its position: red while the current UTC
        /// time is inside its start and end times, inclusive, and orange otherwise.
        /// </summary>
        private void RenderNotam(RenderingContext context, LineGeometryContext lineGeometryContext, Cloud.Notam notam)
        {
            lineGeometryContext.Save();

            bool active = DateTime.UtcNow <= notam.EndTime && DateTime.UtcNow >= notam.StartTime;

            Vector3D origin = new Vector3D();
            Vector3D normal = new Vector3D();
            Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(notam.Latitude), MathHelperD.ToRadians(notam.Longitude), 0, out origin, out normal);

            lineGeometryContext.BeginLine();
            lineGeometryContext.SetWidth(4);
            lineGeometryContext.SetOutlineWidth(1);
            lineGeometryContext.SetColor(active ? Color.Red : Color.Orange);
            lineGeometryContext.SetOutlineColor(Color.Black);
            lineGeometryContext.SetTransform(mapTilesManager.CameraSpaceWorldD);

            // The radius is converted from nautical miles to metres, and the surface normal at the
            // NOTAM position is passed as the circle centre. The circle uses 20 segments.
            DrawCircle(lineGeometryContext, normal, FlightSimUtils.ConvertNauticalMilesToMeters(notam.Radius), 20);

            lineGeometryContext.Stroke();
            lineGeometryContext.Restore();
        }

        /// <summary>
        /// Draws a closed polygon of points at radiusMeter from position, stepping through bearings
        /// from start to end degrees; the result is scaled by the ellipsoid's mean radius before it
        /// is drawn.
        /// </summary>
        private void DrawCircle(LineGeometryContext lineGeometryContext, Vector3D position, double radiusMeter, double segments = 36, double start = 0, double end = 360)
        {
            double startAngle = MathHelperD.ToRadians(start);
            double endAngle = MathHelperD.ToRadians(end);
            bool first = true;

            var destinationVector = new Vector3D();

            // The step is endAngle divided by segments. With the defaults and 20 segments this is
            // 18 degrees, giving points at 0 to 342 degrees; the loop stops before reaching
            // endAngle.
            for (double angle = startAngle; angle < endAngle; angle += endAngle / segments)
            {
                Geodesy.Destination(Ellipsoid.Default, position, radiusMeter, angle, out destinationVector);
                destinationVector *= Ellipsoid.EarthMeanRadius.MeanRadius;

                if (first)
                {
                    lineGeometryContext.MoveTo(destinationVector.X, destinationVector.Y, destinationVector.Z);
                }
                else
                {
                    lineGeometryContext.LineTo(destinationVector.X, destinationVector.Y, destinationVector.Z);
                }

                first = false;
            }

            // Closing joins the last point back to the first, which completes the ring without
            // drawing a duplicate point at 360 degrees.
            lineGeometryContext.CloseLine();
        }
    }
}
