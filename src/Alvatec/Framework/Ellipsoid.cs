using System;

namespace Alvatec.Framework
{
    /// <summary>
    /// An ellipsoid of revolution given by its two semi-axes in meters. Default is WGS84, the one
    /// Geodesy uses for the earth; EarthMeanRadius is the sphere of WGS84's mean radius.
    /// </summary>
    public class Ellipsoid
    {
        public static readonly Ellipsoid Default = new Ellipsoid(6378137.0, 6356752.314245);
        public static readonly Ellipsoid EarthMeanRadius = new Ellipsoid(Default.MeanRadius, Default.MeanRadius);

        public double SemiMajorAxis { get; private set; }
        public double SemiMinorAxis { get; private set; }
        public double SemiMajorAxisSquared { get; private set; }
        public double SemiMinorAxisSquared { get; private set; }
        public double FirstEccentricitySquared { get; private set; }
        public double MeanRadius { get; private set; }

        /// <summary>
        /// e² = (a² - b²) / a²; mean radius = (2a + b) / 3.
        /// </summary>
        public Ellipsoid(double semiMajorAxis, double semiMinorAxis)
        {
            SemiMajorAxis = semiMajorAxis;
            SemiMinorAxis = semiMinorAxis;
            SemiMajorAxisSquared = semiMajorAxis * semiMajorAxis;
            SemiMinorAxisSquared = semiMinorAxis * semiMinorAxis;
            FirstEccentricitySquared = (SemiMajorAxisSquared - SemiMinorAxisSquared) / SemiMajorAxisSquared;
            MeanRadius = (2.0 * semiMajorAxis + semiMinorAxis) / 3.0;
        }
    }
}
