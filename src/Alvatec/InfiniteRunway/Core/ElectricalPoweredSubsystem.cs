/*
 * Base for subsystems that draw electrical power. It keeps the voltage, current, load and power
 * source that other parts of the electrical network read and write. Each change of IsOn becomes a
 * call to OnPowerOn or OnPowerOff, which subclasses override. Its Update only passes on to
 * AircraftSubSystemsBase, so these values change only when other code sets them.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public class ElectricalPoweredSubSystem : AircraftSubSystemsBase, IElectricalSubSystemComponent
    {   
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Properties                                                     ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////
        bool _isOn;
        float _electricalLoad;
        IElectricalSubSystemComponent _powerSource;
        float _voltage;
        float _amps;

        public ElectricalPoweredSubSystem(IAircraftSystems aircraftSystems)
            : base(aircraftSystems)
        {
        }

        public ElectricalPoweredSubSystem()
        {
        }

        /// <summary>
        /// The subsystem's settings; whoever makes it gives them.
        /// </summary>
        protected internal SubSystemConfiguration configuration = new SubSystemConfiguration();

        /// <summary>
        /// The least voltage the subsystem works on; a supply below it does not run it.
        /// </summary>
        public float VoltageLimit { get; set; }

        public OverVoltageType OverVoltageType { get; set; }

        /// <summary>
        /// Returns the stored Voltage as it is, without comparing it with VoltageLimit or looking
        /// at IsOn.
        /// </summary>
        public float GetVoltage()
        {
            return Voltage;
        }

        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                // The hooks fire once per transition, so assigning the value already held calls
                // neither. The field changes before the hook runs, so a handler that reads IsOn
                // sees the new state.
                if (value != _isOn)
                {
                    _isOn = value;

                    if (_isOn)
                        OnPowerOn();
                    else
                        OnPowerOff();
                }
            }
        }

        public float ElectricalLoad
        {
            get { return _electricalLoad; }
            set { _electricalLoad = value; }
        }

        public IElectricalSubSystemComponent PowerSource 
        { 
            get { return _powerSource; }
            set { _powerSource = value; }
        }

        public float Voltage
        {
            get { return _voltage; }
            set { _voltage = value; }
        }

        public float Amps
        {
            get { return _amps; }
            set { _amps = value; }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Both hooks are empty here. The IsOn setter calls them, and Alternator, FuelPump and
        /// G1000GDU override them and call back into them.
        /// </summary>
        public virtual void OnPowerOn()
        {
        }

        public virtual void OnPowerOff()
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Update                                                         ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public override void Update(float dt)
        {
            base.Update(dt);
        }
    }
}
