using System;
#if IPHONE
using NativeVariable = Alvatec.InfiniteRunway.iOS.Core.Variable;
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
#else
using NativeVariable = Alvatec.RenleLix.Native.Core.Variable;
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
#endif
namespace Alvatec.InfiniteRunway.Core
{
    public class TCAS : ElectricalPoweredSubSystem
    {
        float tcasTimeout = 0;

        public override void Update(float dt)
        {
            base.Update(dt);
            if (VoltageLimit > GetVoltage() ||  (tcasTimeout > 0 && (tcasTimeout -= dt) > 0))
            {
                return;
            }
            var numberOfAircraft = UpdateVar("VC_TCAS.Aircraft", 0f);
            if (numberOfAircraft == null)
            {
                return;
            }
            int slotsFilled = 0;
            AircraftSystems.AircraftVar(delegate
            {
                foreach (var traffic in UserAircraft.Instance.Traffic.Traffic)
                {
                    if (slotsFilled >= 9)
                    {
                        break;
                    }
                    NativeUserAircraft nativeAircraft = NativeUserAircraft.Instance;
                    int slotNumber = slotsFilled + 1;
                    slotsFilled = slotNumber;
                    string name_ = string.Format("VC_TCAS[{0}].{{0}}", slotNumber);
                    Action<string, object> func = delegate(string name, object value)
                    {
                        nativeAircraft.SetVariableValue(string.Format(name_, name), value, true);
                    };
                    double heading;
                    double pitch;
                    double verticalSpeed;
                    double closeTrend;
                    if (!traffic.TryGetValue("heading", out heading) || !traffic.TryGetValue("relative-position", out pitch) || !traffic.TryGetValue("relative-vertical-speed", out verticalSpeed) || !traffic.TryGetValue("relative-position2", out closeTrend))
                    {
                        func("Active", 0f);
                        func("Hdg", 0f);
                        func("CloseTrend", 0f);
                        func("Lat", 0f);
                        func("VSI", 0f);
                        func("Vert", 0f);
                    }
                    else
                    {
                        func("Active", 1f);
                        func("Hdg", heading);
                        func("CloseTrend", closeTrend);
                        func("Lat", pitch);
                        func("VSI", verticalSpeed);
                        double relativeAltitude = InstrumentUtilities.CalculateTCASRelativeAltitude(this, traffic);
                        float value = (float)Math.Floor(InstrumentUtilities.RoundTo(Math.Abs(relativeAltitude), 100.0) / 100.0) * -400f * Math.Sign(relativeAltitude);
                        func("Vert", value);
                    }
                }
                while (slotsFilled < 9)
                {
                    NativeUserAircraft nativeAircraft = NativeUserAircraft.Instance;
                    int slotNumber = slotsFilled + 1;
                    slotsFilled = slotNumber;
                    string format = string.Format("VC_TCAS[{0}].{{0}}", slotNumber);
                    nativeAircraft.SetVariableValue(string.Format(format, "Active"), 0f, true);
                    nativeAircraft.SetVariableValue(string.Format(format, "Hdg"), 0f, true);
                    nativeAircraft.SetVariableValue(string.Format(format, "CloseTrend"), 0f, true);
                    nativeAircraft.SetVariableValue(string.Format(format, "Lat"), 0f, true);
                    nativeAircraft.SetVariableValue(string.Format(format, "VSI"), 0f, true);
                    nativeAircraft.SetVariableValue(string.Format(format, "Vert"), 0f, true);
                }
            });
        }
    }
}
