/*
 * Decides, once per frame, whether a single exterior aircraft light is lit, from a running time
 * total, the light's type, the aircraft definition's identifier and switch states held in a
 * LightSwitches object. Callers construct the light, call LinkState so beacon, strobe-beacon, nav
 * and landing types capture the switch state they follow, then call Update with each frame's
 * elapsed time and read IsOn. Landing lights mirror a switch, while every other handled type
 * flashes through a two-phase loop. While lit, a light goes dark when its TableInterpolator timer
 * reports completion; while dark, it relights only once that same timer has completed and its
 * switch conditions hold, replacing the timer with a new one that starts at the current time. The
 * timer fields belong to each light, and the type and identifier choose which field, and which
 * arguments, a branch uses.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ProtoBuf;
using System.Runtime.CompilerServices;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// An exterior aircraft light whose on and off state is driven each frame by table timers. The
    /// flash pattern depends on the light type, the aircraft identifier and the electrical states.
    /// </summary>
    public partial class AircraftLight
    {
        /// <summary>
        /// Protected, so derived types can read the same clock the timers use. Its units are
        /// whatever the caller passes as dt: with dt of 0.016 each frame, 60 calls bring it to
        /// about 0.96.
        /// </summary>
        protected float time;


        /// <summary>
        /// Public field with no logic attached; Update neither reads nor writes it.
        /// </summary>
        public float Distance;
        /// <summary>
        /// Starts false. The private setter leaves Update as the only writer here, so the value
        /// reflects the last Update call rather than the current switch positions.
        /// </summary>
        public bool IsOn { get; private set; }

        /// <summary>
        /// Source of every switch state the light reads. The constructors set it and nothing here
        /// replaces it, so LinkState and Update always consult the same object.
        /// </summary>
        LightSwitches electricalComponent;
        bool directional;

        /// <summary>
        /// This constant is public, so changing it affects every caller that reads it.
        /// </summary>
        public const float MaxLightRange = 0.01f;

        /// <summary>
        /// Chooses both LinkState's switch and Update's branch. The Type setter can change it after
        /// LinkState has run, which leaves lightsSystemState chosen for the old type until
        /// LinkState is called again.
        /// </summary>
        AircraftLightingType type;

        /// <summary>
        /// Read by Update's landing branch and by its final catch-all branch; the strobe and logo
        /// branches go to electricalComponent directly instead.
        /// </summary>
        LightSwitch lightsSystemState;

        /// <summary>
        /// Color can be written but not read back through a property, while HdrColor offers both;
        /// Update uses neither.
        /// </summary>
        Color color;
        Color hdrColor;
        /// <summary>
        /// Unlike the camera definition's properties, these setters raise no notifications; the
        /// equality test only skips storing an identical value.
        /// </summary>
        public bool Directional { get { return directional; } set { if (directional != value) { directional = value; } } }
        public AircraftLightingType Type { get { return type; } set { if (type != value) { type = value; } } }
        public Color Color { set { if (color != value) { color = value; } } }
        public Color HdrColor { get { return hdrColor; } set { if (hdrColor != value) { hdrColor = value; } } }

        /// <summary>
        /// Update neither reads nor replaces these three tables.
        /// </summary>
        Alvatec.Framework.TableInterpolator distanceInterpolator;
        Alvatec.Framework.TableInterpolator fovInterpolator;
        Alvatec.Framework.TableInterpolator atmosphereColorInterpolator;
        /// <summary>
        /// Update reads and replaces beaconInterpolator and strobeInterpolator, but only reads
        /// fastBeaconInterpolator and never assigns it; that field times the end of a lit flash
        /// after the gating dependant state drops.
        /// </summary>
        protected Alvatec.Framework.TableInterpolator beaconInterpolator;
        protected Alvatec.Framework.TableInterpolator fastBeaconInterpolator;
        protected Alvatec.Framework.TableInterpolator strobeInterpolator;

        /// <summary>
        /// Scale can be read back, while the other three scale values can only be written. Update
        /// uses none of them.
        /// </summary>
        float scale;
        float ambientLightScale;
        float flashingLightScale;
        float generalScale;

        public float Scale { get { return scale; } set { if (scale != value) scale = value; } }
        public float AmbientLightScale { set { if (ambientLightScale != value) ambientLightScale = value; } }
        public float FlashingLightScale { set { if (flashingLightScale != value) flashingLightScale = value; } }
        public float GeneralScale { set { if (generalScale != value) generalScale = value; } }

        /// <summary>
        /// Set only by the second constructor; a light built with the position overload leaves it
        /// null.
        /// </summary>
        ModelBone modelBone;
        AircraftBase aircraft;

        /// <summary>
        /// Timers for the nav lights' LED-style flashing: ledBeaconInterpolator for the 777 family,
        /// and ledStrobeInterpolator for identifiers that no other nav branch matches.
        /// </summary>
        Alvatec.Framework.TableInterpolator ledStrobeInterpolator;
        Alvatec.Framework.TableInterpolator ledBeaconInterpolator;


        /// <summary>
        /// Used only on the 777 family: the strobe timer by strobe-beacon lights, the beacon timer
        /// by beacon lights.
        /// </summary>
        Alvatec.Framework.TableInterpolator strobe777Interpolator;
        Alvatec.Framework.TableInterpolator beacon777Interpolator;

        /// <summary>
        /// 737 family timers. beacon737Interpolator serves both the beacon branch, with four
        /// arguments, and the nav branch, with 0.6 and 0.9.
        /// </summary>
        protected Alvatec.Framework.TableInterpolator strobe737Interpolator;
        protected Alvatec.Framework.TableInterpolator tailStrobe737Interpolator;
        protected Alvatec.Framework.TableInterpolator beacon737Interpolator;

        /// <summary>
        /// beaconA350Interpolator is restarted by three branches with different arguments: the A350
        /// beacon, the A350 nav light and the 777 WCF nav light. Because each light has its own
        /// fields, this reuse only carries a running timer from one branch to another when Type
        /// changes on a live light.
        /// </summary>
        protected Alvatec.Framework.TableInterpolator strobeA350Interpolator;
        protected Alvatec.Framework.TableInterpolator tailStrobeA350Interpolator;
        protected Alvatec.Framework.TableInterpolator beaconA350Interpolator;

        /// <summary>
        /// beaconB757Interpolator times the 757 beacon, strobe-beacon and nav lights alike, always
        /// with 0.325 and 0.65; strobeB757Interpolator is restarted only by the 757 strobe-beacon
        /// branch and never ends a flash.
        /// </summary>
        protected Alvatec.Framework.TableInterpolator strobeB757Interpolator;
        protected Alvatec.Framework.TableInterpolator beaconB757Interpolator;

        private bool projectsOnGround;
        private float minimumRenderSize;

        /// <summary>
        /// Write-only; nothing in this class reads projectsOnGround.
        /// </summary>
        public bool ProjectsOnGround { set { if (projectsOnGround != value) { projectsOnGround = value; } } }

        public float MinimumRenderSize { get { return minimumRenderSize; } set { if (minimumRenderSize != value) { minimumRenderSize = value; } } }

        string name;
        public string Name { get { return name; } set { if (name != value) { name = value; } } }

        #region Constructors

        /// <summary>
        /// Builds a light from a position, but the position argument is not stored, modelBone stays
        /// null, and time, IsOn and every timer start at their defaults.
        /// </summary>
        public AircraftLight(AircraftBase aircraft, AircraftLightingType type, Vector3 position, LightSwitches electricalComponent)
        {
            this.aircraft = aircraft;
            this.type = type;
            this.electricalComponent = electricalComponent;            
        }

        /// <summary>
        /// Same as the overload above, but also keeps the model bone. Neither constructor calls
        /// LinkState, so callers have to call it before Update for linked types.
        /// </summary>
        public AircraftLight(AircraftBase aircraft, AircraftLightingType type, LightSwitches electricalComponent, ModelBone modelBone)
        {
            this.modelBone = modelBone;
            this.aircraft = aircraft;
            this.type = type;
            this.electricalComponent = electricalComponent;
        }

        #endregion

        #region Methods

        /// <summary>
        /// This must run before Update for beacon and nav lights, because their branch reads
        /// lightsSystemState. Strobe and logo types leave it unset and read the electrical
        /// component directly.
        /// </summary>
        public void LinkState()
        {
            // Beacon and StrobeBeacon both follow BeaconLightsState, so one beacon switch drives
            // both kinds.
            if (type == AircraftLightingTypeExtentions.Beacon || type == AircraftLightingTypeExtentions.StrobeBeacon)
            {
                lightsSystemState = electricalComponent.BeaconLightsState;
            }
            else if (type == AircraftLightingTypeExtentions.LeftNav || type == AircraftLightingTypeExtentions.RightNav)
            {
                // Left and right nav lights share NavigationLightState.
                lightsSystemState = electricalComponent.NavigationLightState;
            }
            else if (type == AircraftLightingTypeExtentions.LeftWingStrobe || type == AircraftLightingTypeExtentions.RightWingStrobe || type == AircraftLightingTypeExtentions.TailStrobe)
            {
            }
            else if (type == AircraftLightingType.LogoLeft || type == AircraftLightingType.LogoRight)
            {
            }
            else if (type == AircraftLightingType.LandingLight)
            {
                // Landing lights take LandingLightsState; a type not named in this method leaves
                // lightsSystemState as it was.
                lightsSystemState = electricalComponent.LandingLightsState;
            }
        }

        /// <summary>
        /// Advances the clock by dt, then sets IsOn. The branches are tried in the order landing,
        /// wing and tail strobe, logo, then a catch-all that reads lightsSystemState, so a type
        /// matched early never reaches a later branch. A dt of zero re-checks the switches without
        /// letting any running timer progress.
        /// </summary>
        internal void Update(float dt)
        {
            // Time accumulates from construction and is never reset. Every timer compares against
            // this running total.
            time += dt;

            // Landing lights shine steadily while their switch has power.
            if (type == AircraftLightingType.LandingLight)
                IsOn = lightsSystemState.DependantStates[0].State == ElectricalSystemState.On;

            // Strobe types follow a gate-then-switch pattern. DependantStates[0] acts as a gate:
            // when it is off, the light is forced off. When it is on, the light turns on only
            // while StrobeLightsState itself is on.
            else if ((type == AircraftLightingTypeExtentions.LeftWingStrobe) || (type == AircraftLightingTypeExtentions.RightWingStrobe) || (type == AircraftLightingTypeExtentions.TailStrobe))
            {
                // This requires at least one dependant state. An empty list throws here.
                if (electricalComponent.StrobeLightsState.DependantStates[0].State == ElectricalSystemState.On)
                {
                    // Switching StrobeLightsState off does not cut a lit flash short here; only
                    // timer completion or the gate dropping turns the light off.
                    if (IsOn)
                    {
                        // An on flash ends when its timer completes. A new timer starts only once
                        // the previous one has also completed, so flashes never overlap.
                        bool stopFlashing = strobeInterpolator.IsComplete(time);

                        if (stopFlashing)
                            IsOn = false;
                    }
                    else if (electricalComponent.StrobeLightsState.State == ElectricalSystemState.On)
                    {
                        // This is the timer that ended the previous flash, so a light switched off
                        // in one Update can relight in the next. With dt of 0.016, a flash ending
                        // at time 1.000 may restart at 1.016, a dark gap of one frame.
                        bool startFlashing = strobeInterpolator.IsComplete(time);

                        // The new timer starts at the current time, not at the moment the old one
                        // completed, so any overshoot between completion and this Update is
                        // dropped rather than carried into the next cycle.
                        if (startFlashing)
                        {
                            // A new flash timer is started at the current time. The five arguments
                            // set the strobe cycle.
                            strobeInterpolator = new Alvatec.Framework.TableInterpolator(time, 0.25, 1.0, 0.25, 0.25, 1.0);

                            IsOn = true;
                        }
                    }
                }
                else
                {
                    // With the gate off the light goes off at once, even in the middle of a flash,
                    // and the running timer is left as it is.
                    IsOn = false;
                }
            }
            else if (type == AircraftLightingType.LogoLeft || type == AircraftLightingType.LogoRight)
            {

                // Logo lights use the same gate as strobes, but are keyed to LogoLightState and
                // share beaconInterpolator.
                if (electricalComponent.LogoLightState.DependantStates[0].State == ElectricalSystemState.On)
                {
                    if (IsOn)
                    {
                        // LogoLightState is not checked in this half, so once lit a logo light
                        // stays lit until beaconInterpolator completes, even if that switch goes
                        // off.
                        bool zero = beaconInterpolator.IsComplete(time);
                        if (zero)
                            IsOn = false;
                    }
                    else if (electricalComponent.LogoLightState.State == ElectricalSystemState.On)
                    {
                        bool zero = beaconInterpolator.IsComplete(time);

                        // With the gate on but LogoLightState off, the timer runs out and the
                        // light waits; switching LogoLightState back on then lights it in that
                        // same Update.
                        if (zero)
                        {
                            // The logo lights reuse beaconInterpolator. Changing this timer also
                            // affects the generic beacon branch, which reads the same field.
                            beaconInterpolator = new Alvatec.Framework.TableInterpolator(time, 0.5, 0.5);

                            IsOn = true;
                        }
                    }
                }
                else
                {
                    // As with the strobe gate, dropping the logo gate switches the light off
                    // immediately.
                    IsOn = false;
                }
            }
            else
            {
                // All other types read the state picked in LinkState. A light of an unlinked type
                // reaching this point throws.
                if (lightsSystemState.DependantStates[0].State == ElectricalSystemState.On)
                {
                    // From here Beacon, StrobeBeacon and the remaining linked types each run a
                    // ladder of identifier checks, and each rung repeats the same lit and dark
                    // halves with its own timer field and arguments. For example, a dark 777
                    // beacon whose timer has completed, with both beacon states on, restarts
                    // beacon777Interpolator at the current time and lights; later Updates keep it
                    // lit until that timer completes, and the Update after that may relight it.
                    if (type == AircraftLightingTypeExtentions.Beacon)
                    {
                        // Each aircraft family has its own beacon timer and timing. A new
                        // identifier falls through to the generic beaconInterpolator branch.
                        if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_200 || 
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_300ER ||
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_8X)
                        {
                            if (IsOn)
                            {
                                // Only the timer decides when a lit 777 beacon goes dark; the
                                // beacon switches are not rechecked while it is on.
                                bool end = beacon777Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beacon777Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                // A flash starts only when the timer has completed and the
                                // beacon's first dependant state is on. Either condition alone
                                // keeps the light off.
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                // A completed timer with the gate off is left unchanged, so the
                                // light relights in the first Update in which the gate is back on.
                                if (start && fastBeaconOn)
                                {
                                    // The 777 beacon, the 757 beacon and the generic beacon all
                                    // restart with 0.325 and 0.65.
                                    beacon777Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.325, 0.65);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_700 || 
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_800 || 
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_MAX8)
                        {
                            // The 737 family covers three identifiers, and each ladder in this
                            // method repeats that list, so adding an identifier to the family
                            // means adding it to every one of them.
                            if (IsOn)
                            {
                                bool end = beacon737Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beacon737Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    // The 737 and A350 beacons use the same four-value table,
                                    // while the others use two values.
                                    beacon737Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.3, 0.3, 0.3, 0.1);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.AirbusA350)
                        {
                            // Only an exact A350 identifier match lands here; any other identifier
                            // value falls through to the generic branch.
                            if (IsOn)
                            {
                                bool end = beaconA350Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beaconA350Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    beaconA350Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.3, 0.3, 0.3, 0.1);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_200 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_300)
                        {
                            // The 757 beacon and the 757 strobe-beacon both use
                            // beaconB757Interpolator with the same arguments, so their beacon
                            // flashes are timed alike.
                            if (IsOn)
                            {
                                bool end = beaconB757Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beaconB757Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    beaconB757Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.325, 0.65);

                                    IsOn = true;
                                }
                            }
                        }
                        else
                        {
                            // Identifiers not matched above, including BAE146_200 and
                            // Boeing777_WCF, use the generic beaconInterpolator, which the logo
                            // branch also restarts with different arguments.
                            if (IsOn)
                            {
                                bool end = beaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beaconInterpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    beaconInterpolator = new Alvatec.Framework.TableInterpolator(time, 0.325, 0.65);

                                    IsOn = true;
                                }

                            }
                        }
                    }
                    else if (type == AircraftLightingTypeExtentions.StrobeBeacon)
                    {
                        // StrobeBeacon lights pick a strobe timer per family. The 757 branch
                        // instead shares beaconB757Interpolator with the 757 Beacon branch.
                        if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_200 || 
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_300ER ||						     
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_8X)
                        {

                            // 777 strobe-beacon lights use strobe777Interpolator, and no other
                            // branch touches that field.
                            if (IsOn)
                            {
                                bool end = strobe777Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = strobe777Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    // The 777 strobe-beacon restarts with 0.39 and 0.69, arguments
                                    // that no other branch uses.
                                    strobe777Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.39, 0.69);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_700 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_800 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_MAX8)
                        {
                            if (IsOn)
                            {
                                bool end = strobe737Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = strobe737Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    // The same 0.6 and 0.9 arguments restart beacon737Interpolator
                                    // in the 737 nav branch.
                                    strobe737Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.6, 0.9);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.AirbusA350)
                        {
                            if (IsOn)
                            {
                                bool end = strobeA350Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = strobeA350Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    // The 1.27 here is also the second argument of the A350 nav
                                    // light's timer.
                                    strobeA350Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.47, 1.27);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_200 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_300)
                        {
                            if (IsOn)
                            {
                                // The lit phase is timed only by beaconB757Interpolator, so a
                                // flash started by the strobe half below ends whenever this beacon
                                // timer next completes, not when strobeB757Interpolator does.
                                bool end = beaconB757Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {

                                bool start = beaconB757Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    // On the 757 this branch can switch the light on from either
                                    // the beacon timer or the strobe timer within the same frame.
                                    // Both are restarted if both have completed.
                                    beaconB757Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.325, 0.65);

                                    IsOn = true;
                                }

                                bool startStrobe = strobeB757Interpolator.IsComplete(time);

                                bool fastStrobeOn = false;
                                // The strobe half is gated on the strobe lights' first dependant
                                // state, not the beacon's.
                                if (electricalComponent.StrobeLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastStrobeOn = true;

                                if (startStrobe && fastStrobeOn)
                                {
                                    strobeB757Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.325, 0.65);
                                    IsOn = true;
                                }
                            }

                        }
                        else
                        {
                            if (IsOn)
                            {
                                // The generic strobe-beacon uses strobeInterpolator, the same
                                // field that the wing and tail strobe branch restarts with a
                                // five-argument table; here it gets 0.325 and 0.65.
                                bool end = strobeInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = strobeInterpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    strobeInterpolator = new Alvatec.Framework.TableInterpolator(time, 0.325, 0.65);

                                    IsOn = true;
                                }
                            }
                        }

                    }
                    else
                    {
                        // Every other linked type, in practice the nav lights, flashes with an
                        // LED-style timer per family.
                        if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_200 || 
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_300ER ||
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_8X)
                        {
                            // Nav lights on the 777 family flash on ledBeaconInterpolator, and
                            // this is the only branch that checks its timer for null before using
                            // it.
                            if (IsOn)
                            {
                                bool end = ledBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                // A 777 light with no timer yet gets one and stays off for that
                                // first cycle. This delays the first flash by the timer length
                                // instead of flashing at once.
                                if (ledBeaconInterpolator == null)
                                {
                                    // This timer runs 2.5 and 2.5, the slowest cycle in this
                                    // method.
                                    ledBeaconInterpolator = new Alvatec.Framework.TableInterpolator(time, 2.5, 2.5);

                                    IsOn = false;
                                }
                                else
                                {
                                    bool start = ledBeaconInterpolator.IsComplete(time);

                                    bool fastBeaconOn = false;
                                    if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                        fastBeaconOn = true;

                                    // After the first cycle, 777 nav lights behave like the other
                                    // families: they relight only when the timer has completed and
                                    // the beacon gate is on.
                                    if (start && fastBeaconOn)
                                    {
                                        ledBeaconInterpolator = new Alvatec.Framework.TableInterpolator(time, 2.5, 2.5);

                                        IsOn = true;
                                    }
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.AirbusA350)
                        {
                            // A350 nav lights restart beaconA350Interpolator with 0.84 and 1.27,
                            // not with the four-value table the A350 beacon branch puts on the
                            // same field.
                            if (IsOn)
                            {
                                bool end = beaconA350Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beaconA350Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    beaconA350Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.84, 1.27);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_700 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_800 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_MAX8)
                        {

                                // The inner block only scopes start and fastBeaconOn; the logic
                                // matches the other nav branches, with beacon737Interpolator as
                                // the timer.
                                if (IsOn)
                                {
                                    bool end = beacon737Interpolator.IsComplete(time);

                                    if (end)
                                        IsOn = false;
                                }
                                else if (lightsSystemState.State == ElectricalSystemState.On)
                                {
                                    {
                                        bool start = beacon737Interpolator.IsComplete(time);

                                        bool fastBeaconOn = false;
                                        if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                            fastBeaconOn = true;

                                        if (start && fastBeaconOn)
                                        {
                                            beacon737Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.6, 0.9);

                                            IsOn = true;
                                        }
                                    }
                                }

                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_WCF)
                        {
                            // The 777 WCF reuses the A350 timer field with its own 1.0 and 1.4
                            // timing. The two identifiers therefore never need separate fields.
                            if (IsOn)
                            {
                                bool end = beaconA350Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beaconA350Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    beaconA350Interpolator = new Alvatec.Framework.TableInterpolator(time, 1.0, 1.4);

                                    IsOn = true;
                                }
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_200 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_300)
                        {
                            // 757 nav lights share beaconB757Interpolator and its 0.325 and 0.65
                            // arguments with the 757 beacon and strobe-beacon branches.
                            if (IsOn)
                            {
                                bool end = beaconB757Interpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = beaconB757Interpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                if (start && fastBeaconOn)
                                {
                                    beaconB757Interpolator = new Alvatec.Framework.TableInterpolator(time, 0.325, 0.65);

                                    IsOn = true;
                                }
                            }
                        }
                        else
                        {

                            // Nav lights on every other identifier, including BAE146_200, use
                            // ledStrobeInterpolator.
                            if (IsOn)
                            {
                                bool end = ledStrobeInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                            else if (lightsSystemState.State == ElectricalSystemState.On)
                            {
                                bool start = ledStrobeInterpolator.IsComplete(time);

                                bool fastBeaconOn = false;
                                if (electricalComponent.BeaconLightsState.DependantStates[0].State == ElectricalSystemState.On)
                                    fastBeaconOn = true;

                                // ledStrobeInterpolator is restarted only here, so its 1.25 and
                                // 1.46 arguments time every nav light outside the named families.
                                if (start && fastBeaconOn)
                                {
                                    ledStrobeInterpolator = new Alvatec.Framework.TableInterpolator(time, 1.25, 1.46);

                                    IsOn = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // When the gating dependant state is off, a light that is on finishes its
                    // current flash on fastBeaconInterpolator and then stays off. No new flash
                    // starts.
                    if (type == AircraftLightingTypeExtentions.Beacon)
                    {
                        // A beacon that is already dark stays dark in this branch, whatever
                        // lightsSystemState.State says.
                        if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_200 || 
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_300ER ||
							aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_8X)
                        {
                            if (IsOn)
                            {
                                // Every family branch below reads the same fastBeaconInterpolator,
                                // so they behave identically.
                                bool end = fastBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.AirbusA350)
                        {
                            if (IsOn)
                            {
                                bool end = fastBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing777_WCF)
                        {
                            if (IsOn)
                            {
                                bool end = fastBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_700 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_800 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing737_MAX8)
                        {
                            if (IsOn)
                            {
                                bool end = fastBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.BAE146_200)
                        {
                            if (IsOn)
                            {
                                bool end = fastBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                        }
                        else if (aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_200 || aircraft.Definition.Identifier == AircraftIdentifier.Boeing757_300)
                        {
                            if (IsOn)
                            {
                                bool end = fastBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                        }
                        else
                        {

                            if (IsOn)
                            {
                                // A dark light skips every check here, so its timers are left
                                // untouched until the gate returns.
                                bool end = fastBeaconInterpolator.IsComplete(time);

                                if (end)
                                    IsOn = false;
                            }
                        }
                    }
                    else if (type == AircraftLightingTypeExtentions.StrobeBeacon)
                    {
                        // StrobeBeacon lights skip the identifier ladder and end a lit flash on
                        // fastBeaconInterpolator, so even a 757 strobe-beacon lit by its strobe
                        // timer is timed by this field once the gate drops.
                        if (IsOn)
                        {
                            bool end = fastBeaconInterpolator.IsComplete(time);

                            if (end)
                                IsOn = false;
                        }
                    }
                    else
                    {
                        // Other linked types switch off at once, without finishing the current
                        // flash.
                        IsOn = false;
                    }
                }
            }
        }

        /// <summary>
        /// The body is empty, so calling it with the model's bone transforms changes nothing on the
        /// light, including Distance and modelBone.
        /// </summary>
        internal void UpdatePosition(Matrix[] transforms)
        {
        }

        #endregion
    }
}
