// Stand-in for BEPUphysics' Entity and CompoundBody: a rigid body with mass, inertia, velocities and impulses.
using System.Collections.Generic;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.CollisionShapes;
using BEPUphysics.MathExtensions;
using BEPUphysics.Vehicle;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities
{
    public class Entity : ISpaceObject
    {
        public Space Space { get; set; }
        public Vector3 Position { get; set; }
        public Quaternion Orientation { get; set; } = Quaternion.Identity;
        public Vector3 LinearVelocity { get; set; }
        public Vector3 AngularVelocity { get; set; }
        public float Mass { get; set; } = 1f;
        public Matrix3X3 LocalInertiaTensorInverse { get; set; } = Matrix3X3.CreateScale(1f);
        public bool IsAffectedByGravity { get; set; } = true;
        public bool IsActive { get; set; } = true;
        public float LinearDamping { get; set; }
        public float AngularDamping { get; set; }
        public object Tag { get; set; }
        public EntityCollidable CollisionInformation { get; } = new EntityCollidable();
        public ActivityInformation ActivityInformation { get; }

        /// <summary>
        /// The corners of the body's boxes about Position, in its own axes.
        /// </summary>
        internal List<Vector3> Corners = new List<Vector3>();
        internal bool IsTouching;
        internal List<Wheel> Wheels = new List<Wheel>();

        public Entity()
        {
            ActivityInformation = new ActivityInformation(this);
        }

        public Matrix3X3 OrientationMatrix => Matrix3X3.CreateFromQuaternion(Orientation);

        public void ApplyLinearImpulse(ref Vector3 impulse)
        {
            LinearVelocity += impulse / Mass;
        }

        /// <summary>
        /// The world inverse inertia is R^T * I^-1 * R for the orientation R.
        /// </summary>
        public void ApplyAngularImpulse(ref Vector3 impulse)
        {
            Quaternion inverse = Quaternion.Inverse(Orientation);
            Vector3 local = Vector3.Transform(impulse, inverse);
            Matrix3X3 inertiaInverse = LocalInertiaTensorInverse;
            Matrix3X3.Transform(ref local, ref inertiaInverse, out Vector3 change);
            AngularVelocity += Vector3.Transform(change, Orientation);
        }

        public void GetVelocityOfPoint(Vector3 point, out Vector3 velocity)
        {
            velocity = LinearVelocity + Vector3.Cross(AngularVelocity, point - Position);
        }
    }
}

namespace BEPUphysics.Entities
{
    public class ActivityInformation
    {
        private readonly Entity entity;

        internal ActivityInformation(Entity entity)
        {
            this.entity = entity;
        }

        public void Activate()
        {
            entity.IsActive = true;
        }
    }
}

namespace BEPUphysics.Entities.Prefabs
{
    public class CompoundBody : Entities.Entity
    {
        /// <summary>
        /// Mass is the sum of the entries' masses; the corners of the entries' boxes are where the
        /// body meets the ground.
        /// </summary>
        public CompoundBody(IList<CompoundShapeEntry> entries)
        {
            float mass = 0f;
            foreach (CompoundShapeEntry entry in entries)
            {
                mass += entry.Weight;
                Vector3 half = new Vector3(entry.Shape.Width, entry.Shape.Height, entry.Shape.Length) * 0.5f;
                for (int i = 0; i < 8; i++)
                {
                    Corners.Add(entry.LocalPosition + half * new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                }
            }
            // This stub makes the body dynamic. Its mass is the sum of the entry weights, or one
            // when that sum is not positive, and its inertia stays at the default scale.
            // BEPUphysics makes a CompoundBody built without a mass argument kinematic.
            Mass = mass > 0f ? mass : 1f;
        }
    }
}
