/*
 * Turns an aircraft configuration into a BEPU vehicle and keeps the two in step. Create builds a
 * compound body whose box shapes come from the weight points, wraps it in a vehicle, adds one
 * wheel per wheel definition, and subscribes to the configuration's PropertyChanged so brake and
 * steering changes reach the wheels. Each Update pushes the definition's gravity into the space,
 * updates the wheels, derives whether the aircraft is on the ground, and rebuilds Transform and
 * the double-precision TransformD through the engine's origin. The reset methods and the
 * TransformD setter place the body directly. Most public methods return early while no body
 * exists, but Update expects Create to have run.
 */
namespace Alvatec.Physics.BEPU
{
    using Alvatec.InfiniteRunway;
    using Alvatec.InfiniteRunway.Core;
    using BEPUphysics;
    using BEPUphysics.Collidables;
    using BEPUphysics.Collidables.MobileCollidables;
    using BEPUphysics.CollisionRuleManagement;
    using BEPUphysics.CollisionShapes;
    using BEPUphysics.CollisionShapes.ConvexShapes;
    using BEPUphysics.Entities.Prefabs;
    using BEPUphysics.MathExtensions;
    using BEPUphysics.NarrowPhaseSystems.Pairs;
    using BEPUphysics.Vehicle;
    using Alvatec.Framework;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;

    public partial class AircraftPhysics : IAircraftPhysics
    {
        private bool disableLiveWeightUpdates;
        public bool DisableLiveWeightUpdates { get => disableLiveWeightUpdates; set => disableLiveWeightUpdates = value; }
        /// <summary>
        /// Raised at the end of each Create, after the body, wheels and collision handler are in
        /// place.
        /// </summary>
        public event EventHandler SetupCompleted;
        /// <summary>
        /// Raised from the body's initial-collision handler, and only for pairs whose collision
        /// rule is Normal.
        /// </summary>
        public event EventHandler Crashed;
        private static int AircraftIndex;
        /// <summary>
        /// Update recomputes this every step from wheel support, so a value written through
        /// IsOnGround lasts only until the next Update.
        /// </summary>
        private bool _isOnGround;
        private AircraftConfiguration configuration;
        private Model model;
        /// <summary>
        /// _vehicle wraps the same compound body that is stored in _mainBody, so _vehicle.Body and
        /// _mainBody are one entity; CreateMainBody sets both together.
        /// </summary>
        private Vehicle _vehicle;
        private CompoundBody _mainBody;
        /// <summary>
        /// _wheelArray and _wheels hold the same BEPUWheel instances in wheel-definition order;
        /// CreateWheels rebuilds both and DestroyVehicle sets both to null.
        /// </summary>
        private IWheel[] _wheelArray;
        private List<BEPUWheel> _wheels;
        /// <summary>
        /// Supplies the Space the vehicle is simulated in and the origin matrices that convert
        /// between the physics frame and the world.
        /// </summary>
        private BEPUPhysicsEngine Engine;

        private Matrix offsetTransform;

        /// <summary>
        /// Gets or sets whether the aircraft is on the ground
        /// </summary>
        public bool IsOnGround { get => _isOnGround; set => _isOnGround = value; }

        public AircraftConfiguration Configuration { set => configuration = value; }

        public CompoundBody MainBody { set => _mainBody = value; }

        public Matrix OffsetTransform { get => offsetTransform; set => offsetTransform = value; }

        /// <summary>
        /// Gets the offset between the world's centre and the aircraft
        /// </summary>
        public Matrix InverseOffsetTransform { get => inverseOffsetTransform; set => inverseOffsetTransform = value; }

        /// <summary>
        /// Gets the physics world offset
        /// </summary>
        public Vector3D WorldOffset { get => worldOffset; set => worldOffset = value; }

        private Matrix inverseOffsetTransform;
        protected Matrix transform;
        private Matrix currentRotationMatrix;

        public Matrix Transform { get => transform; set => transform = value; }

        private Alvatec.Framework.MatrixD transformD;

        /// <summary>
        /// The body's transform in the world, in double precision: Transform carried out of the
        /// physics frame by the engine's origin. Setting it places the body there.
        /// </summary>
        public MatrixD TransformD
        {
            get => transformD;
            set
            {
                transformD = value;
                // The world matrix is carried into the physics frame by the inverse origin matrix
                // and cut to single precision; transformD keeps the double value until the next
                // Update recomputes it from the body.
                transform = (value * Engine.PhysicsOriginWorldToLocal).ToMatrix();
                // The current velocities are passed back so that repositioning keeps the body's
                // motion; with no body yet this call has no effect, but both matrices are still
                // stored.
                ResetPosition(transform, LinearVelocity, AngularVelocity);
            }
        }

        private Vector3D worldOffset;

        internal bool Recentered { set => recentered = value; }
        private bool recentered;
        private bool isBraking;

        public Dictionary<WheelDefinition, Vector3> OriginalWheelPositions { set => originalWheelPositions = value; }

        public IWheel[] Wheels => _wheelArray;

        /// <summary>
        /// Before Create has built a body, both velocities read as zero.
        /// </summary>
        public Vector3 LinearVelocity => _mainBody == null ? Vector3.Zero : _mainBody.LinearVelocity;

        public Vector3 AngularVelocity => _mainBody == null ? Vector3.Zero : _mainBody.AngularVelocity;

        /// <summary>
        /// The constructor only keeps the engine; Create must run before Update.
        /// </summary>
        public AircraftPhysics(BEPUPhysicsEngine engine)
        {
            Engine = engine;
        }

        public void AddLocalForceAtLocalPosition(ref Vector3 force, ref Vector3 position)
        {
            if (_mainBody == null)
            {
                return;
            }
            // The force and its point are given in body space, and both are rotated into world
            // directions by the body's orientation. The rotated force goes in as a linear impulse
            // with no time-step scaling here, and the lever arm crossed with it gives the angular
            // impulse, e.g. force (0,0,1) at (1,0,0) with identity orientation gives (0,-1,0).
            Matrix3X3 _mainBodyOrientationMatrix = _mainBody.OrientationMatrix;
            Matrix3X3.Transform(ref force, ref _mainBodyOrientationMatrix, out Vector3 result);
            Matrix3X3.Transform(ref position, ref _mainBodyOrientationMatrix, out Vector3 vector);
            _mainBody.ApplyLinearImpulse(ref result);
            Vector3 angularImpulse = Vector3.Cross(vector, result);
            _mainBody.ApplyAngularImpulse(ref angularImpulse);
        }

        /// <summary>
        /// The local point is rotated into world space and offset by the body position before it
        /// is passed to GetVelocityOfPoint, and the world velocity it returns is rotated back into
        /// body space by the inverse orientation before it is handed back.
        /// </summary>
        public void GetLocalPointVelocity(ref Microsoft.Xna.Framework.Vector3 position, out Vector3 result)
        {
            // With no body the result is the zero vector.
            if (_mainBody == null)
            {
                result = new Vector3();
                return;
            }

            Matrix3X3 orientationMatrix = _mainBody.OrientationMatrix;
            Matrix3X3.Transform(ref position, ref orientationMatrix, out Vector3 worldPoint);
            // GetVelocityOfPoint expects a world position, hence the body position added to the
            // rotated offset.
            _mainBody.GetVelocityOfPoint(worldPoint + _mainBody.Position, out Vector3 vector);
            Matrix3X3.TransformTranspose(ref vector, ref orientationMatrix, out result);
        }
        
        /// <summary>
        /// The scenery object and model IDs play no part in the physics.
        /// </summary>
        public void Create(Model model, int objectID, int modelID, AircraftConfiguration configuration)
        {
            Create(model, configuration);
        }

        /// <summary>
        /// Creates the aircraft model.
        /// </summary>
        public void Create(Model model, AircraftConfiguration configuration)
        {
            // Passing the configuration already in use tears the old vehicle down and removes both
            // handlers first, so Rebuild does not subscribe them twice; Destroy returns early when
            // no body exists yet.
            if (configuration == this.configuration)
            {
                Destroy();
            }
            // Both handlers go on the same event in this order, and multicast delegates run in
            // subscription order, so the ±30 clamp runs before ConfigurationPropertyChanged reads
            // SteeringAngle.
            configuration.PropertyChanged += Configuration_PropertyChanged;
            configuration.PropertyChanged += ConfigurationPropertyChanged;
            _wheels = new List<BEPUWheel>();
            // Each wheel definition's Index becomes its position in the list, e.g. the third wheel
            // gets 2.
            for (int i = 0; i < configuration.PhysicsDefinition.Wheels.Count; i++)
            {
                configuration.PhysicsDefinition.Wheels[i].Index = i;
            }
            this.model = model;
            _isOnGround = false;
            // The field must be set before CreateMainBody and CreateWheels, which both read it;
            // CreateWheels also needs the vehicle that CreateMainBody makes.
            Configuration = configuration;
            CreateMainBody();
            CreateWheels();
            // The body ignores the space gravity that Update sets.
            _vehicle.Body.IsAffectedByGravity = false;
            // A uniform inverse inertia of 5E-05 on each axis means a moment of inertia of 1 /
            // 5E-05 = 20000 about every axis, whatever the weight points are.
            _vehicle.Body.LocalInertiaTensorInverse = Matrix3X3.CreateScale(5E-05f);
            // The tag lets code that holds the entity reach this aircraft.
            _vehicle.Body.Tag = this;
            _mainBody.Tag = this;
            _mainBody.CollisionInformation.Events.InitialCollisionDetected += Events_InitialCollisionDetected2;
            _mainBody.LinearDamping = 0;
            SetupCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only SteeringAngle is acted on; a null or empty name and every other property name
            // leave the configuration untouched.
            switch (e.PropertyName)
            {
                case null:
                case "":
                    break;
                case "SteeringAngle":
                    // Clamps to ±30, e.g. 45 becomes 30 and -50 becomes -30; the clamped value is
                    // written back through the configuration's own setter.
                    if (configuration.SteeringAngle > 30)
                    {
                        configuration.SteeringAngle = 30;
                        return;
                    }
                    if (configuration.SteeringAngle < -30)
                    {
                        configuration.SteeringAngle = -30;
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Recenters the world the aircraft is in.
        /// </summary>
        /// <param name="previousOrigin"></param>
        /// <param name="newOrigin"></param>
        public void RecenterWorld(Coordinate previousOrigin, Coordinate newOrigin)
        {
            if (configuration == null)
            {
                return;
            }
        }

        public void UpdateFuel()
        {
        }

        public void Rebuild()
        {
            if (configuration != null)
            {
                Create(model, configuration);
            }
        }


        private void CreateMainBody()
        {
            List<CompoundShapeEntry> list = new List<CompoundShapeEntry>();
            // A configuration with no weight points gets one added to it, carrying the full load
            // in a 1 x 1 x 8 box one unit below the origin, so the compound body has at least one
            // shape.
            if (configuration.PhysicsDefinition.WeightPoints.Count == 0)
            {
                configuration.PhysicsDefinition.WeightPoints.Add(new WeightPointDefinition
                {
                    PercentageLoad = 1.0,
                    LocalPosition = new Vector3(0, -1f, 0),
                    Size = new Vector3(1f, 1f, 8f)
                });
            }
            foreach (WeightPointDefinition weight in configuration.PhysicsDefinition.WeightPoints)
            {
                // Each weight point becomes a box at its local position whose mass is its share of
                // the aircraft's weight, e.g. PercentageLoad 0.25 of a 2000 weight gives 500.
                list.Add(new CompoundShapeEntry(new BoxShape(weight.Size.X, weight.Size.Y, weight.Size.Z), new Vector3(weight.LocalPosition.X, weight.LocalPosition.Y, weight.LocalPosition.Z), (float)(weight.PercentageLoad * configuration.Weight)));
            }
            CompoundBody compoundBody = new CompoundBody(list);
            _vehicle = new Vehicle(compoundBody);
            _mainBody = compoundBody;
            _mainBody.LinearDamping = 0f;
            _mainBody.AngularDamping = 0f;
            // The body starts with a small velocity of 0.05 along +Z.
            _vehicle.Body.LinearVelocity = new Vector3(0f, 0f, 0.05f);
            // From here on the vehicle is simulated in the engine's Space.
            Engine.Space.Add(_vehicle);
        }

        /// <summary>
        /// Called when the aircraft's collision.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="other"></param>
        /// <param name="pair"></param>
        private void Events_InitialCollisionDetected2(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            // Only pairs with the Normal collision rule count as a crash; pairs with any other
            // rule raise nothing.
            if (pair.CollisionRule == CollisionRule.Normal)
            {
                Crashed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names are matched by hand: Padlock, WindowOpen and Throttle fall through every
            // branch and do nothing, SteeringAngle reaches the steering block, BrakesApplied
            // reaches the brake loop, and any other or null name returns. A sender that is not an
            // AircraftConfiguration is ignored.
            AircraftConfiguration aircraftConfiguration = sender as AircraftConfiguration;
            if (aircraftConfiguration != null)
            {
                string propertyName = e.PropertyName;
                if (propertyName != null)
                {
                    if (!(propertyName == "Padlock"))
                    {
                        if (!(propertyName == "WindowOpen"))
                        {
                            if (!(propertyName == "Throttle"))
                            {
                                if (!(propertyName == "SteeringAngle"))
                                {
                                    if (!(propertyName == "BrakesApplied"))
                                    {
                                        return;
                                    }
                                    // Brakes are all or nothing: 1 when BrakesApplied is true and
                                    // 0 otherwise; wheels not affected by brakes keep their value.
                                    using (List<IWheel>.Enumerator enumerator = Wheels.ToList<IWheel>().GetEnumerator())
                                    {
                                        while (enumerator.MoveNext())
                                        {
                                            IWheel wheel = enumerator.Current;
                                            BEPUWheel beupwheel = (BEPUWheel)wheel;
                                            if (beupwheel.Definition.IsAffectedByBrakes)
                                            {
                                                beupwheel.BrakingPercentage = ((aircraftConfiguration.BrakesApplied) ? 1f : 0f);
                                            }
                                        }
                                        return;
                                    }
                                }
                                // The angle is mapped from the -30..30 range onto each wheel's
                                // -SteeringLimit..SteeringLimit, e.g. 15 with a limit of 10 gives
                                // 5, and then clamped to that range.
                                var steeringRange = this.OnSteeringSet(aircraftConfiguration.SteeringAngle);
                                foreach (IWheel fwheel in Wheels)
                                {
                                    BEPUWheel wheel = fwheel as BEPUWheel;
                                    // Only wheels with at least one steering node are turned.
                                    if (wheel.Definition.SteeringNodes.Length != 0)
                                    {
                                        var mapped = MapRange(
                                            (float)aircraftConfiguration.SteeringAngle,
                                            steeringRange.Left,
                                            steeringRange.Right,
                                            wheel.Definition.SteeringLimit * -1,
                                            wheel.Definition.SteeringLimit);
                                        var t = MathHelper.Clamp(mapped, wheel.Definition.SteeringLimit * -1, wheel.Definition.SteeringLimit);
                                        wheel.Wheel.Shape.SteeringAngle = t;
                                    }
                                }
                                return;
                            }
                        }
                    }
                }
            }
        }

        private Dictionary<WheelDefinition, Microsoft.Xna.Framework.Vector3> originalWheelPositions;

        private void CreateWheels()
        {
            // Nothing is built until CreateMainBody has made the body, since each wheel is added
            // to that vehicle.
            if (_mainBody == null)
            {
                return;
            }
            _wheels = new List<BEPUWheel>();
            foreach (WheelDefinition param in configuration.PhysicsDefinition.Wheels)
            {
                // LinkedObjectAxis serves as the wheel's attachment point; the last argument is
                // true only when the model's Tag is a RenderableModel with IsUnifiedModel set.
                BEPUWheel beupwheel = new BEPUWheel(param, new Vector3(param.LinkedObjectAxis.X, param.LinkedObjectAxis.Y, param.LinkedObjectAxis.Z), model?.Tag is RenderableModel && ((RenderableModel)model.Tag).IsUnifiedModel);
                // The simulated wheel takes the definition's radius only here, so a later Radius
                // change needs a Rebuild.
                beupwheel.Wheel = new Wheel(beupwheel.AttachmentPoint, param.Radius);
                _vehicle.AddWheel(beupwheel.Wheel);
                _wheels.Add(beupwheel);
                beupwheel.IsSkidding = false;
            }
            _wheelArray = _wheels.ToArray<BEPUWheel>();
            ResetWheelProperties();
        }

        /// <summary>
        /// New wheels share the load equally and brake as the configuration says.
        /// </summary>
        private void ResetWheelProperties()
        {
            // Load is split evenly, e.g. three wheels get 1/3 each, and with no wheels the loop
            // body never runs. Brakes start applied on brake-affected wheels when the
            // configuration already has BrakesApplied set.
            foreach (BEPUWheel wheel in _wheels)
            {
                wheel.PercentageLoad = 1.0 / _wheels.Count;
                wheel.BrakingPercentage = configuration.BrakesApplied && wheel.Definition.IsAffectedByBrakes ? 1f : 0f;
            }
        }

        public void Destroy()
        {
            if (_mainBody == null)
            {
                return;
            }
            DestroyVehicle();
            // Once the vehicle is gone, both handlers are removed so later changes to that
            // configuration no longer reach this aircraft.
            configuration.PropertyChanged -= Configuration_PropertyChanged;
            configuration.PropertyChanged -= ConfigurationPropertyChanged;
        }

        private void DestroyVehicle()
        {
            if (_mainBody == null)
            {
                return;
            }
            // The vehicle's body leaves the space and both wheel lists are set to null.
            Engine.Space.Remove(_vehicle.Body);
            _wheels = null;
            _wheelArray = null;
        }

        public void GearDown()
        {
        }

        public void GearUp()
        {
            // Sets full braking on each wheel that is affected by brakes and leaves the other
            // wheels as they are.
            List<IWheel> list = _wheelArray.ToList();
            foreach (IWheel wheel in list)
            {
                BEPUWheel beupwheel = (BEPUWheel)wheel;
                if (beupwheel.Definition.IsAffectedByBrakes)
                {
                    beupwheel.BrakingPercentage = 1f;
                }
            }

        }

        public void Update(float dt)
        {
            // Update reads _mainBody, _wheels and the configuration directly, so Create must have
            // run first.
            Debug.Assert(configuration != null, "The aircraft has no configuration");

            // Damping is forced back to zero and the body is kept active on every step, so it does
            // not fall asleep between updates.
            _mainBody.LinearDamping = 0;

            _mainBody.IsActive = true;

            // Space gravity is written only when it differs from the definition's value, which
            // acts along Y alone.
            if (Engine.Space.ForceUpdater.Gravity != new Vector3(0, (float)configuration.PhysicsDefinition.Gravity, 0))
            {
                Engine.SetGravity(new Vector3(0, (float)configuration.PhysicsDefinition.Gravity, 0));
            }

            // Wheels take their definitions' values; the body's place gives the transform.
            foreach (BEPUWheel wheel in _wheels)
            {
                wheel.Update(dt);
            }
            // The aircraft counts as on the ground when any wheel has support; with an empty wheel
            // list it is airborne.
            _isOnGround = _wheels.Any(wheel => wheel.IsColliding);
            // Orientation then translation: with XNA's row-vector convention, body-space points
            // are rotated first and then moved to the body position.
            transform = Matrix.CreateFromQuaternion(_mainBody.Orientation) * Matrix.CreateTranslation(_mainBody.Position);
            Matrix t = transform;
            // The single-precision transform is widened to double and carried into the world by
            // the engine's origin matrix, which the engine recomputes from OriginLocation on every
            // access.
            transformD = new MatrixD(t.M11, t.M12, t.M13, t.M14, t.M21, t.M22, t.M23, t.M24, t.M31, t.M32, t.M33, t.M34, t.M41, t.M42, t.M43, t.M44) * Engine.PhysicsOriginLocalToWorld;
        }

        /// <summary>
        /// The range of the aircraft's steering angle, which Configuration_PropertyChanged holds
        /// to -30..30.
        /// </summary>
        private (float Left, float Right) OnSteeringSet(float steeringAngle)
        {
            return (-30f, 30f);
        }

        /// <summary>
        /// Maps value linearly from fromLow..fromHigh onto toLow..toHigh, e.g. 15 from -30..30
        /// onto -10..10 gives 5.
        /// </summary>
        private static float MapRange(float value, float fromLow, float fromHigh, float toLow, float toHigh)
        {
            // fromHigh must differ from fromLow; with the fixed -30..30 source range used here the
            // divisor is 60.
            return toLow + (value - fromLow) * (toHigh - toLow) / (fromHigh - fromLow);
        }

        /// <summary>
        /// The body's mass is made again from the weight points added after this.
        /// </summary>
        public void ClearShapes()
        {
            if (_mainBody == null)
            {
                return;
            }
            // ClearShapes must come before the AddShape calls, otherwise their masses are added on
            // top of the old total.
            _mainBody.Mass = 0f;
        }

        /// <summary>
        /// The point's share of the aircraft's weight adds to the body's mass.
        /// </summary>
        public void AddShape(WeightPointDefinition weight)
        {
            if (_mainBody == null)
            {
                return;
            }
            // Each call adds PercentageLoad times the configuration's weight, e.g. 0.5 of 2000
            // adds 1000; the body's box shapes are left as they are.
            _mainBody.Mass += (float)(weight.PercentageLoad * configuration.Weight);
        }

        public void SetSteeringAngle(float percentage)
        {
            if (_mainBody == null)
            {
                return;
            }
        }

        public void ApplyBrakes(bool state)
        {
            if (_mainBody == null)
            {
                return;
            }
            // BEPUWheel.Update then turns any percentage above zero into IsBraking on the
            // simulated wheel.
            float percent = state ? 1 : 0;

            foreach (IWheel wheel in _wheelArray)
            {
                BEPUWheel beupwheel = wheel as BEPUWheel;
                if (beupwheel.Definition.IsAffectedByBrakes)
                {
                    beupwheel.BrakingPercentage = percent;
                }
            }
        }

        /// <summary>
        /// Resets the position, angle and velocity
        /// </summary>
        /// <param name="position"></param>
        public void ResetPositionAngleAndVelocity(Vector3 position)
        {
            if (_mainBody == null)
            {
                return;
            }
            // The body is stopped, levelled to identity orientation and moved to the given
            // position.
            _vehicle.Body.AngularVelocity = new Vector3();
            _vehicle.Body.LinearVelocity = new Vector3();
            _vehicle.Body.Orientation = Quaternion.Identity;
            _vehicle.Body.Position = new Vector3(position.X, position.Y, position.Z);
        }

        /// <summary>
        /// Resets the position and speed
        /// </summary>
        /// <param name="position"></param>
        /// <param name="at">The direction to point the nose along</param>
        /// <param name="speed"></param>
        public void ResetPosition(Vector3 position, Vector3 at, float speed)
        {
            if (_mainBody == null)
            {
                return;
            }

            // A speed of zero or below stops the body; a positive speed replaces the velocity only
            // when a non-zero direction is given, so with a zero 'at' the old velocity stays.
            if (speed <= 0)
            {
                _vehicle.Body.LinearVelocity = Vector3.Zero;
            }
            _vehicle.Body.Position = position;
            Vector3 direction = at;
            if (direction.LengthSquared() > 0)
            {
                direction.Normalize();
                // The nose points along the normalized direction with world Up as up, e.g. at
                // (0,0,-10) points the body along (0,0,-1).
                _vehicle.Body.Orientation = Quaternion.CreateFromRotationMatrix(Matrix.CreateWorld(Vector3.Zero, direction, Vector3.Up));
                if (speed > 0)
                {
                    _vehicle.Body.LinearVelocity = direction * speed;
                }
            }
            // Spin is cleared and the body woken so that the new state takes effect on the next
            // step.
            _vehicle.Body.AngularVelocity = default;
            _vehicle.Body.ActivityInformation.Activate();
        }

        /// <summary>
        /// Resets the position, direction and velocity
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="velocity"></param>
        /// <param name="angularVelocity"></param>
        public void ResetPosition(Matrix matrix, Vector3 velocity, Vector3 angularVelocity)
        {
            if (_mainBody == null)
            {
                return;
            }
            // The matrix's rotation sets the orientation and its translation sets the position,
            // and both velocities are replaced by the given ones; unlike the other ResetPosition
            // overload, this one does not call Activate.
            _vehicle.Body.Orientation = Quaternion.CreateFromRotationMatrix(matrix);
            _vehicle.Body.Position = new Vector3(matrix.Translation.X, matrix.Translation.Y, matrix.Translation.Z);
            _vehicle.Body.LinearVelocity = new Vector3(velocity.X, velocity.Y, velocity.Z);
            _vehicle.Body.AngularVelocity = new Vector3(angularVelocity.X, angularVelocity.Y, angularVelocity.Z);
        }
    }
}
