/*
 * Keeps six radio navigation slots as parallel arrays indexed by slot: four nav receivers in slots
 * 0–3 and two ADF receivers in slots 4–5. Each value is exposed to StateManager under a path built
 * from the root path. Writing a name or frequency through StateManager retunes a slot, and
 * SetILSFrequency attaches an ILS glide path; each fills that slot's location, identifiers and
 * flags. Update is meant to run every frame: it eases displayed courses toward their targets and
 * recomputes distances, bearings, deviations, to/from state and glide-path values for each tuned
 * slot. GetNavigationInformation formats the arrays as debug text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework.Input;
using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;

namespace Alvatec.InfiniteRunway
{
    public class NavigationSystemsManager
    {
        /// <summary>
        /// Size of every per-slot array. The constructor registers slots with the literal bounds 4
        /// and 6, so those loops must change along with it.
        /// </summary>
        private const int Count = 6;

        public bool[] Tuned { get; set; } = new bool[Count];

        public int[] Frequencies { get; set; } = new int[Count];

        public string[] Name { get; set; } = new string[Count];

        public string[] FullName { get; set; } = new string[Count];

        public Coordinate[] Location { get; set; } = new Coordinate[Count];

        public double[] Distance { get; set; } = new double[Count];

        public float[] Course { get; set; } = new float[Count];

        /// <summary>
        /// Course each slot is moving toward. The course and target_course states write here, and
        /// Update eases Course toward it, so state writes never set Course directly.
        /// </summary>
        private float[] courseTarget { get; set; } = new float[Count];

        public float[] Bearing { get; set; } = new float[Count];

        public float[] LateralDeviation { get; set; } = new float[Count];

        public float[] XTrackDistance { get; set; } = new float[Count];

        public float[] BearingCourseDifference { get; set; } = new float[Count];

        public float[] RelativeBearing { get; set; } = new float[Count];

        public float[] VerticalDeviationDeg { get; set; } = new float[Count];

        public float[] ApproachCourse { get; set; } = new float[Count];

        public float[] GlideSlopeAngle { get; set; } = new float[Count];

        public bool[] HasGlideSlope { get; set; } = new bool[Count];

        public bool[] HasLocalizer { get; set; } = new bool[Count];

        public float[] DistanceToGlidePath { get; set; } = new float[Count];

        public float[] DistanceToLandingPath { get; set; } = new float[Count];

        public float[] DistanceToLocalizer { get; set; } = new float[Count];

        public bool[] IsCourseTo { get; set; } = new bool[Count];

        public bool[] InRange { get; set; } = new bool[Count];

        public GlidePathInfo[] GlidePaths { get; set; } = new GlidePathInfo[Count];

        public NavSource Source { get; set; } = NavSource.GPS;

        /// <summary>
        /// Two bearing pointers, each naming the source it follows; exposed as systems/bearings/0
        /// and /1.
        /// </summary>
        public NavSource[] BearingSources { get; set; } = { NavSource.NAV1, NavSource.NAV2 };

        public NavigationSystemsManager(string rootPath)
        {
            // NavSource values cross StateManager as ints, and a written integer is cast directly
            // to NavSource.
            StateManager.Register(rootPath + "systems/selected_nav_source", () => (int)this.Source, (value) => this.Source = (NavSource)value);
            StateManager.Register(rootPath + "systems/bearings/0/source", () => (int)this.BearingSources[0], (value) => this.BearingSources[0] = (NavSource)value);
            StateManager.Register(rootPath + "systems/bearings/1/source", () => (int)this.BearingSources[1], (value) => this.BearingSources[1] = (NavSource)value);

            // Nav slots: array slot i is published as nav/(i+1), so slot 0 becomes
            // systems/nav_sources/nav/1.
            for (int i = 0; i < 4; i++)
            {
                int j = i;
                string type = "nav";
                this.AddStates(rootPath, i, j, type);
            }

            // ADF numbering restarts at 1: slot 4 becomes adf/1 and slot 5 becomes adf/2.
            for (int i = 4; i < 6; i++)
            {
                int j = i;
                string type = "adf";
                this.AddStates(rootPath, i - 4, j, type);
            }
            
        }

        /// <summary>
        /// i only builds the 1-based number in the path. navIndex is the array slot the getters and
        /// setters close over, and the two differ for ADF slots.
        /// </summary>
        private void AddStates(string rootPath, int i, int navIndex, string type)
        {
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/tuned", type, i + 1), () => this.Tuned[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/is_course_to", type, i + 1), () => this.IsCourseTo[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/location/latitude", type, i + 1), () => this.Location[navIndex].Latitude);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/location/longitude", type, i + 1), () => this.Location[navIndex].Longitude);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/location/altitude", type, i + 1), () => this.Location[navIndex].Altitude);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/distance", type, i + 1), () => this.Distance[navIndex]);
            // Writing a name retunes the slot through UpdateNavaidByName. That call can replace
            // the written name with the matched identifier, or leave it empty when nothing
            // matches.
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/name", type, i + 1), () => this.Name[navIndex], (value) =>
            {
                this.Name[navIndex] = value;
                this.UpdateNavaidByName(navIndex);
            });

            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/fullname", type, i + 1), () => this.FullName[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/frequency", type, i + 1), () => this.Frequencies[navIndex], (value) =>
            {
                this.Frequencies[navIndex] = value;
                // Writing a frequency searches only for VORs and NDBs near the aircraft. Name and location
                // are kept if nothing matches, but Tuned is cleared.
                this.UpdateNavaidByFrequency(navIndex);
            });
            // Writing course stores a wrapped target, not Course itself, so the displayed course
            // only reaches the new value over several Update calls.
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/course", type, i + 1), () => this.Course[navIndex], (value) =>
            {
                this.courseTarget[navIndex] = (float)MathHelperD.WrapAngle(value); 
            });
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/target_course", type, i + 1), () => this.courseTarget[navIndex], (value) =>
            {
                // Values already between 0 and 2π are stored as given; only values outside that
                // range are wrapped.
                if (value > Math.PI * 2 || value < 0)
                {
                    value = (float)MathHelperD.WrapAngle(value);
                }

                this.courseTarget[navIndex] = value;
            });

            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/bearing", type, i + 1), () => this.Bearing[navIndex]);
            // Cross-track distance is writable, but Update overwrites it every frame while the
            // slot is tuned.
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/xtrack_distance", type, i + 1), () => this.XTrackDistance[navIndex], (value) =>
            {
                this.XTrackDistance[navIndex] = value;
            });
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/bearing_course_difference", type, i + 1), () => this.BearingCourseDifference[navIndex]);
            // Returns 0 when the slot is untuned. Returns 1 when the course is within 90° of the
            // bearing to the station and 2 otherwise, matching IsCourseTo.
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/to_from_indicator_state", type, i + 1), () => this.Tuned[navIndex] ? Math.Abs(this.BearingCourseDifference[navIndex]) > Math.PI / 2 ? 2 : 1 : 0);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/relative_bearing", type, i + 1), () => this.RelativeBearing[navIndex]);
            // float.MaxValue is reported in place of an angle when the slot has no glide slope.
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/glideslope_angle", type, i + 1), () => !this.HasGlideSlope[navIndex] ? float.MaxValue : this.GlideSlopeAngle[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/horizontal_deflection", type, i + 1), () => this.LateralDeviation[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/vertical_deflection", type, i + 1), () => this.VerticalDeviationDeg[navIndex]);
            // With neither localizer nor glide slope, the ratio is cross-track distance over one
            // nautical mile in meters, so 926 m reads about 0.5. Otherwise it is lateral deviation
            // over 2.5° with a localizer or 10° without, so 1.25° off a localizer reads 0.5.
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/horizontal_deflection_ratio", type, i + 1), () =>
            {
                if (!this.HasLocalizer[navIndex] && !this.HasGlideSlope[navIndex])
                {
                    return this.XTrackDistance[navIndex] / FlightSimUtils.ConvertNauticalMilesToMeters(1f);
                }

                float threshhold = 10f;

                if (this.HasLocalizer[navIndex])
                {
                    threshhold = 2.5f;
                }

                return this.LateralDeviation[navIndex] / MathHelperD.ToRadians(threshhold);
            });

            // The vertical ratio uses a 0.7° scale, so a deviation of 0.35° reads 0.5. Without a
            // glide slope it reports float.MaxValue.
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/vertical_deflection_ratio", type, i + 1), () => !this.HasGlideSlope[navIndex] ? float.MaxValue : this.VerticalDeviationDeg[navIndex] / MathHelperD.ToRadians(0.7f));
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/distance_to_glide_path", type, i + 1), () => this.DistanceToGlidePath[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/distance_to_landing_path", type, i + 1), () => this.DistanceToLandingPath[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/distance_to_localizer", type, i + 1), () => this.DistanceToLocalizer[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/in_range", type, i + 1), () => this.InRange[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/has_glideslope", type, i + 1), () => this.HasGlideSlope[navIndex]);
            StateManager.Register(string.Format(rootPath + "systems/nav_sources/{0}/{1}/has_localizer", type, i + 1), () => this.HasLocalizer[navIndex]);
        }

        public void Update(float dt, AircraftBase aircraftBase)
        {
            // G/H nudge slot 0's course and B/N nudge slot 1's course by 0.01 rad per frame.
            // Because courseTarget is unchanged, the easing step below pulls Course back toward
            // it.
            var state = Keyboard.GetState();
            if (state.IsKeyDown(Keys.G))
            {
                this.Course[0] -= 0.01f;
            }

            if (state.IsKeyDown(Keys.H))
            {
                this.Course[0] += 0.01f;
            }

            if (state.IsKeyDown(Keys.B))
            {
                this.Course[1] -= 0.01f;
            }

            if (state.IsKeyDown(Keys.N))
            {
                this.Course[1] += 0.01f;
            }

            // Before easing, Course is shifted by a full turn when it and the target sit on either
            // side of the 0/2π boundary. Example: with target 6.2 rad and Course 0.1 rad, Course
            // becomes 6.383 and eases down to 6.2 rather than sweeping through π.
            for (int i = 0; i < this.courseTarget.Length; i++)
            {
                if (this.courseTarget[i] > Math.PI && this.Course[i] < Math.PI / 2)
                {
                    this.Course[i] = (float)(Math.PI * 2 + this.Course[i]);
                }
                else if (this.courseTarget[i] < Math.PI / 2 && this.Course[i] > Math.PI / 2)
                {
                    this.Course[i] = (float)(-Math.PI * 2 + this.Course[i]);
                }

                // Exponential approach at rate 10 per second: with dt = 0.016, each frame closes
                // 16% of the remaining gap. The factor dt·10 stays below 1 only for frames shorter
                // than 0.1 s.
                this.Course[i] += (this.courseTarget[i] - this.Course[i]) * dt * 10;
            }

            for (int i = 0; i < this.Location.Length; i++)
            {
                // Untuned slots keep whatever values were last computed for them.
                if (this.Tuned[i])
                {
                    // Course is held as magnetic radians. It is converted to true and turned by π,
                    // giving the station-to-aircraft direction that lies on the selected course.
                    double course = this.Course[i];
                    course = MathHelperD.ToRadians(
                                 FlightSimUtils.ConvertMagneticHeadingToTrue(
                                     (float)MathHelperD.ToDegrees(course)));
                    course += Math.PI;
                    var location = aircraftBase.State.Location;

                    double distance = 0f;
                    distance = Coordinate.Distance(this.Location[i], location);

                    this.Distance[i] = (float)distance;

                    double bearing = 0f;
                    // This call gives the aircraft-to-station bearing; the second call below gives
                    // the reverse, the station-to-aircraft radial.
                    Coordinate.Bearing(ref location, ref this.Location[i], out bearing);

                    this.Bearing[i] = (float)MathHelperD.ToRadians(bearing);

                    bearing = 0f;
                    Coordinate.Bearing(ref this.Location[i], ref location, out bearing);

                    double radial = MathHelperD.ToRadians(bearing);

                    // atan2 of sin and cos wraps the difference into (-π, π], and values beyond
                    // ±π/2 are reflected back into that half range. Example with zero variation:
                    // course 90° gives 270°, and an aircraft on radial 260° has deviation 10°,
                    // stored as LateralDeviation of -10° in radians.
                    double deviation = Math.Atan2(Math.Sin(course - radial), Math.Cos(course - radial));

                    if (deviation < -Math.PI / 2)
                    {
                        deviation = -Math.PI - deviation;
                    }
                    else if (deviation > Math.PI / 2)
                    {
                        deviation = Math.PI - deviation;
                    }

                    this.LateralDeviation[i] = (float)-deviation;

                    // Signed cross-track distance in the units of Coordinate.Distance: a distance
                    // of 10000 at a deviation of 10° gives sin(-10°)·10000 ≈ -1736.
                    double xtrackDistance = Math.Sin(-deviation) * distance;

                    this.XTrackDistance[i] = (float)xtrackDistance;

                    // Wrapped to (-π, π]; beyond ±90° the slot is marked as FROM in IsCourseTo.
                    double bearingCourseDeviation = Math.Atan2(Math.Sin(this.Course[i] - this.Bearing[i]), Math.Cos(this.Course[i] - this.Bearing[i]));
                    this.BearingCourseDifference[i] = (float)bearingCourseDeviation;

                    if (Math.Abs(bearingCourseDeviation) > Math.PI / 2.0)
                    {
                        this.IsCourseTo[i] = false;
                    }
                    else
                    {
                        this.IsCourseTo[i] = true;
                    }

                    // Relative bearing is the station bearing minus true heading, wrapped, with
                    // negative results moved up by 2π to land in [0, 2π). Example: heading 350°
                    // and bearing 10° give 20°.
                    double relativeBearing = -Math.Atan2(Math.Sin(MathHelperD.ToRadians(aircraftBase.State.HeadingTrue) - this.Bearing[i]), Math.Cos(MathHelperD.ToRadians(aircraftBase.State.HeadingTrue) - this.Bearing[i]));

                    if (relativeBearing < 0)
                    {
                        relativeBearing = Math.PI + (Math.PI + relativeBearing);
                    }

                    this.RelativeBearing[i] = (float)relativeBearing;

                    // Only ILS slots have a glide path. HasGlideSlope follows the glide path's own
                    // flag.
                    if (this.GlidePaths[i] != null)
                    {
                        // ComputeAngles refreshes the glide path before its values are copied.
                        // HasLocalizer is not copied here and keeps the value set by
                        // SetILSFrequency.
                        this.GlidePaths[i].ComputeAngles(true);
                        // The stored value is in radians, converted from VerticalAngle.
                        this.VerticalDeviationDeg[i] = (float)MathHelperD.ToRadians(this.GlidePaths[i].VerticalAngle);
                        this.DistanceToGlidePath[i] = this.GlidePaths[i].DistanceToGlidePath;
                        this.DistanceToLandingPath[i] = this.GlidePaths[i].DistanceToLandingPath;
                        this.DistanceToLocalizer[i] = this.GlidePaths[i].DistanceToLoalizer;
                        this.HasGlideSlope[i] = this.GlidePaths[i].HasGlideSlope;
                    }
                }
            }
        }

        private void UpdateNavaidByName(int navIndex)
        {
            List<IWaypoint> navaids = new List<IWaypoint>();
            // The search must run before the slot is cleared, because the clearing below empties
            // Name, which is the search key.
            InfiniteRunwayCore.Instance.AviationDataManager.AviationData.SearchWaypointsByName(this.Name[navIndex], navaids);

            // Every slot value is reset first, so a name with no VOR or NDB match leaves the slot
            // untuned, with an empty name and zero frequency.
            this.GlidePaths[navIndex] = null;
            this.Location[navIndex] = default(Coordinate);
            this.Name[navIndex] = string.Empty;
            this.FullName[navIndex] = string.Empty;
            this.GlideSlopeAngle[navIndex] = 0;
            this.ApproachCourse[navIndex] = 0;
            this.InRange[navIndex] = false;
            this.DistanceToGlidePath[navIndex] = 0;
            this.DistanceToLandingPath[navIndex] = 0;
            this.DistanceToLocalizer[navIndex] = 0;
            this.HasGlideSlope[navIndex] = false;
            this.HasLocalizer[navIndex] = false;
            this.Tuned[navIndex] = false;
            this.Frequencies[navIndex] = 0;


            // Keeps the nearest VOR or NDB. Other waypoint kinds are skipped without changing
            // minDistance, and on a tie the first match found stays.
            double minDistance = double.MaxValue;

            for (int i = 0; i < navaids.Count; i++)
            {
                var item = navaids[i];

                var location = UserAircraft.Instance.State.Location;
                // Distance from the user aircraft is measured on the default ellipsoid, with all
                // coordinates passed in radians.
                double distance = Geodesy.Distance(Ellipsoid.Default, MathHelperD.ToRadians(
                    location.Latitude), MathHelperD.ToRadians(location.Longitude), MathHelperD.ToRadians(item.Location.Latitude), MathHelperD.ToRadians(item.Location.Longitude));

                if (distance < minDistance)
                {
                    if (item is VOR)
                    {
                        minDistance = distance;

                        VOR vor = item as VOR;
                        this.Location[navIndex] = vor.Location;
                        this.Name[navIndex] = vor.Identifier;
                        this.FullName[navIndex] = vor.Name;
                        this.InRange[navIndex] = true;
                        this.Tuned[navIndex] = true;
                        this.Frequencies[navIndex] = ((NavaidBase)vor).Frequency;
                    }

                    if (item is NDB)
                    {
                        minDistance = distance;

                        NDB ndb = item as NDB;
                        this.Location[navIndex] = ndb.Location;
                        this.Name[navIndex] = ndb.Identifier;
                        this.FullName[navIndex] = ndb.Name;
                        this.InRange[navIndex] = true;
                        this.Tuned[navIndex] = true;
                        this.Frequencies[navIndex] = ((NavaidBase)ndb).Frequency;
                    }
                }
            }
        }

        public void SetILSFrequency(int navIndex, GlidePathInfo glidePath)
        {
            // Public entry for tuning an ILS. The glide path is stored before the branch, so
            // passing null also detaches any previous one.
            this.GlidePaths[navIndex] = glidePath;

            if (glidePath != null)
            {
                this.Location[navIndex] = new Coordinate(MathHelperD.ToDegrees(glidePath.LandingLocation.Longitude), MathHelperD.ToDegrees(glidePath.LandingLocation.Latitude));
                this.Name[navIndex] = !string.IsNullOrEmpty(glidePath.Identifier) ? glidePath.Identifier : glidePath.Name;
                this.FullName[navIndex] = glidePath.Name;
                this.GlideSlopeAngle[navIndex] = glidePath.GlideSlopeAngle;
                this.ApproachCourse[navIndex] = glidePath.Bearing;
                // The course target becomes the approach bearing converted from true to magnetic
                // using the airport's magnetic deviation, so Update swings the course onto the
                // approach heading.
                this.courseTarget[navIndex] = (float)MathHelperD.ToRadians(FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees(glidePath.Bearing), (float)glidePath.Runway.Airport.MagneticDeviation));
                this.InRange[navIndex] = glidePath.InRange;
                this.DistanceToGlidePath[navIndex] = glidePath.DistanceToGlidePath;
                this.DistanceToLandingPath[navIndex] = glidePath.DistanceToLandingPath;
                this.DistanceToLocalizer[navIndex] = glidePath.DistanceToLoalizer;
                this.HasGlideSlope[navIndex] = glidePath.HasGlideSlope;
                this.HasLocalizer[navIndex] = glidePath.HasLocalizer;
                this.Tuned[navIndex] = true;

                if (glidePath.Frequency != null)
                {
                    this.Frequencies[navIndex] = glidePath.Frequency.IntegerFrequency;
                }
                else
                {
                    this.Frequencies[navIndex] = 0;
                }
            }
            else
            {
                // The null branch resets the same fields as UpdateNavaidByName but leaves
                // courseTarget unchanged.
                this.Location[navIndex] = default(Coordinate);
                this.Name[navIndex] = string.Empty;
                this.FullName[navIndex] = string.Empty;
                this.GlideSlopeAngle[navIndex] = 0;
                this.ApproachCourse[navIndex] = 0;
                this.InRange[navIndex] = false;
                this.DistanceToGlidePath[navIndex] = 0;
                this.DistanceToLandingPath[navIndex] = 0;
                this.DistanceToLocalizer[navIndex] = 0;
                this.HasGlideSlope[navIndex] = false;
                this.HasLocalizer[navIndex] = false;
                this.Tuned[navIndex] = false;
                this.Frequencies[navIndex] = 0;
            }
        }

        /// <summary>
        /// Looks for a VOR or NDB on the current frequency within a box about 50 km from the aircraft
        /// toward NW and SE. This covers roughly ±35 km in each direction.
        /// </summary>
        private void UpdateNavaidByFrequency(int i)
        {
            // The frequency is read from the slot, so the frequency setter must store it before
            // calling this method.
            int frequency = this.Frequencies[i];
            var loc = UserAircraft.Instance.State.Location;
            double lat1, lon1;
            // Bearings of 315° and 135° give the NW and SE corners. Their longitudes and latitudes
            // become the west, north, east and south edges passed to SearchWaypoints.
            Geodesy.Destination(MathHelperD.ToRadians(loc.Latitude),
                                             MathHelperD.ToRadians(loc.Longitude), 50000, MathHelperD.ToRadians(315), out lat1, out lon1);
            double lat2, lon2;
            Geodesy.Destination(MathHelperD.ToRadians(loc.Latitude),
                                             MathHelperD.ToRadians(loc.Longitude), 50000, MathHelperD.ToRadians(135), out lat2, out lon2);


            List<IWaypoint> navaids = new List<IWaypoint>();
            var w = MathHelperD.ToDegrees(lon1);
            var n = MathHelperD.ToDegrees(lat1);
            var e = MathHelperD.ToDegrees(lon2);
            var s = MathHelperD.ToDegrees(lat2);
            InfiniteRunwayCore.Instance.AviationDataManager.AviationData.SearchWaypoints(w, s, e, n, navaids);

            // Tuned and ILS data are dropped before the scan. Location, Name and FullName are
            // overwritten only on a match, and InRange is never touched.
            this.Tuned[i] = false;
            this.GlidePaths[i] = null;
            this.HasGlideSlope[i] = false;
            this.HasLocalizer[i] = false;

            // The loop does not stop at a match, so when several VORs or NDBs share the frequency,
            // the last one in the search result is used.
            for (int j = 0; j < navaids.Count; j++)
            {
                var item = navaids[j];
                if (item is VOR || item is NDB)
                {
                    NavaidBase navaid = item as NavaidBase;

                    if (navaid.Frequency == frequency)
                    {
                        this.Location[i] = navaid.Location;
                        this.Name[i] = navaid.Identifier;
                        this.FullName[i] = navaid.Name;
                        this.Tuned[i] = true;
                    }
                }
            }
        }

        internal string GetNavigationInformation()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // Only slots 0 to 4 are printed: the four nav slots and the first ADF slot.
            for (int i = 0; i < 5; i++)
            {
                float magDev = 0f;

                // Magnetic deviation falls back to 0 when there is no current aircraft or state.
                if (InfiniteRunwayCore.Instance.CurrentAircraft != null && InfiniteRunwayCore.Instance.CurrentAircraft.State != null)
                {
                    magDev = InfiniteRunwayCore.Instance.CurrentAircraft.State.MagneticDeviation;    
                }


                // The radial is printed as Bearing minus π, the reverse of the aircraft-to-station
                // bearing.
                stringBuilder.AppendFormat("NAV {0}:\n - Name: {1}\n - Frequency: {2}\n - Bearing: {3:#0.000}rad - {4:#0.000}degT - {5:#0.000}DegM\n - Course: {6:#0.000}rad - {7:#0.000}degT - {8:#0.000}DegM\n - Lateral Deviation: {9:#0.000}rad - {10:#0.000}deg\n - Bearing Difference: {11:#0.000}rad - {12:#0.000}deg\n - Radial: {13:#0.000}rad - {14:#0.000}degT - {15:#0.000}degM\n - XTrack Distance: {16:#0.000}m\n - Relative Bearing: {17:#0.000}rad - {18:#0.000}degT\n - Aircraft Mag Dev: {19} - Navaid Mag Dev: {20}\n\n", i, this.Name[i], this.Frequencies[i], this.Bearing[i], MathHelperD.ToDegrees(this.Bearing[i]), FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees(this.Bearing[i])), this.Course[i], FlightSimUtils.ConvertMagneticHeadingToTrue((float)MathHelperD.ToDegrees(this.Course[i])), MathHelperD.ToDegrees(this.Course[i]), this.LateralDeviation[i], MathHelperD.ToDegrees(this.LateralDeviation[i]), this.BearingCourseDifference[i], MathHelperD.ToDegrees(this.BearingCourseDifference[i]), this.Bearing[i] - Math.PI, MathHelperD.ToDegrees(this.Bearing[i] - Math.PI), FlightSimUtils.ConvertTrueToMagneticHeading((float)MathHelperD.ToDegrees(this.Bearing[i] - Math.PI)), this.XTrackDistance[i], this.RelativeBearing[i], MathHelperD.ToDegrees(this.RelativeBearing[i]), magDev, MagneticVariation.GetMagneticVariation(this.Location[i]));
            }

            // The GPS entry reads the cross-track error and bearing from the current situation's
            // flight plan.
            stringBuilder.AppendFormat("GPS NAV:\n - XTrack Distance: {0:#0.000}m\n - Bearing: {1:#0.000}deg", InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.XTrackError.Distance, InfiniteRunwayCore.Instance.CurrentSituation.FlightPlan.Bearing);

            return stringBuilder.ToString();
        }
    }
}
