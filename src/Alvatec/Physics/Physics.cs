/*
 * Declares the contracts that an aircraft physics body and its wheels expose, plus enums for force
 * kinds and weight point kinds. IAircraftPhysics holds the transforms and velocities, takes forces
 * and position resets, and raises SetupCompleted and Crashed. Its Wheels property hands out IWheel
 * objects that report contact, skidding, load and braking.
 */
using System;
using System.Runtime.CompilerServices;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProtoBuf;

namespace Alvatec.Physics
{
    public enum ForceType
    {
        Lift,
        Drag,
    }

    public interface IAircraftPhysics
    {
        /// <summary>
        /// Both events use plain EventHandler, so subscribers get nothing beyond the sender.
        /// </summary>
        event EventHandler SetupCompleted;
        event EventHandler Crashed;

        Vector3D WorldOffset { get; set; }

        Matrix Transform { get; set; }

        MatrixD TransformD { get; set; }

        Matrix OffsetTransform { get; set; }

        Matrix InverseOffsetTransform { get; set; }

        IWheel[] Wheels { get; }

        /// <summary>
        /// Both vectors are passed by ref, so callers must supply variables, not expressions.
        /// </summary>
        void AddLocalForceAtLocalPosition(ref Vector3 liftVector, ref Vector3 position);

        /// <summary>
        /// The position goes in by ref, and the velocity comes back through the out parameter,
        /// which every implementer must assign.
        /// </summary>
        void GetLocalPointVelocity(ref Vector3 _Position, out Vector3 result);

        void Create(Model model, int objectID, int modelID, AircraftConfiguration configuration);

        void Update(float dt);

        void ClearShapes();

        void AddShape(WeightPointDefinition weight);

        void SetSteeringAngle(float p);

        void ApplyBrakes(bool state);

        void ResetPositionAngleAndVelocity(Vector3 vector3);

        /// <summary>
        /// The two ResetPosition overloads take either a full matrix with both velocities, or two
        /// vectors and a speed.
        /// </summary>
        void ResetPosition(Matrix matrix, Vector3 velocity, Vector3 angularVelocity);

        void ResetPosition(Vector3 position, Vector3 at, float speed);

        void GearDown();

        void GearUp();

        bool IsOnGround { get; set; }

        void Destroy();

        void Rebuild();

        void UpdateFuel();

        Vector3 LinearVelocity { get; }

        Vector3 AngularVelocity { get; }

        bool DisableLiveWeightUpdates { get; set; }
    }

    /// <summary>
    /// Serialized by protobuf-net using the members' implicit values 0 to 4, so reordering the
    /// members changes what stored data means.
    /// </summary>
    [ProtoContract]
    public enum WeightPointType
    {
        [ProtoEnum()]
        Structure,

        [ProtoEnum()]
        FuelTank,

        [ProtoEnum()]
        Passenger,

        [ProtoEnum()]
        Cargo,

        [ProtoEnum()]
        GenericUserConfigurable
    }

    public interface IWheel
    {
        event EventHandler<ContactEventArgs> GroundContact;

        bool IsColliding { get; }

        WheelDefinition Definition { get; }

        bool IsSkidding { get; set; }

        Object Tag { get; set; }

        double PercentageLoad { get; set; }

        float LoadInKg { get; set; }

        float BrakingPercentage { get; set; }
    }
}
