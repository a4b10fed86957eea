/*
 * Keeps the state of a set of navigation receivers as one array per quantity: tuned flags,
 * frequencies, names, distances, courses, bearings, deviations and glide-path data. It also holds
 * a single NavSource and an array of bearing sources. Every public property hands out and replaces
 * whole arrays, so all readers and writers share the same array objects. Each setter is marked
 * NoInlining, so the JIT keeps it as a separate call.
 */
using System.Runtime.CompilerServices;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway {
    public class NavigationSystemsManager {
        private const int Count = 6;

        /// <summary>
        /// Tuned, hasGlideSlope, hasLocalizer, isCourseTo and inRange are bool arrays; a newly
        /// allocated bool array is all false, so its entries read as not tuned and not in range
        /// until written.
        /// </summary>
        private bool[] tuned;
        private int[] frequencies;
        private string[] name;
        private string[] fullName;
        /// <summary>
        /// Distance is the only double array, while the other numeric quantities are float; a
        /// double keeps about 15 to 16 significant digits against roughly 7 for a float.
        /// </summary>
        private double[] distance;
        private float[] course;
        /// <summary>
        /// This array is reached only through the private courseTarget property, so no code outside
        /// this class can see or replace it.
        /// </summary>
        private float[] courseTargetValues;
        private float[] bearing;
        private float[] lateralDeviation;
        private float[] xTrackDistance;
        private float[] bearingCourseDifference;
        private float[] relativeBearing;
        private float[] verticalDeviationDeg;
        private float[] approachCourse;
        private float[] glideSlopeAngle;
        private bool[] hasGlideSlope;
        private bool[] hasLocalizer;
        private float[] distanceToGlidePath;
        private float[] distanceToLandingPath;
        private float[] distanceToLocalizer;
        private bool[] isCourseTo;
        private bool[] inRange;
        private GlidePathInfo[] glidePaths;
        private NavSource source;
        private NavSource[] bearingSources;

        /// <summary>
        /// The getter returns the live array, not a copy, so a caller writing Tuned[0] = true
        /// changes this manager's state directly; assigning Tuned swaps the array for every later
        /// reader.
        /// </summary>
        public bool[] Tuned {
            get => tuned;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => tuned = value;
        }
        public int[] Frequencies {
            get => frequencies;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => frequencies = value;
        }
        public string[] Name {
            get => name;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => name = value;
        }
        public string[] FullName {
            get => fullName;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => fullName = value;
        }
        /// <summary>
        /// Location is the one auto-property here: its Coordinate array sits in a
        /// compiler-generated field rather than a named one, so code in this class reaches it only
        /// through the property.
        /// </summary>
        public Coordinate[] Location {
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public double[] Distance {
            get => distance;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => distance = value;
        }
        public float[] Course {
            get => course;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => course = value;
        }
        private float[] courseTarget {
            get => courseTargetValues;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => courseTargetValues = value;
        }
        public float[] Bearing {
            get => bearing;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => bearing = value;
        }
        public float[] LateralDeviation {
            get => lateralDeviation;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => lateralDeviation = value;
        }
        public float[] XTrackDistance {
            get => xTrackDistance;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => xTrackDistance = value;
        }
        public float[] BearingCourseDifference {
            get => bearingCourseDifference;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => bearingCourseDifference = value;
        }
        public float[] RelativeBearing {
            get => relativeBearing;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => relativeBearing = value;
        }
        public float[] VerticalDeviationDeg {
            get => verticalDeviationDeg;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => verticalDeviationDeg = value;
        }
        public float[] ApproachCourse {
            get => approachCourse;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => approachCourse = value;
        }
        public float[] GlideSlopeAngle {
            get => glideSlopeAngle;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => glideSlopeAngle = value;
        }
        public bool[] HasGlideSlope {
            get => hasGlideSlope;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => hasGlideSlope = value;
        }
        public bool[] HasLocalizer {
            get => hasLocalizer;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => hasLocalizer = value;
        }
        public float[] DistanceToGlidePath {
            get => distanceToGlidePath;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => distanceToGlidePath = value;
        }
        public float[] DistanceToLandingPath {
            get => distanceToLandingPath;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => distanceToLandingPath = value;
        }
        public float[] DistanceToLocalizer {
            get => distanceToLocalizer;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => distanceToLocalizer = value;
        }
        public bool[] IsCourseTo {
            get => isCourseTo;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => isCourseTo = value;
        }
        public bool[] InRange {
            get => inRange;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => inRange = value;
        }
        public GlidePathInfo[] GlidePaths {
            get => glidePaths;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => glidePaths = value;
        }
        /// <summary>
        /// Source holds a single NavSource, whereas BearingSources holds an array of them.
        /// </summary>
        public NavSource Source {
            get => source;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => source = value;
        }
        public NavSource[] BearingSources {
            get => bearingSources;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => bearingSources = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NavigationSystemsManager(string rootPath) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddStates(string rootPath, int i, int navIndex, string type) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(float dt, AircraftBase aircraftBase) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateNavaidByName(int navIndex) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetILSFrequency(int navIndex, GlidePathInfo glidePath) {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateNavaidByFrequency(int i) {
        }
    }
}
