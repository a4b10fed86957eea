using System;
using Alvatec.Framework.Vars;
#if IPHONE
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
using NativeVariable = Alvatec.InfiniteRunway.iOS.Core.Variable;
#else
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
using NativeVariable = Alvatec.RenleLix.Native.Core.Variable;
#endif
namespace Alvatec.InfiniteRunway.Core
{
    public class Gyroscope : ElectricalPoweredSubSystem
    {
        private float spinDrag = 0;
        private float targetRPM = 0;

        public float RPM
        {
            get;
            private set;
        }

        public override void OnPowerOn()
        {
            spinDrag = 0;
            targetRPM = (configuration.Voltage - 40) * 0.00027777865f;
        }

        public override void OnPowerOff()
        {
            spinDrag = 0;
            targetRPM = 0;
        }

        public override void Initialize()
        {
            AircraftSystems.Gyroscope = this;
        }

        public override void Update(float dt)
        {
            if (targetRPM > 0)
            {
                float startRate = configuration.StartRate;
                float currentRPM = RPM;
                if (spinDrag > 0)
                {
                    if ((double)currentRPM >= 55 - 5 && currentRPM <= 55 + 5f)
                    {
                        spinDrag = 0.75f;
                        currentRPM = 55f;
                    }
                    if (InstrumentFaults.Get(InstrumentFaults.InstrumentFault.GyroSpinning))
                    {
                        currentRPM = (startRate > 0 ? (Math.Min(55 - 5, currentRPM + (startRate * dt))) : (Math.Max(0, currentRPM + (startRate * dt))));
                    }
                    else
                    {
                        currentRPM += ((startRate - spinDrag) * dt);
                        if ((double)currentRPM >= 55)
                        {
                            currentRPM = 55f;
                        }
                    }
                }
                else
                {
                    if (InstrumentFaults.Get(InstrumentFaults.InstrumentFault.GyroSpinning))
                    {
                        if ((double)currentRPM <= 55 - 5 || (double)currentRPM >= 55 + 5)
                        {
                            currentRPM += (startRate * dt);
                        }
                    }
                    else
                    {
                        if ((double)currentRPM >= 55 - 5 && (double)currentRPM <= 55 + 5)
                        {
                            spinDrag = 0.75f;
                            currentRPM = 55;
                        }
                        else
                        {
                            currentRPM += (startRate * dt);
                        }
                    }
                }
                RPM = currentRPM;
            }
            else
            {
                RPM = 0;
                spinDrag = 0;
            }

            AircraftSystems.SetVariableValue("InfiniteRunway_Gyro", RPM.ToGyroVariablesN1Value() / 100, true);
            
            if (GetVoltage() >= VoltageLimit)
            {
                UpdateVar("VC_N1", RPM.ToGyroVariablesN1Value());
                if (configuration.Type == "Classic")
                {
                    AircraftSystems.AircraftVar(delegate
                    {
                        NativeUserAircraft.Instance.SetVariableValue("VC_Suction", RPM.ToGyroVariablesN1Value() / 100, updateForGlass: false);
                    });
                }
            }
        }
    }
}
