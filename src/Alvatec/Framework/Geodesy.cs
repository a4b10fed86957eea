/*
 * Converts between four descriptions of a place on an ellipsoid (world position, unit surface
 * normal, latitude/longitude, and cube face with u,v) and builds tangent-frame matrices there.
 * Nearly every route passes through the unit normal. LatLonToNormal and CubefaceToNormal produce
 * one, NormalToWorld lifts it to a position at an altitude, and WorldToNormal, NormalToLatLon and
 * NormalToCubeface go back. Great-circle distances are angles between normals scaled by the
 * ellipsoid's MeanRadius, and arc intersection drives the point-in-polygon and polygon overlap
 * tests. FlattenCubeFace and UnFlattenCubeFace move u,v between neighbouring faces' unfolded
 * planes, and the only stored value is the constant M.
 */
using System;

namespace Alvatec.Framework { 
    
    /// <summary>
    /// A geodesy library. where most of the functions work on vectors representing cartesian coordinates. for an earth geo
    /// system you'd use the WGS84 ellipsoid and assume a coordinate system where Z points through the north pole. Vectors can
    /// be used to represent locations on an ellipsoid and locations in free space.
    /// </summary>
    public static class Geodesy {
        /// <summary>
        /// Shared by CubefaceToNormal and NormalToCubeface. The forward mapping pushes each face
        /// point outward by r = 1 + M(1 - u²)(1 - v²), and the inverse solves a polynomial built
        /// from the same term, so the two stay inverse only because both read this one value. At a
        /// face centre r is 1 + M, and on every edge and corner r is 1. Changing it therefore moves
        /// every interior cube coordinate but leaves edge points where they are.
        /// </summary>
        private static readonly double M = 0.20710678118654724;

        /// <summary>
        /// Finds the ellipsoid normal under worldPosition and turns it into an east/up/south frame.
        /// It puts the frame origin at worldPosition itself, not at the surface point; the altitude
        /// found is not used. It then applies a yaw, pitch and roll. MatrixD keeps translation in
        /// M41..M43, so points are row vectors multiplied on the left.
        /// </summary>
        public static void WorldToTangentFrame(
            Ellipsoid ellipsoid, 
            ref Vector3D worldPosition, 
            double yawInRadians, 
            double pitchInRadians, 
            double rollInRadians, 
            out MatrixD tangentFrame) {

            double altitude = 0.0;
            Vector3D normal = Vector3D.Zero;
            WorldToNormal(ellipsoid, ref worldPosition, out normal, out altitude);
            NormalToTangentFrame(ref normal, out tangentFrame);
            // NormalToTangentFrame always leaves M41..M43 at zero, so adding here simply sets the
            // origin. The same three lines recur in each tangent-frame builder below.
            tangentFrame.M41 += worldPosition.X;
            tangentFrame.M42 += worldPosition.Y;
            tangentFrame.M43 += worldPosition.Z;
            var rot = MatrixD.Identity;
            MatrixD.CreateFromYawPitchRoll(yawInRadians, pitchInRadians, rollInRadians, out rot);
            // The product is rot × frame. With row vectors the rotation acts first, in the frame's
            // local axes, and the translated frame then carries the result into the world.
            // Swapping the operands would rotate about the world origin instead of about the
            // surface point.
            MatrixD.Multiply(ref rot, ref tangentFrame, out tangentFrame);
        }

        /// <summary>
        /// Like WorldToTangentFrame, but the origin is the point at the given altitude above the
        /// latitude/longitude, found by LatLonToWorld. The frame uses the normal made directly from
        /// the angles, so latitude is read as geodetic.
        /// </summary>
        public static void LatLonToTagentFrame(
            Ellipsoid ellipsoid, 
            double latitudeInRadians, 
            double longitudeInRadians, 
            double altitude,
            double yawInRadians, 
            double pitchInRadians,
            double rollInRadians, 
            out MatrixD tangentFrame) {

            var worldPosition = Vector3D.Zero;
            var normal = Vector3D.Zero;

            // LatLonToWorld hands back the normal it built, so one normal serves both the position
            // and the frame axes.
            LatLonToWorld(ellipsoid, latitudeInRadians, longitudeInRadians, altitude, out worldPosition, out normal);

            NormalToTangentFrame(ref normal, out tangentFrame);
            tangentFrame.M41 += worldPosition.X;
            tangentFrame.M42 += worldPosition.Y;
            tangentFrame.M43 += worldPosition.Z;

            var rot = MatrixD.Identity;
            MatrixD.CreateFromYawPitchRoll(yawInRadians, pitchInRadians, rollInRadians, out rot);
            MatrixD.Multiply(ref rot, ref tangentFrame, out tangentFrame);        
        }

        /// <summary>
        /// Returns a normal and an altitude from a given world position.
        /// </summary>
        public static void WorldToNormal(
            Ellipsoid ellipsoid, 
            ref Vector3D worldPosition, 
            out Vector3D normal, 
            out double altitude) {

            // Closed-form conversion from a Cartesian point to the normal of the ellipsoid point
            // below it, with no iteration. Here a holds the semi-major axis squared and e the
            // first eccentricity squared, so ee is the eccentricity to the fourth power. b is (1 -
            // e)·Z² divided by a, and vec is X² + Y² divided by a, so every quantity up to psi is
            // dimensionless.
            var a = ellipsoid.SemiMajorAxisSquared;
            var e = ellipsoid.FirstEccentricitySquared; 
            var ee = e*e;
            var b = ((1.0-e)/a) * worldPosition.Z*worldPosition.Z;
            var vec = (worldPosition.X*worldPosition.X + worldPosition.Y * worldPosition.Y) / a;
            // x is the cube root of 1 + n + sqrt(n(2 + n)), and l combines it with m as m(1 + x +
            // 1/x). n divides by m³, so it is undefined where vec + b equals ee.
            var m = (vec + b - ee) / 6.0;
            var n = (ee * vec * b) / (4.0 * (m * m * m));
            var x = Math.Pow(1.0 + n + Math.Sqrt(n * (2.0 + n)), 1.0 / 3.0);
            var l = m * (1.0 + x + 1.0 / x);
            var rho = Math.Sqrt(l * l + ee * b);
            var d = e * (l + rho - b) / (2.0 * rho);
            // psi sets how much the horizontal part shrinks relative to Z. The normal below uses X
            // and Y times psi/(psi + e) and leaves Z unchanged, and phi is the horizontal distance
            // after that same shrink.
            var psi = Math.Sqrt(l + rho + d * d) - d;
            var phi = (psi * Math.Sqrt(worldPosition.X * worldPosition.X + worldPosition.Y * worldPosition.Y)) / (psi + e);
            // zeta is one over the length of (phi, Z), so the vector built below is already unit
            // length: its horizontal length is zeta·phi and its vertical part is zeta·Z. At the
            // centre of the ellipsoid (X = Y = Z = 0) that length is zero, zeta is infinite and
            // every component becomes NaN.
            var zeta = 1.0 / (Math.Sqrt(phi * phi + worldPosition.Z * worldPosition.Z));

            normal.X = ((zeta * psi) / (psi + e)) * worldPosition.X;
            normal.Y = ((zeta * psi) / (psi + e)) * worldPosition.Y;
            normal.Z = zeta * worldPosition.Z;

            // Normalize only removes rounding error here, since zeta already gave unit length.
            normal.Normalize();
            
            // The same length sqrt(phi² + Z²) that zeta inverts is scaled by (psi + e - 1)/psi.
            // The altitude is therefore zero exactly when psi + e equals 1 and changes sign across
            // that value.
            altitude = ((psi + e - 1) / psi) * Math.Sqrt(phi * phi + worldPosition.Z * worldPosition.Z);                                  
        }

        /// <summary>
        /// Latitude and longitude come from the ellipsoid normal, so they are geodetic. The
        /// altitude passes through from WorldToNormal unchanged.
        /// </summary>
        public static void WorldToLatLon(Ellipsoid ellipsoid, ref Vector3D worldPosition, out double latitudeInRadians, out double longitudeInRadians, out double altitude) {
            var normal = Vector3D.Zero;
            WorldToNormal(ellipsoid, ref worldPosition, out normal, out altitude);
            NormalToLatLon(ref normal, out latitudeInRadians, out longitudeInRadians);
        }        


        /// <summary>
        /// Finds the ellipsoid point whose normal is the given unit normal, then moves altitude
        /// along it. As elsewhere, a holds the semi-major axis squared, so aToBSq is (a/b)². For
        /// normal (1,0,0): gamma = a/b, bOverGamma = b²/a, and X = b²/a · a²/b² = a, plus altitude.
        /// For (0,0,1): gamma = 1 and Z = b, plus altitude. On a sphere every point is (b +
        /// altitude)·normal. A normal that is not unit length scales the altitude term by its
        /// length.
        /// </summary>
        public static void NormalToWorld(Ellipsoid ellipsoid, ref Vector3D normal, double altitude, out Vector3D worldPostion) {
            var a = ellipsoid.SemiMajorAxisSquared;
            var b = ellipsoid.SemiMinorAxis;
            var bSqr = ellipsoid.SemiMinorAxisSquared;
            var aToBSq = a / bSqr;
            var gamma = Math.Sqrt((normal.X * normal.X * aToBSq) + (normal.Y * normal.Y * aToBSq) + (normal.Z * normal.Z));
            var bOverGamma = b / gamma;            
            worldPostion.X = bOverGamma * normal.X * aToBSq + altitude * normal.X;
            worldPostion.Y = bOverGamma * normal.Y * aToBSq + altitude * normal.Y;
            worldPostion.Z = bOverGamma * normal.Z + altitude * normal.Z;
        }

        /// <summary>
        /// Plain spherical direction for the given angles. X points to latitude 0, longitude 0; Y
        /// points to longitude π/2; Z points to the north pole. So lat 0, lon π/2 gives (0, 1, 0).
        /// The result is always unit length. When the latitude is geodetic it is also the
        /// ellipsoid's normal there, which is how LatLonToWorld uses it.
        /// </summary>
        public static void LatLonToNormal(
            double latitudeInRadians, 
            double longitudeInRadians, 
            out Vector3D normal) {
            
            var sinLat = Math.Sin(latitudeInRadians);
            var sinLon = Math.Sin(longitudeInRadians);
            var cosLat = Math.Cos(latitudeInRadians);
            var cosLon = Math.Cos(longitudeInRadians);
            normal.X = cosLat * cosLon;
            normal.Y = cosLat * sinLon;
            normal.Z = sinLat;
        }
        /// <summary>
        /// Inverse of LatLonToNormal. Taking Atan2 against the horizontal length means the normal
        /// need not be unit; latitude lands in -π/2..π/2 and longitude in -π..π. At a pole X and Y
        /// are zero, so the longitude that went in cannot be recovered.
        /// </summary>
        public static void NormalToLatLon(ref Vector3D normal, out double latitudeInRadians, out double longitudeInRadians) {
            latitudeInRadians = Math.Atan2(normal.Z, Math.Sqrt(normal.X*normal.X+normal.Y*normal.Y));        
            longitudeInRadians = Math.Atan2(normal.Y, normal.X);
        }

        /// <summary>
        /// Batch form of the overload above. latlon is filled interleaved, latitude at 2i and
        /// longitude at 2i + 1, so it must hold at least twice as many entries as there are
        /// normals.
        /// </summary>
        public static void NormalToLatLon(Vector3D[] normals, double[] latlon) {
            var n = normals.Length;
            for (var i = 0; i < n; i++) {
                var normal = normals[i];
                latlon[i * 2] = Math.Atan2(normal.Z, Math.Sqrt(normal.X * normal.X + normal.Y * normal.Y));
                latlon[i * 2 + 1] = Math.Atan2(normal.Y, normal.X);
            }
        }


        /// <summary>
        /// The normal is the spherical one from the angles, placed on the ellipsoid by
        /// NormalToWorld. Latitude therefore acts as geodetic, and altitude is measured along that
        /// normal.
        /// </summary>
        public static void LatLonToWorld(
            Ellipsoid ellipsoid, 
            double latitudeInRadians, 
            double longitudeInRadians, 
            double altitude, 
            out Vector3D worldPosition, 
            out Vector3D normal) {
            
            LatLonToNormal(latitudeInRadians, longitudeInRadians, out normal);
            NormalToWorld(ellipsoid, ref normal, altitude, out worldPosition);
        }       


        /// <summary>
        /// Calculates a tangent frame from a normal vector.
        /// </summary>
        public static void NormalToTangentFrame(ref Vector3D normal, out MatrixD tangentFrame)         
        {
            // Rows of the result: row 1 is east (UnitZ × normal), row 2 is the normal as given
            // (up), and row 3 is -(normal × east), which is south, so local -Z maps to north. For
            // normal (1,0,0) the rows are (0,1,0), (1,0,0) and (0,0,-1). Row 1 × row 2 equals row
            // 3, so the frame is right-handed. The normal is not normalised here, so callers pass
            // a unit vector.
            var axis = normal;
            var tangent = Vector3D.Cross(Vector3D.UnitZ, axis);
            // At the poles the cross product with UnitZ vanishes (squared length below 1e-11), so
            // a fixed frame is used instead. Sign(normal.Z) picks the pole, and the up row is the
            // normal itself.
            if (tangent.LengthSquared() < 0.00000000001) {
                // Near the north pole (normal.Z > 0) the rows are (1,0,0), (0,0,1) and (0,-1,0);
                // near the south pole the last two flip sign. A zero normal also lands here, and
                // Sign(0) gives 0, leaving rows two and three empty.
                var flip = (double)Math.Sign(normal.Z);
                tangentFrame.M11 = 1.0; tangentFrame.M12 = 0.0; tangentFrame.M13 = 0.0; tangentFrame.M14 = 0.0;
                tangentFrame.M21 = 0.0; tangentFrame.M22 = 0.0; tangentFrame.M23 = flip; tangentFrame.M24 = 0.0;
                tangentFrame.M31 = 0.0; tangentFrame.M32 = -flip; tangentFrame.M33 = 0.0; tangentFrame.M34 = 0.0;
                tangentFrame.M41 = 0.0; tangentFrame.M42 = 0.0; tangentFrame.M43 = 0.0; tangentFrame.M44 = 1.0;
                return;

            }
            // Only the tangent needs normalising. It is perpendicular to the normal, so normal ×
            // tangent already has the normal's length.
            Vector3D.Normalize(ref tangent, out tangent);
            var n = Vector3D.Cross(axis, tangent);
            tangentFrame.M11 = tangent.X; tangentFrame.M12 = tangent.Y; tangentFrame.M13 = tangent.Z; tangentFrame.M14 = 0.0;
            tangentFrame.M21 = axis.X; tangentFrame.M22 = axis.Y; tangentFrame.M23 = axis.Z; tangentFrame.M24 = 0.0;
            tangentFrame.M31 = -n.X; tangentFrame.M32 = -n.Y; tangentFrame.M33 = -n.Z; tangentFrame.M34 = 0.0;
            tangentFrame.M41 = 0.0; tangentFrame.M42 = 0.0; tangentFrame.M43 = 0.0; tangentFrame.M44 = 1.0;
        }

        /// <summary>
        /// Calculates a tangent frame from a normal vector.
        /// </summary>
        public static void NormalToTangentFrame(ref Microsoft.Xna.Framework.Vector3 normal, out Microsoft.Xna.Framework.Matrix tangentFrame) {
            // Single-precision copy of the overload above for the XNA types. It has the same rows,
            // the same 1e-11 pole threshold and the same fixed pole frame, so float and double
            // frames agree only while the two bodies match.
            var axis = normal;            
            var tangent = Microsoft.Xna.Framework.Vector3.Cross(Microsoft.Xna.Framework.Vector3.UnitZ, axis);            
            if (tangent.LengthSquared() < 0.00000000001) {
                var flip = (float)Math.Sign(normal.Z);
                tangentFrame.M11 = 1.0f; tangentFrame.M12 = 0.0f; tangentFrame.M13 = 0.0f; tangentFrame.M14 = 0.0f;
                tangentFrame.M21 = 0.0f; tangentFrame.M22 = 0.0f; tangentFrame.M23 = flip; tangentFrame.M24 = 0.0f;
                tangentFrame.M31 = 0.0f; tangentFrame.M32 = -flip; tangentFrame.M33 = 0.0f; tangentFrame.M34 = 0.0f;
                tangentFrame.M41 = 0.0f; tangentFrame.M42 = 0.0f; tangentFrame.M43 = 0.0f; tangentFrame.M44 = 1.0f;
                return;
            }
            Microsoft.Xna.Framework.Vector3.Normalize(ref tangent, out tangent);
            var n = Microsoft.Xna.Framework.Vector3.Cross(axis, tangent);            
            tangentFrame.M11 = tangent.X; tangentFrame.M12 = tangent.Y; tangentFrame.M13 = tangent.Z; tangentFrame.M14 = 0.0f;
            tangentFrame.M21 = axis.X; tangentFrame.M22 = axis.Y; tangentFrame.M23 = axis.Z; tangentFrame.M24 = 0.0f;
            tangentFrame.M31 = -n.X; tangentFrame.M32 = -n.Y; tangentFrame.M33 = -n.Z; tangentFrame.M34 = 0.0f;
            tangentFrame.M41 = 0.0f; tangentFrame.M42 = 0.0f; tangentFrame.M43 = 0.0f; tangentFrame.M44 = 1.0f;
        }

        /// <summary>
        /// Calculates a tangent frame from a normal vector and a tangent direction.
        /// </summary>
        public static void NormalToTangentFrame(ref Vector3D normal, ref Vector3D tangent, out MatrixD tangentFrame) {
            // Same row layout as the overload without a tangent, but east is replaced by
            // normalise(tangent × normal). Only the part of tangent perpendicular to the normal
            // matters, and tangent must not be parallel to the normal or the cross product is
            // zero. With tangent = UnitZ the rows match the two-argument overload away from the
            // poles. For normal (1,0,0) the value named north is (0,1,0), axis becomes (0,0,1) and
            // row three is (0,0,-1).
            var axis = tangent;
            var from = normal;
            var north = Vector3D.Cross(axis, from);
            Vector3D.Normalize(ref north, out north);

            // axis is reused: it now holds normal × north, and it is negated into row three as in
            // the other overloads.
            axis = Vector3D.Cross(from, north);

            tangentFrame.M11 = north.X; tangentFrame.M12 = north.Y; tangentFrame.M13 = north.Z; tangentFrame.M14 = 0.0;
            tangentFrame.M21 = from.X; tangentFrame.M22 = from.Y; tangentFrame.M23 = from.Z; tangentFrame.M24 = 0.0;
            tangentFrame.M31 = -axis.X; tangentFrame.M32 = -axis.Y; tangentFrame.M33 = -axis.Z; tangentFrame.M34 = 0.0;
            tangentFrame.M41 = 0.0; tangentFrame.M42 = 0.0; tangentFrame.M43 = 0.0; tangentFrame.M44 = 1.0;
        }
        /// <summary>
        /// Calculates a tangent frame from a normal vector and a tangent direction.
        /// </summary>
        public static void NormalToTangentFrame(ref Microsoft.Xna.Framework.Vector3 normal, ref Microsoft.Xna.Framework.Vector3 tangent, out Microsoft.Xna.Framework.Matrix tangentFrame) {
            // Float copy of the overload above using XNA types; the rows are built the same way.
            var axis = tangent;
            var from = normal;
            var north = Microsoft.Xna.Framework.Vector3.Cross(axis, from);
            Microsoft.Xna.Framework.Vector3.Normalize(ref north, out north);

            axis = Microsoft.Xna.Framework.Vector3.Cross(from, north);

            tangentFrame.M11 = north.X; tangentFrame.M12 = north.Y; tangentFrame.M13 = north.Z; tangentFrame.M14 = 0.0f;
            tangentFrame.M21 = from.X; tangentFrame.M22 = from.Y; tangentFrame.M23 = from.Z; tangentFrame.M24 = 0.0f;
            tangentFrame.M31 = -axis.X; tangentFrame.M32 = -axis.Y; tangentFrame.M33 = -axis.Z; tangentFrame.M34 = 0.0f;
            tangentFrame.M41 = 0.0f; tangentFrame.M42 = 0.0f; tangentFrame.M43 = 0.0f; tangentFrame.M44 = 1.0f;
        }
        /// <summary>
        /// Calculates distance between to points in meters. Uses the angle between the normals of the two points to calculate
        /// the great-circle distance between them – that is, the shortest distance over the earth’s surface.
        /// </summary>
        public static double Distance(Ellipsoid ellipsoid, 
            double sourceLatitudeInRadians, double sourceLongitudeInRadians,          
            double destinationLatitudeInRadians, double destinationLongitudeInRadians) {

            // Both points become spherical normals from their angles, and the angle between them
            // is scaled by MeanRadius. The ellipsoid's flattening plays no part; only its mean
            // radius does.
            var sourceNv = Vector3D.Zero;
            var destinationNv = Vector3D.Zero;
            LatLonToNormal(sourceLatitudeInRadians, sourceLongitudeInRadians, out sourceNv);
            LatLonToNormal(destinationLatitudeInRadians, destinationLongitudeInRadians, out destinationNv);

            return Distance(ellipsoid, sourceNv, destinationNv);
        }       



        /// <summary>
        /// Calculates distance between to points in meters using a normals.
        /// </summary>
        public static double Distance(Ellipsoid ellipsoid, Vector3D sourceNVector, Vector3D destinationNVector) {
            // Atan2(|a × b|, a · b) gives the angle in 0..π and stays accurate near 0 and near π,
            // where an Acos of the dot product loses precision. Both terms scale by the product of
            // the lengths, so the vectors need not be unit. For example, (1,0,0) and (0,1,0) give
            // cross length 1, dot 0, angle π/2, and distance π/2 · MeanRadius; equal vectors give
            // 0.
            var cross = Vector3D.Cross(sourceNVector, destinationNVector);
            var det = cross.Length();
            var dot = Vector3D.Dot(sourceNVector, destinationNVector);
            var angleInRadians = Math.Atan2(det, dot);
            var distanceInMeters = angleInRadians * ellipsoid.MeanRadius;
            return distanceInMeters;            
        }

        /// <summary>
        /// World positions are first reduced to ellipsoid normals, so heights are dropped and only
        /// the normals reach Distance. Two points stacked above one surface point are 0 apart.
        /// </summary>
        public static double DistanceW(Ellipsoid ellipsoid, Vector3D sourceWorld, Vector3D destinationWorld) {
            Vector3D sourceNv;
            Vector3D destinationNv;
            double altitude;
            WorldToNormal(ellipsoid, ref sourceWorld, out sourceNv, out altitude);
            WorldToNormal(ellipsoid, ref destinationWorld, out destinationNv, out altitude);

            return Distance(ellipsoid, sourceNv, destinationNv);
        }

        /// <summary>
        /// Calculates initial bering angle in degrees between two points.
        /// </summary>
        public static double Bearing(
            double sourceLatitudeInRadians, 
            double sourceLongitudeInRadians, 
            double destinationLatitudeInRadians, 
            double destinationLongitudeInRadians) {            
            
            // Initial great-circle bearing on a sphere: x is the east component and y the north
            // component of the direction of travel at the source. Atan2(x, y) measures clockwise
            // from north, so the result is in -180..180 degrees, not 0..360. Due east along the
            // equator gives x > 0, y = 0 and 90; due west gives -90. Destination takes its bearing
            // in radians, so convert before passing this result on.
            var x = Math.Sin(destinationLongitudeInRadians - sourceLongitudeInRadians) * Math.Cos(destinationLatitudeInRadians);
            var y = Math.Cos(sourceLatitudeInRadians) * Math.Sin(destinationLatitudeInRadians) - Math.Sin(sourceLatitudeInRadians) * Math.Cos(destinationLatitudeInRadians) * Math.Cos(destinationLongitudeInRadians - sourceLongitudeInRadians);
            var theta = Math.Atan2(x, y);
            var bering = MathHelperD.ToDegrees(theta);
            return bering;
        }        

        /// <summary>
        /// Rhumb-line (constant bearing) destination on a sphere whose radius is fixed here,
        /// independent of any Ellipsoid. The north part of the move is angularDistance·cos(bearing)
        /// radians of latitude. The east part is angularDistance·sin(bearing), divided by q to turn
        /// it into longitude.
        /// </summary>
        public static void Destination(double fromLatitudeInRadians, double fromLongitudeInRadians, double distanceInMeters, double bearingInRadians, out double toLatitudeInRadians, out double toLongitudeInRadians) {            
            var radius = 6371008.7714; // mean earth radius in meters
            var angularDistance = (double)distanceInMeters / radius;
            var deltaLat = angularDistance * Math.Cos(bearingInRadians); //Adjacent side in radians            
            toLatitudeInRadians = fromLatitudeInRadians + deltaLat;

            // A move past a pole is folded back. From 80° north, a 20° northward step gives 100°,
            // which becomes 180° - 100° = 80°. The southern case mirrors this using -π.
            if (Math.Abs(toLatitudeInRadians) > MathHelperD.PiOver2) {
                toLatitudeInRadians = toLatitudeInRadians > 0.0 ? MathHelperD.Pi - toLatitudeInRadians : -MathHelperD.Pi - toLatitudeInRadians;
            }

            // These are φ/2 + π/4 for the end and start latitudes. The log of the ratio of their
            // tangents is the difference in Mercator-stretched latitude.
            var twoOverPlusFromLatInRad = toLatitudeInRadians * 0.5 + MathHelperD.PiOver4;
            var twoOverMinusFromLatInRad = fromLatitudeInRadians * 0.5 + MathHelperD.PiOver4;

            var deltaPhi = Math.Log(Math.Tan(twoOverPlusFromLatInRad) / Math.Tan(twoOverMinusFromLatInRad));
            // q is the latitude change divided by the stretched latitude change. On an east-west
            // course both are near zero and their ratio is 0/0, so below 1e-11 the limit cos(start
            // latitude) is used. Due east from the equator gives q = 1, and the longitude change
            // equals the angular distance.
            var q = Math.Abs(deltaPhi) > 1e-11 ? deltaLat / deltaPhi : Math.Cos(fromLatitudeInRadians);            
            
            var deltaLon = angularDistance * Math.Sin(bearingInRadians) / q;            
            // Wraps into -π..π. C#'s % keeps the sign of the dividend, so 3π is added first to
            // keep the operand positive for sums down to -3π. For example, π + 0.1 becomes (4π +
            // 0.1) % 2π - π = -π + 0.1.
            toLongitudeInRadians = (fromLongitudeInRadians + deltaLon + 3.0 * MathHelperD.Pi) % (MathHelperD.TwoPi) - MathHelperD.Pi;
        }

        /// <summary>
        /// Converts the world position to geodetic latitude/longitude, makes the rhumb-line move on
        /// the sphere, then goes back to the world at the starting altitude. The end point keeps
        /// its height above the ellipsoid.
        /// </summary>
        public static void Destination(Ellipsoid ellipsoid, Vector3D start, double distanceInMeters, double bearingInRadians, out Vector3D end) {
            double latitude;
            double longitude;
            double altitude;
            WorldToLatLon(ellipsoid, ref start, out latitude, out longitude, out altitude);
            double end_latitude;
            double end_longitude;
            Destination(latitude, longitude, distanceInMeters, bearingInRadians, out end_latitude, out end_longitude);
            Vector3D endNormal;
            LatLonToWorld(ellipsoid, end_latitude, end_longitude, altitude, out end, out endNormal);
        }

        /// <summary>
        /// Generates a path of points on the small circle around a center. These are paths that have a constant distance latitude along the great circle path or constant longitude.
        /// </summary>
        public static void SmallCircle(Ellipsoid ellipsoid, Vector3D centerNormal, double radiusInMeters, Vector3D[] pathPoints) {
            // The points are unit normals, not world positions: each is centre·cos α +
            // (frontish·cos t + right·sin t)·sin α, where α is the radius divided by MeanRadius.
            // right is east of the centre and frontish north of it, so t = 0 starts due north and
            // t = π/2 is due east. centerNormal must be unit and not parallel to the Z axis, or
            // right has no direction.
            var up = new Vector3D(0.0, 0.0, 1.0);
            var right = Vector3D.Normalize(Vector3D.Cross(up, centerNormal));
            var frontish = Vector3D.Cross(centerNormal, right);
            var angularRadius = radiusInMeters / ellipsoid.MeanRadius;
            var sinAngularRadius = Math.Sin(angularRadius);

            var component = Vector3D.Multiply(centerNormal, (double)Math.Cos(angularRadius));
            // note, Clock wise rotation seems to sort faces properly, counterclockwise would put text on the inside of the sphere.
            for (int i = 0; i < pathPoints.Length; i++) {
                // The step is 2π divided by Length - 1, so the last point repeats the first and
                // the loop closes: with 5 points t is 0, π/2, π, 3π/2 and 2π. With a single point
                // the step is infinite and t is NaN.
                var point = i * (MathHelperD.TwoPi / (pathPoints.Length - 1));

                var rightish = Vector3D.Multiply(right, (double)Math.Sin(point));
                var frontishComponent = Vector3D.Multiply(frontish, (double)Math.Cos(point));
                var tangent = Vector3D.Add(frontishComponent, rightish);

                var normalMag = Vector3D.Multiply(tangent, sinAngularRadius);
                Vector3D.Add(ref component, ref normalMag, out pathPoints[i]);
            }
        }

        /// <summary>
        /// Defines a great circle path with intermediate points at equal distances along the path, in degrees.
        /// </summary>
        public static void GreatCirclePath(
            double sourceLatitudeInRadians, 
            double sourceLongitudeInRadians,
            double destinationLatitudeInRadians,
            double destinationLongitudeInRadians,
            ref double[] latitudes, ref double[] longitudes) {
            
            // Results are in degrees. Each interior point is the normalised weighted sum of the
            // two end normals, which lies on the great circle through them, and the final slot is
            // then set directly from the destination angles. Both arrays are indexed by
            // latitudes.Length, so longitudes must be at least as long, and an empty latitudes
            // array fails at the last index. A source and destination that are antipodal can give
            // a zero weighted sum.
            var sourceNv = Vector3D.Zero;
            var destinationNv = Vector3D.Zero;
            var count = (double)latitudes.Length-1;
            LatLonToNormal(sourceLatitudeInRadians, sourceLongitudeInRadians, out sourceNv);
            LatLonToNormal(destinationLatitudeInRadians, destinationLongitudeInRadians, out destinationNv);            

            for (int i = 0; i < count; i++) {
                // fraction runs 0, 1/count, …, (count-1)/count in single precision. With 5 entries
                // it is 0, 0.25, 0.5 and 0.75, and the destination is written after the loop.
                var fraction = (float)i / (float)count;

                var normal = sourceNv * (double)(1f - fraction) + destinationNv * (double)fraction;
                normal.Normalize();

                double lat;
                double lon;
                NormalToLatLon(ref normal, out lat, out lon);
                latitudes[i] = MathHelperD.ToDegrees(lat);
                longitudes[i] = MathHelperD.ToDegrees(lon);
            }

            // assume the source and destination lat and lon are in world alignment
            latitudes[latitudes.Length - 1] = MathHelperD.ToDegrees(destinationLatitudeInRadians);
            longitudes[latitudes.Length - 1] = MathHelperD.ToDegrees(destinationLongitudeInRadians);

        }


        /// <summary>
        /// Calculates point on reference trajectoryare closest to the segment pE0,pE1. MEaning the closest reference great circle path to a segment on the globe.
        /// </summary>
        public static void GetCrossTrackPoint(Ellipsoid ellipsoid, ref Vector3D normalStart, ref Vector3D normalEnd, ref Vector3D normal, ref Vector3D point) {

            // Projects normal onto the plane of the great circle through normalStart and
            // normalEnd. c is that circle's pole, r = c × normal and t = r × c, which equals
            // normal·|c|² - c·(c · normal): the in-plane part scaled by |c|². Dividing by its
            // length d gives a unit point on the circle. The circle is not clipped to the segment
            // between the two ends. If normal is parallel to c, or the ends coincide or are
            // antipodal, d is zero.
            var c = Vector3D.Cross(normalStart, normalEnd);

            var a = c.X;
            var b = c.Y;
            var it = c.Z;

            var rx = b * normal.Z - it * normal.Y;
            var ry = it * normal.X - a * normal.Z;
            var rz = a * normal.Y - b * normal.X;
            var tx = ry * it - rz * b;
            var ty = rz * a - rx * it;
            var tz = rx * b - ry * a;
            var d = Math.Sqrt(tx * tx + ty * ty + tz * tz);
            var c1 = tx / d;
            var c2 = ty / d;
            var c3 = tz / d;
            // choose parallel normal on the same hemisphere as normal
            var p1 = new Vector3D(c1, c2, c3);
            var p2 = new Vector3D(-c1, -c2, -c3);

            // The projection and its opposite both lie on the circle, and the one nearer to normal
            // by Distance is returned. The ellipsoid only scales both distances, so it does not
            // change the choice.
            var distance1 = Distance(ellipsoid, p1, normal);
            var distance2 = Distance(ellipsoid, p2, normal);

            if (distance1 > distance2) {
                point = p2;
            } else {
                point = p1;
            }
        }

        /// <summary>
        /// Signed distance from normal to the great circle through the two ends, found by dotting
        /// the circle's unit pole with normal. On the circle the dot is 0, Acos gives π/2 and the
        /// result is 0. At the pole itself Acos(1) = 0 and the result is -π/2·MeanRadius. Points on
        /// the pole's side are negative and the others positive, and swapping start and end flips
        /// the sign. normal must be unit, or a dot outside -1..1 makes Acos return NaN.
        /// </summary>
        public static double CrossTrackDistance(Ellipsoid ellipsoid, ref Vector3D normalStart, ref Vector3D normalEnd, ref Vector3D normal) {
            var greatCircleNormal = Vector3D.Zero;
            Vector3D.Cross(ref normalStart, ref normalEnd, out greatCircleNormal);
            Vector3D.Normalize(ref greatCircleNormal, out greatCircleNormal);

            var dot = Vector3D.Dot(greatCircleNormal, normal);
            var acos = Math.Acos(dot);
            var distanceInMeters = (acos - MathHelperD.PiOver2) * ellipsoid.MeanRadius;
            return distanceInMeters;
        }

        /// <summary>
        /// calculates geocentric latitude from geodetic latitude on given ellipsoid.
        /// http://en.wikipedia.org/wiki/Geodetic_datum
        /// </summary>        
        public static void GeodeticToGeocentric(Ellipsoid ellipsoid, double geodeticLatitude, out double geocentricLatitude) {
            // Uses tan(geocentric) = (b/a)²·tan(geodetic). Zero stays zero, and the result keeps
            // the input's sign. With b/a = 0.5, a geodetic 45° gives atan(0.25), about 14.04°.
            // Near ±π/2 Tan grows without bound and Atan returns close to ±π/2.
            var squahRatio = ellipsoid.SemiMinorAxis / ellipsoid.SemiMajorAxis;
            geocentricLatitude = Math.Atan(squahRatio * squahRatio * Math.Tan(geodeticLatitude));
            
        }

        /// <summary>
        /// Calculates normal for ellipsoid using geodeticLatitude latitude, not geocentric latitude.
        /// </summary>        
        public static void GeodeticNormal(double geodeticLatitudeInRadians, double longitudeInRadians, out Vector3D normal) {

            // Same formula as LatLonToNormal. Feeding in a geodetic latitude makes the spherical
            // direction equal the ellipsoid's outward normal there.
            var sin_lat = Math.Sin(geodeticLatitudeInRadians);
            var sin_lon = Math.Sin(longitudeInRadians);
            var cos_lat = Math.Cos(geodeticLatitudeInRadians);
            var cos_lon = Math.Cos(longitudeInRadians);
            normal.X = cos_lat * cos_lon;
            normal.Y = cos_lat * sin_lon;
            normal.Z = sin_lat;            
        }

        /// <summary>
        /// Calculates square normal from face and uv.
        /// </summary>
        public static void CubefaceToNormal(int face, double u, double v, out Vector3D normal) {
            // -1..1
            u = u * 2 - 1;
            // u and v arrive in 0..1, so 0.5, 0.5 lands on the face centre.
            v = v * 2 - 1;
            var uSquared = u * u;
            var vSquared = v * v;
            // The point (r, u, v) is pushed outward by r, which is 1 + M at the centre and 1 on
            // every edge, then scaled to unit length by rinv to give (c, a, b). With M = 0 this
            // would be the plain central projection of a cube onto the sphere. For example, u = v
            // = 0 gives c = 1 and a = b = 0.
            var r = 1.0 + M * (1.0 - uSquared) * (1.0 - vSquared);
            var rinv = 1 / Math.Sqrt(uSquared + vSquared + r * r);            
            var c = r * rinv;
            var a = u * rinv;
            var b = v * rinv;
            var x = 0.0;
            var y = 0.0;
            var z = 0.0;
            // c goes on the face's own axis and a, b on its two in-face axes. Faces 0, 1, 2 and 3
            // are +X, +Y, -X and -Y, with u turning eastward and v toward +Z. Faces 4 and 5 are +Z
            // and -Z, with u along +Y and v along -X and +X respectively. Face 0 at u = v = 0.5 is
            // (1,0,0). A face number outside 0..5 leaves the normal zero.
            switch (face) {
                case 0:
                    x = c;
                    y = a;
                    z = b;
                    break;
                case 1:
                    x = -a;
                    y = c;
                    z = b;
                    break;
                case 2:
                    x = -c;
                    y = -a;
                    z = b;
                    break;
                case 3:
                    x = a;
                    y = -c;
                    z = b;
                    break;
                case 4:
                    x = -b;
                    y = a;
                    z = c;
                    break;
                case 5:
                    x = b;
                    y = a;
                    z = -c;
                    break;
            }            
            normal.X = x;
            normal.Y = y;
            normal.Z = z;
        }

        /// <summary>
        /// Calculates square normals from face and pairs of u and v.
        /// </summary>
        public static void CubefaceToNormal(int face, double[] uv, Vector3D[] normals) {
            // Same mapping as the single overload, applied to each entry with one face for the
            // whole batch. uv is interleaved, u at 2i and v at 2i + 1, so it needs at least twice
            // as many entries as there are normals.
            var length = normals.Length;
            for (int i = 0; i < length; i++) { 
                // -1..1
                var u = uv[i * 2] * 2 - 1;
                var v = uv[i * 2+1] * 2 - 1;
                var uSquared = u * u;
                var vSquared = v * v;
                var r = 1.0 + M * (1.0 - uSquared) * (1.0 - vSquared);
                var rinv = 1 / Math.Sqrt(uSquared + vSquared + r * r);
                var c = r * rinv;
                var a = u * rinv;
                var b = v * rinv;
                var x = 0.0;
                var y = 0.0;
                var z = 0.0;
                switch (face) {
                    case 0:
                        x = c;
                        y = a;
                        z = b;
                        break;
                    case 1:
                        x = -a;
                        y = c;
                        z = b;
                        break;
                    case 2:
                        x = -c;
                        y = -a;
                        z = b;
                        break;
                    case 3:
                        x = a;
                        y = -c;
                        z = b;
                        break;
                    case 4:
                        x = -b;
                        y = a;
                        z = c;
                        break;
                    case 5:
                        x = b;
                        y = a;
                        z = -c;
                        break;                
                }
                normals[i].X = x;
                normals[i].Y = y;
                normals[i].Z = z;
            }
        }
        /// <summary>
        /// Calculates face, u and v from normal, also known as cubeface normal.
        /// </summary>
        public static void NormalToCubeface(ref Vector3D normal, out int face, out double u, out double v) {
            // Inverse of CubefaceToNormal. The face is the axis with the largest absolute
            // component. Ties go to X before Y before Z, and a zero component counts as positive.
            // For example, (0.6, 0.8, 0) picks face 1.
            var x = normal.X;
            var y = normal.Y;
            var z = normal.Z;

            var ax = Math.Abs(x);
            var ay = Math.Abs(y);
            var az = Math.Abs(z);

            if ((ax >= ay) && (ax >= az)) {
                face = (x >= 0.0) ? 0 : 2;
            }
            else if ((ay >= ax) && (ay >= az)) {
                face = (y >= 0.0) ? 1 : 3;
            }
            else {
                face = (z >= 0.0) ? 4 : 5;
            }

            var a = 0.0;
            var b = 0.0;
            var c = 0.0;

            // Reorders the normal so that a is the component along the face axis and b, c are the
            // components CubefaceToNormal tied to u and v. Each case is the transpose of that
            // method's case for the same face, and a, b, c here do not mean what they mean there.
            switch (face) {
                case 0:
                    a = x;
                    b = y;
                    c = z;
                    break;
                case 1:
                    a = y;
                    b = -x;
                    c = z;
                    break;
                case 2:
                    a = -x;
                    b = -y;
                    c = z;                    
                    break;
                case 3:
                    a = -y;
                    b = x;
                    c = z;                    
                    break;
                case 4:                    
                    a = z;
                    b = y;
                    c = -x;
                    break;
                case 5:                    
                    a = -z;
                    b = y;
                    c = x;
                    break;                
            }

            // Finds s = r/a so that (b·s, c·s) are the -1..1 face coordinates. The forward mapping
            // makes (r, u, v) proportional to (a, b, c), so r = a·s. Putting u = b·s and v = c·s
            // into r = 1 + M(1 - u²)(1 - v²) gives M·bb·cc·s⁴ - M(bb + cc)·s² - a·s + 1 + M = 0,
            // whose coefficients are built here.
            var bb = b * b;
            var cc = c * c;
            var quartic = (M*bb)*cc;
            var quadratic = -M * (bb + cc);
            var linear = -a;
            var constant = 1.0 + M;

            // Newton's method, starting from s = 1/linear. The loop has no iteration cap and stops
            // only when |q| ≤ 1e-8. At the face centre (1,0,0) the polynomial is -s + 1 + M. The
            // first step moves s from -1 to 1 + M, the next finds q = 0, and u = v = 0.5.
            var s = 1.0 / linear;
            var epsilon = 0.00000001;
            double q;
            do {
                q = s * (s * (quadratic + quartic * s * s) + linear) + constant;
                var qp = s * (4.0 * quartic * s * s + 2.0 * quadratic) + linear;

                s -= q / qp;
            } while (Math.Abs(q) > epsilon);

            // Maps b·s and c·s from -1..1 back to 0..1, matching the u·2 - 1 step in
            // CubefaceToNormal.
            u = (b * s) * 0.5 + 0.5;
            v = (c * s) * 0.5 + 0.5;
            
        }

        /// <summary>
        /// The cube normal is read as a spherical direction, so the latitude is that of the
        /// direction.
        /// </summary>
        public static void CubefaceToLatlon(int face, double u, double v, out double lat, out double lon) {
            var normal = Vector3D.Zero;
            CubefaceToNormal(face, u, v, out normal);
            NormalToLatLon(ref normal, out lat, out lon);
        }

        /// <summary>
        /// The angles become a spherical normal first. At a face edge or corner, the tie rules of
        /// NormalToCubeface choose the face.
        /// </summary>
        public static void LatlonToCubeface(double lat, double lon, out int face, out double u, out double v) {
            Vector3D normal = Vector3D.Zero;
            LatLonToNormal(lat, lon, out normal);
            NormalToCubeface(ref normal, out face, out u, out v);
        }

        
        
        /// <summary>
        /// The cube normal is treated as the ellipsoid normal, so the position sits altitude above
        /// the ellipsoid point with that normal.
        /// </summary>
        public static void CubefaceToWorld(Ellipsoid ellipsoid, int face, double u, double v, double altitude, out Vector3D position) {
            var normal = Vector3D.Zero;
            CubefaceToNormal(face, u, v, out normal);
            NormalToWorld(ellipsoid, ref normal, altitude, out position);
        }

        /// <summary>
        /// Same pattern as WorldToTangentFrame. The frame comes from the cube normal, its origin is
        /// the world position at the given altitude, and the yaw/pitch/roll is premultiplied so it
        /// acts in local axes.
        /// </summary>
        public static void CubefaceToTangentFrame(Ellipsoid ellipsoid, int face, double u, double v, double altitude, double yawInRadians, double pitchInRadians, double rollInRadians, out MatrixD tangentFrame) {
            var normal = Vector3D.Zero;
            CubefaceToNormal(face, u, v, out normal);
            var worldPosition = Vector3D.Zero;
            NormalToWorld(ellipsoid, ref normal, altitude, out worldPosition);
            NormalToTangentFrame(ref normal, out tangentFrame);
            tangentFrame.M41 += worldPosition.X;
            tangentFrame.M42 += worldPosition.Y;
            tangentFrame.M43 += worldPosition.Z;
            var rot = MatrixD.Identity;
            MatrixD.CreateFromYawPitchRoll(yawInRadians, pitchInRadians, rollInRadians, out rot);
            MatrixD.Multiply(ref rot, ref tangentFrame, out tangentFrame);                        
        }

        /// <summary>
        /// Creates a tangent frame but does not apply an yaw pitch or roll
        /// </summary>        
        public static void CubefaceToTangentFrame(Ellipsoid ellipsoid, int face, double u, double v, out MatrixD tangentFrame) {
            // The origin is the surface point itself (altitude 0) and no rotation is applied, so
            // the rows are exactly those of NormalToTangentFrame.
            var normal = Vector3D.Zero;
            CubefaceToNormal(face, u, v, out normal);
            var worldPosition = Vector3D.Zero;
            NormalToWorld(ellipsoid, ref normal, 0, out worldPosition);
            NormalToTangentFrame(ref normal, out tangentFrame);
            tangentFrame.M41 += worldPosition.X;
            tangentFrame.M42 += worldPosition.Y;
            tangentFrame.M43 += worldPosition.Z;                                    
        }

        /// <summary>
        /// Tests whether arc na0→na1 and arc nb0→nb1 cross. ta and tb are the poles of the two
        /// great circles. ta × tb lies on both circles, so ni and -ni are the only candidate
        /// crossings.
        /// </summary>
        public static bool Intersection(ref Vector3D na0, ref Vector3D na1, ref Vector3D nb0, ref Vector3D nb1, out Vector3D ni) {
            Vector3D.Cross(ref na0, ref na1, out Vector3D ta);
            Vector3D.Cross(ref nb0, ref nb1, out Vector3D tb);
            Vector3D.Cross(ref ta, ref tb, out ni);
            ni.Normalize();
            if (double.IsNaN(ni.X)) {
                // the great circles coincide
                return false;
            }
            // Resolves ambiguity in sign depending on which segment is longer
            var v = 0;
            // Each term is +1 when the candidate lies on the inner side of one arc end. (ta × na0)
            // is the direction of travel at na0, and (na1 × ta) points back from na1. For arc
            // (1,0,0)→(0,1,0), ta = (0,0,1), the two directions are (0,1,0) and (1,0,0), and ni =
            // (1,1,0)/√2 scores +1 on both. A total of 4 means ni lies inside both arcs; -4 means
            // -ni does, so it is returned negated. Any other total, including a crossing exactly
            // at an endpoint where Sign gives 0, counts as no intersection.
            v += Math.Sign(Vector3D.Dot(Vector3D.Cross(ta, na0), ni));
            v += Math.Sign(Vector3D.Dot(Vector3D.Cross(na1, ta), ni));
            v += Math.Sign(Vector3D.Dot(Vector3D.Cross(tb, nb0), ni));
            v += Math.Sign(Vector3D.Dot(Vector3D.Cross(nb1, tb), ni));


            if (v == -4) {
                Vector3D.Negate(ref ni, out ni);
                return true;
            }
            if (v == 4) {
                return true;
            }
            return false;
        }


        /// <summary>
        /// The angles become spherical normals, and the crossing goes back to latitude/longitude.
        /// When the arcs do not cross, both outputs are NaN.
        /// </summary>
        public static bool Intersection(double a0Lat, double a0Lon, double a1Lat, double a1Lon, double b0Lat, double b0Lon, double b1Lat, double b1Lon, out double lat, out double lon) {
            var na0 = Vector3D.Zero;
            var na1 = Vector3D.Zero;
            var nb0 = Vector3D.Zero;
            var nb1 = Vector3D.Zero;

            LatLonToNormal(a0Lat, a0Lon, out na0);
            LatLonToNormal(a1Lat, a1Lon, out na1);
            LatLonToNormal(b0Lat, b0Lon, out nb0);
            LatLonToNormal(b1Lat, b1Lon, out nb1);

            var i = Vector3D.Zero;            
            if (Intersection(ref na0, ref na1, ref nb0, ref nb1, out i)) {
                NormalToLatLon(ref i, out lat, out lon);
                return true;
            }
            lat = double.NaN;
            lon = double.NaN;
            return false;
        }
        /// <summary>
        /// Gets the mean of a polygon.
        /// </summary>
        public static void Mean(Vector3D[] polygon, out Vector3D mean) {
            // Sums the vertex vectors and scales the sum to unit length, giving a direction in the
            // middle of the polygon that does not depend on vertex order.
            mean = Vector3D.Zero;
            var len = polygon.Length;
            for (var i = 0; i < len; i++) {
                Vector3D.Add(ref polygon[i], ref mean, out mean);
            }
            mean.Normalize();            
        }

        
        /// <summary>
        /// Checks if the point is contained within the polygon by counting edge crossings of a ray toward the polygon's antipode.
        /// </summary>
        public static bool Contains(Vector3D[] polygon, ref Vector3D p) {
            // Casts an arc from p to the antipode of the polygon's mean direction and counts the
            // polygon edges it crosses; an odd count means inside. This relies on -mean lying
            // outside the polygon.
            var c = Vector3D.Zero;
            
            Mean(polygon, out c);
            var ray = -c;               
            var count = 0;
            var len = polygon.Length;
            // j trails i by one and starts at the last vertex, so the pairs are (last, 0), (0, 1),
            // … and the closing edge is tested. A crossing exactly through a vertex makes one sign
            // term 0 in Intersection and is not counted.
            for (int j = len - 1, i = 0; i < len; j = i++) {
                var ni = Vector3D.Zero;                                
                if (Intersection(ref polygon[j], ref polygon[i], ref p, ref ray, out ni)) {
                    count++;
                }
            }
            return (count % 2 == 1);           
        }


        /// <summary>
        /// Tests if two polygons intersect.
        /// </summary>
        public static bool Intersects(Vector3D[] p0, Vector3D[] p1) {
            // a vertex of one shape is inside the other
            var len = p0.Length;
            var len1 = p1.Length;
            // The vertex tests in both directions come first. They catch one polygon lying wholly
            // inside the other, where no edges cross. The edge loop then compares every edge pair,
            // making len × len1 Intersection calls when nothing is found earlier.
            for (var i = 0; i < len; i++) {
                if (Contains(p1, ref p0[i])) return true;
            }
            for (var i = 0; i < len1; i++) {
                if (Contains(p0, ref p1[i])) return true;                
            }

            for (int j0 = p0.Length - 1, i0 = 0; i0 < p0.Length; j0 = i0++) {
                for (int j1 = p1.Length - 1, i1 = 0; i1 < p1.Length; j1 = i1++) {
                    var ni = Vector3D.Zero;
                    if (Intersection(ref p0[j0], ref p0[i0], ref p1[j1], ref p1[i1], out ni)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Calculates the angle of the triangle formed by the start, end, and point where point denotes the vertex.
        /// </summary>
        public static double Angle(Ellipsoid ellipsoid, Vector3D start, Vector3D end, Vector3D point) {

            // Measures the angle at point between the directions to start and end, in radians
            // 0..π. Each far point is projected into the tangent plane at point as start -
            // point·(point · start), and a point 100 m along that direction is built. The
            // ellipsoid only sets this step length, through MeanRadius. The angle is then taken
            // between the two short chords from point.
            var startDot = Vector3D.Dot(point, start);
            var endDot = Vector3D.Dot(point, end);

            var dist = 100.0 / ellipsoid.MeanRadius;

            var bUnitZStart = Vector3D.UnitZ;
            // When start is close to point's antipode (dot ≤ -0.9995), the tangent direction is
            // poorly defined, so UnitZ is kept as the direction.
            if (startDot > -0.9995) {
                bUnitZStart = start - point * startDot;
                bUnitZStart.Normalize();
            }


            var bUnitZPath = Vector3D.UnitZ;
            if (endDot > -0.9995) {
                bUnitZPath = end - point * endDot;
                bUnitZPath.Normalize();
            }


            // Rotates point by dist radians toward the tangent direction within their common
            // plane, a step of about 100 m toward start.
            var xStart = point * Math.Cos(dist) + bUnitZStart * Math.Sin(dist);
            xStart.Normalize();


            var xPath = point * Math.Cos(dist) + bUnitZPath * Math.Sin(dist);
            xPath.Normalize();

            var aStart = xStart - point;
            var aPath = xPath - point;

            aStart.Normalize();
            aPath.Normalize();

            // Both chords are unit length, so Acos of their dot is the angle between them. For a
            // 100 m step the chords are nearly tangent, so this approximates the angle between the
            // two great circles.
            var t = Vector3D.Dot(aStart, aPath);
            var minAngle = Math.Acos(t);

            return minAngle;
        }
        


        /// <summary>
        /// Takes a 2D vector of cubeface u and v and flattens the coordinates out from one face into the coordinate space of another face.
        /// </summary>
        public static void FlattenCubeFace(int faceFrom, double uFrom, double vFrom, int faceTo, out double uTo, out double vTo) {            
            // Default to the coordinates just being the same (theres nothing special about the up or front face.
            uTo = uFrom;
            // Each side face sees its neighbours one unit away. From face 0, face 1 is at u + 1,
            // face 3 at u - 1, face 2 at u + 2, face 4 at v + 1 and face 5 at v - 1. Polar faces
            // are turned in quarter steps so that shared edges line up. For example, (0.25, 0.5)
            // on face 1 becomes (1.25, 0.5) for face 0. A face number outside 0..5, on either
            // side, leaves the coordinates unchanged.
            vTo = vFrom;
            switch (faceTo) {                
                default:
                    break;
                case 0:
                    switch (faceFrom) {
                        default:
                            break;
                        case 1:
                            uTo++;
                            break;
                        case 2:
                            uTo += 2;
                            break;
                        case 3:
                            uTo--;
                            break;
                        case 4:
                            vTo++;
                            break;
                        case 5:
                            vTo--;
                            break;
                    }
                    break;
                // Face 4 is rotated a quarter turn into (v, 2 - u). Its point (0.5, 0), on the
                // edge it shares with face 0, becomes (0, 1.5): face 1's left side, above the
                // face, next to where face 0 sits at u < 0. Face 5 uses the opposite quarter turn,
                // (1 - v, u - 1).
                case 1:                                        
                    switch (faceFrom) {
                        default:
                            break;
                        case 1:                                                        
                            break;
                        case 0:
                            uTo--;
                            break;
                        case 2:
                            uTo++;
                            break;
                        case 3:
                            uTo+=2;
                            break;
                        case 4:
                            uTo = vFrom;
                            vTo = -uFrom + 1;
                            vTo++;
                            break;
                        case 5:
                            uTo = -vFrom + 1;
                            vTo = uFrom;
                            vTo--;
                            break;
                    }
                    break;
                // Seen from face 2 the polar faces are turned half a turn: face 4 maps to (1 - u,
                // 2 - v) above it and face 5 to (1 - u, -v) below it.
                case 2:
                    switch (faceFrom) {
                        default:
                            break;
                        case 2:
                            break;
                        case 0:
                            uTo += 2;
                            break;
                        case 1:
                            uTo--;
                            break;
                        case 3:
                            uTo++;
                            break;
                        case 4:
                            uTo = -uTo + 1;
                            vTo = -vTo + 1;
                            vTo++;
                            break;
                        case 5:
                            uTo = -uTo + 1;
                            vTo = -vTo + 1;
                            vTo--;
                            break;
                    }
                    break;
                // From face 3 the polar faces turn the other way than they do for face 1: face 4
                // maps to (1 - v, u + 1) and face 5 to (v, -u).
                case 3:
                    switch (faceFrom) {
                        default:
                            break;
                        case 3:
                            break;
                        case 0:
                            uTo += 1;
                            break;
                        case 1:
                            uTo += 2;
                            break;
                        case 2:
                            uTo -= 1;
                            break;
                        case 4:
                            uTo = -vFrom + 1;
                            vTo = uFrom;
                            vTo++;
                            break;
                        case 5:
                            uTo = vFrom;
                            vTo = -uFrom + 1;
                            vTo--;
                            break;
                    }
                    break;
                // With face 4 as the base plane, face 0 sits below at v - 1 and face 2 sits above,
                // turned half way to (1 - u, 2 - v). Face 1 lies to the right as (2 - v, u) and
                // face 3 to the left as (v - 1, 1 - u). Face 5 lies two units below.
                case 4:
                    switch (faceFrom) {
                        default:
                            break;
                        case 4:
                            break;
                        case 0:
                            vTo--;
                            break;
                        case 1:
                            uTo = -vFrom + 1;
                            vTo = uFrom;
                            uTo++;
                            break;
                        case 2:
                            uTo = -uTo + 1;
                            vTo = -vTo + 1;
                            vTo++;
                            break;
                        case 3:
                            uTo = vFrom;
                            vTo = -uFrom + 1;
                            uTo--;
                            break;
                        case 5:
                            vTo -= 2;
                            break;
                    }
                    break;
                // Face 5 as the base plane mirrors face 4. Face 0 sits above at v + 1 and face 4
                // two units above. Face 2 lies below with a half turn to (1 - u, -v). Face 1 lies
                // to the right as (v + 1, 1 - u) and face 3 to the left as (-v, u).
                case 5:
                    switch (faceFrom) {
                        default:
                            break;
                        case 0:
                            vTo++;
                            break;
                        case 1:
                            uTo = vFrom;
                            vTo = -uFrom + 1;
                            uTo++;
                            break;
                        case 2:
                            uTo = -uTo + 1;
                            vTo = -vTo + 1;
                            vTo--;
                            break;
                        case 3:
                            uTo = -vFrom + 1;
                            vTo = uFrom;
                            uTo--;
                            break;
                        case 4:
                            vTo += 2;
                            break;
                    }
                    break;
            }
        }

        
        /// <summary>
        /// Inverse of FlattenCubeFace: given u, v in startingFace's unfolded plane, finds the face
        /// they fall on and the local coordinates there. Inside 0..1 (1 excluded) nothing changes,
        /// and values at or beyond 3 or -2 throw. Each case checks u before v, so a point off the
        /// face in both directions is moved by its u only and may still lie outside 0..1. For
        /// example, (1.25, 0.5) from face 0 returns face 1 at (0.25, 0.5), undoing the
        /// FlattenCubeFace example.
        /// </summary>
        public static void UnFlattenCubeFace(int startingFace,  double uFrom, double vFrom, out int faceTo, out double uTo, out double vTo) {
            faceTo = startingFace;
            uTo = uFrom;
            vTo = vFrom;
            if (uTo >= 0.0 && uTo < 1.0 && vTo >= 0.0 && vTo < 1.0) return;
            if (uTo >= 3.0 || uTo <= -2.0 || vTo >= 3.0 || vTo <= -2.0) {
                throw new Exception(string.Format("Unexpected value for UnflattenCubeface {0} {1} cannot be >=3 or <= -2", uTo, vTo));
            }
            switch (startingFace) {
                default:
                        break;
                case 0:
                    // u ≥ 2 is tested before u ≥ 1, since the wider test would otherwise catch
                    // both ranges. The same ordering holds in every case below.
                    if (uTo >= 2) {
                        faceTo = 2;
                        uTo -= 2;
                        break;
                    }
                    if (uTo >= 1) {
                        faceTo = 1;
                        uTo -= 1;
                        break;
                    }
                    if (uTo < 0) {
                        faceTo = 3;
                        uTo++;
                        break;
                    }
                    if (vTo >= 1) {
                        faceTo = 4;
                        vTo -= 1;
                        break;
                    }
                    if (vTo < 0) {
                        faceTo = 5;
                        vTo++;
                        break;                    
                    }
                    break;
                case 1:
                    if (uTo >= 2) {
                        faceTo = 3;
                        uTo -= 2;
                        break;
                    }
                    if (uTo >= 1) {
                        faceTo = 2;
                        uTo -= 1;
                        break;
                    }
                    if (uTo < 0) {
                        faceTo = 0;
                        uTo++;
                        break;
                    }
                    // Undoes the (v, 2 - u) turn that FlattenCubeFace applies for face 4. Starting
                    // from (0, 1.5), v first becomes 0.5, then u = 0.5 and v = 0, which is face
                    // 4's point (0.5, 0) again.
                    if (vTo >= 1) {
                        faceTo = 4;
                        vTo -= 1;
                        var t = uTo;
                        uTo = -vTo + 1;
                        vTo = t;
                        break;
                    }
                    if (vTo < 0) {
                        faceTo = 5;
                        vTo++;
                        var t1 = uTo;
                        uTo = vTo;
                        vTo = -t1 + 1;
                        break;
                    }
                    break;
                case 2:
                    if (uTo >= 2) {
                        faceTo = 0;
                        uTo -= 2;
                        break;
                    }
                    if (uTo >= 1) {
                        faceTo = 3;
                        uTo -= 1;
                        break;
                    }
                    if (uTo < 0) {
                        faceTo = 1;
                        uTo++;
                        break;
                    }
                    // Half-turn case: after the one-unit offset is removed, both coordinates are
                    // reflected as 1 - u and 1 - v.
                    if (vTo >= 1) {
                        faceTo = 4;
                        vTo -= 1;
                        uTo = -uTo + 1;
                        vTo = -vTo + 1;
                        break;
                    }
                    if (vTo < 0) {
                        faceTo = 5;
                        vTo++;
                        uTo = -uTo + 1;
                        vTo = -vTo + 1;
                        break;
                    }
                    break;
                case 3:
                    if (uTo >= 2) {
                        faceTo = 1;
                        uTo -= 2;
                        break;
                    }
                    if (uTo >= 1) {
                        faceTo = 0;
                        uTo -= 1;
                        break;
                    }
                    if (uTo < 0) {
                        faceTo = 2;
                        uTo++;
                        break;
                    }
                    if (vTo >= 1) {
                        faceTo = 4;
                        vTo -= 1;
                        var t = uTo;
                        uTo = vTo;
                        vTo = -t + 1;
                        break;
                    }
                    if (vTo < 0) {
                        faceTo = 5;
                        vTo++;
                        var t1 = uTo;
                        uTo = -vTo + 1;
                        vTo = t1;
                        break;
                    }
                    break;
                case 4:
                    if (uTo >= 1) {
                        faceTo = 1;
                        uTo -= 1;
                        var t = uTo;
                        uTo = vTo;
                        vTo = -t + 1;
                        break;
                    }
                    if (uTo < 0) {
                        faceTo = 3;
                        uTo++;
                        var t1 = uTo;
                        uTo = -vTo + 1;
                        vTo = t1;
                        break;
                    }
                    // v < -1 must be tested before v < 0, because below face 4 lie face 0 at -1..0
                    // and face 5 at -2..-1.
                    if (vTo < -1) {
                        faceTo = 5;
                        vTo += 2;
                        break;
                    }
                    if (vTo < 0) {
                        faceTo = 0;
                        vTo += 1;
                        break;
                    }
                    if (vTo >= 1) {
                        faceTo = 2;
                        vTo -= 1;
                        uTo = -uTo + 1;
                        vTo = -vTo + 1;
                        break;
                    }
                    break;
                case 5:
                    if (uTo >= 1) {
                        faceTo = 1;
                        uTo -= 1;
                        var t = uTo;
                        uTo = -vTo + 1;
                        vTo = t;
                        break;
                    }
                    if (uTo < 0) {
                        faceTo = 3;
                        uTo++;
                        var t1 = uTo;
                        uTo = vTo;
                        vTo = -t1 + 1;
                        break;
                    }
                    // Mirror of face 4: v ≥ 2 (face 4) is tested before v ≥ 1 (face 0), and face 2
                    // below gets the half-turn reflection.
                    if (vTo >= 2) {
                        faceTo = 4;
                        vTo -= 2;
                        break;
                    }
                    if (vTo < 0) {
                        faceTo = 2;
                        vTo += 1;                        
                        uTo = -uTo + 1;
                        vTo = -vTo + 1;
                        break;
                    }
                    if (vTo >= 1) {
                        faceTo = 0;
                        vTo -= 1;                        
                        break;
                    }
                    break;
            }
        }       
    }
}
