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
        /// Height of the body's lowest point below Position (negative or zero).
        /// </summary>
        internal float BottomOffset;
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
        /// Mass is the sum of the entries' masses; the body's lowest point is the lowest box bottom.
        /// </summary>
        public CompoundBody(IList<CompoundShapeEntry> entries)
        {
            float mass = 0f;
            float bottom = 0f;
            foreach (CompoundShapeEntry entry in entries)
            {
                mass += entry.Weight;
                bottom = MathHelper.Min(bottom, entry.LocalPosition.Y - entry.Shape.Height * 0.5f);
            }
            Mass = mass > 0f ? mass : 1f;
            BottomOffset = bottom;
        }
    }
}
