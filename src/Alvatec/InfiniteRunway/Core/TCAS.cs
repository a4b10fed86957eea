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
            int num = 0;
            AircraftSystems.AircraftVar(delegate
            {
                foreach (var traffic2 in UserAircraft.Instance.Traffic.Traffic)
                {
                    if (num >= 9)
                    {
                        break;
                    }
                    NativeUserAircraft instance2 = NativeUserAircraft.Instance;
                    int num2 = num + 1;
                    num = num2;
                    string name_ = string.Format("VC_TCAS[{0}].{{0}}", num2);
                    Action<string, object> func = delegate(string name, object value)
                    {
                        instance2.SetVariableValue(string.Format(name_, name), value, true);
                    };
                    double heading;
                    double pitch;
                    double verticalSpeed;
                    double num3;
                    if (!traffic2.TryGetValue("heading", out heading) || !traffic2.TryGetValue("relative-position", out pitch) || !traffic2.TryGetValue("relative-vertical-speed", out verticalSpeed) || !traffic2.TryGetValue("relative-position2", out num3))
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
                        func("CloseTrend", num3);
                        func("Lat", pitch);
                        func("VSI", verticalSpeed);
                        double num4 = InstrumentUtilities.CalculateTCASRelativeAltitude(this, traffic2);
                        float value = (float)Math.Floor(InstrumentUtilities.RoundTo(Math.Abs(num4), 100.0) / 100.0) * -400f * Math.Sign(num4);
                        func("Vert", value);
                    }
                }
                while (num < 9)
                {
                    NativeUserAircraft instance3 = NativeUserAircraft.Instance;
                    int num2 = num + 1;
                    num = num2;
                    string format = string.Format("VC_TCAS[{0}].{{0}}", num2);
                    instance3.SetVariableValue(string.Format(format, "Active"), 0f, true);
                    instance3.SetVariableValue(string.Format(format, "Hdg"), 0f, true);
                    instance3.SetVariableValue(string.Format(format, "CloseTrend"), 0f, true);
                    instance3.SetVariableValue(string.Format(format, "Lat"), 0f, true);
                    instance3.SetVariableValue(string.Format(format, "VSI"), 0f, true);
                    instance3.SetVariableValue(string.Format(format, "Vert"), 0f, true);
                }
            });
        }
    }
}
