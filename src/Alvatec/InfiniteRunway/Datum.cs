/*
 * Models a reference ellipsoid from its two semi-axes and converts points between
 * latitude/longitude/altitude in degrees and metres, Earth-centred Cartesian (ECEF) coordinates,
 * and a local east-north-up frame around an origin. The constructor derives every other shape
 * parameter once, and all conversions read those values. Local-frame conversions always go through
 * the origin's ECEF position, and the LLA-to-ENU and ENU-to-LLA helpers chain the array
 * converters. Distance, rhumb-line, Widen and Offset work on a sphere of MeanRadius rather than on
 * the ellipsoid; Widen and Offset feed bearings from RhumbDistance into RhumbDestination.
 */
using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
  public class Datum
  {
    /// <summary>
    /// WGS84 semi-axes in metres; these give a flattening of about 1/298.257.
    /// </summary>
    static readonly Datum wgs84 = new Datum(6378137.0, 6356752.3142);

    public static Datum Wgs84 { get { return wgs84; } }

    public double SemiMajorAxis { get; private set; }

    public double SemiMinorAxis { get; private set; }

    public double SemiMajorAxisSquared { get; private set; }

    public double SemiMinorAxisSquared { get; private set; }

    public double Flattening { get; private set; }

    public double InverseFlattening { get; private set; }

    public double FirstEccentricity { get; private set; }

    public double FirstEccentricitySquared { get; private set; }

    public double SecondEccentricity { get; private set; }

    public double SecondEccentricitySquared { get; private set; }

    public double MeanRadius { get; private set; }

    public Datum(double semiMajorAxis, double semiMinorAxis)
    {
      this.SemiMajorAxis = semiMajorAxis;
      this.SemiMinorAxis = semiMinorAxis;
      // Arithmetic mean of the three semi-axes, (2a + b) / 3; for WGS84 this is about 6371008.8 m,
      // the sphere radius used by every distance and rhumb method.
      MeanRadius = (2.0 * SemiMajorAxis + SemiMinorAxis) / 3.0;
      SemiMajorAxisSquared = SemiMajorAxis * SemiMajorAxis;
      SemiMinorAxisSquared = SemiMinorAxis * SemiMinorAxis;
      Flattening = (semiMajorAxis - semiMinorAxis) / semiMajorAxis;
      // For a sphere (equal axes) Flattening is 0 and this becomes positive infinity instead of
      // throwing.
      InverseFlattening = 1.0 / Flattening;
      // e² = (a² - b²) / a², about 0.0066944 for WGS84; the second eccentricity below divides by
      // b² instead, giving about 0.0067395.
      FirstEccentricitySquared = (SemiMajorAxisSquared - SemiMinorAxisSquared) / SemiMajorAxisSquared;
      FirstEccentricity = Math.Sqrt(FirstEccentricitySquared);
      SecondEccentricitySquared = (SemiMajorAxisSquared - SemiMinorAxisSquared) / SemiMinorAxisSquared;
      SecondEccentricity = Math.Sqrt(SecondEccentricitySquared);
    }

    public void ConvertLLAToECEF(ref Coordinate coordinateLLA, out Vector3D coordinateECEF)
    {
      double latitude = MathHelperD.ToRadians(coordinateLLA.Latitude);
      double longitude = MathHelperD.ToRadians(coordinateLLA.Longitude);

      double sinLatitude = Math.Sin(latitude);
      double sinLongitude = Math.Sin(longitude);
      double cosLatitude = Math.Cos(latitude);
      double cosLongitude = Math.Cos(longitude);

      double altitude = coordinateLLA.Altitude;
      // Prime-vertical radius N = a / sqrt(1 - e² sin²φ): equal to a on the equator and growing to
      // a²/b at the poles.
      double centerOfCurvatureRadius = SemiMajorAxis / Math.Sqrt(1 - FirstEccentricitySquared * sinLatitude * sinLatitude);

      // Example: latitude 0, longitude 0, altitude 0 gives X = a = 6378137, Y = 0, Z = 0.
      coordinateECEF.X = (centerOfCurvatureRadius + altitude) * cosLatitude * cosLongitude;
      coordinateECEF.Y = (centerOfCurvatureRadius + altitude) * cosLatitude * sinLongitude;
      // The (1 - e²) factor shrinks N to the polar size, so latitude 90 at altitude 0 gives Z = b.
      coordinateECEF.Z = (centerOfCurvatureRadius * (1 - FirstEccentricitySquared) + altitude) * sinLatitude;
    }

    /// <summary>
    /// Same formula as the single-point overload, applied per index; destinationECEF needs at least
    /// sourceLLA.Length entries, otherwise indexing throws.
    /// </summary>
    public void ConvertLLAToECEF(Coordinate[] sourceLLA, Vector3D[] destinationECEF)
    {
      for (int i = 0; i < sourceLLA.Length; i++)
      {
        var coordinateLLA = sourceLLA[i];

        double latitude = MathHelperD.ToRadians(coordinateLLA.Latitude);
        double longitude = MathHelperD.ToRadians(coordinateLLA.Longitude);

        double sinLatitude = Math.Sin(latitude);
        double sinLongitude = Math.Sin(longitude);
        double cosLatitude = Math.Cos(latitude);
        double cosLongitude = Math.Cos(longitude);

        double altitude = coordinateLLA.Altitude;
        double centerOfCurvatureRadius = SemiMajorAxis / Math.Sqrt(1 - FirstEccentricitySquared * sinLatitude * sinLatitude);

        destinationECEF[i].X = (centerOfCurvatureRadius + altitude) * cosLatitude * cosLongitude;
        destinationECEF[i].Y = (centerOfCurvatureRadius + altitude) * cosLatitude * sinLongitude;
        destinationECEF[i].Z = (centerOfCurvatureRadius * (1 - FirstEccentricitySquared) + altitude) * sinLatitude;
      }
    }

    public void ConvertECEFToLLA(ref Vector3D coordinateECEF, out Coordinate coordinateLLA)
    {
      // Despite its name, radXYPow2 holds the plain distance from the polar axis, sqrt(X² + Y²),
      // not its square.
      double radXYPow2 = Math.Sqrt(coordinateECEF.X * coordinateECEF.X + coordinateECEF.Y * coordinateECEF.Y);
      // Closed-form, non-iterative latitude: an auxiliary angle from the axis-scaled Z and
      // distance is fed into a single corrected atan2 on the next lines.
      double phi = Math.Atan2(coordinateECEF.Z * SemiMajorAxis, radXYPow2 * SemiMinorAxis);
      double lambda = Math.Atan2(coordinateECEF.Y, coordinateECEF.X);
      double latitude = Math.Atan2(coordinateECEF.Z + SecondEccentricitySquared * SemiMinorAxis * Math.Pow(Math.Sin(phi), 3), radXYPow2 - FirstEccentricitySquared * SemiMajorAxis * Math.Pow(Math.Cos(phi), 3));
      double N = SemiMajorAxis / Math.Sqrt(1 - FirstEccentricitySquared * Math.Pow(Math.Sin(latitude), 2));

      coordinateLLA.Latitude = MathHelperD.ToDegrees(latitude);
      coordinateLLA.Longitude = MathHelperD.ToDegrees(lambda);
      // Trace: ECEF (a, 0, 0) gives distance a, auxiliary angle 0, latitude 0, N = a, so altitude
      // = a / 1 - a = 0. Near the poles the divisor cos(latitude) approaches zero.
      coordinateLLA.Altitude = radXYPow2 / Math.Cos(latitude) - N;
    }

    /// <summary>
    /// Per-element copy of the single-point conversion; destinationLLA must be at least as long as
    /// sourceECEF.
    /// </summary>
    public void ConvertECEFToLLA(Vector3D[] sourceECEF, Coordinate[] destinationLLA)
    {
      for (int i = 0; i < sourceECEF.Length; ++i)
      {
        var coordinateECEF = sourceECEF[i];

        double radXYPow2 = Math.Sqrt(coordinateECEF.X * coordinateECEF.X + coordinateECEF.Y * coordinateECEF.Y);
        double phi = Math.Atan2(coordinateECEF.Z * SemiMajorAxis, radXYPow2 * SemiMinorAxis);
        double lambda = Math.Atan2(coordinateECEF.Y, coordinateECEF.X);
        double latitude = Math.Atan2(coordinateECEF.Z + SecondEccentricitySquared * SemiMinorAxis * Math.Pow(Math.Sin(phi), 3), radXYPow2 - FirstEccentricitySquared * SemiMajorAxis * Math.Pow(Math.Cos(phi), 3));
        double N = SemiMajorAxis / Math.Sqrt(1 - FirstEccentricitySquared * Math.Pow(Math.Sin(latitude), 2));

        destinationLLA[i].Latitude = MathHelperD.ToDegrees(latitude);
        destinationLLA[i].Longitude = MathHelperD.ToDegrees(lambda);
        destinationLLA[i].Altitude = radXYPow2 / Math.Cos(latitude) - N;
      }
    }

    public void ConvertECEFToENU(ref Vector3D sourceECEF, ref Coordinate originLLA, out Vector3D destinationENU)
    {
      // coordinate system is now in ECEF (Earth Centered X axis is the longitude = 0, Y axis is the longitude = 90, Z axis is the latitude = 90)
      Vector3D ecefOrg = Vector3D.Zero;
      ConvertLLAToECEF(ref originLLA, out ecefOrg);
      double sinLongitude = Math.Sin(MathHelperD.ToRadians(originLLA.Longitude));
      double sinLatitude = Math.Sin(MathHelperD.ToRadians(originLLA.Latitude));
      double cosLongitude = Math.Cos(MathHelperD.ToRadians(originLLA.Longitude));
      double cosLatitude = Math.Cos(MathHelperD.ToRadians(originLLA.Latitude));
      // convert ecef to enu ( east-north-up relative to originLLA )
      MatrixD nwu = MatrixD.Identity;
      nwu.M11 = -sinLongitude;
      nwu.M12 = -sinLatitude * cosLongitude;
      nwu.M13 = cosLatitude * cosLongitude;
      nwu.M21 = cosLongitude;
      nwu.M22 = -sinLatitude * sinLongitude;
      nwu.M23 = cosLatitude * sinLongitude;
      nwu.M31 = 0.0;
      nwu.M32 = cosLatitude;
      nwu.M33 = sinLatitude;

      Vector3D enuTemp;
      // Removing the origin first leaves a pure offset, which TransformNormal only rotates and
      // does not translate. At origin latitude 0, longitude 0 the columns are east (0,1,0), north
      // (0,0,1) and up (1,0,0), so a point 10 m beyond the origin along ECEF X comes out as (0, 0,
      // 10).
      Vector3D.Subtract(ref sourceECEF, ref ecefOrg, out enuTemp);
      Vector3D.TransformNormal(ref enuTemp, ref nwu, out destinationENU);
    }

    /// <summary>
    /// Builds the origin and rotation once and reuses them for each element. Each source element is
    /// read into enuTemp before the slot is written, so source and destination may be the same
    /// array, as ConvertLLAtoENU passes them.
    /// </summary>
    public void ConvertECEFToENU(Vector3D[] sourceECEF, ref Coordinate originLLA, Vector3D[] destinationENU)
    {
      // coordinate system is now in ECEF (Earth Centered X axis is the longitude = 0, Y axis is the longitude = 90, Z axis is the latitude = 90)
      Vector3D ecefOrg = Vector3D.Zero;
      ConvertLLAToECEF(ref originLLA, out ecefOrg);
      double sinLongitude = Math.Sin(MathHelperD.ToRadians(originLLA.Longitude));
      double sinLatitude = Math.Sin(MathHelperD.ToRadians(originLLA.Latitude));
      double cosLongitude = Math.Cos(MathHelperD.ToRadians(originLLA.Longitude));
      double cosLatitude = Math.Cos(MathHelperD.ToRadians(originLLA.Latitude));
      // convert ecef to enu ( east-north-up relative to originLLA )
      MatrixD nwu = MatrixD.Identity;
      nwu.M11 = -sinLongitude;
      nwu.M12 = -sinLatitude * cosLongitude;
      nwu.M13 = cosLatitude * cosLongitude;
      nwu.M21 = cosLongitude;
      nwu.M22 = -sinLatitude * sinLongitude;
      nwu.M23 = cosLatitude * sinLongitude;
      nwu.M31 = 0.0;
      nwu.M32 = cosLatitude;
      nwu.M33 = sinLatitude;

      for (int i = 0; i < sourceECEF.Length; ++i)
      {
        Vector3D enuTemp;
        Vector3D.Subtract(ref sourceECEF[i], ref ecefOrg, out enuTemp);
        Vector3D.TransformNormal(ref enuTemp, ref nwu, out destinationENU[i]);
      }
    }

    public void ConvertENUToECEF(ref Vector3D sourceENU, ref Coordinate originLLA, out Vector3D destinationECEF)
    {
      Vector3D ecefOrg = Vector3D.Zero;
      ConvertLLAToECEF(ref originLLA, out ecefOrg);
      double sinLambda = Math.Sin(MathHelperD.ToRadians(originLLA.Longitude));
      double sinPhi = Math.Sin(MathHelperD.ToRadians(originLLA.Latitude));
      double cosLambda = Math.Cos(MathHelperD.ToRadians(originLLA.Longitude));
      double cosPhi = Math.Cos(MathHelperD.ToRadians(originLLA.Latitude));
      // from enu to ecef
      MatrixD equ = MatrixD.Identity;
      equ.M11 = -sinLambda;
      equ.M12 = cosLambda;
      equ.M13 = 0.0;
      equ.M21 = -sinPhi * cosLambda;
      equ.M22 = -sinPhi * sinLambda;
      equ.M23 = cosPhi;
      equ.M31 = cosPhi * cosLambda;
      equ.M32 = cosPhi * sinLambda;
      equ.M33 = sinPhi;

      Vector3D destinationECEFTemp;
      Vector3D.TransformNormal(ref sourceENU, ref equ, out destinationECEFTemp);
      Vector3D.Add(ref destinationECEFTemp, ref ecefOrg, out destinationECEF);
    }

    /// <summary>
    /// Rotates each offset into ECEF, then adds the origin in the same destination slot;
    /// destinationECEF needs at least sourceENU.Length entries.
    /// </summary>
    public void ConvertENUToECEF(Vector3D[] sourceENU, ref Coordinate originLLA, Vector3D[] destinationECEF)
    {
      Vector3D ecefOrg = Vector3D.Zero;
      ConvertLLAToECEF(ref originLLA, out ecefOrg);
      double sinLambda = Math.Sin(MathHelperD.ToRadians(originLLA.Longitude));
      double sinPhi = Math.Sin(MathHelperD.ToRadians(originLLA.Latitude));
      double cosLambda = Math.Cos(MathHelperD.ToRadians(originLLA.Longitude));
      double cosPhi = Math.Cos(MathHelperD.ToRadians(originLLA.Latitude));
      // from enu to ecef
      MatrixD equ = MatrixD.Identity;
      equ.M11 = -sinLambda;
      equ.M12 = cosLambda;
      equ.M13 = 0.0;
      equ.M21 = -sinPhi * cosLambda;
      equ.M22 = -sinPhi * sinLambda;
      equ.M23 = cosPhi;
      equ.M31 = cosPhi * cosLambda;
      equ.M32 = cosPhi * sinLambda;
      equ.M33 = sinPhi;

      for (int i = 0; i < sourceENU.Length; ++i)
      {
        Vector3D.TransformNormal(ref sourceENU[i], ref equ, out destinationECEF[i]);
        Vector3D.Add(ref destinationECEF[i], ref ecefOrg, out destinationECEF[i]);
      }
    }

    public void ConvertLLAtoENU(Coordinate[] sourceLLA, ref Coordinate originLLA, Vector3D[] destinationENU)
    {
      // destinationENU first holds the ECEF positions and is then converted in place, so it must
      // be at least as long as sourceLLA.
      ConvertLLAToECEF(sourceLLA, destinationENU);
      ConvertECEFToENU(destinationENU, ref originLLA, destinationENU);
    }

    public void ConvertENUtoLLA(Vector3D[] sourceENU, ref Coordinate originLLA, Coordinate[] destinationLLA)
    {
      // A scratch ECEF array of matching length sits between the two conversion steps.
      Vector3D[] destinationECEF = new Vector3D[sourceENU.Length];
      ConvertENUToECEF(sourceENU, ref originLLA, destinationECEF);
      ConvertECEFToLLA(destinationECEF, destinationLLA);
    }

    /// <summary>
    /// Great-circle distance in metres on the MeanRadius sphere using the haversine form; altitude
    /// is ignored. One degree of latitude along a meridian gives about 111195 m.
    /// </summary>
    public double Distance(ref Coordinate sourceLLA, ref Coordinate destinationLLA)
    {
      double φ1 = MathHelperD.ToRadians(sourceLLA.Latitude);
      double φ2 = MathHelperD.ToRadians(destinationLLA.Latitude);
      double Δφ = MathHelperD.ToRadians(destinationLLA.Latitude - sourceLLA.Latitude);
      double Δλ = MathHelperD.ToRadians(destinationLLA.Longitude - sourceLLA.Longitude);

      double a = Math.Sin(Δφ / 2.0) * Math.Sin(Δφ / 2.0) + Math.Cos(φ1) * Math.Cos(φ2) * Math.Sin(Δλ / 2.0) * Math.Sin(Δλ / 2.0);
      return MeanRadius * 2.0 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    /// <summary>
    /// Returns the rhumb-line length in metres on the MeanRadius sphere and the constant bearing in
    /// degrees. Due east along the equator gives Δψ = 0, so q = cos 0 = 1, bearing 90 and distance
    /// |Δλ|·R.
    /// </summary>
    public double RhumbDistance(ref Coordinate from, ref Coordinate to, out double bearingInDegrees)
    {
      double φ1 = MathHelperD.ToRadians(from.Latitude), φ2 = MathHelperD.ToRadians(to.Latitude);
      double Δφ = MathHelperD.ToRadians(to.Latitude - from.Latitude);
      double Δλ = MathHelperD.ToRadians(to.Longitude - from.Longitude);

      // if dLon over 180° take shorter rhumb line across the anti-meridian:
      if (Math.Abs(Δλ) > Math.PI) Δλ = Δλ > 0 ? -(2 * Math.PI - Δλ) : (2 * Math.PI + Δλ);

      // on Mercator projection, longitude distances shrink by latitude; q is the 'stretch factor'
      // q becomes ill-conditioned along E-W line (0/0); use empirical tolerance to avoid it
      double Δψ = Math.Log(Math.Tan(φ2 / 2 + Math.PI / 4) / Math.Tan(φ1 / 2 + Math.PI / 4));
      double q = Math.Abs(Δψ) > 1e-11 ? Δφ / Δψ : Math.Cos(φ1);
      // Adding 360 before the modulo maps atan2's -180..180 range into 0..360, so -90 becomes 270.
      bearingInDegrees = (MathHelperD.ToDegrees(Math.Atan2(Δλ, Δψ)) + 360) % 360;

      // distance is pythagoras on 'stretched' Mercator projection
      return Math.Sqrt(Δφ * Δφ + q * q * Δλ * Δλ) * MeanRadius;
    }

    /// <summary>
    /// Moves along a constant bearing on the MeanRadius sphere; altitude is copied from the start
    /// point unchanged.
    /// </summary>
    public void RhumbDestination(ref Coordinate from, double bearingInDegrees, double distanceInMeters, out Coordinate to)
    {
      double δ = distanceInMeters / MeanRadius; // angular distance in radians
      double φ1 = MathHelperD.ToRadians(from.Latitude), λ1 = MathHelperD.ToRadians(from.Longitude);
      double θ = MathHelperD.ToRadians(bearingInDegrees);

      double Δφ = δ * Math.Cos(θ);
      double φ2 = φ1 + Δφ;

      // A latitude carried past a pole is reflected back, for example 95° becomes 180 - 95 = 85°.
      if (Math.Abs(φ2) > Math.PI / 2) φ2 = φ2 > 0 ? Math.PI - φ2 : -Math.PI - φ2;

      // on Mercator projection, longitude distances shrink by latitude; q is the 'stretch factor'
      // q becomes ill-conditioned along E-W line (0/0); use empirical tolerance to avoid it
      double Δψ = Math.Log(Math.Tan(φ2 / 2 + Math.PI / 4) / Math.Tan(φ1 / 2 + Math.PI / 4));
      double q = Math.Abs(Δψ) > 1e-11 ? Δφ / Δψ : Math.Cos(φ1);

      double Δλ = δ * Math.Sin(θ) / q;
      // Normalises to -π..π: a raw 190° gives (190 + 540) % 360 - 180 = -170°. The C# % keeps the
      // sign, so the result stays in range only while λ1 + Δλ is at least -3π.
      double λ2 = (λ1 + Δλ + 3 * Math.PI) % (2 * Math.PI) - Math.PI;

      to.Latitude = MathHelperD.ToDegrees(φ2);
      to.Longitude = MathHelperD.ToDegrees(λ2);
      to.Altitude = from.Altitude;
    }

    /// <summary>
    /// Same computation as the Coordinate overload on raw latitude and longitude in degrees,
    /// without altitude.
    /// </summary>
    public void RhumbDestination(double fromLatitude, double fromLongitude, double bearingInDegrees, double distanceInMeters, out double toLatitude, out double toLongitude)
    {
      double δ = distanceInMeters / MeanRadius; // angular distance in radians
      double φ1 = MathHelperD.ToRadians(fromLatitude), λ1 = MathHelperD.ToRadians(fromLongitude);
      double θ = MathHelperD.ToRadians(bearingInDegrees);

      double Δφ = δ * Math.Cos(θ);
      double φ2 = φ1 + Δφ;

      if (Math.Abs(φ2) > Math.PI / 2) φ2 = φ2 > 0 ? Math.PI - φ2 : -Math.PI - φ2;

      // on Mercator projection, longitude distances shrink by latitude; q is the 'stretch factor'
      // q becomes ill-conditioned along E-W line (0/0); use empirical tolerance to avoid it
      double Δψ = Math.Log(Math.Tan(φ2 / 2 + Math.PI / 4) / Math.Tan(φ1 / 2 + Math.PI / 4));
      double q = Math.Abs(Δψ) > 1e-11 ? Δφ / Δψ : Math.Cos(φ1);

      double Δλ = δ * Math.Sin(θ) / q;
      double λ2 = (λ1 + Δλ + 3 * Math.PI) % (2 * Math.PI) - Math.PI;

      toLatitude = MathHelperD.ToDegrees(φ2);
      toLongitude = MathHelperD.ToDegrees(λ2);
    }

    /// <summary>
    /// Turns a rhumb line into a local vector: X = sin(bearing)·d and Z = -cos(bearing)·d, so due
    /// north gives (0, alt, -d) and due east gives (d, alt, 0). Y is the destination's absolute
    /// altitude, not a difference. Distance and bearing come from the shared Wgs84 instance.
    /// </summary>
    public void RhumbVector(ref Coordinate from, ref Coordinate to, out Vector3D result)
    {
      double bearingInDegrees = 0.0;
      // compute distance and bearing between points
      double distanceInMeters = Wgs84.RhumbDistance(ref from, ref to, out bearingInDegrees);
      // compute heading
      double headingInRadians = -MathHelperD.ToRadians(bearingInDegrees);

      result.X = -Math.Sin(headingInRadians) * distanceInMeters;
      result.Y = to.Altitude;
      result.Z = -Math.Cos(headingInRadians) * distanceInMeters;
    }

    /// <summary>
    /// Same as RhumbVector but narrowed to float; around 1,000,000 m a float resolves only to steps
    /// of 0.0625 m.
    /// </summary>
    public void RhumbVector3(ref Coordinate from, ref Coordinate to, out Microsoft.Xna.Framework.Vector3 result)
    {
      double bearingInDegrees = 0.0;
      // compute distance and bearing between points
      double distanceInMeters = Wgs84.RhumbDistance(ref from, ref to, out bearingInDegrees);
      // compute heading
      double headingInRadians = -MathHelperD.ToRadians(bearingInDegrees);

      result.X = (float)(-Math.Sin(headingInRadians) * distanceInMeters);
      result.Y = (float)to.Altitude;
      result.Z = (float)(-Math.Cos(headingInRadians) * distanceInMeters);
    }

    /// <summary>
    /// By-value wrapper that returns the out result of the ref overload.
    /// </summary>
    public Microsoft.Xna.Framework.Vector3 RhumbVector3(Coordinate from, Coordinate to)
    {
      Microsoft.Xna.Framework.Vector3 result = Microsoft.Xna.Framework.Vector3.Zero;
      RhumbVector3(ref from, ref to, out result);
      return result;
    }

    /// <summary>
    /// Builds a closed outline around an open path: left-side points fill widenedPath from the
    /// front in path order and right-side points fill it from the back, so walking the array goes
    /// out along one side and back along the other. widenedPath needs 4·(path.Length - 1) entries;
    /// with 3 points, segment 0 writes 0, 1, 7, 6 and segment 1 writes 2, 3, 5, 4. Fewer than 2
    /// points writes nothing.
    /// </summary>
    public void Widen(Coordinate[] path, double widthInMeters, Coordinate[] widenedPath)
    {
      double halfWidth = widthInMeters * 0.5;
      for (int i = 0; i < path.Length - 1; ++i)
      {
        Coordinate from = path[i];
        Coordinate to = path[i + 1];
        double bearing = 0.0;
        RhumbDistance(ref from, ref to, out bearing);

        // C# % can leave a negative bearing here, such as 30 - 90 = -60, which the trigonometry
        // handles the same as 300.
        RhumbDestination(ref from, (bearing - 90.0) % 360, halfWidth, out widenedPath[i * 2]); // from left
        RhumbDestination(ref from, (bearing + 90.0) % 360, halfWidth, out widenedPath[(widenedPath.Length - 1) - (i * 2)]); // from right

        RhumbDestination(ref to, (bearing - 90.0) % 360, halfWidth, out widenedPath[i * 2 + 1]); // to left
        RhumbDestination(ref to, (bearing + 90.0) % 360, halfWidth, out widenedPath[(widenedPath.Length - 1) - (i * 2) - 1]); // to right
      }
    }

    /// <summary>
    /// Treats path as a closed ring and shifts each edge sideways by offsetInMeters at bearing + 90
    /// (a negative offset moves the other way). The loop visits edges (last→0), (0→1) … (n-2→n-1),
    /// and each edge's two endpoints go to slots 2i and 2i+1 of its start index, so offsetPath
    /// needs 2·path.Length entries.
    /// </summary>
    public void Offset(Coordinate[] path, double offsetInMeters, Coordinate[] offsetPath)
    {
      for (int i = path.Length - 1, j = 0; j < path.Length; i = j++)
      {
        Coordinate from = path[i];
        Coordinate to = path[j];
        double bearing = 0.0;
        RhumbDistance(ref from, ref to, out bearing);
        RhumbDestination(ref from, (bearing + 90) % 360, offsetInMeters, out offsetPath[i * 2]); // from
        RhumbDestination(ref to, (bearing + 90) % 360, offsetInMeters, out offsetPath[i * 2 + 1]); // to
      }
    }
  }
}
