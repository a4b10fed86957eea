using System;
using Alvatec.InfiniteRunway;
using Alvatec.Physics;
#if IPHONE
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
using NativeVariable = Alvatec.InfiniteRunway.iOS.Core.Variable;
#else
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
using NativeVariable = Alvatec.RenleLix.Native.Core.Variable;
#endif

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Fuel dumping and consumption as the native flight model reports them.
    /// </summary>
    public partial class GenericFuelTank
    {
        private FuelDumpState fuelDumpState;

        public FuelDumpState FuelDumpState
        {
            get
            {
                return fuelDumpState;
            }
            set
            {
                fuelDumpState = value;
            }
        }

        public override void Update(float dt)
        {
            if (BugFixes.EnableBugFixes)
            {
                const double _kgPerGallon = 2.7248; // kg per gallon of aviation fuel
                double consumedDelta = 0;
                double maxConsumed = ((_remaining * _kgPerGallon) / dt) * 60;
                NativeUserAircraft nativeUA = NativeUserAircraft.Instance;
                double fuelFlowDelta = nativeUA.Engines[0].FuelFlow + nativeUA.Engines[1].FuelFlow; // kg/s
                double maxDelta = (maxConsumed * 0.001) + ((maxDumpPerMin / 60));
                double usedFuelDelta = ((fuelFlowDelta * dt) / _kgPerGallon);

                if (maxDelta > 0)
                {
                    double actualFuelFlow = fuelFlowDelta * _kgPerGallon * 60; // kg/min
                    SimLogger.Log("[BUGFIX][FUEL 006] Actual fuel flow = {0} | max consumed = {1}  | max dump = {2}", actualFuelFlow, maxConsumed, maxDumpPerMin);
                    SimLogger.Log("[BUGFIX][FUEL 006] Calculated fuel flow = {0} | dt = {1}  | dumped delta = {2}", (float)(fuelFlowDelta * _kgPerGallon * 60), dt, ((maxDumpPerMin / 60)) );

                    // Dumping is active
                    if (usedFuelDelta < maxDelta)
                        consumedDelta = maxDelta;
                    else
                    {
                        SimLogger.Log("[BUGFIX][FUEL 006] Used fuel {0} exceeds fuel that has to be dumped {1}: {2}", usedFuelDelta, maxDelta, nativeUA.Name);

                        if (usedFuelDelta > (maxDelta * 2f) )
                        {
                            consumedDelta = maxDelta;
                        }
                        else
                        { 
                            consumedDelta = usedFuelDelta;
                            SimLogger.Log("[BUGFIX][FUEL 006] Aircraft applied max fuel consumption to ensure dumping");
                        }
                    }

                }
                else
                {
                    double fuelFlow = (nativeUA.Engines[0].FuelFlow + nativeUA.Engines[1].FuelFlow) / _kgPerGallon;
                    if (fuelDumpState != 0)
                    {
                        fuelFlow += (double)maxDumpPerMin / 60 / _kgPerGallon;
                        Consumed += Math.Max(0, Math.Min(_remaining, fuelFlow * dt));
                    }
                    else
                    {   // Not in fuel dump state
                        if ((Consumed < ConsumptionStartValue))
                            Consumed += Math.Max(0, Math.Min(_remaining, fuelFlow * dt));
                    }
                
                    
                }

                // Ensure we have enough fuel left
                if ((float)consumedDelta > (float)_remaining)
                {
                    SimLogger.Log("[BUGFIX][FUEL 006] {0} not enough fuel left = {1} > {2}", nativeUA.Name, (float)consumedDelta, (float)_remaining);
                    Consumed = _capacity + 0.01;
                    nativeUA.TriggerTakeOff();
                }
                else if ((float)Consumed == (float)_remaining)
                {
                    Consumed = _capacity + 0.01;
                }
                else
                    Consumed += consumedDelta;
            }
            else
            {   // No Bugfix
                if ((maxDumpPerMin > 0 && (_remaining <= 0 || (fuelDumpState == FuelDumpState.None && Consumed >= ConsumptionStartValue))) || (disableFuelConsumption && _level <= 0))
                {
                    return;
                }
                float kgPerGallon = 2.7248f;
                double remainingKg = _remaining * kgPerGallon;
                NativeUserAircraft nativeUA = NativeUserAircraft.Instance;
                double fuelFlow = (nativeUA.Engines[0].FuelFlow + nativeUA.Engines[1].FuelFlow);
                if (maxDumpPerMin > 0)
                {
                    fuelFlow += (double)maxDumpPerMin / 60;
                }
               

               
                if (name == "LowFuel" || _remaining == _capacity)
                {
                    Consumed = 0;
                }
                if (Consumed > 0 && remainingKg < Consumed)
                {
                    SimLogger.Log("[FUEL-C] {0} not enough fuel left = {1} > {2}", nativeUA.Name, (float)Consumed, (float)remainingKg);
                    Consumed = _capacity + 0.01;
                    nativeUA.TriggerTakeOff();
                    return;
                }
                if (maxDumpPerMin > 0)
                {
                    SimLogger.Log("[FUEL-C] {0} is dumping  dumped = {6} dt = {1} | maxDumpPerMin = {2} | ff = {3} | computed = {4} | consumed = {5}", name, dt, maxDumpPerMin, fuelFlow, (float)(fuelFlow / kgPerGallon), (float)(0 / (double)dt), 0 * dt);
                }
                else
                {
                    SimLogger.Log("[FUEL-C] {0} not dumping {1}", name, (float)Consumed);
                    Consumed += Math.Max(0, Math.Min(_remaining, (fuelFlow / kgPerGallon) * dt));
                }

                SimLogger.Log("[FUEL-C] Capacity = {0} Remaining = {1} Consumed = {2}", _capacity, _remaining, Consumed);
            }

            UpdateVar("Consumed", (float)Consumed / (float)_capacity);
            UpdateVar("Level", (float)_remaining / (float)_capacity);
        }
    }
}
