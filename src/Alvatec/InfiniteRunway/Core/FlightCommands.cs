using System.Collections.Generic;
using System.ComponentModel;
using Alvatec.Framework;
using Alvatec.Input;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A collection of flight command axes.
    /// </summary>
    public class FlightCommands
    {
        /// <summary>
        /// Each axis property is assigned once in the constructor and that same instance is put
        /// into Axes, so replacing one through its setter afterwards leaves Axes holding the
        /// earlier instance.
        /// </summary>
        public FlightCommandAxis RollAxis { get; set; }
        public FlightCommandAxis PitchAxis { get; set; }
        public FlightCommandAxis YawAxis { get; set; }
        public FlightCommandAxis ElevatorTrimAxis { get; set; }
        public FlightCommandAxis RudderTrimAxis { get; set; }
        public FlightCommandAxis AileronTrimAxis { get; set; }
        public FlightCommandAxis ThrottleAxis { get; set; }
        public FlightCommandAxis MixtureAxis { get; set; }
        public FlightCommandAxis PropellerAxis { get; set; }

        private List<FlightCommandAxis> _axes;
        /// <summary>
        /// Read-only property that is set only by the constructor; callers can change the list's
        /// contents but not swap the list.
        /// </summary>
        public List<FlightCommandAxis> Axes { get; }

        public FlightCommands()
        {
            Axes = new List<FlightCommandAxis>();
            // Every axis receives this collection as its owner, so each one can reach its sibling
            // axes through FlightCommands.
            RollAxis = new FlightCommandAxis("Roll", "Roll", this);
            PitchAxis = new FlightCommandAxis("Pitch", "Pitch", this);
            YawAxis = new FlightCommandAxis("Yaw", "Yaw", this);
            ElevatorTrimAxis = new FlightCommandAxis("Elevator Trim", "Elevator Trim", this);
            RudderTrimAxis = new FlightCommandAxis("Rudder Trim", "Rudder Trim", this);
            AileronTrimAxis = new FlightCommandAxis("Aileron Trim", "Aileron Trim", this);
            ThrottleAxis = new FlightCommandAxis("Throttle", "Throttle", this);
            MixtureAxis = new FlightCommandAxis("Mixture", "Mixture", this);
            // All nine axes must exist before AddCommands runs, or Axes would get null entries.
            PropellerAxis = new FlightCommandAxis("Propeller RPM", "Propeller RPM", this);
            // Axes is filled last so it only ever holds the fully built axis instances.
            AddCommands();
        }

        /// <summary>
        /// The order added here is the order in which Axes is enumerated: roll, pitch, yaw, then
        /// the three trims, then throttle, mixture and propeller.
        /// </summary>
        void AddCommands()
        {
            Axes.Add(RollAxis);
            Axes.Add(PitchAxis);
            Axes.Add(YawAxis);
            Axes.Add(ElevatorTrimAxis);
            Axes.Add(RudderTrimAxis);
            Axes.Add(AileronTrimAxis);
            Axes.Add(ThrottleAxis);
            Axes.Add(MixtureAxis);
            Axes.Add(PropellerAxis);
        }

        public FlightCommands(FlightCommands commands)
        {
        }

        /// <summary>
        /// The commands the aircraft is flown with this frame: Roll, Pitch and Rudder from -1 to 1,
        /// Thrust from 0 (idle) to 1 (full). Update takes them from the axes; the autopilot then
        /// changes them.
        /// </summary>
        public float Roll { get; set; }
        public float Pitch { get; set; }
        public float Rudder { get; set; }
        public float Thrust { get; set; }

        /// <summary>
        /// Flap deflection asked for, 0 to 1 of the flaps' range; ActualFlapsAmount is where the
        /// flaps are.
        /// </summary>
        public float FlapsAmount { get; set; }
        public float ActualFlapsAmount { get; set; }

        public float Aibreakes { get; set; }
        public float SpeedBrakes { get; set; }
        public bool Fold { get; set; }

        /// <summary>
        /// Reads the axes (each from -1000 to 1000) into the commands. The throttle axis reads
        /// 1000 at idle and -1000 at full power, as a throttle lever's axis does.
        /// </summary>
        public void Update(float dt)
        {
            foreach (FlightCommandAxis axis in Axes)
                axis.Update(dt);
            Roll = RollAxis.Value / 1000f;
            Pitch = PitchAxis.Value / 1000f;
            Rudder = YawAxis.Value / 1000f;
            Thrust = (1000f - ThrottleAxis.Value) / 2000f;
        }

        #region Network

        public void SetNetworkJoystickAxes()
        {
            
        }

        #endregion
    }

    /// <summary>
    /// An axis command.
    /// </summary>
    public class FlightCommandAxis : NotifyPropertyChangedObject
    {
        int _deadZone;
        string _name;
        /// <summary>
        /// The colour an axis row shows behind its value; none by default.
        /// </summary>
        public Microsoft.Xna.Framework.Color? BackgroundColor { get; set; }
        public int DeadZone
        {
            set
            {
                _deadZone = value;
            }
        }
        /// <summary>
        /// Changes raise a property change notification through SetProperty; only the constructor
        /// can set it.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            private set
            {
                SetProperty(ref _name, value);
            }
        }
        bool enableOverride;
        /// <summary>
        /// Uses SetProperty so bound listeners are told when override is switched on or off;
        /// OverrideValue and AdditionalValue assign their fields without notifying.
        /// </summary>
        public bool Override
        {
            set
            {
                SetProperty(ref enableOverride, value);
            }
        }
        float _overrideValue;
        public float OverrideValue
        {
            get
            {
                return _overrideValue;
            }
            set
            {
                _overrideValue = value;
            }
        }

        float _AdditionalValue;
        public float AdditionalValue
        {
            set
            {
                _AdditionalValue = value;
            }
        }
        public bool Inverse { get; set; }
      
        float internalValue;
        /// <summary>
        /// The axis' value as of the last Update, from -1000 to 1000.
        /// </summary>
        public float Value
        {
            get
            {
                return internalValue;
            }
            set
            {
                internalValue = value;
            }
        }

        /// <summary>
        /// Gets the value of the axis.
        /// </summary>
        public float AxisValue
        {
            get
            {
                return _axis == null ? 0 : _axis.Value;
            }
        }

        /// <summary>
        /// The override value while Override is set, else the controller axis with its dead zone
        /// and sensitivity; then inverted if asked, plus the additional value.
        /// </summary>
        public void Update(float dt)
        {
            float value = enableOverride ? _overrideValue : AxisValue;
            if (!enableOverride && EnableDeadZone && System.Math.Abs(value) < _deadZone)
                value = 0;
            if (!enableOverride && EnableSensitivity)
                value *= sensitivity;
            internalValue = (Inverse ? -value : value) + _AdditionalValue;
        }

        string _description;
        /// <summary>
        /// Public to write but private to read, so only this class reads the description back.
        /// </summary>
        public string Description
        {
            private get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        IControllerAxis _axis;
        /// <summary>
        /// Public to bind but private to read, so outside code can assign a controller axis without
        /// getting the current one back.
        /// </summary>
        public IControllerAxis Axis
        {
            private get
            {
                return _axis;
            }
            set
            {
                _axis = value;                
            }
        }

        public FlightCommands FlightCommands { get; set; }

        void ValidateSelection(IControllerAxis oldAxis, IControllerAxis newAxis)
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightCommandAxis"/> class.
        /// </summary>
        /// <param name="name">The name of the axis.</param>
        public FlightCommandAxis(string name, string description, FlightCommands flightCommands)
        {
            // Name goes through its private setter, so constructing an axis also raises a change
            // notification for it.
            Name = name;
            Description = description;
            // Back reference to the owning collection; it may be null if the caller passes none.
            FlightCommands = flightCommands;            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FlightCommandAxis"/> class.
        /// </summary>
        /// <param name="flightCommandAxis">The axis to copy.</param>
        public FlightCommandAxis(FlightCommandAxis flightCommandAxis)
        {            
        }

        string _group;

        public string Group
        {
            get { return _group; }
            set
            {
                _group = value;
            }
        }
        float sensitivity;

        /// <summary>
        /// Stored as given with no clamping, so any float, including zero or negative, is kept.
        /// </summary>
        public float Sensitivity {
            get
            {
                return sensitivity;
            }
            set
            {
                sensitivity = value;
            }
        }

        /// <summary>
        /// Both flags default to false, so a new axis has dead zone and sensitivity turned off
        /// until they are set.
        /// </summary>
        public bool EnableDeadZone { get; set; }
        public bool EnableSensitivity { get; set; }
    }
}
