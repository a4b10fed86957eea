using System;

#if IPHONE
using NativePistonEngine = Alvatec.InfiniteRunway.iOS.Core.PistonEngine;
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
using NativeVariable = Alvatec.InfiniteRunway.iOS.Core.Variable;
#else
using NativePistonEngine = Alvatec.RenleLix.Native.Core.PistonEngine;
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
using NativeVariable = Alvatec.RenleLix.Native.Core.Variable;
#endif

namespace Alvatec.InfiniteRunway.Core
{
    public class Starter : ElectricalPoweredSubSystem
    {
        PistonEngine pistonEngine = null;

        public event EventHandler StarterEngaged
        {
            add
            {
                Native.StarterEngaged += delegate
                {
                    value(this, EventArgs.Empty);
                };
            }

            remove
            {
            }
        }

        public event EventHandler StarterDisengaged
        {
            add
            {
                Native.StarterDisengaged += delegate
                {
                    value(this, EventArgs.Empty);
                };
            }

            remove
            {
            }
        }

        private PistonEngine Engine
        {
            set
            {
                pistonEngine = value;
            }
        }

        public override void OnPowerOn()
        {
            AircraftSystems.AircraftVar(PowerOn);
        }

        public override void OnPowerOff()
        {
            AircraftSystems.AircraftVar(PowerOff);
        }

        public override void Update(float dt)
        {
            NativeVariable nativeEngineStarting = UserAircraft.Instance.GetVariable("vc.starter.engage");
            if (nativeEngineStarting == null)
                return;

            bool engineStarting = nativeEngineStarting.Value > 0.99f;
            NativeUserAircraft.Instance.SetVariableValue("Starter", engineStarting ? 1 : 0);
            AircraftSystems.AircraftVar(delegate
            {
                foreach (var engine in pistonEngine.VirtualizationEngines)
                {
                    var nativeEngine = (NativePistonEngine)engine.Native;
                    nativeEngine.StarterSpeed = engineStarting ? 1.333333f : 0;
                     
                    // Disable the normal starter
                    nativeEngine.SetVariableValue("Starter", 0);
                }
            });

            base.Update(dt);
        }
    }
}
