/*
 * A switchable node in the electrical network. It keeps the switch position (IsSwitchOn) apart
 * from whether the node is live (IsOn), and holds the components it feeds, its load, current,
 * voltage and power source. Unlike ElectricalPoweredSubSystem, setting IsOn here calls no power
 * hooks; subclasses such as ElectricalBus work out IsOn in their Update. Its only constructor
 * takes the systems object, so AircraftSystems is set from the start.
 */
using Alvatec.Framework;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Core
{
    public class ElectricalSwitchSubSystem : AircraftSubSystemsBase, IElectricalSubSystemComponent, IElectricalSwitch
    {
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Backing Fields                                                 ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        bool _isSwitchOn;
        bool _isOn;
        /// <summary>
        /// Starts null, so callers assign a list through PoweredSubsystems before anything reads
        /// from it.
        /// </summary>
        List<IElectricalSubSystemComponent> _poweredSubsystems;
        float _electricalLoad;
        IElectricalSubSystemComponent _powerSource;
        float _amps;

        public ElectricalSwitchSubSystem(IAircraftSystems aircraftSystems)
            : base(aircraftSystems)
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Properties                                                     ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public bool IsSwitchOn
        {
            get { return _isSwitchOn; }
            set { _isSwitchOn = value; }
        }

        /// <summary>
        /// A plain store: it raises no OnPowerOn or OnPowerOff, and nothing here ties it to
        /// IsSwitchOn, so turning the switch on does not by itself make the node live.
        /// </summary>
        public bool IsOn
        {
            get { return _isOn; }
            set { _isOn = value; }
        }

        public List<IElectricalSubSystemComponent> PoweredSubsystems
        {
            get { return _poweredSubsystems; }
            set { _poweredSubsystems = value; }
        }

        /// <summary>
        /// ElectricalBus reads this each frame to decide IsOn; this class never changes it itself.
        /// </summary>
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

        /// <summary>
        /// The voltage its power source gives it.
        /// </summary>
        public float Voltage
        {
            get;
            set;
        }

        public float Amps
        {
            get { return _amps; }
            set { _amps = value; }
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Overrides                                                      ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public override void Dispose()
        {
        }

        public void AddPoweredSubSystem(IElectricalSubSystemComponent subsystem)
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Update                                                         ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public override void Update(float dt)
        {
            // ElectricalBus sets IsOn before it calls down to here, and the base Update does
            // nothing.
            base.Update(dt);
        }
    }

}
