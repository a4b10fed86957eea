/*
 * Turns the aircraft's flight commands into a target angle for each of its control surfaces, once
 * per frame. Update walks the surface array in order. Each surface first advances its own
 * interpolation, then gets a new target: a FlightCommands or aircraft value times its definition's
 * RangePercent. Roll and pitch flip sign when the aircraft is flipped or its direction input is
 * off, and the rudder flips when it flies rearwards. GetControlSurface finds the first surface for
 * a model section, which is how an elevator finds its trim surface.
 */
namespace Alvatec.InfiniteRunway.Core
{
    using Microsoft.Xna.Framework;
    using Alvatec.InfiniteRunway;

    /// <summary>
    /// Responsible for keeping track of control surfaces and updating them
    /// appropriately
    /// </summary>
    public class ControlSurfaceManager
    {
        /// <summary>
        /// All the control surfaces on this aircraft
        /// </summary>
        private ControlSurface[] controlSurfaces = null;

        /// <summary>
        /// Replacing the array takes effect on the next Update. While it is null, Update moves
        /// nothing and GetControlSurface finds nothing.
        /// </summary>
        public ControlSurface[] ControlSurfaces
        {
            get
            {
                return this.controlSurfaces;
            }
            set
            {
                this.controlSurfaces = value;
            }
        }

        /// <summary>
        /// Store the aircraft so we can update the aircraft direction
        /// later
        /// </summary>
        private AircraftBase aircraft = null;

        /// <summary>
        /// Update reads this on every call for the flip, direction-input and rearwards flags, the
        /// auto-flaps switch and the pitch trim.
        /// </summary>
        public AircraftBase Aircraft
        {
            set
            {
                this.aircraft = value;
            }
        }

        /// <summary>
        /// Stores flight commands so we can update the aileron angles
        /// </summary>
        private FlightCommands fc = null;

        /// <summary>
        /// Stays null until assigned. Every surface type except the trims and types with no case
        /// reads it in Update, so assign it before the first Update of such a surface.
        /// </summary>
        public FlightCommands FlightCommands
        {
            set
            {
                this.fc = value;
            }
        }

        /// <summary>
        /// Create a new ControlSurfaceManager, responsible for updating the aircraft's
        /// control surfaces.
        /// </summary>
        /// <param name="aircraft">The aircraft we should keep track of</param>
        public ControlSurfaceManager(AircraftBase aircraft)
        {
            // Only the aircraft is taken here; the surface array and the flight commands start
            // null.
            this.aircraft = aircraft;
        }

        /// <summary>
        /// Update the control surfaces based on the flight commands:
        /// 
        /// For ControlSurfaceDefinitions that are aileron types, move the aileron based
        /// on the aircraft's FlightCommands.Roll and FlightCommands.Pitch
        /// 
        /// For ControlSurfaceDefinitions that are rudder types, move the surfaces
        /// with the aircraft's maximum angle based on FlightCommands.Rudder
        /// 
        /// For ControlSurfaceDefinitions that are flap types, move the surface 
        /// with the aircraft's maximum angle based on FlightCommands.FlapsAmount
        /// </summary>
        /// <param name="dt">The delta time, for interpolations</param>
        public void Update(double dt)
        {
            // Either a flipped aircraft or disabled direction input inverts roll and pitch. Both
            // at once do not cancel out, because the flags are ORed.
            bool inverseRoll = (this.aircraft.Flipped) || (!this.aircraft.DirectionInput);
            bool inversePitch = (this.aircraft.Flipped) || (!this.aircraft.DirectionInput);
            // The rudder flips on its own flag, independent of Flipped and DirectionInput.
            bool reverseRudder = (this.aircraft.Rearwards);

            if (this.controlSurfaces != null)
            {
                for (int i = 0; i < this.controlSurfaces.Length; i++)
                {
                    ControlSurface controlSurface = this.controlSurfaces[i];
                    // The surface moves towards last frame's target before this frame's is set.
                    controlSurface.Update(dt);
                    // Each case writes AileronAngle, which only sets the interpolator's target.
                    // The surface reaches that target over later Update calls.
                    switch (controlSurface.Definition.ControlSurfaceType)
                    {
                        case ControlSurfaceType.Rudder:
                            // Example: Rudder 0.5 with RangePercent 0.8 gives -0.4 when not
                            // rearwards and 0.4 when flying rearwards.
                            controlSurface.AileronAngle = this.fc.Rudder * (reverseRudder ? 1 : -1) * controlSurface.Definition.RangePercent;
                            break;
                        // The two ailerons take opposite signs of the same roll. With Roll 0.5,
                        // RangePercent 1 and no inversion, the left gets -0.5 and the right 0.5;
                        // inversion swaps them.
                        case ControlSurfaceType.LeftAileron:
                            if (inverseRoll)
                            {
                                controlSurface.AileronAngle = this.fc.Roll * controlSurface.Definition.RangePercent;
                            }
                            else
                            {
                                controlSurface.AileronAngle = -this.fc.Roll * controlSurface.Definition.RangePercent;
                            }
                            break;
                        case ControlSurfaceType.RightAileron:
                            if (inverseRoll)
                            {
                                controlSurface.AileronAngle = -this.fc.Roll * controlSurface.Definition.RangePercent;
                            }
                            else
                            {
                                controlSurface.AileronAngle = this.fc.Roll * controlSurface.Definition.RangePercent;
                            }
                            break;
                        // The elevator and both tail elevators share one pitch rule, negated
                        // unless inverted. Pitch 0.3 with RangePercent 1 gives -0.3 normally and
                        // 0.3 when inverted.
                        case ControlSurfaceType.Elevator:
                            if (inversePitch)
                            {
                                controlSurface.AileronAngle = this.fc.Pitch * controlSurface.Definition.RangePercent;
                            }
                            else
                            {
                                controlSurface.AileronAngle = -this.fc.Pitch * controlSurface.Definition.RangePercent;
                            }
                            break;
                        // With auto flaps on, the surface follows ActualFlapsAmount; otherwise it
                        // follows the commanded FlapsAmount.
                        case ControlSurfaceType.Flaps:
                            if(this.aircraft.FlapsAutoIsEnabled){
                                controlSurface.AileronAngle = this.fc.ActualFlapsAmount * controlSurface.Definition.RangePercent;
                            } else {
                                controlSurface.AileronAngle = this.fc.FlapsAmount * controlSurface.Definition.RangePercent;
                            }                            
                            break;
                        case ControlSurfaceType.LeftTailElevator:
                            if (inversePitch)
                            {
                                controlSurface.AileronAngle = this.fc.Pitch * controlSurface.Definition.RangePercent;
                            }
                            else
                            {
                                controlSurface.AileronAngle = -this.fc.Pitch * controlSurface.Definition.RangePercent;
                            }
                            break;
                        case ControlSurfaceType.RightTailElevator:
                            if (inversePitch)
                            {
                                controlSurface.AileronAngle = this.fc.Pitch * controlSurface.Definition.RangePercent;
                            }
                            else
                            {
                                controlSurface.AileronAngle = -this.fc.Pitch * controlSurface.Definition.RangePercent;
                            }
                            break;
                        // Drives one surface from roll at twice the scale, with no flip or
                        // direction inversion applied.
                        case ControlSurfaceType.RudderAileronBoth:
                            controlSurface.AileronAngle = this.fc.Roll * 2 * controlSurface.Definition.RangePercent;
                            break;
                        // Flaperons always follow ActualFlapsAmount, whether or not auto flaps are
                        // enabled.
                        case ControlSurfaceType.LeftWingFlaperons:
                            controlSurface.AileronAngle = this.fc.ActualFlapsAmount * controlSurface.Definition.RangePercent;
                            break;
                        case ControlSurfaceType.RightWingFlaperons:
                            controlSurface.AileronAngle = this.fc.ActualFlapsAmount * controlSurface.Definition.RangePercent;
                            break;
                        // Types with no case get no new target here and keep whatever target they
                        // had.
                        default:
                            break;
                        case ControlSurfaceType.AirBrake:
                            controlSurface.AileronAngle = this.fc.Aibreakes * controlSurface.Definition.RangePercent;
                            break;
                        // Aileron and rudder trim surfaces get no target here.
                        case ControlSurfaceType.AileronTrim:
                            break;
                        // Follows the aircraft's pitch trim rather than a flight command. An
                        // elevator surface adds this surface's current angle to its own in
                        // ControlSurface.Update.
                        case ControlSurfaceType.ElevatorTrim:
                            controlSurface.AileronAngle = this.aircraft.TrimPitch * controlSurface.Definition.RangePercent;
                            break;
                        case ControlSurfaceType.RudderTrim:
                            break;
                        // Only negative thrust deploys the reverser. Thrust -0.6 with RangePercent
                        // 1 targets 0.6, and any thrust of zero or more targets 0.
                        case ControlSurfaceType.ThrustReverser:
                            controlSurface.AileronAngle = this.fc.Thrust < 0 ? -this.fc.Thrust * controlSurface.Definition.RangePercent : 0;
                            break;
                        // Multifunction and wing-fold surfaces move their target part of the way
                        // from its current value each frame instead of setting it outright.
                        case ControlSurfaceType.Multifunction:

                            // Only flap amounts of exactly 0, 1 or 2 match a case. Any other value
                            // leaves the target as it was for this frame.
                            switch(this.fc.ActualFlapsAmount){
                                case 0:{
                                    // The target is lerped a fraction dt*10 toward the flap
                                    // position each frame. At dt 0.016 that fraction is
                                    // 0.16.
                                    controlSurface.AileronAngle = (float)MathHelper.Lerp(controlSurface.TargetAileronAngle, 0.0f, (float)dt * 10.0f);
                                    break;
                                }

                                    // Example: from target 0 with dt 0.016 and flaps 1, Lerp(0,
                                    // -0.564, 0.16) gives -0.09024. The next frame starts from
                                    // that value.
                                    case 1:{
                                    controlSurface.AileronAngle = (float)MathHelper.Lerp(controlSurface.TargetAileronAngle, -0.564f, (float)dt * 10.0f);
                                    break;
                                    }

                                case 2:{
                                    controlSurface.AileronAngle = (float)MathHelper.Lerp(controlSurface.TargetAileronAngle, -0.82f, (float)dt * 10.0f);
                                    break;
                                }
                            }

                            break;
                        // Folding eases the target towards 1 and unfolding eases it towards 0, by
                        // the same dt*10 fraction per frame.
                        case ControlSurfaceType.WingFold:
                            if(this.fc.Fold){
                                controlSurface.AileronAngle = (float)MathHelper.Lerp(controlSurface.TargetAileronAngle, 1.0f, 10.0f * (float)dt); 
                            } else {
                                controlSurface.AileronAngle = (float)MathHelper.Lerp(controlSurface.TargetAileronAngle, 0, 10.0f * (float)dt);
                            }
                            
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The first surface that moves the given section of the model, or null if the aircraft
        /// has none; both flaps are the flaps, and all spoilers the air brake.
        /// </summary>
        public ControlSurface GetControlSurface(eSections section)
        {
            ControlSurfaceType type;
            // Sections map to surface types, and several sections can share one type.
            switch (section)
            {
                case eSections.LeftAileron: type = ControlSurfaceType.LeftAileron; break;
                case eSections.RightAileron: type = ControlSurfaceType.RightAileron; break;
                case eSections.Elevator: type = ControlSurfaceType.Elevator; break;
                case eSections.Rudder: type = ControlSurfaceType.Rudder; break;
                // Left and right flap map to the same type, so both return the first flap surface
                // rather than one per side.
                case eSections.LeftFlap:
                case eSections.RightFlap: type = ControlSurfaceType.Flaps; break;
                case eSections.Spoilers:
                case eSections.LeftSpoilers:
                case eSections.RightSpoilers: type = ControlSurfaceType.AirBrake; break;
                case eSections.ElevatorTrim: type = ControlSurfaceType.ElevatorTrim; break;
                case eSections.RudderTrim: type = ControlSurfaceType.RudderTrim; break;
                case eSections.AileronTrim: type = ControlSurfaceType.AileronTrim; break;
                // Sections with no matching type return null before the array is searched.
                default: return null;
            }
            if (this.controlSurfaces == null)
                return null;
            // When several surfaces share a type, the one earliest in the array is returned.
            foreach (ControlSurface controlSurface in this.controlSurfaces)
                if (controlSurface.Definition.ControlSurfaceType == type)
                    return controlSurface;
            return null;
        }
    }
}
