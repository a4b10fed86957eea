using System;
using System.Collections.Generic;
using Alvatec.InfiniteRunway.Core;
using Alvatec.RenleLix.Native.Core.Physics;
using Aircraft = Alvatec.InfiniteRunway.Core.UserAircraft;

namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// The flight model's side of the player's aircraft: the variable store the cockpit and the
    /// subsystems write, the engines' fuel flows, the gear contact pad and the triggers it acts on.
    /// </summary>
    public class UserAircraft
    {
        public static UserAircraft Instance { get; } = new UserAircraft();

        internal readonly Dictionary<string, Variable> Variables = new Dictionary<string, Variable>();

        public PhysicsUpdateFlags PhysicsFlags { get; set; }

        public ContactPad ContactPad { get; } = new ContactPad();

        public bool HasBeenOnGround { get; private set; }

        public bool OnGround
        {
            get { return Aircraft.Instance != null && Aircraft.Instance.State.IsOnGround; }
        }

        public string Name
        {
            get { return Aircraft.Instance?.AircraftDataModel?.Name; }
        }

        /// <summary>
        /// The aircraft's engines, at least two: an engine it does not have flows nothing.
        /// </summary>
        public Engine[] Engines
        {
            get
            {
                IAircraftEngine[] engines = Aircraft.Instance?.Systems?.Engines ?? new IAircraftEngine[0];
                Engine[] result = new Engine[Math.Max(2, engines.Length)];
                for (int i = 0; i < result.Length; i++)
                    result[i] = new Engine(i < engines.Length ? engines[i] : null);
                return result;
            }
        }

        public Variable GetVariable(string name)
        {
            lock (Variables)
            {
                Variable variable;
                return Variables.TryGetValue(name, out variable) ? variable : null;
            }
        }

        /// <summary>
        /// Sets the variable, made on its first write; updateForGlass is kept for the glass cockpit's
        /// callers, which read the same store.
        /// </summary>
        public void SetVariableValue(string name, object value, bool updateForGlass = false)
        {
            lock (Variables)
            {
                Variable variable;
                if (!Variables.TryGetValue(name, out variable))
                    Variables[name] = variable = new Variable();
                variable.Value = Convert.ToSingle(value);
            }
        }

        /// <summary>
        /// The fuel dumped so far is handed in at the end of the systems' update; the ground
        /// contact of the frame is kept with it.
        /// </summary>
        public void SetFuelDumped(float fuelDumped)
        {
            SetVariableValue("FuelDumped", fuelDumped);
            HasBeenOnGround = OnGround;
        }

        public void TriggerTakeOff()
        {
            SetVariableValue("TakeOff", 1f);
        }

        /// <summary>
        /// The gear retracts once the aircraft is off the ground.
        /// </summary>
        public void TriggerGearRetract()
        {
            if (Aircraft.Instance != null && !OnGround)
                Aircraft.Instance.SetGearState(GearState.Up);
        }
    }
}
