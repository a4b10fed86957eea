/*
 * Turns an airport's runway, guidance-light and beacon data into camera-facing light quads drawn
 * in one emissive draw call. Build runs only while the lights are marked dirty. It records each
 * lit item as a Feature that owns a contiguous run of Commands holding latitude and longitude.
 * Each Render call expands those features into point lights, indicator pairs and evenly spaced
 * ramps, then turns every light into a textured quad in the airport's local tangent frame. Render
 * reads the location and features that Build stores, so until Build runs there is nothing to draw.
 */
using System;
using Alvatec.Framework;
using static Alvatec.Framework.VectorLayer;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportLightsBuilder
    {
        /// <summary>
        /// Reference point of the local tangent frame that Render places every light in; set by
        /// each rebuild.
        /// </summary>
        private Coordinate airportLocation;
        /// <summary>
        /// Kept from the last rebuild because DrawAirportPointLights reads guidance lights and
        /// beacons from it rather than from a parameter.
        /// </summary>
        private AirportPackageDataModel dataModel;

        /// <summary>
        /// One lit item recorded by Build. It points into commands through commandIndex and
        /// commandCount. It also carries what Render needs to expand it: elevation in meters,
        /// color, scale, glideslope, blink pattern and bearing in degrees.
        /// </summary>
        private struct Feature
        {
            /// <summary>
            /// Index of the feature's first command, or -1 until AddNewCommand assigns one. A
            /// feature's commands sit next to each other because each feature adds all of its
            /// commands before the next feature is created.
            /// </summary>
            public int commandIndex;
            public int commandCount;
            public string runway;
            public float elevation;
            public float glideslope;
            public float scale;
            public float timeOffset;
            public Color color;
            /// <summary>
            /// Alternating on and off durations in milliseconds, starting with an on period; null
            /// means steady.
            /// </summary>
            public ushort[] blinkPattern;
            // volatile values
            public int lightCount;
            /// <summary>
            /// FaceCamera and Bidirectional are copied onto ramp lights; Beacon makes a feature
            /// that ends on a Marker emit a rotating white and green pair instead of a point.
            /// </summary>
            public LightOption options;
            /// <summary>
            /// Bearing for which cachedWorldDirection was last computed; Render recomputes the
            /// vector only when currentDirection differs from it.
            /// </summary>
            public float previousDirection;
            public float currentDirection;
            public Vector3 cachedWorldDirection;
            public Vector3 cachedWorldPosition;

            /// <summary>
            /// Puts every field back to its default so a recycled array slot carries nothing over
            /// from an earlier build.
            /// </summary>
            public void Reset()
            {
                commandIndex = -1;
                commandCount = 0;
                runway = null;

                elevation = 0.0f;
                glideslope = 0.0f;
                scale = 1.0f;
                timeOffset = 0.0f;

                color = Color.TransparentBlack;
                blinkPattern = null;

                lightCount = 0;
                options = LightOption.None;
                currentDirection = 0.0f;
                // float.MaxValue differs from any bearing used here, so the first Render after a
                // rebuild always computes cachedWorldDirection.
                previousDirection = float.MaxValue;
                cachedWorldDirection = Vector3.Zero;
                cachedWorldPosition = Vector3.Zero;
            }
        };

        /// <summary>
        /// Growable buffer whose count is managed by callers: EnsureCapacity only makes room, and
        /// callers bump count as they claim slots. It is held in mutable fields of the class, so
        /// calls through the field change the stored struct rather than a copy.
        /// </summary>
        private struct ResizableArray<T> where T : struct
        {
            public T[] array;
            public int count;

            /// <summary>
            /// With resize true the contents are kept and the array grows by at least half its
            /// length. With resize false a new array of exactly capacity replaces the old one and
            /// earlier elements are lost. A null array gets exactly capacity.
            /// </summary>
            public void EnsureCapacity(int capacity, bool resize = true)
            {
                if(array == null)
                {
                    array = new T[capacity];
                }
                else
                {
                    if(capacity > array.Length)
                    {
                        // Example: a 4-element array asked for 5 grows to Max(5, 6) = 6.
                        int grown = (int)Math.Max(capacity, array.Length * 1.5);
                        if(resize)
                        {
                            // Array.Resize allocates a new array, so any ref taken into the old
                            // one no longer points at the stored element.
                            System.Array.Resize(ref array, grown);
                        }
                        else
                        {
                            array = new T[capacity];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One renderable light in the airport's local frame; interpolator selects the entry of
        /// interpolators that sizes it by distance to the camera.
        /// </summary>
        struct Light
        {
            public Vector3 position;
            public float glideslope;
            public Vector3 direction;
            public float scale;
            public Color color;
            /// <summary>
            /// 0 uses distanceInterpolator and 1 uses beaconDistanceInterpolator.
            /// </summary>
            public int interpolator;
            public LightOption options;

            public void Reset()
            {
                position = Vector3.Zero;
                direction = Vector3.Zero;
                color = Color.TransparentBlack;
                scale = 0.0f;
                interpolator = 0;
                options = LightOption.None;
            }
        }
        /// <summary>
        /// Rebuilt only by Build; Render reads it every frame and also writes the cached direction
        /// into each entry.
        /// </summary>
        private ResizableArray<Feature> features;

        /// <summary>
        /// A single light that Render later splits into a horizontal pair whose colors depend on
        /// the camera's angle above the light compared with glideslope.
        /// </summary>
        private struct LightPoint
        {
            public Light light;
            public float glideslope;
            public void Reset()
            {
                light.Reset();
                glideslope = 0.0f;
            }
        }
        /// <summary>
        /// Scratch list refilled on every Render call.
        /// </summary>
        private ResizableArray<LightPoint> lightPoints;

        /// <summary>
        /// A row of lights from light.position to `to`. count is the number of lights, and offset.X
        /// to offset.Y is the fraction of the span to fill, which Render sets to 0 to 1.
        /// </summary>
        private struct LightRamp
        {
            public Light light;
            public Vector3 to;
            public int count;
            public Vector2 offset;

            public void Reset()
            {
                light.Reset();
                to = Vector3.Zero;
                offset = Vector2.Zero;
                count = 0;
            }
        }
        /// <summary>
        /// Scratch list refilled on every Render call.
        /// </summary>
        private ResizableArray<LightRamp> lightRamps;

        [Flags]
        private enum LightOption
        {
            None = 0,
            FaceCamera = 1,
            Bidirectional = 2,
            Beacon = 4,
        }

        /// <summary>
        /// One geographic point of a feature. A Marker starts a path at its point; an Outline draws
        /// a ramp from the previous point to its own.
        /// </summary>
        private struct Command
        {
            public CommandType type;
            public float latitude;
            public float longitude;
            /// <summary>
            /// Lazily filled local-frame position. Vector3.Zero means not yet computed, and
            /// AddNewCommand zeroes it so each rebuild recomputes it.
            /// </summary>
            public Vector3 cachedWorldPosition;
        }
        /// <summary>
        /// Shared by all features; each feature owns the slice starting at its commandIndex.
        /// </summary>
        private ResizableArray<Command> commands;

        /// <summary>
        /// Final light list, refilled on every Render call, that is turned into quads.
        /// </summary>
        private ResizableArray<Light> lights;

        private readonly Color runwayEndLightGreen = new Color(112, 255, 114);
        private readonly Color runwayEndLightRed = new Color(255, 112, 114);
        private readonly Color runwayEndLightWhite = new Color(255, 220, 220);
        /// <summary>
        /// Set on each Render call from PAPIRed_SDR through AtmosphereV2.HdrColor, and likewise
        /// BeaconGreen from BeaconGreen_SDR.
        /// </summary>
        private Color PAPIRed;
        private static readonly Color PAPIRed_SDR = new Color(255, 60, 60);
        private Color BeaconGreen;
        private static readonly Color BeaconGreen_SDR = new Color(110, 255, 110);

        /// <summary>
        /// Camera position in the airport's local frame, in double precision, recomputed on each
        /// Render call.
        /// </summary>
        private Vector3D cameraPositionD;
        private Vector3 CameraPositionF;
        private Vector3 CameraDirectionF;
        /// <summary>
        /// Milliseconds of accumulated Render time that drive blink phases and beacon rotation; as
        /// a uint it wraps after about 49.7 days.
        /// </summary>
        private uint totalTime;

        /// <summary>
        /// Maps the camera's Fov, keyed from 0 to 45, to a size factor from 0.05 to 1.0 applied to
        /// every light.
        /// </summary>
        private static TableInterpolator fovInterpolator = new TableInterpolator(new double[] { 0.0, 45.0 }, new double[] { 0.05, 1.0 });

        /// <summary>
        /// Size by camera distance in meters for lights with interpolator 0. The size rises from 2
        /// at 50 m to 100 at 20 km, then drops back to 30 at 22 km.
        /// </summary>
        private static TableInterpolator distanceInterpolator = new TableInterpolator(
            new double[] { 0.0, 50.0, 500.0, 5000.0, 20000.0, 22000.0 },
            new double[] { 2.0, 2.0, 5.0, 30.0, 100.0, 30.0 });

        /// <summary>
        /// Size by distance for lights with interpolator 1. It keeps rising to 200 at 50 km, and
        /// Render also uses it to spread indicator pairs apart.
        /// </summary>
        private static TableInterpolator beaconDistanceInterpolator = new TableInterpolator(
            new double[] { 0.0, 50.0, 500.0, 5000.0, 50000.0 },
            new double[] { 2.0, 2.0, 5.0, 30.0, 200.0 });

        /// <summary>
        /// Indexed by Light.interpolator, so this order is what the values 0 and 1 mean.
        /// </summary>
        private static TableInterpolator[] interpolators = {
            distanceInterpolator,
            beaconDistanceInterpolator
        };

        /// <summary>
        /// Starts true so the first Build call records the lights; InvalidateLights sets it again
        /// to force the next Build to rebuild.
        /// </summary>
        bool lightsDirty = true;

        /// <summary>
        /// While lightsDirty is false this returns at once and ignores both arguments. Otherwise it
        /// resets the feature and command counts while keeping the arrays for reuse. It then
        /// records every runway's lights, followed by the guidance lights and beacons, and clears
        /// the flag.
        /// </summary>
        public void Build(AirportPackageDataModel dataModel, AirportDefinition definition)
        {
            if(lightsDirty)
            {
                this.dataModel = dataModel;

                airportLocation = definition.Location;

                features.count = 0;
                commands.count = 0;

                foreach(int runwayId in dataModel.Runways)
                {
                    SceneryManagerRunway runwayInfo = dataModel.GetObjectInfo(runwayId) as SceneryManagerRunway;

                    DrawRunwayLights(definition, runwayInfo.Runway);
                }

                // Needs this.dataModel, which is assigned above.
                DrawAirportPointLights(definition);

                lightsDirty = false;
            }
        }
        
        /// <summary>
        /// Only marks the lights stale; nothing is rebuilt until the next Build call.
        /// </summary>
        public void InvalidateLights()
        {
            lightsDirty = true;
        }

        bool HasOptionFaceCamera(LightOption options)
        {
            return (options & LightOption.FaceCamera) == LightOption.FaceCamera;
        }

        void SetOptionFaceCamera(ref LightOption options)
        {
            options = options | LightOption.FaceCamera;
        }

        bool HasOptionBidirectional(LightOption options)
        {
            return (options & LightOption.Bidirectional) == LightOption.Bidirectional;
        }

        void SetOptionBidirectional(ref LightOption options)
        {
            options = options | LightOption.Bidirectional;
        }

        bool HasOptionBeacon(LightOption options)
        {
            return (options & LightOption.Beacon) == LightOption.Beacon;
        }

        void SetOptionBeacon(ref LightOption options)
        {
            options = options | LightOption.Beacon;
        }

        /// <summary>
        /// Appends one command for the feature and extends its slice; the first call sets
        /// commandIndex. Growth keeps existing contents, which matters because earlier features
        /// find their commands by index.
        /// </summary>
        private void AddNewCommand(ref Feature feature, CommandType type, float longitude, float latitude)
        {
            commands.EnsureCapacity(commands.count + 1, true);

            if(feature.commandIndex < 0)
            {
                feature.commandIndex = commands.count;
            }
            ref Command command = ref commands.array[commands.count++];
            command.type = type;
            command.cachedWorldPosition = Vector3.Zero;
            command.latitude = latitude;
            command.longitude = longitude;
            feature.commandCount++;
        }

        /// <summary>
        /// Claims the next feature slot and resets it. The returned ref points into features.array
        /// and stays valid only until the next AddNewFeature, which may reallocate that array.
        /// </summary>
        private ref Feature AddNewFeature()
        {
            features.EnsureCapacity(features.count + 1, true);
            ref Feature feature = ref features.array[features.count++];
            feature.Reset();
            return ref feature;
        }

        /// <summary>
        /// A row of count lights from one point to the other (one light when they are the same) at
        /// the airport's elevation, shining toward direction (degrees true) unless they face the camera.
        /// </summary>
        private ref Feature DrawLightVector(AirportDefinition airport, ref Coordinate from, ref Coordinate to, int count, Color color, float direction, bool faceCamera = false, float scale = 1.0f, bool bidirectional = false, ushort[] blinkPattern = null)
        {
            // These two commands make a single ramp in Render: the Marker sets the start and the
            // Outline adds the ramp to the end.
            ref Feature feature = ref AddNewFeature();
            AddNewCommand(ref feature, CommandType.Marker, (float)from.Longitude, (float)from.Latitude);
            AddNewCommand(ref feature, CommandType.Outline, (float)to.Longitude, (float)to.Latitude);
            // Stored in meters and used in Render as height along the ellipsoid normal.
            feature.elevation = (float)FlightSimUtils.ConvertFeetToMeters(airport.ElevationInFeet);
            feature.lightCount = count;
            feature.color = color;
            feature.currentDirection = direction;
            feature.scale = scale;
            feature.blinkPattern = blinkPattern;
            if (faceCamera)
                SetOptionFaceCamera(ref feature.options);
            if (bidirectional)
                SetOptionBidirectional(ref feature.options);
            return ref feature;
        }

        /// <summary>
        /// Places single lights along a polyline at a fixed spacing that depends on the light type,
        /// carrying unused distance from one segment into the next. Each light becomes its own
        /// one-light feature that faces the camera at scale 0.75. A type matched by no branch keeps
        /// 0.5 m spacing and light green.
        /// </summary>
        private void DrawTaxiwayLights(AirportDefinition airport, SceneryManagerTaxiwayLine itemInfo)
        {
            float distance = 0.0f;
            // Spacings below are converted from feet: 50 ft is 15.24 m, 100 ft is 30.48 m, 10 ft
            // is 3.048 m and 200 ft is 60.96 m.
            float spacing = 0.5f;
            Color centerColor = Color.LightGreen;
            Color borderColor = Color.Orange;
            bool alternateColors = false;

            if (itemInfo.LightsType == TaxiwayLightType.Centerline)
            {
                spacing = FlightSimUtils.ConvertFeetToMeters(50.0f);
                centerColor = Color.LightGreen;
            }
            else if (itemInfo.LightsType == TaxiwayLightType.Centerline_Orange)
            {
                spacing = FlightSimUtils.ConvertFeetToMeters(50.0f);
                centerColor = Color.LightGreen;
                borderColor = Color.Orange;
                alternateColors = true;
            }
            else if (itemInfo.LightsType == TaxiwayLightType.LeadOff) // Lead-Off
            {
                spacing = FlightSimUtils.ConvertFeetToMeters(100.0f);
                centerColor = Color.Orange;
            }
            else if (itemInfo.LightsType == TaxiwayLightType.LeadOn) // Lead-On
            {
                spacing = FlightSimUtils.ConvertFeetToMeters(10.0f);
                centerColor = Color.Orange;
            }
            else if (itemInfo.LightsType == TaxiwayLightType.LeadOn_with_CenterLine) // Lead-On CL
            {
                spacing = FlightSimUtils.ConvertFeetToMeters(50.0f);
                centerColor = Color.LightGreen;
                borderColor = Color.Orange;
                alternateColors = true;
            }
            else if (itemInfo.LightsType == TaxiwayLightType.Taxiway_Lights)
            {
                spacing = FlightSimUtils.ConvertFeetToMeters(200.0f);
                centerColor = new Color(92, 92, 255);
            }

            int count = 0;

            for (int i = 0; i < itemInfo.Coordinates.Count - 1; ++i)
            {
                var currentCoord = itemInfo.Coordinates[i].Location;
                var nextCoord = itemInfo.Coordinates[i + 1].Location;

                // Length from previous point
                float len = (float)Coordinate.Distance(currentCoord, nextCoord);

                // Distance already covered since the last placed light, carried in from earlier
                // segments.
                float remainder = distance;
                distance += len;

                // Ready to place a new light?
                if (distance > spacing)
                {
                    // Example: spacing 15.24 m, remainder 10 m and a 30 m segment give distance
                    // 40. That places 2 lights, at 5.24 m and 20.48 m along the segment, and 40 %
                    // 15.24 = 9.52 m carries into the next segment.
                    int numToPlace = (int)Math.Floor((double)(distance / spacing));
                    float leftOver = distance % spacing;
                    float placeLoc = spacing - remainder;
                    for (int j = 0; j < numToPlace; j++)
                    {
                        double bearingLongRad = MathHelperD.ToRadians(Geodesy.Bearing(currentCoord.LatitudeRad, currentCoord.LongitudeRad, nextCoord.LatitudeRad, nextCoord.LongitudeRad));
                        double latPlace, lonPlace;
                        Geodesy.Destination(currentCoord.LatitudeRad, currentCoord.LongitudeRad, placeLoc, bearingLongRad, out latPlace, out lonPlace);

                        Color color = centerColor;
                        // count runs across all segments, so with alternating colors lights 0, 2,
                        // 4 and so on overall get borderColor and the rest centerColor.
                        if (alternateColors && count % 2 == 0)
                        {
                            color = borderColor;
                        }

                        Coordinate coordPlace = Coordinate.FromRad(latPlace, lonPlace);
                        DrawLightVector(airport, ref coordPlace, ref coordPlace, 1, color, 0.0f, true, 0.75f);
                        placeLoc += spacing;
                        count++;
                    }

                    // Only the remainder past the last placed light carries on; segments shorter
                    // than the gap just add to distance.
                    distance = leftOver;
                }
            }
        }

        /// <summary>
        /// Records a runway's lights from each of its ends: optional end identifier lights, edge
        /// lights along the right side, red end and green threshold bars across the runway, and
        /// centerline lights. Positions start from each end's threshold, which is the end location
        /// moved along its heading by its displaced threshold. coordinates has two slots, so
        /// RunwayEnds may hold at most two ends.
        /// </summary>
        private void DrawRunwayLights(AirportDefinition airport, RunwayDefinition runway)
        {
            Coordinate[] coordinates = new Coordinate[2];

            // Lit length between the two thresholds in meters; it sets the number of edge lights.
            float remainder = runway.Length - runway.HighEnd.DisplacedThreshold - runway.LowEnd.DisplacedThreshold;

            for (int i = 0; i < runway.RunwayEnds.Length; i++)
            {
                RunwayEndDefinition end = runway.RunwayEnds[i];
                Coordinate position = end.Location;
                Datum.Wgs84.RhumbDestination(ref position, end.Heading, end.DisplacedThreshold, out coordinates[i]);
            }

            float sidebarOffset = runway.Width * 0.5f;
            float runwayThresholdSideBarOffset = sidebarOffset * 1.15f;
            float runwayEndSideBarOffset = sidebarOffset * 1.1f;

            for (int i = 0; i < runway.RunwayEnds.Length; i++)
            {
                RunwayEndDefinition runwayEnd = runway.RunwayEnds[i];

                Coordinate position = coordinates[i];
                Coordinate position2;

                Coordinate outer = default, inner = default;

                // The other end's threshold; with two ends, i = 0 pairs with 1 and 1 pairs with 0.
                position2 = coordinates[(i + 1) % runway.RunwayEnds.Length];

                // C# % keeps the sign, so a heading of 45 gives a left heading of -45, the same
                // bearing as 315. A heading of 300 gives a right heading of 390 % 360 = 30.
                float leftHeading = (runwayEnd.Heading - 90.0f) % 360.0f;
                float rightHeading = (runwayEnd.Heading + 90.0f) % 360.0f;

                // Runway threshold lights - only on runway ends with threshold lights
                if (runwayEnd.REILType != RunwayEndIdentifierLightType.None)
                {
                    // Render the runway end identifier lights (REIL)
                    Datum.Wgs84.RhumbDestination(ref position, rightHeading, runwayThresholdSideBarOffset, out outer);
                    Datum.Wgs84.RhumbDestination(ref position, leftHeading, runwayThresholdSideBarOffset, out inner);

                    // Two bidirectional lights at 1.15 half-widths on each side, pointing opposite
                    // the heading. Pattern 75, 500 keeps them on for 75 ms of each 575 ms cycle,
                    // and they face the camera only for the flashing type. Every feature of the
                    // runway, from either end, is tagged with the high end's identifier.
                    DrawLightVector(airport, ref outer, ref inner, 2,
                        runwayEndLightWhite,
                        runwayEnd.Heading - 180.0f,
                        runwayEnd.REILType == RunwayEndIdentifierLightType.Flashing,
                        1.0f,
                        true,
                        new ushort[] { 75, 500 }).runway = runway.HighEnd.Identifier;
                }

                if (runway.HasEdgeLights)
                {
                    // Runway Edge lights
                    Datum.Wgs84.RhumbDestination(ref position, rightHeading, runwayEndSideBarOffset, out outer);
                    Datum.Wgs84.RhumbDestination(ref position2, rightHeading, runwayEndSideBarOffset, out inner);

                    // One light per 61 m of lit length, truncated, running from this threshold to
                    // the other end's threshold: 3000 m gives 49 lights.
                    DrawLightVector(airport, ref outer, ref inner, (int)(remainder / 61.0f), runwayEndLightWhite, runwayEnd.Heading).runway = runway.HighEnd.Identifier;

                    // Runway end (red) and threshold (green) lights across the runway
                    Datum.Wgs84.RhumbDestination(ref position, rightHeading, sidebarOffset, out outer);
                    Datum.Wgs84.RhumbDestination(ref position, leftHeading, sidebarOffset, out inner);

                    // Red and green bars share the same eight positions but point in opposite
                    // directions. Render drops one-way lights whose direction points away from the
                    // camera, so only one color is seen from either side.
                    DrawLightVector(airport, ref outer, ref inner, 8, runwayEndLightRed, runwayEnd.Heading, false, 1.0f).runway = runway.HighEnd.Identifier;

                    DrawLightVector(airport, ref outer, ref inner, 8, runwayEndLightGreen, runwayEnd.Heading - 180.0f, false, 1.0f).runway = runway.HighEnd.Identifier;
                }

                // RenderCenterLine runs from this end's threshold to the other's, so with two ends
                // each end draws its own full-length line.
                if (runway.HasCenterlineLights)
                {
                    // CL lights = red for the first 1,000 ft,
                    // then alternating white and red for the next 2,000 ft,
                    // then white to the other end
                    RenderCenterLine(airport, ref position, ref position2, runwayEnd.Heading, runway.HighEnd.Identifier);
                }
            }
        }

        /// <summary>
        /// Records every guidance light that is not a PapiLight as a single-point feature carrying
        /// its glideslope, and every beacon as a single-point feature with the Beacon option. Both
        /// loops depend on dataModel having been set by Build.
        /// </summary>
        private void DrawAirportPointLights(AirportDefinition airport)
        {
            foreach(int lightId in dataModel.LandingGuidanceLights)
            {
                SceneryManagerLandingGuidanceLight lightInfo = dataModel.GetObjectInfo(lightId) as SceneryManagerLandingGuidanceLight;

                // Color stays at Reset's transparent black because Render replaces it with white
                // or PAPIRed when it splits the point into a pair.
                if (lightInfo.LightingObjectType != LightingObjectType.PapiLight)
                {
                    ref Feature feature = ref AddNewFeature();
                    AddNewCommand(ref feature, CommandType.Marker, (float)lightInfo.longitude, (float)lightInfo.latitude);
                    feature.elevation = (float)FlightSimUtils.ConvertFeetToMeters(airport.ElevationInFeet);
                    // Reversed by 180 degrees, so the light points back against its recorded
                    // orientation.
                    feature.currentDirection = lightInfo.Orientation - 180.0f;
                    feature.glideslope = lightInfo.Glideslope;
                }
            }

            foreach (int beaconId in dataModel.Beacons)
            {
                SceneryManagerBeacon beacon = dataModel.GetObjectInfo(beaconId) as SceneryManagerBeacon;

                // A beacon has glideslope 0, so Render draws it only at night or in low
                // visibility, and recomputes its direction from totalTime each frame it is drawn.
                ref Feature feature = ref AddNewFeature();
                AddNewCommand(ref feature, CommandType.Marker, (float)beacon.longitude, (float)beacon.latitude);
                // Altitude is used as it is, without the feet-to-meters step used for the other
                // features.
                feature.elevation = beacon.Altitude;
                SetOptionBeacon(ref feature.options);
            }
        }

        /// <summary>
        /// Lays out centerline rows from point1 toward point2 along direction. First come 10 red
        /// lights over 305 m. Over the next 610 m there is a red row of 20 and a white row of 20
        /// shifted 7.5 m back so the colors interleave. White lights then run on to point2.
        /// </summary>
        private void RenderCenterLine(AirportDefinition airport, ref Coordinate point1, ref Coordinate point2, float direction, string id)
        {
            Coordinate from = point1;
            Coordinate to = default;
            // 305 m is about 1000 ft, and the next 610 m is about 2000 ft.
            Datum.Wgs84.RhumbDestination(ref point1, direction, 305.0, out to);
            DrawLightVector(airport, ref from, ref to, 10, runwayEndLightRed, direction, false, 1.0f).runway = id;
            from = to;
            Datum.Wgs84.RhumbDestination(ref to, direction, 610.0, out to);
            DrawLightVector(airport, ref from, ref to, 20, runwayEndLightRed, direction, false, 1.0f).runway = id;
            // Both ends of the 610 m row move 7.5 m back toward point1, and the final white run
            // starts from that shifted end.
            Datum.Wgs84.RhumbDestination(ref from, direction - 180.0f, 7.5, out from);
            Datum.Wgs84.RhumbDestination(ref to, direction - 180.0f, 7.5, out to);
            DrawLightVector(airport, ref from, ref to, 20, runwayEndLightWhite, direction, false, 1.0f).runway = id;
            from = to;
            to = point2;
            // Holds the distance in meters, so the last row gets one light per 30 m: 2000 m gives
            // 66 lights.
            int numLights = (int)Datum.Wgs84.Distance(ref from, ref to);
            DrawLightVector(airport, ref from, ref to, numLights / 30, runwayEndLightWhite, direction, false, 1.0f).runway = id;
        }

        /// <summary>
        /// Maps the airport's local frame to camera-relative world space; recomputed on every
        /// Render call and used as the draw call's mesh-to-world matrix.
        /// </summary>
        MatrixD worldD = MatrixD.Identity;

        public AirportLightsBuilder()
        {
        }

        /// <summary>
        /// Runs every frame. It advances the clock, builds the airport's tangent frame and the
        /// camera data in it, and converts visible features into lights. It then expands light
        /// points and ramps into single lights and writes one quad per light into scratch buffers
        /// drawn by one light call. Features and commands also cache their local-frame direction
        /// and position here.
        /// </summary>
        internal void Render(float dt)
        {
            // Truncates to whole milliseconds: dt = 0.0166 s adds 16.
            totalTime += (uint)(dt * 1000.0f);

            MatrixD world = default;
            // Tangent frame at the airport's latitude and longitude at height 0; its inverse maps
            // absolute positions into the frame that lights are placed in.
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, airportLocation.LatitudeRad, airportLocation.LongitudeRad, 0.0, 0.0, 0.0, 0.0, out world);

            MatrixD inverted = default;
            MatrixD.Invert(ref world, out inverted);

            Matrix projection;
            projection = default(Matrix);
            // Single-precision copy of the inverse; its rows m, n and o are applied by hand below
            // to points on the ellipsoid.
            inverted.ToMatrix(out projection);

            var shading = InfiniteRunwayCore.Instance.ShadingData;

            // world = absolute world of airport
            worldD = world;

            // position = the translation component of "world" in absolute world space
            var position = worldD.Translation;

            // Offset world so that it is relative to the camera
            worldD.Translation -= shading.cameraPositionD;

            // Transform camera position to local frame of airport
            Vector3D.Transform(ref shading.cameraPositionD, ref inverted, out cameraPositionD);

            // Needed for rendering - as floats
            cameraPositionD.ToVector3(ref CameraPositionF);
            // Transforming the point one forward step ahead and subtracting the transformed camera
            // position leaves only the rotation, giving the forward direction in the local frame.
            CameraDirectionF = Vector3D.Transform(shading.cameraForwardD + shading.cameraPositionD, inverted).ToVector3();
            CameraDirectionF -= CameraPositionF;

            // A narrow field of view shrinks every light: Fov 0 gives 0.05 and 45 gives 1.0.
            float fovMultiplier = (float)fovInterpolator.GetValue(InfiniteRunwayCore.Instance.CurrentCamera.Fov);
            float smallLightMultiplier = 1.0f * fovMultiplier;
            float mediumLightMultiplier = 1.5f * fovMultiplier;
            float largeLightMultiplier = 3.0f * fovMultiplier;

            PAPIRed = AtmosphereV2.HdrColor(PAPIRed_SDR);
            BeaconGreen = AtmosphereV2.HdrColor(BeaconGreen_SDR);

            Ellipsoid ellipsoid = Ellipsoid.Default;
            // ab is the semi-minor axis b and ab2 is a² / b², the terms of the
            // geodetic-to-Cartesian formula used for both directions and positions.
            double ab = ellipsoid.SemiMinorAxis;
            double ab2 = ellipsoid.SemiMajorAxisSquared / ellipsoid.SemiMinorAxisSquared;
            double latRad = MathHelperD.ToRadians(airportLocation.Latitude);
            double lonRad = MathHelperD.ToRadians(airportLocation.Longitude);
            // 10 m expressed as an angle on the mean sphere; a point this far from the airport
            // along a bearing gives that bearing's direction.
            double smallDist = 10.0 / Datum.Wgs84.MeanRadius;
            double cos_lat1 = Math.Cos(latRad);
            // Mercator stretched-latitude term for the airport's latitude, the start point of the
            // rhumb-line step below.
            double q1 = Math.Tan(latRad * 0.5 + Math.PI / 4.0);
            double pid = Math.PI;
            double piHalfD = Math.PI / 2.0;
            double doublePi = 2.0 * Math.PI;
            double moduloConstant = 3.0 * Math.PI;

            double m1 = projection.M11, m2 = projection.M21, m3 = projection.M31, m4 = projection.M41;
            double n1 = projection.M12, n2 = projection.M22, n3 = projection.M32, n4 = projection.M42;
            double o1 = projection.M13, o2 = projection.M23, o3 = projection.M33, o4 = projection.M43;

            // Only the counts are reset; the arrays and their sizes are reused from frame to
            // frame.
            lights.count = 0;
            lightPoints.count = 0;
            lightRamps.count = 0;

            // 1852 m is one nautical mile.
            bool nightTimeLights = SimInterface.Instance.Atmosphere.IsNight || SimInterface.Instance.Atmosphere.Visibility < 1852.0f;

            // Convert the features into lights
            for (int fi = 0, numFeatures = features.count; fi < numFeatures; fi++)
            {
                ref Feature feature = ref features.array[fi];

                // A feature with a nonzero glideslope is drawn at all times; all others only at
                // night or in low visibility.
                bool renderLights = nightTimeLights;

                if(feature.glideslope != 0.0f)
                {
                    renderLights = true;
                }

                if(renderLights)
                {
                    // Blink pattern - used to stack light cycles, on at 0ms, off at 600ms, on at 900ms, off at 1000ms = [ 600, 300, 100 ]
                    ushort[] blinkPattern = feature.blinkPattern;
                    bool visible = true;
                    float timeOffset = feature.timeOffset;
                    if (blinkPattern != null)
                    {
                        float cycle = 0.0f;
                        foreach (ushort time in blinkPattern)
                        {
                            cycle += time;
                        }

                        // The phase is shifted by timeOffset plus 1000 ms per feature index, so
                        // features with the same pattern do not blink together. An empty or
                        // all-zero pattern makes cycle 0 and time1 NaN, and the feature stays
                        // hidden.
                        float time1 = (((float)totalTime) + (timeOffset + (fi * 1000.0f))) % cycle;
                        cycle = 0.0f;
                        int i;
                        // Stops at the first entry whose running end exceeds time1, leaving i one
                        // past that entry; an even entry index i - 1 means an on period. For
                        // pattern 75, 500: time1 = 40 stops at i = 1 and shows the light, while
                        // time1 = 300 runs to i = 2 and hides it.
                        for (i = 0; (i < blinkPattern.Length) && (cycle <= time1); cycle += blinkPattern[i], i++)
                        {
                        }

                        visible = ((i - 1) % 2) == 0;
                    }

                    if (visible)
                    {
                        float elevation = feature.elevation;
                        if (HasOptionBeacon(feature.options))
                        {
                            // Converting elapsed seconds from radians to degrees turns the beam
                            // about 57.3 degrees per second. The whole part of elevation times
                            // 1000 adds a fixed phase. Example: 2000 ms and elevation 12.5 give
                            // 114.59 + 12500 = 12614.59, and % 360 gives 14.59.
                            feature.currentDirection = (float)(MathHelperD.ToDegrees((double)((float)totalTime / 1000.0f)) + (int)(elevation * 1000)) % 360.0f;
                        }
                        ref Vector3 worldDirection = ref feature.cachedWorldDirection;
                        // Beacons change direction every frame and are recomputed each time. Other
                        // features compute once per rebuild, because previousDirection starts at
                        // float.MaxValue.
                        if (feature.currentDirection != feature.previousDirection)
                        {
                            feature.previousDirection = feature.currentDirection;
                            double bearingLongRad = MathHelperD.ToRadians((double)feature.currentDirection);
                            // Rhumb-line step of smallDist from the airport: p1 is the change in
                            // latitude, and beat is the new latitude folded back across a pole
                            // when it passes ±90 degrees.
                            double p1 = smallDist * Math.Cos(bearingLongRad);
                            double beat = latRad + p1;
                            if (Math.Abs(beat) > piHalfD)
                            {
                                beat = beat > 0 ? pid - beat : -pid - beat;
                            }
                            // q is the difference of stretched latitudes. For an almost east-west
                            // bearing it is near 0, so the cosine of the airport latitude replaces
                            // p1 / q, and p2 becomes the change in longitude.
                            double q = Math.Log(Math.Tan(beat * 0.5 + Math.PI / 4.0) / q1);
                            double gama = Math.Abs(q) > 1.0E-11 ? p1 / q : cos_lat1;
                            double p2 = smallDist * Math.Sin(bearingLongRad) / gama;
                            // Wraps the longitude into -π to π: 3.2 becomes (3.2 + 3π) % 2π - π =
                            // -3.0832, which equals 3.2 - 2π.
                            double lonper = (lonRad + p2 + moduloConstant) % doublePi - pid;

                            double coslat = Math.Cos(beat);
                            double sinlat = Math.Sin(beat);
                            double coslon = Math.Cos(lonper);
                            double sinlon = Math.Sin(lonper);

                            double ncoslat = coslat * coslon;
                            double ncoslatNsinlon = coslat * sinlon;
                            double ncoslon = sinlat;
                            // Standard geodetic-to-Cartesian point on the ellipsoid at height 0,
                            // built from the normal (coslat coslon, coslat sinlon, sinlat); kn is
                            // b over the square root of this sum.
                            double ncoslatNsinlonSqr = (ncoslat * ncoslat * ab2) + (ncoslatNsinlon * ncoslatNsinlon * ab2) + (ncoslon * ncoslon);

                            double kn = ab / Math.Sqrt(ncoslatNsinlonSqr);

                            double kncncon = (kn * ncoslat * ab2);
                            double knsncon = (kn * ncoslatNsinlon * ab2);
                            double konc = kn * ncoslon;

                            double a1 = (kncncon * m1) + (knsncon * m2) + (konc * m3) + m4;
                            double b1 = (kncncon * n1) + (knsncon * n2) + (konc * n3) + n4;
                            double c1 = (kncncon * o1) + (knsncon * o2) + (konc * o3) + o4;

                            double sum1 = (a1 * a1) + (b1 * b1) + (c1 * c1);

                            double len1 = 1.0 / Math.Sqrt(sum1);

                            // The local-frame point 10 m away is normalized, so the direction
                            // depends only on the bearing and the airport's location, not on where
                            // the feature sits.
                            worldDirection.X = (float)(a1 * len1);
                            worldDirection.Y = (float)(b1 * len1);
                            worldDirection.Z = (float)(c1 * len1);
                        }

                        Vector3 currentPoint = Vector3.Zero;
                        // Tracks whether the last command ended a ramp. It is true before the
                        // first command so that a leading Marker does not emit a point at a
                        // position that has not been set.
                        bool doBuild = true;
                        for(int i = 0, n = feature.commandCount; i < n; i++)
                        {
                            int index = feature.commandIndex + i;
                            ref Command command = ref commands.array[index];

                            ref Vector3 from = ref command.cachedWorldPosition;
                            // Zero marks an uncomputed entry, so a point that lands exactly on the
                            // frame origin is recomputed every frame.
                            if (from == Vector3.Zero)
                            {
                                double pointLatRad = MathHelperD.ToRadians((double)command.latitude);
                                double pointLonRad = MathHelperD.ToRadians((double)command.longitude);

                                double sinLat = Math.Sin(pointLatRad);
                                double cosLat = Math.Cos(pointLatRad);
                                double sinLon = Math.Sin(pointLonRad);
                                double cosLon = Math.Cos(pointLonRad);

                                double x0 = cosLat * cosLon;
                                double x1 = cosLat * sinLon;
                                double x2 = sinLat;

                                // Same ellipsoid formula as for the direction, with the feature's
                                // elevation added along the normal before the inverse frame
                                // transform.
                                double ww = Math.Sqrt((x0 * x0 * ab2) + (x1 * x1 * ab2) + (x2 * x2));
                                double mlt = ab / ww;

                                double x3 = (mlt * x0 * ab2) + elevation * x0;
                                double x4 = (mlt * x1 * ab2) + elevation * x1;
                                double x5 = (mlt * x2) + elevation * x2;

                                from.X = (float)((x3 * m1) + (x4 * m2) + (x5 * m3) + m4);
                                from.Y = (float)((x3 * n1) + (x4 * n2) + (x5 * n3) + n4);
                                from.Z = (float)((x3 * o1) + (x4 * o2) + (x5 * o3) + o4);
                            }

                            // With two Markers in a row, the second emits a point at the first's
                            // position, so every Marker not followed by an Outline becomes a
                            // point.
                            if (command.type == CommandType.Marker && !doBuild)
                            {
                                doBuild = false;
                                lightPoints.EnsureCapacity(lightPoints.count + 1);
                                ref LightPoint lightPoint = ref lightPoints.array[lightPoints.count++];
                                lightPoint.Reset();
                                lightPoint.light.position = currentPoint;
                                lightPoint.light.color = feature.color;
                                lightPoint.light.direction = worldDirection;
                                lightPoint.light.scale = feature.scale * mediumLightMultiplier;
                                lightPoint.glideslope = feature.glideslope;
                            }
                            else if (command.type == CommandType.Outline)
                            {
                                // A ramp from the previous command's position to this one's,
                                // carrying the feature's light count and options.
                                doBuild = true;
                                lightRamps.EnsureCapacity(lightRamps.count + 1);
                                ref LightRamp lightRamp = ref lightRamps.array[lightRamps.count++];
                                lightRamp.Reset();
                                lightRamp.light.position = currentPoint;
                                lightRamp.light.color = feature.color;
                                lightRamp.light.direction = worldDirection;
                                lightRamp.light.options = feature.options;
                                lightRamp.light.scale = feature.scale * smallLightMultiplier;
                                lightRamp.to = from;
                                lightRamp.count = feature.lightCount;
                                // offset.X stays 0 from Reset, so the ramp covers the whole span
                                // from 0 to 1.
                                lightRamp.offset.Y = 1.0f;
                            }
                            else
                            {
                                doBuild = false;
                            }

                            // The next command's ramp or point starts from this position.
                            currentPoint = from;
                        }

                        // A path that ends on a Marker, as guidance lights and beacons do, leaves
                        // one last point at currentPoint.
                        if (!doBuild)
                        {
                            if (HasOptionBeacon(feature.options))
                            {
                                // Room for both lights is ensured first, so neither ref is taken
                                // from an array that is then reallocated.
                                lights.EnsureCapacity(lights.count + 2);
                                ref Light light = ref lights.array[lights.count++];
                                light.Reset();
                                light.position = currentPoint;
                                light.color = Color.White;
                                light.direction = worldDirection;
                                light.scale = feature.scale * largeLightMultiplier;

                                ref Light light2 = ref lights.array[lights.count++];
                                light2.Reset();
                                light2.position = currentPoint;
                                light2.color = BeaconGreen;
                                // The green light points the opposite way, so as the direction
                                // turns a viewer sees white and green in turn; both keep
                                // interpolator 0.
                                light2.direction.X = -worldDirection.X;
                                light2.direction.Y = -worldDirection.Y;
                                light2.direction.Z = -worldDirection.Z;
                                light2.scale = feature.scale * largeLightMultiplier;
                            }
                            else
                            {
                                lightPoints.EnsureCapacity(lightPoints.count + 1);
                                ref LightPoint lightPoint = ref lightPoints.array[lightPoints.count++];
                                lightPoint.Reset();
                                lightPoint.light.position = currentPoint;
                                lightPoint.light.color = feature.color;
                                lightPoint.light.direction = worldDirection;
                                lightPoint.light.scale = feature.scale * mediumLightMultiplier;
                                lightPoint.glideslope = feature.glideslope;
                            }
                        }
                    }
                }
            }

            float cameraPositionX = (float)cameraPositionD.X;
            float cameraPositionY = (float)cameraPositionD.Y;
            float cameraPositionZ = (float)cameraPositionD.Z;
            float cameraDirectionX = CameraDirectionF.X;
            float cameraDirectionY = CameraDirectionF.Y;
            float cameraDirectionZ = CameraDirectionF.Z;

            // Each light point becomes exactly two lights, so this reserves them all and the loop
            // below claims slots without further checks.
            lights.EnsureCapacity(lights.count + (lightPoints.count * 2));

            for (int ilp = 0, numLightPoints = lightPoints.count; ilp < numLightPoints; ilp++)
            {
                ref LightPoint lightPoint = ref lightPoints.array[ilp];

                ref Vector3 direction = ref lightPoint.light.direction;
                ref Vector3 p1 = ref lightPoint.light.position;

                // Horizontal perpendicular of the light direction
                float nx = -direction.Z;
                // Perpendicular in the X-Z plane, treating Y as up; it has near-unit length when
                // the direction is close to horizontal.
                float nz = direction.X;

                // Vector to camera from the outer endpoint
                float vx = cameraPositionX - p1.X;
                float vy = cameraPositionY - p1.Y;
                float vz = cameraPositionZ - p1.Z;

                // Compute magnitude of vector to camera
                float vmag = (float)Math.Sqrt(vx * vx + vy * vy + vz * vz);

                // Horizontal projection of the vector to the camera
                float pvx = vx;
                float pvz = vz;
                // The camera's horizontal distance; together with the full distance it gives the
                // camera's angle above the light's horizontal plane.
                float pmag = (float)Math.Sqrt(pvx * pvx + pvz * pvz);

                float dot = (vx * pvx + vz * pvz);

                // cosine equals pmag / vmag and is never negative, so alpha runs from 0 to 90
                // degrees whether the camera is above or below. With the camera straight above or
                // at the light, 0 / 0 gives NaN, every test below fails and both lights stay
                // white.
                float cosine = dot / (vmag * pmag);
                if (cosine > 1.0f)
                {
                    cosine = 1.0f;
                }
                if (cosine < -1.0f)
                {
                    cosine = -1.0f;
                }
                // Acos of the clamped cosine, converted to degrees by 57.29578.
                float alpha = (float)Math.Acos(cosine) * 57.29578f;

                float glideslope = lightPoint.glideslope;
                
                Color outerColor = Color.White;
                Color innerColor = Color.White;
                // Example for glideslope 3: alpha 2.9 gives a red inner and white outer light, 2.5
                // gives both red, and 3.5 gives both white.
                if(alpha > glideslope - 0.25f && alpha < glideslope + 0.25f)
                {
                    innerColor = PAPIRed;
                    outerColor = Color.White;
                }
                else if(alpha < glideslope)
                {
                    outerColor = PAPIRed;
                    innerColor = PAPIRed;
                }

                // Half the spacing of the pair in meters, growing with distance: 5000 m and Fov 45
                // give 3.5 + 30 × 3 × 0.15 = 17.
                float magnitude = 3.5f + (float)beaconDistanceInterpolator.GetValue(vmag) * largeLightMultiplier * 0.15f;

                float x = nx * magnitude;
                float z = nz * magnitude;

                // The outer light sits on the minus side of the perpendicular and the inner on the
                // plus side; both copy the point's light before the overrides.
                ref Light outerLight = ref lights.array[lights.count++];
                outerLight = lightPoint.light;
                outerLight.position.X = p1.X - x;
                outerLight.position.Y = p1.Y;
                outerLight.position.Z = p1.Z - z;
                outerLight.color = outerColor;
                outerLight.direction = direction;
                // Interpolator 1 sizes both with beaconDistanceInterpolator, and FaceCamera makes
                // them billboards.
                outerLight.interpolator = 1;
                SetOptionFaceCamera(ref outerLight.options);

                ref Light innerLight = ref lights.array[lights.count++];
                innerLight = lightPoint.light;
                innerLight.position.X = p1.X + x;
                innerLight.position.Y = p1.Y;
                innerLight.position.Z = p1.Z + z;
                innerLight.color = innerColor;
                innerLight.direction = direction;
                innerLight.interpolator = 1;
                SetOptionFaceCamera(ref innerLight.options);
            }


            // Turns each ramp into single lights spread evenly between its ends, thinned by camera
            // distance.
            for (int il = 0, numLightRamps = lightRamps.count; il < numLightRamps; il++)
            {
                ref LightRamp lightRamp = ref lightRamps.array[il];

                // count becomes the number of gaps between lights, so 8 lights give 7 gaps and
                // magnitude 7 over the full 0 to 1 span.
                int count = lightRamp.count;
                if(count > 1)
                {
                    count--;
                }

                ref Vector2 lightOffset = ref lightRamp.offset;
                float offsetDelta = lightOffset.Y - lightOffset.X;
                if(offsetDelta < 0)
                {
                    offsetDelta = -offsetDelta;
                }
                float magnitude = offsetDelta * count;

                Vector3 point0 = lightRamp.light.position;
                Vector3 point1 = lightRamp.to;
                if(count > 1)
                {
                    float x = point1.X - point0.X;
                    float y = point1.Y - point0.Y;
                    float z = point1.Z - point0.Z;
                    // If the ramp runs the same way the camera looks, its ends are swapped so
                    // point0 is the end further along the view; the skip distance and the stepping
                    // both start from that end.
                    if((cameraDirectionX * x) + (cameraDirectionY * y) + (cameraDirectionZ * z) > 0)
                    {
                        Vector3 swap = lightRamp.to;
                        point1 = lightRamp.light.position;
                        point0 = swap;
                    }
                }

                float dx = cameraPositionX - point0.X;
                float dy = cameraPositionY - point0.Y;
                float dz = cameraPositionZ - point0.Z;
                float distance = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
                // Beyond 5, 10 and 20 km, only every 2nd, 4th or 8th light is placed. With 8
                // lights and skip 2, deltas 0, 2, 4 and 6 give 4 lights.
                int skip = 1;
                if(distance > 20000.0f)
                {
                    skip *= 8;
                }
                else if(distance > 10000.0f)
                {
                    skip *= 4;
                }
                else if(distance > 5000.0f)
                {
                    skip *= 2;
                }

                // With offset.X at 0, startMagnitude is 0 and stepping starts at delta 0, on
                // point0.
                float startMagnitude = lightOffset.X * count;
                float delta = ((float)Math.Ceiling(startMagnitude) - startMagnitude);
                while (delta <= magnitude)
                {
                    // lerp is the fraction from point0 to point1; each new light copies the ramp's
                    // light and takes the interpolated position.
                    float lerp = delta / magnitude;
                    float t1 = 1.0f - lerp;
                    float x = point0.X * t1 + point1.X * lerp;
                    float y = point0.Y * t1 + point1.Y * lerp;
                    float z = point0.Z * t1 + point1.Z * lerp;

                    lights.EnsureCapacity(lights.count + 1);
                    ref Light light = ref lights.array[lights.count++];
                    light = lightRamp.light;
                    light.position.X = x;
                    light.position.Y = y;
                    light.position.Z = z;
                    delta += skip;
                }
            }

            // Scratch vertex and index buffers for this frame; space is reserved for every light,
            // at 4 vertices and 6 indices each.
            GraphicsResourceHandle userVertices = Renderer.NewScratchUserVertices();
            GraphicsResourceHandle userIndices = Renderer.NewScratchUserIndices();

            int numLights = lights.count;

            int userVertexBaseOffset = Renderer.PushUserVertex(userVertices, 4 * numLights);
            int userIndexBaseOffset = Renderer.PushUserIndex(userIndices, 6 * numLights);

            // Lights culled below leave reserved slots unwritten; the draw call counts only what
            // was written.
            int userVertexOffset = userVertexBaseOffset;
            int userIndexOffset = userIndexBaseOffset;
            var uservertex = Renderer.GetUserVertices(userVertices);
            var userindex = Renderer.GetUserIndices(userIndices);

            // Counts the quads written, so no draw call is pushed when every light was culled; the
            // min and max values below collect the bounding box of the written vertices.
            int count9 = 0;

            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float minZ = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            float maxZ = float.MinValue;

            for (int i = 0; i < numLights; i++)
            {
                ref Light light = ref lights.array[i];
                // Light.interpolator must be 0 or 1 to index this two-entry table.
                TableInterpolator interpolator = interpolators[light.interpolator];
                float px = light.position.X;
                float py = light.position.Y;
                float pz = light.position.Z;
                float nx = light.direction.X;
                float ny = light.direction.Y;
                float nz = light.direction.Z;

                // Normalized vector from the light to the camera
                float dx = cameraPositionX - px;
                float dy = cameraPositionY - py;
                float dz = cameraPositionZ - pz;
                // Distance to the camera; d is then divided by it to become the unit direction to
                // the camera.
                float magnitude = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
                dx /= magnitude;
                dy /= magnitude;
                dz /= magnitude;
                float dot = (dx * nx + dy * ny + dz * nz);
                // A one-way light is dropped unless the camera is in front of it; a zero or NaN
                // dot also drops it.
                if (!HasOptionBidirectional(light.options) && !(dot > 0))
                {
                    continue;
                }

                // Face-camera lights are billboards whose normal points at the camera; other
                // lights keep their own direction as the quad normal.
                if (!HasOptionFaceCamera(light.options))
                {
                    dx = nx;
                    dy = ny;
                    dz = nz;
                }

                // Quad side in meters from the distance table, the light's scale and a factor of
                // one half. Example: a ramp light at 5000 m with interpolator 0, feature scale 1
                // and Fov 45 gives 30 × 1 × 0.5 = 15.
                float scale = (float)interpolator.GetValue(magnitude);
                scale *= light.scale * 0.5f;
                if (scale <= 0.00001f)
                {
                    continue;
                }

                // Raises the quad by a fifth of its size.
                py += 0.2f * scale;

                // Horizontal axis perpendicular to the facing direction
                float ax = dz;
                float ay = 0.0f;
                float az = -dx;
                // ax and az form a horizontal vector perpendicular to the facing direction.
                float axisLengthSquared = ax * ax + az * az;
                // When the facing direction is nearly straight up or down the horizontal axis
                // collapses. The check uses the horizontal components ax and az.
                if (axisLengthSquared < 1e-9)
                {
                    ax = 0.0f;
                    ay = dz;
                    az = -dy;
                }

                // swing is the cross product of the axis with the facing direction, normalized
                // below, so it lies in the quad's plane at right angles to the axis.
                float swingX = ay * dz - az * dy;
                float swingY = az * dx - ax * dz;
                float swingZ = ax * dy - ay * dx;
                float dk = 1.0f / (float)Math.Sqrt(swingX * swingX + swingY * swingY + swingZ * swingZ);
                swingX *= dk;
                swingY *= dk;
                swingZ *= dk;

                float dl = scale * 0.5f;

                // The cross product of the facing direction with swing is the quad's other
                // in-plane axis, parallel to the axis above; both are then scaled to the
                // half-length dl.
                float hnx = dy * swingZ - dz * swingY;
                float hny = dz * swingX - dx * swingZ;
                float hnz = dx * swingY - dy * swingX;
                float hm = (dl / (float)Math.Sqrt(hnx * hnx + hny * hny + hnz * hnz));
                hnx *= hm;
                hny *= hm;
                hnz *= hm;
                swingX *= dl;
                swingY *= dl;
                swingZ *= dl;

                // The corners are center ± swing ± h, giving a square of side scale centered on
                // the raised position.
                float mpx = px + swingX;
                float mpy = py + swingY;
                float mpz = pz + swingZ;
                float hpx1 = mpx - hnx;
                float hpy1 = mpy - hny;
                float hpz1 = mpz - hnz;
                float hpx2 = mpx + hnx;
                float hpy2 = mpy + hny;
                float hpz2 = mpz + hnz;

                float mnx = px - swingX;
                float mny = py - swingY;
                float mnz = pz - swingZ;
                float lpx1 = mnx - hnx;
                float lpy1 = mny - hny;
                float lpz1 = mnz - hnz;
                float lpx2 = mnx + hnx;
                float lpy2 = mny + hny;
                float lpz2 = mnz + hnz;

                // Two triangles per quad over its four vertices, (0, 1, 2) and (2, 1, 3), both
                // with the same winding; the indices hold absolute vertex slots.
                userindex[userIndexOffset++] = userVertexOffset;
                userindex[userIndexOffset++] = userVertexOffset + 1;
                userindex[userIndexOffset++] = userVertexOffset + 2;

                userindex[userIndexOffset++] = userVertexOffset + 2;
                userindex[userIndexOffset++] = userVertexOffset + 1;
                userindex[userIndexOffset++] = userVertexOffset + 3;

                // Texture coordinates run from 0 to 1 across the quad so the light texture covers
                // it once; each corner also widens the bounding box.
                ref VertexPositionNormalColorTexture v = ref uservertex[userVertexOffset++];

                v.Position.X = lpx1;
                v.Position.Y = lpy1;
                v.Position.Z = lpz1;

                v.Normal.X = dx;
                v.Normal.Y = dy;
                v.Normal.Z = dz;
                v.Color = light.color;
                v.TextureCoordinate.X = 0.0f;
                v.TextureCoordinate.Y = 0.0f;

                minX = minX < v.Position.X ? minX : v.Position.X;
                minY = minY < v.Position.Y ? minY : v.Position.Y;
                minZ = minZ < v.Position.Z ? minZ : v.Position.Z;
                maxX = maxX > v.Position.X ? maxX : v.Position.X;
                maxY = maxY > v.Position.Y ? maxY : v.Position.Y;
                maxZ = maxZ > v.Position.Z ? maxZ : v.Position.Z;

                v = ref uservertex[userVertexOffset++];

                v.Position.X = lpx2;
                v.Position.Y = lpy2;
                v.Position.Z = lpz2;

                v.Normal.X = dx;
                v.Normal.Y = dy;
                v.Normal.Z = dz;
                v.Color = light.color;
                v.TextureCoordinate.X = 1.0f;
                v.TextureCoordinate.Y = 0.0f;

                minX = minX < v.Position.X ? minX : v.Position.X;
                minY = minY < v.Position.Y ? minY : v.Position.Y;
                minZ = minZ < v.Position.Z ? minZ : v.Position.Z;
                maxX = maxX > v.Position.X ? maxX : v.Position.X;
                maxY = maxY > v.Position.Y ? maxY : v.Position.Y;
                maxZ = maxZ > v.Position.Z ? maxZ : v.Position.Z;

                v = ref uservertex[userVertexOffset++];

                v.Position.X = hpx1;
                v.Position.Y = hpy1;
                v.Position.Z = hpz1;

                v.Normal.X = dx;
                v.Normal.Y = dy;
                v.Normal.Z = dz;
                v.Color = light.color;
                v.TextureCoordinate.X = 0.0f;
                v.TextureCoordinate.Y = 1.0f;

                minX = minX < v.Position.X ? minX : v.Position.X;
                minY = minY < v.Position.Y ? minY : v.Position.Y;
                minZ = minZ < v.Position.Z ? minZ : v.Position.Z;
                maxX = maxX > v.Position.X ? maxX : v.Position.X;
                maxY = maxY > v.Position.Y ? maxY : v.Position.Y;
                maxZ = maxZ > v.Position.Z ? maxZ : v.Position.Z;

                v = ref uservertex[userVertexOffset++];

                v.Position.X = hpx2;
                v.Position.Y = hpy2;
                v.Position.Z = hpz2;

                v.Normal.X = dx;
                v.Normal.Y = dy;
                v.Normal.Z = dz;
                v.Color = light.color;
                v.TextureCoordinate.X = 1.0f;
                v.TextureCoordinate.Y = 1.0f;

                minX = minX < v.Position.X ? minX : v.Position.X;
                minY = minY < v.Position.Y ? minY : v.Position.Y;
                minZ = minZ < v.Position.Z ? minZ : v.Position.Z;
                maxX = maxX > v.Position.X ? maxX : v.Position.X;
                maxY = maxY > v.Position.Y ? maxY : v.Position.Y;
                maxZ = maxZ > v.Position.Z ? maxZ : v.Position.Z;

                count9++;
            }

            // One light-type element call holds every quad, and its bounding box is the min and
            // max over all written vertices.
            if(count9 > 0)
            {
                var elementCalls = Renderer.Push(Renderer.Type.Light, 1);
                UberCall[] cmds = elementCalls.calls;
                int elementIndex = elementCalls.Index;

                Vector3 extents;
                extents.X = (maxX - minX) * 0.5f;
                extents.Y = (maxY - minY) * 0.5f;
                extents.Z = (maxZ - minZ) * 0.5f;

                Vector3 center;
                center.X = minX + extents.X;
                center.Y = minY + extents.Y;
                center.Z = minZ + extents.Z;

                elementCalls.centers[elementIndex] = center;
                elementCalls.extends[elementIndex] = extents;

                UberEffectMaterial material;
                material = default(UberEffectMaterial);
                // The lights are emissive only and use the airport manager's light texture; an
                // emissive color of 10 on each channel scales their brightness.
                material.Emissive = ((GraphicsResource)InfiniteRunwayCore.Instance.AirportManager.lightTexture).Handle;
                material.AlbedoColor = Vector4.One;
                material.ReflectanceFactor = Renderer.reflectanceFactor;
                material.EmissiveColor.X = 10.0f;
                material.EmissiveColor.Y = 10.0f;
                material.EmissiveColor.Z = 10.0f;
                material.EmissiveColor.W = 1.0f;
                cmds[elementIndex] = new UberCall
                {
                    IndexBufferHandle = userIndices,
                    VertexBufferHandle = userVertices,
                    StartIndex = userIndexBaseOffset,
                    PrimitiveCount = (userIndexOffset - userIndexBaseOffset) / 3,
                    VertexOffset = userVertexBaseOffset,
                    VertexCount = userVertexOffset - userVertexBaseOffset,
                    MaterialIndex = Renderer.RegisterMaterial(ref material),
                    UberEffectHandle = Renderer.UberEffectHandle,
                    BufferType = BufferType.UserBuffer,
                    PrimitiveIndex = -1
                };
                // worldD places the local-frame quads relative to the camera, and position carries
                // the frame's absolute origin.
                worldD.ToMatrix(out elementCalls.meshToWorldMatrices[elementIndex]);
                position.ToVector3(ref elementCalls.positions[elementIndex]);
            }
        }

    }
}
