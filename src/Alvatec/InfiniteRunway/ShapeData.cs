/*
 * Named shape made of path nodes with a texture grain orientation and a surface type. The static
 * factories copy these attributes from a geographic shape, then convert each node in order through
 * PathNode's converters into 3D UV or 2D tangent-plane nodes.
 */
using System.Collections.Generic;
using Alvatec.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
  [ProtoContract]
  public class ShapeData<T>
  {
    [ProtoMember(1)]
    public string Name { get; set; }

    [ProtoMember(2)]
    public List<PathNode<T>> Points { get; set; }

    [ProtoMember(3)]
    public float TextureGrainOrientation { get; set; }

    [ProtoMember(4)]
    public SurfaceType SurfaceType { get; set; }

    public ShapeData()
    {
      // Starts with an empty list, so factories and callers can add points without a null check.
      Points = new List<PathNode<T>>();
    }

    /// <summary>
    /// Copies only name, grain orientation and surface type; points are never copied here and are
    /// added by the factories.
    /// </summary>
    public void CopyAttributes<U>(ShapeData<U> original)
    {
      Name = original.Name;
      TextureGrainOrientation = original.TextureGrainOrientation;
      SurfaceType = original.SurfaceType;
    }

    public static ShapeData<Vector3D> CreateUVFromCoordinates(ShapeData<Coordinate> coordinates)
    {
      var shapeData = new ShapeData<Vector3D>();
      shapeData.CopyAttributes(coordinates);
      foreach (var coordinate in coordinates.Points)
      {
        shapeData.Points.Add(PathNode<Vector3D>.ToUV(coordinate));
      }
      return shapeData;
    }

    /// <summary>
    /// Every node is projected with the same inverse tangent frame and altitude, so the whole shape
    /// lies in one plane.
    /// </summary>
    public static ShapeData<Microsoft.Xna.Framework.Vector2> Create2fFromCoordinates(ShapeData<Coordinate> coordinates, ref MatrixD invertTangentFrame, double altitude)
    {
      var shapeData = new ShapeData<Microsoft.Xna.Framework.Vector2>();
      shapeData.CopyAttributes(coordinates);
      foreach (var coordinate in coordinates.Points)
      {
        shapeData.Points.Add(PathNode<Microsoft.Xna.Framework.Vector2>.To2f(coordinate, ref invertTangentFrame, altitude));
      }
      return shapeData;
    }
  }
}
