// Stand-in for BEPUphysics' Space: steps the entities added to it under gravity and holds them above the static meshes added to it.
using System.Collections.Generic;
using BEPUphysics.Collidables;
using BEPUphysics.Entities;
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
        /// Semi-implicit Euler: velocities take gravity first, then positions and orientations
        /// move by the new velocities. A body whose lowest point ends below a mesh's surface is
        /// lifted onto it and loses its downward speed.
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
                entity.Position += entity.LinearVelocity * dt;
                Vector3 w = entity.AngularVelocity;
                Quaternion spin = new Quaternion(w.X, w.Y, w.Z, 0f) * entity.Orientation;
                entity.Orientation = Quaternion.Normalize(entity.Orientation + spin * (0.5f * dt));

                bool touching = false;
                float bottom = entity.Position.Y + entity.BottomOffset;
                foreach (StaticMesh mesh in meshes)
                {
                    if (mesh.TryGetHeight(entity.Position.X, entity.Position.Z, out float height) && bottom < height)
                    {
                        entity.Position += new Vector3(0f, height - bottom, 0f);
                        bottom = height;
                        touching = true;
                        if (entity.LinearVelocity.Y < 0f)
                        {
                            entity.LinearVelocity = new Vector3(entity.LinearVelocity.X, 0f, entity.LinearVelocity.Z);
                        }
                        if (!entity.IsTouching)
                        {
                            entity.CollisionInformation.Events.OnInitialCollisionDetected(entity.CollisionInformation, mesh);
                        }
                    }
                }
                entity.IsTouching = touching;
            }
        }
    }
}
