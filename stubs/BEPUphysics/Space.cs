// Stand-in for BEPUphysics' Space: steps the entities added to it under gravity, holds them above the static meshes added to it, and lets their wheels roll, slide and brake.
using System.Collections.Generic;
using BEPUphysics.Collidables;
using BEPUphysics.Entities;
using BEPUphysics.Vehicle;
using Microsoft.Xna.Framework;

namespace BEPUphysics
{
    public interface ISpaceObject
    {
        Space Space { get; set; }
    }

    public class ForceUpdater
    {
        public Vector3 Gravity = new Vector3(0, -9.81f, 0);
    }

    public class Space
    {
        private readonly List<Entity> entities = new List<Entity>();
        private readonly List<StaticMesh> meshes = new List<StaticMesh>();

        public ForceUpdater ForceUpdater { get; } = new ForceUpdater();

        public void Add(ISpaceObject spaceObject)
        {
            if (spaceObject is Vehicle.Vehicle vehicle)
            {
                spaceObject = vehicle.Body;
            }
            if (spaceObject.Space == this)
            {
                return;
            }
            if (spaceObject is Entity entity)
            {
                entities.Add(entity);
            }
            else if (spaceObject is StaticMesh mesh)
            {
                meshes.Add(mesh);
            }
            spaceObject.Space = this;
        }

        public void Remove(ISpaceObject spaceObject)
        {
            if (spaceObject is Vehicle.Vehicle vehicle)
            {
                spaceObject = vehicle.Body;
            }
            if (spaceObject.Space != this)
            {
                return;
            }
            entities.Remove(spaceObject as Entity);
            meshes.Remove(spaceObject as StaticMesh);
            spaceObject.Space = null;
        }

        /// <summary>
        /// Semi-implicit Euler: velocities take gravity first; a body standing on a mesh then
        /// loses its downward speed, the momentum taken away being the normal impulse its
        /// supporting wheels share for friction; then positions and orientations move by the
        /// velocities. A body whose lowest box corner or wheel ends below a mesh's surface is lifted
        /// onto it, so no body passes below a mesh. Only boxes touching the ground raise the
        /// collision event, once as they meet it, as wheels are not collidables.
        /// </summary>
        public void Update(float dt)
        {
            foreach (Entity entity in entities)
            {
                if (entity.IsAffectedByGravity)
                {
                    entity.LinearVelocity += ForceUpdater.Gravity * dt;
                }
                entity.LinearVelocity *= 1f - MathHelper.Clamp(entity.LinearDamping * dt, 0f, 1f);
                entity.AngularVelocity *= 1f - MathHelper.Clamp(entity.AngularDamping * dt, 0f, 1f);
                float normalImpulse = 0f;
                if (Depth(entity, out _, out _) > -0.01f && entity.LinearVelocity.Y < 0f)
                {
                    normalImpulse = -entity.LinearVelocity.Y * entity.Mass;
                    entity.LinearVelocity = new Vector3(entity.LinearVelocity.X, 0f, entity.LinearVelocity.Z);
                }
                ApplyWheelFriction(entity, normalImpulse);

                entity.Position += entity.LinearVelocity * dt;
                Vector3 w = entity.AngularVelocity;
                Quaternion spin = new Quaternion(w.X, w.Y, w.Z, 0f) * entity.Orientation;
                entity.Orientation = Quaternion.Normalize(entity.Orientation + spin * (0.5f * dt));

                float depth = Depth(entity, out float boxDepth, out StaticMesh mesh);
                if (depth > 0f)
                {
                    entity.Position += new Vector3(0f, depth, 0f);
                    if (entity.LinearVelocity.Y < 0f)
                    {
                        entity.LinearVelocity = new Vector3(entity.LinearVelocity.X, 0f, entity.LinearVelocity.Z);
                    }
                }
                bool touching = boxDepth > 0f && boxDepth >= depth;
                if (touching && !entity.IsTouching)
                {
                    entity.CollisionInformation.Events.OnInitialCollisionDetected(entity.CollisionInformation, mesh);
                }
                entity.IsTouching = touching;
            }
        }

        /// <summary>
        /// How far the body's lowest box corner (boxDepth), as the body is turned, or its lowest
        /// wheel is below the ground; negative when above it.
        /// </summary>
        private float Depth(Entity entity, out float boxDepth, out StaticMesh mesh)
        {
            boxDepth = float.MinValue;
            mesh = null;
            float height;
            foreach (Vector3 corner in entity.Corners)
            {
                Vector3 point = entity.Position + Vector3.Transform(corner, entity.Orientation);
                if (TryGetGround(point.X, point.Z, out height, out StaticMesh ground) && height - point.Y > boxDepth)
                {
                    boxDepth = height - point.Y;
                    mesh = ground;
                }
            }
            float depth = boxDepth;
            foreach (Wheel wheel in entity.Wheels)
            {
                Vector3 point = ContactPoint(entity, wheel);
                if (TryGetGround(point.X, point.Z, out height, out _))
                {
                    depth = MathHelper.Max(depth, height - point.Y);
                }
            }
            return depth;
        }

        private bool TryGetGround(float x, float z, out float height, out StaticMesh ground)
        {
            height = float.MinValue;
            ground = null;
            foreach (StaticMesh mesh in meshes)
            {
                if (mesh.TryGetHeight(x, z, out float h) && h > height)
                {
                    height = h;
                    ground = mesh;
                }
            }
            return ground != null;
        }

        private static Vector3 ContactPoint(Entity entity, Wheel wheel)
        {
            return entity.Position + Vector3.Transform(wheel.LocalContactPoint, entity.Orientation);
        }

        /// <summary>
        /// Each wheel on the ground bears an equal share of the normal impulse. Along its rolling
        /// direction it resists with rolling friction, or with sliding friction while braking;
        /// across it, with sliding friction. The impulses are found by a few rounds of stopping
        /// each wheel's motion in each direction, each wheel's total held within its friction
        /// limit. The ground holds roll: the body keeps no turning about its forward axis while its
        /// wheels bear it; of the friction's moments only the turn about the up axis is applied.
        /// </summary>
        private void ApplyWheelFriction(Entity entity, float normalImpulse)
        {
            List<Wheel> supported = new List<Wheel>();
            foreach (Wheel wheel in entity.Wheels)
            {
                Vector3 point = ContactPoint(entity, wheel);
                wheel.HasSupport = TryGetGround(point.X, point.Z, out float height, out _) && point.Y <= height + 0.01f;
                if (wheel.HasSupport)
                {
                    supported.Add(wheel);
                }
            }
            if (supported.Count == 0 || normalImpulse <= 0f)
            {
                return;
            }
            Vector3 rollAxis = Vector3.Transform(Vector3.Forward, entity.Orientation);
            entity.AngularVelocity -= rollAxis * Vector3.Dot(entity.AngularVelocity, rollAxis);
            float load = normalImpulse / supported.Count;
            float[] totals = new float[supported.Count * 2];
            for (int round = 0; round < 8; round++)
            {
                for (int i = 0; i < supported.Count; i++)
                {
                    Wheel wheel = supported[i];
                    Vector3 forward = Vector3.Transform(Vector3.Forward, entity.Orientation * Quaternion.CreateFromAxisAngle(Vector3.Up, wheel.Shape.SteeringAngle));
                    forward.Y = 0f;
                    if (forward.LengthSquared() < 1e-6f)
                    {
                        continue;
                    }
                    forward.Normalize();
                    float rolling = wheel.Brake.IsBraking ? wheel.SlidingFriction.DynamicCoefficient : wheel.Brake.RollingFrictionCoefficient;
                    Resist(entity, ContactPoint(entity, wheel), forward, rolling * load, ref totals[i * 2]);
                    Resist(entity, ContactPoint(entity, wheel), Vector3.Cross(Vector3.Up, forward), wheel.SlidingFriction.DynamicCoefficient * load, ref totals[i * 2 + 1]);
                }
            }
        }

        private static void Resist(Entity entity, Vector3 point, Vector3 direction, float limit, ref float total)
        {
            entity.GetVelocityOfPoint(point, out Vector3 velocity);
            float applied = MathHelper.Clamp(total - entity.Mass * Vector3.Dot(direction, velocity), -limit, limit) - total;
            total += applied;
            Vector3 impulse = direction * applied;
            Vector3 turn = new Vector3(0f, Vector3.Cross(point - entity.Position, impulse).Y, 0f);
            entity.ApplyLinearImpulse(ref impulse);
            entity.ApplyAngularImpulse(ref turn);
        }
    }
}
