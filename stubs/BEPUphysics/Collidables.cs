// Stand-in for BEPUphysics' collidables: StaticMesh ground, an entity's collision events and the pair they report.
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.CollisionShapes;
using BEPUphysics.DataStructures;
using BEPUphysics.MathExtensions;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Collidables
{
    public class Collidable
    {
    }

    public class StaticMesh : Collidable, ISpaceObject
    {
        private AffineTransform worldTransform = new AffineTransform(Matrix3X3.CreateScale(1f), Vector3.Zero);
        private Vector3[] worldVertices;
        private BoundingBox worldBounds;

        public Space Space { get; set; }
        public StaticMeshShape Shape { get; } = new StaticMeshShape();
        public TriangleMesh Mesh => new TriangleMesh(Shape.TriangleMeshData);

        public AffineTransform WorldTransform
        {
            get => worldTransform;
            set
            {
                worldTransform = value;
                worldVertices = null;
            }
        }

        public StaticMesh(Vector3[] vertices, int[] indices)
        {
            Shape.TriangleMeshData = new MeshBoundingBoxTreeData(vertices, indices);
        }

        /// <summary>
        /// The highest world-space triangle whose x-z projection holds (x, z), height interpolated
        /// across the triangle; false when no triangle lies under the point. The vertices are
        /// moved into the world once per transform.
        /// </summary>
        public bool TryGetHeight(float x, float z, out float height)
        {
            height = float.MinValue;
            if (worldVertices == null)
            {
                Vector3[] vertices = Shape.TriangleMeshData.Vertices;
                worldVertices = new Vector3[vertices.Length];
                for (int i = 0; i < vertices.Length; i++)
                {
                    worldVertices[i] = worldTransform.Transform(vertices[i]);
                }
                worldBounds = BoundingBox.CreateFromPoints(worldVertices);
            }
            if (x < worldBounds.Min.X || x > worldBounds.Max.X || z < worldBounds.Min.Z || z > worldBounds.Max.Z)
            {
                return false;
            }
            int[] indices = Shape.TriangleMeshData.Indices;
            for (int i = 0; i + 2 < indices.Length; i += 3)
            {
                Vector3 a = worldVertices[indices[i]];
                Vector3 b = worldVertices[indices[i + 1]];
                Vector3 c = worldVertices[indices[i + 2]];
                float d = (b.Z - c.Z) * (a.X - c.X) + (c.X - b.X) * (a.Z - c.Z);
                if (d == 0f)
                {
                    continue;
                }
                float u = ((b.Z - c.Z) * (x - c.X) + (c.X - b.X) * (z - c.Z)) / d;
                float v = ((c.Z - a.Z) * (x - c.X) + (a.X - c.X) * (z - c.Z)) / d;
                if (u >= 0f && v >= 0f && u + v <= 1f)
                {
                    height = MathHelper.Max(height, u * a.Y + v * b.Y + (1f - u - v) * c.Y);
                }
            }
            return height > float.MinValue;
        }
    }
}

namespace BEPUphysics.Collidables.MobileCollidables
{
    public delegate void InitialCollisionDetectedEventHandler(EntityCollidable sender, Collidable other, CollidablePairHandler pair);

    public class ContactEventManager
    {
        public event InitialCollisionDetectedEventHandler InitialCollisionDetected;

        internal void OnInitialCollisionDetected(EntityCollidable sender, Collidable other)
        {
            // Fires only when code calls this method, and each call hands handlers a new pair
            // whose rule is Normal. BEPUphysics raises this event from collision detection when
            // two collidables first gain contact.
            InitialCollisionDetected?.Invoke(sender, other, new CollidablePairHandler());
        }
    }

    public class EntityCollidable : Collidable
    {
        public ContactEventManager Events { get; } = new ContactEventManager();
    }
}

namespace BEPUphysics.CollisionRuleManagement
{
    public enum CollisionRule
    {
        Normal,
        NoResponse,
        NoSolver,
        NoNarrowPhaseUpdate,
        NoNarrowPhasePair,
        NoBroadPhase
    }
}

namespace BEPUphysics.NarrowPhaseSystems.Pairs
{
    public class CollidablePairHandler
    {
        public CollisionRule CollisionRule { get; set; } = CollisionRule.Normal;
    }
}
