/*
 * Aircraft-wide system hub that holds the configuration, the user aircraft, the engines, the fuel
 * tanks and the reverse-thrust settings. The constructor stores the configuration and aircraft,
 * then calls CreateFuelTanks. Each Update steps every engine, then the starter system, then the
 * fuel-and-contacts step. UpdateVariable and AutoStart hand off to partial native hooks. Engines
 * must be assigned before Update or AutoStart, because both loop over the engines array, which
 * starts null.
 */
using Alvatec.Physics;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class GenericAircraftSystems : IAircraftSystems
    {
        AircraftConfiguration configuration;
        Autopilot autopilot = null;
        IGPS gps = null;
        IUserAircraft aircraft = null;
        float lastWeightUpdateTime = -2;
        Alvatec.Physics.WeightPointDefinition[] tankWeightPoints;
        bool hasFuelTanks;
        IAircraftEngine[] engines;
        GenericFuelTank[] allFuelTanks;
        GenericFuelTank[] selectedFuelTanks;
        /// <summary>
        /// Set true by the Engines setter when there are more than two engines, or set directly
        /// through HasReverseThrust.
        /// </summary>
        bool hasReverseThrust;
        ReverseThrustRestrictions reverseRestrictions = ReverseThrustRestrictions.None;

        public Autopilot Autopilot
        {
            get
            {
                return autopilot;
            }
            set
            {
                autopilot = value;
            }
        }

        public IGPS GPS
        {
            get
            {
                return gps;
            }
            set
            {
                gps = value;
            }
        }

        public IUserAircraft Aircraft
        {
            get
            {
                return aircraft;
            }
            set
            {
                aircraft = value;
            }
        }

        public virtual void Dispose()
        {
        }

        public GenericAircraftSystems(AircraftConfiguration configuration, IUserAircraft aircraft)
        {
            this.configuration = configuration;
            this.aircraft = aircraft;
            // Runs last, so the configuration and aircraft are already stored when CreateFuelTanks
            // is called.
            CreateFuelTanks(configuration);
        }

        /// <summary>
        /// The engines update; then fuel and the gear contacts.
        /// </summary>
        public virtual void Update(float dt)
        {
            foreach (IAircraftEngine engine in engines)
                engine.Update(dt);
            StarterSystem.Update(dt);
            UpdateFuelAndContacts(dt);
        }

        /// <summary>
        /// Partial method: if no part of the class implements it, the compiler drops both this
        /// declaration and the call in Update.
        /// </summary>
        partial void UpdateFuelAndContacts(float dt);

        public virtual void UpdateVariable(float dt)
        {
            UpdateNativeVariables(dt);
        }

        partial void UpdateNativeVariables(float dt);

        /// <summary>
        /// Starts every engine, at once when the start-up sequence is skipped.
        /// </summary>
        public virtual void AutoStart(bool skipStartupSequence)
        {
            foreach (IAircraftEngine engine in engines)
                engine.AutoStart(skipStartupSequence);
            AutoStartNative(skipStartupSequence);
        }

        partial void AutoStartNative(bool skipStartupSequence);

        public IAircraftEngine[] Engines
        {
            get
            {
                return engines;
            }
            set
            {
                engines = value;
                // This setter can only turn reverse thrust on. Four engines set it true, while one
                // or two engines leave HasReverseThrust unchanged. A null array throws here.
                if (engines.Length > 2)
                {
                    hasReverseThrust = true;
                }
            }
        }

        public GenericFuelTank[] FuelTanks
        {
            get
            {
                return allFuelTanks;
            }
            set
            {
                // An empty array is ignored, so the previous tanks and flags are kept. A null
                // array throws on Length.
                if (value.Length < 1)
                    return;

                hasFuelTanks = true;
                allFuelTanks = value;
                // Both fields now hold the same array instance, so element changes through one
                // show in the other until SelectedFuelTanks is given a new array.
                selectedFuelTanks = allFuelTanks;
                return;
            }
        }

        public GenericFuelTank[] SelectedFuelTanks
        {
            get
            {
                return selectedFuelTanks;
            }
            set
            {
                selectedFuelTanks = value;
            }
        }

        public bool HasReverseThrust
        {
            get
            {
                return hasReverseThrust;
            }
            set
            {
                hasReverseThrust = value;
            }
        }

        public ReverseThrustRestrictions ReverseRestrictions
        {
            get
            {
                return reverseRestrictions;
            }
            set
            {
                reverseRestrictions = value;
            }
        }
    }
}
