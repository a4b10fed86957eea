namespace Alvatec.Physics.BEPU
{
    using Microsoft.Xna.Framework;
    using System;
    using BEPUphysics.Vehicle;

    public class BEPUWheel : IWheel
    {
        private WheelDefinition definition;
        private Wheel _wheel;

        private Matrix transform;

        private bool lastContactState;
        private float lastVelocity;

        private float spin;
        private bool isSkidding;
        private object tag;
        private double percentageLoad;
        private float loadInKg;
        private float brakingPercentage;

        /// <summary>
        /// Whether the wheel stands on the ground.
        /// </summary>
        public bool IsColliding => _wheel != null && _wheel.HasSupport;

        /// <summary>
        /// Gets or sets whether the renderer is notifying
        /// the wheel to play a skidding sound.
        /// </summary>
        public bool IsSkidding { get => isSkidding; set => isSkidding = value; }

        public event EventHandler<Alvatec.Physics.ContactEventArgs> GroundContact;
        public object Tag { get => tag; set => tag = value; }

        /// <summary>
        /// Gets or sets the percentage of total load this wheel should bare.
        /// This controls suspension compression.
        /// </summary>
        public double PercentageLoad { get => percentageLoad; set => percentageLoad = value; }

        /// <summary>
        /// Gets or sets the load in kg this wheel is currently bearing, this 
        /// controls tyre rotation and squashing.
        /// </summary>
        public float LoadInKg { get => loadInKg; set => loadInKg = value; }

        public float BrakingPercentage { get => brakingPercentage; set => brakingPercentage = value; }

        /// <summary>
        /// Gets the definition which produced this wheel.
        /// </summary>
        public WheelDefinition Definition { get => definition; private set => definition = value; }

        public BEPUphysics.Vehicle.Wheel Wheel { get => _wheel; set => _wheel = value; }

        public Matrix Transform { set => transform = value; }
        public Vector3 AttachmentPoint { get => attachmentPoint; set => attachmentPoint = value; }

        private Vector3 attachmentPoint;

        public BEPUWheel(WheelDefinition param, Vector3 attachmentPoint, bool unifiedWheelModel)
        {
            Definition = param;
            AttachmentPoint = attachmentPoint;
        }

        /// <summary>
        /// Definition values are copied into the physics wheel every update, so edits to a
        /// WheelDefinition take effect live.
        /// </summary>
        public void Update(float dt)
        {
            if (_wheel == null)
            {
                return;
            }

            // Apply values in the definition
            _wheel.Suspension.StiffnessConstant = definition.SuspensionSpring;
            _wheel.Suspension.DampingConstant = definition.SuspensionDamper;
            _wheel.Suspension.RestLength = definition.SuspensionTravel;
            _wheel.SlidingFriction.DynamicCoefficient = definition.Friction;
            // Braking is on/off: any percentage above zero engages the brake fully, so partial
            // values act as 1.
            _wheel.Brake.IsBraking = brakingPercentage > 0f;

            // Ground contact is reported once, when the wheel first touches down.
            if (IsColliding && !lastContactState)
            {
                GroundContact?.Invoke(this, new Alvatec.Physics.ContactEventArgs());
            }
            lastContactState = IsColliding;
        }

        internal void Render()
        {
            if (_wheel == null)
            {
                return;
            }
        }
    }
}
