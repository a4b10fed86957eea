/*
 * Generic path node holding a location, a control point and paint, light and node-type settings,
 * plus converters from geographic nodes into 3D UV nodes or 2D tangent-plane nodes. Each converter
 * copies the paint and node type, then converts the location and control point separately.
 */
using Alvatec.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
  [ProtoContract]
  public class PathNode<T>
  {
    [ProtoMember(1)]
    public T Location { get; set; }

    [ProtoMember(2)]
    public T ControlPoint { get; set; }

    [ProtoMember(3)]
    public LineType PaintLineType { get; set; }

    /// <summary>
    /// Protobuf tags identify fields on the wire, so tag 6 here and tag 5 below keep their numbers
    /// whatever order the properties are declared in.
    /// </summary>
    [ProtoMember(6)]
    public TaxiwayLightType LightsType { get; set; }

    [ProtoMember(5)]
    public NodeType NodeType { get; set; }

    public override string ToString()
    {
      return string.Format("{0} ({1} - Paint: {2} - Light: {3})", Location, NodeType, PaintLineType, LightsType);
    }

    /// <summary>
    /// Copies only PaintLineType and NodeType; LightsType, Location and ControlPoint are not
    /// copied, so converted nodes keep their default LightsType.
    /// </summary>
    public void CopyAttributes<U>(PathNode<U> original)
    {
      PaintLineType = original.PaintLineType;
      NodeType = original.NodeType;
    }

    public static PathNode<Vector3D> ToUV(PathNode<Coordinate> pathNode)
    {
      PathNode<Vector3D> uvNode = new PathNode<Vector3D>();
      uvNode.CopyAttributes(pathNode);
      // An all-zero coordinate is treated as unset and leaves the converted field at its default
      // value instead of converting the origin point.
      if (pathNode.Location.Altitude != 0.0 || pathNode.Location.Latitude != 0.0 || pathNode.Location.Longitude != 0.0)
      {
        uvNode.Location = pathNode.Location.ToUV();
      }
      if (pathNode.ControlPoint.Altitude != 0.0 || pathNode.ControlPoint.Latitude != 0.0 || pathNode.ControlPoint.Longitude != 0.0)
      {
        uvNode.ControlPoint = pathNode.ControlPoint.ToUV();
      }
      return uvNode;
    }

    /// <summary>
    /// Projects a geographic node onto a flat plane given by the inverse tangent-frame matrix; the
    /// caller's altitude replaces each point's own altitude.
    /// </summary>
    public static PathNode<Microsoft.Xna.Framework.Vector2> To2f(PathNode<Coordinate> pathNode, ref MatrixD invertTangentFrame, double altitude)
    {
      PathNode<Microsoft.Xna.Framework.Vector2> uvNode = new PathNode<Microsoft.Xna.Framework.Vector2>();
      uvNode.CopyAttributes(pathNode);
      if (pathNode.Location.Altitude != 0.0 || pathNode.Location.Latitude != 0.0 || pathNode.Location.Longitude != 0.0)
      {
        uvNode.Location = ToTangentFrame(pathNode.Location, ref invertTangentFrame, altitude);
      }
      if (pathNode.ControlPoint.Altitude != 0.0 || pathNode.ControlPoint.Latitude != 0.0 || pathNode.ControlPoint.Longitude != 0.0)
      {
        uvNode.ControlPoint = ToTangentFrame(pathNode.ControlPoint, ref invertTangentFrame, altitude);
      }
      return uvNode;
    }

    static Microsoft.Xna.Framework.Vector2 ToTangentFrame(Coordinate location, ref MatrixD invertTangentFrame, double altitude)
    {
      Vector3D ecef;
      Vector3D enu;
      // Only the ECEF output is used; the enu output is discarded.
      Geodesy.LatLonToWorld(Ellipsoid.Default, MathHelperD.ToRadians(location.Latitude), MathHelperD.ToRadians(location.Longitude), altitude, out ecef, out enu);
      Microsoft.Xna.Framework.Vector3 xz = Vector3D.Transform(ecef, invertTangentFrame).ToVector3();
      // Keeps the plane's X and Z and drops Y, the axis that falls away in the 2D result.
      return new Microsoft.Xna.Framework.Vector2(xz.X, xz.Z);
    }
  }
}
