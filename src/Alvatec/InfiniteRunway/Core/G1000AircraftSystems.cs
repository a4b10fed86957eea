/*
 * Holds the avionics side of a glass-cockpit aircraft. ElectricalBus is a switch node that is live
 * only while its load is above 2.0, and G1000GDU is a display unit with the powered-subsystem
 * on/off hooks. G1000AircraftSystems extends GenericAircraftSystems with two avionics buses and
 * two display units (PFD and MFD), which outside code can read but not set. Its Update and
 * AutoStart pass straight to the base class. The bus and display fields are set only through
 * private setters, so they stay null until code inside the class assigns them.
 */
using Alvatec.Framework;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A bus whose live state follows its load alone; IsSwitchOn is not consulted.
    /// </summary>
    public class ElectricalBus : ElectricalSwitchSubSystem
    {
        public ElectricalBus(IAircraftSystems aircraftSystems)
            : base(aircraftSystems)
        {
        }

        public override void Update(float dt)
        {
            // The bus is live only above 2.0: a load of exactly 2.0 leaves it off, and 2.5 turns
            // it on. It is set before the base Update, and as a plain store it raises no power
            // hooks.
            IsOn = ElectricalLoad > 2.0f;
            base.Update(dt);
        }
    }

    public class G1000AircraftSystems : GenericAircraftSystems
    {
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Backing Fields                                                 ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        ElectricalBus _avionicsBus1;
        ElectricalBus _avionicsBus2;

        G1000GDU _pfd;
        G1000GDU _mfd;

        /// <summary>
        /// Both arguments go to GenericAircraftSystems; the buses and displays are not created
        /// here.
        /// </summary>
        public G1000AircraftSystems(AircraftConfiguration configuration, IUserAircraft aircraft)
            : base(configuration, aircraft)
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Properties                                                     ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////


        public ElectricalBus AvionicsBus1
        {
            get { return _avionicsBus1; }
            // The private setters mean only this class can replace the buses and displays; other
            // code can only read them.
            private set { _avionicsBus1 = value; }
        }

        public ElectricalBus AvionicsBus2
        {
            get { return _avionicsBus2; }
            private set { _avionicsBus2 = value; }
        }

        public G1000GDU PFD
        {
            get { return _pfd; }
            private set { _pfd = value; }
        }

        public G1000GDU MFD
        {
            get { return _mfd; }
            private set { _mfd = value; }
        }
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Update                                                         ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public override void Update(float dt)
        {
            // Passes the frame to GenericAircraftSystems unchanged.
            base.Update(dt);
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Auto-Start                                                     ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public override void AutoStart(bool skipStartupSequence)
        {
            base.AutoStart(skipStartupSequence);
        }
    }

    /// <summary>
    /// A display unit with no behaviour beyond ElectricalPoweredSubSystem; PFD and MFD both use
    /// this type.
    /// </summary>
    public class G1000GDU : ElectricalPoweredSubSystem
    {
        public G1000GDU(IAircraftSystems aircraftSystems)
            : base(aircraftSystems)
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Overrides                                                      ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public override void OnPowerOn()
        {
            // Runs when the unit's IsOn turns true; the base hook is empty.
            base.OnPowerOn();
        }

        public override void OnPowerOff()
        {
            base.OnPowerOff();
        }
    }
}
