using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft's instruments, made from its configuration as an airport makes its scenery's:
    /// each under the aircraft's systems path (aircraft/0/systems/name), its inputs the other
    /// systems named there, its initial states set, shown on its model's instrument surfaces. The
    /// instrument manager draws them every frame; the flight states they read (aircraft/0/course,
    /// ...) are the aircraft's own.
    /// </summary>
    public partial class AircraftBase
    {
        public const string AircraftPath = "aircraft/0/";

        /// <summary>
        /// The flight states the instruments read, by name, each with its unit.
        /// </summary>
        private Dictionary<string, Func<float>> FlightStates => new Dictionary<string, Func<float>>
        {
            // Metres per second over the ground, and the true course in radians.
            ["groundspeed"] = () => State.GroundSpeed,
            ["course"] = () => MathHelper.ToRadians(State.CourseTrue),
        };

        protected void LoadInstruments()
        {
            Instruments = new List<InternalInstrumentDefinition>();
            foreach (var state in FlightStates)
                StateManager.Register(AircraftPath + state.Key, state.Value, value => { });

            foreach (InstrumentConfiguration configuration in Configuration.Instruments ?? new InstrumentConfiguration[0])
            {
                var l = new InternalInstrumentDefinition();
                l.Path = $"{AircraftPath}systems/{configuration.Name}";
                l.Configuration = configuration;
                string[] inputs = (configuration.Inputs ?? new string[0]).Select(input => $"{AircraftPath}systems/{input}").ToArray();
                l.Inputs = inputs.ToList();
                Instruments.Add(l);
                l.Handle = InstrumentManager.Create(configuration.Instrument, l.Path, inputs);
                foreach (StateConfiguration state in configuration.InitialStates ?? new StateConfiguration[0])
                {
                    StateHandle stateHandle = StateManager.GetHandle($"{l.Path}/{state.Name}");
                    if (stateHandle != StateHandle.Invalid)
                    {
                        Type stateType = StateManager.GetStateType(stateHandle);
                        if (stateType == typeof(double))
                            StateManager.SetValue(stateHandle, double.Parse(state.Value));
                        else if (stateType == typeof(string))
                            StateManager.SetValue(stateHandle, state.Value);
                    }
                }

                if (configuration.NodeNames != null && CurrentModel != null)
                    foreach (string nodeName in configuration.NodeNames)
                        InstrumentManager.ApplyInstrument(l.Path, nodeName, CurrentModel);
            }
        }

        /// <summary>
        /// The instruments go with the aircraft, and the flight states it gave them.
        /// </summary>
        partial void DestroyAsync()
        {
            if (Instruments == null)
                return;
            foreach (var instrument in Instruments)
                InstrumentManager.Destroy(instrument.Handle);
            Instruments = null;
            foreach (string state in FlightStates.Keys)
                StateManager.Unregister(AircraftPath + state);
        }
    }
}
