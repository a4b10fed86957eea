using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A light on a bone of the aircraft's model: it lies where the bone lies, faces along it and
    /// is switched by one of the aircraft's electrical light switches.
    /// </summary>
    public partial class AircraftLight
    {
        /// <summary>
        /// In the model's space; PositionEye is it in the camera's, where the light is drawn.
        /// </summary>
        public Vector3 Position;
        public Vector3 PositionEye;
        public Vector3 Direction = Vector3.Forward;

        private readonly int modelID;
        private readonly int boneIndex;

        public AircraftLight(AircraftBase aircraft, AircraftLightingType type, int objectID, int modelID, int boneIndex)
        {
            this.aircraft = aircraft;
            this.modelID = modelID;
            this.boneIndex = boneIndex;
            this.type = type.Kind();
            color = type == AircraftLightingType.NavLightRight ? Color.Lime
                : type == AircraftLightingType.NavLightLeft || this.type == AircraftLightingTypeExtentions.Beacon || this.type == AircraftLightingTypeExtentions.StrobeBeacon ? Color.Red
                : Color.White;
            hdrColor = AtmosphereV2.HdrColor(color);
            scale = 1;
            directional = type == AircraftLightingType.LandingLight;
            electricalComponent = new LightSwitches(aircraft.AircraftStatePath ?? "aircraft/0/");
            // A timer that has run out: the first flash starts at once.
            strobeInterpolator = beaconInterpolator = fastBeaconInterpolator = ledStrobeInterpolator = strobe777Interpolator = beacon777Interpolator
                = strobe737Interpolator = beacon737Interpolator = strobeA350Interpolator = beaconA350Interpolator
                = strobeB757Interpolator = beaconB757Interpolator = new Alvatec.Framework.TableInterpolator(0.0);
            LinkState();
        }

        /// <summary>
        /// Places the light at its bone as the model is posed now.
        /// </summary>
        internal void UpdatePosition()
        {
            Matrix bone = SceneryModelManager.GetNodeAbsoluteTransform(modelID, boneIndex);
            Position = bone.Translation;
            Direction = bone.Forward;
        }

        /// <summary>
        /// The aircraft's light switches (electrical_switch instruments named after the lights).
        /// </summary>
        public class LightSwitches
        {
            public readonly LightSwitch BeaconLightsState, NavigationLightState, StrobeLightsState, LogoLightState, LandingLightsState;

            public LightSwitches(string aircraftStatePath)
            {
                string path = aircraftStatePath + "systems/electrical_switch/";
                BeaconLightsState = new LightSwitch(path + "beacon_lights_switch");
                NavigationLightState = new LightSwitch(path + "navigation_lights_switch");
                StrobeLightsState = new LightSwitch(path + "strobe_lights_switch");
                LogoLightState = new LightSwitch(path + "logo_lights_switch");
                LandingLightsState = new LightSwitch(path + "landing_lights_switch");
            }
        }

        /// <summary>
        /// A switch is On while its state is; the state it depends on is the power through it, On
        /// while its voltage is above zero. A switch not (yet) registered reads Off.
        /// </summary>
        public class LightSwitch
        {
            private readonly string name;

            public LightSwitch(string name, bool power = false)
            {
                this.name = name + (power ? "/voltage" : "/state");
                DependantStates = power ? null : new[] { new LightSwitch(name, true) };
            }

            public LightSwitch[] DependantStates { get; }

            public ElectricalSystemState State
            {
                get
                {
                    StateHandle handle = StateManager.GetHandle(name);
                    if (handle == StateHandle.Invalid)
                        return ElectricalSystemState.Off;
                    if (DependantStates == null)
                    {
                        StateManager.GetValue(handle, out float voltage);
                        return voltage > 0 ? ElectricalSystemState.On : ElectricalSystemState.Off;
                    }
                    StateManager.GetValue(handle, out int state);
                    return state == (int)SwitchState.On ? ElectricalSystemState.On : ElectricalSystemState.Off;
                }
            }
        }
    }

    public enum ElectricalSystemState
    {
        Off,
        On
    }

    /// <summary>
    /// The kinds of light the lights' timers go by, among the lighting types, and the kind of each
    /// lighting type: an aircraft's own beacons flash by its own timers, the generic beacon like a
    /// strobe, every other strobe by the strobe timer.
    /// </summary>
    public static class AircraftLightingTypeExtentions
    {
        public const AircraftLightingType Beacon = AircraftLightingType.Beacon;
        public const AircraftLightingType StrobeBeacon = AircraftLightingType.FastBeacon;
        public const AircraftLightingType LeftNav = AircraftLightingType.NavLightLeft;
        public const AircraftLightingType RightNav = AircraftLightingType.NavLightRight;
        public const AircraftLightingType LeftWingStrobe = AircraftLightingType.Strobe;
        public const AircraftLightingType RightWingStrobe = AircraftLightingType.Strobe;
        public const AircraftLightingType TailStrobe = AircraftLightingType.Boeing737NGTailStrobe;

        public static AircraftLightingType Kind(this AircraftLightingType type)
        {
            switch (type)
            {
                case AircraftLightingType.NavLightAft:
                    return LeftNav;
                case AircraftLightingType.LEDBeacon:
                case AircraftLightingType.Boeing737NGBeacon:
                case AircraftLightingType.A350Beacon:
                case AircraftLightingType.Boeing777Beacon:
                case AircraftLightingType.Boeing757Beacon:
                case AircraftLightingType.A330Beacon:
                    return Beacon;
                case AircraftLightingType.LEDStrobe:
                case AircraftLightingType.Boeing737NGStrobe:
                case AircraftLightingType.A350Strobe:
                case AircraftLightingType.Boeing777Strobe:
                case AircraftLightingType.Boeing757Strobe:
                case AircraftLightingType.A330Strobe:
                    return LeftWingStrobe;
                case AircraftLightingType.A350TailStrobe:
                case AircraftLightingType.A330TailStrobe:
                    return TailStrobe;
                default:
                    return type;
            }
        }
    }
}
