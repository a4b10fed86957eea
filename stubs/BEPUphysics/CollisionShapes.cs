// Stand-in for BEPUphysics' collision shapes as the callers build them: box entries of a compound body and a static mesh's triangles.
using BEPUphysics.CollisionShapes.ConvexShapes;
using BEPUphysics.DataStructures;
using Microsoft.Xna.Framework;

namespace BEPUphysics.CollisionShapes
{
    public struct CompoundShapeEntry
    {
        /// <summary>
        /// Typed as BoxShape here, so only boxes can be entries; BEPUphysics accepts any
        /// EntityShape.
        /// </summary>
        public BoxShape Shape;
        public Vector3 LocalPosition;
        public float Weight;

        public CompoundShapeEntry(BoxShape shape, Vector3 localPosition, float weight)
        {
            Shape = shape;
            LocalPosition = localPosition;
            Weight = weight;
        }
    }

    public class StaticMeshShape
    {
        public MeshBoundingBoxTreeData TriangleMeshData { get; set; }
    }
}

namespace BEPUphysics.CollisionShapes.ConvexShapes
{
    public class BoxShape
    {
        public float Width { get; }
        public float Height { get; }
        public float Length { get; }

        public BoxShape(float width, float height, float length)
        {
            Width = width;
            Height = height;
            Length = length;
        }
    }
}

namespace BEPUphysics.DataStructures
{
    public class MeshBoundingBoxTreeData
    {
        public Vector3[] Vertices { get; set; }
        public int[] Indices { get; set; }

        public MeshBoundingBoxTreeData(Vector3[] vertices, int[] indices)
        {
            Vertices = vertices;
            Indices = indices;
        }
    }

    public class TriangleMesh
    {
        public MeshBoundingBoxTreeData Data { get; }

        public TriangleMesh(MeshBoundingBoxTreeData data)
        {
            Data = data;
        }
    }
}
