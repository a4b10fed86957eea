/*
 * Builds the tower's landing clearance for an airborne aircraft, optionally prefixed by the
 * current wind. The options run from sequence numbers one to eight, to cleared to land or cleared
 * for the option, to a runway, and the option path adds Send or a right or left traffic choice.
 * Sending samples the wind from the simulator state, converts it to rounded magnetic degrees and
 * knots, and stores it in the serialized members. ToString reads those members back to build the
 * wind phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using ProtoBuf;


namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerClearToLandRequest : ATCMessage
    {
        /// <summary>
        /// Magnetic degrees in the range [0, 360), rounded to a whole number by Sending.
        /// </summary>
        [ProtoMember(1)]
        public float WindDirection { get; set; }

        /// <summary>
        /// Knots, rounded to a whole number; WindGustVelocity uses the same unit.
        /// </summary>
        [ProtoMember(2)]
        public float WindVelocity { get; set; }

        [ProtoMember(3)]
        public float WindGustVelocity { get; set; }

        /// <summary>
        /// Set to false at the start of Sending and to true only once both the direction and
        /// velocity handles resolve.
        /// </summary>
        [ProtoMember(4)]
        public bool WindsAvailable { get; set; }

        public TowerClearToLandRequest()
        {
            Label = "Cleared to Land / for the Option";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        /// <summary>
        /// Removes the procedure name and type before the base update runs, so the base update
        /// works on a strip without them.
        /// </summary>
        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            //It would be really odd if we still had this information.
            flightStrip.RemoveState(EntityState.ProcedureName);

            flightStrip.RemoveState(EntityState.ProcedureType);
            base.UpdateFlightStrip(flightStrip);
        }

        public override void Sending()
        {
            // The wind is read at send time from the simulator state store. If the direction or
            // velocity handle equals Invalid, WindsAvailable stays false and the wind fields are
            // left untouched.
            var windDirHandle = StateManager.GetHandle("environment/wind_direction_true");
            var windVelHandle = StateManager.GetHandle("environment/wind_velocity");
            var windGustVelHandle = StateManager.GetHandle("environment/wind_gust_velocity");
            WindsAvailable = false;
            if (windDirHandle != StateHandle.Invalid && windVelHandle != StateHandle.Invalid)
            {
                StateManager.GetValue(windDirHandle, out float windDirInRadians);
                StateManager.GetValue(windVelHandle, out float windVel);
                StateManager.GetValue(windGustVelHandle, out float windGustVel);
                // The direction arrives in radians and the speeds in metres per second; they are
                // converted to degrees and knots.
                float windDir = (float)MathHelperD.ToDegrees(windDirInRadians);
                windVel = (float)ATCUtilities.ConvertMetersPerSecToKnots(windVel);
                windGustVel = (float)ATCUtilities.ConvertMetersPerSecToKnots(windGustVel);
                // Subtracting the magnetic variation at the receiver's last position turns the
                // true direction into a magnetic one.
                float variation = ATCAviationDataManager.AviationDataManger.GetMagneticVariation(Receiver.LastPosition.Location);
                windDir -= variation;
                // One wrap brings the result back into [0, 360): for example, true 10 with a
                // variation of 15 gives -5, then 355.
                if (windDir < 0)
                {
                    windDir += 360;
                }
                else if (windDir >= 360)
                {
                    windDir -= 360;
                }
                // The values are rounded to whole numbers, so ToString prints them as integers.
                WindDirection = (float)Math.Round(windDir);
                WindVelocity = (float)Math.Round(windVel);
                WindGustVelocity = (float)Math.Round(windGustVel);
                WindsAvailable = true;
            }
            // Base sending runs after the wind fields are filled.
            base.Sending();
        }

        /// <summary>
        /// All eight sequence numbers share one clearance list. Cleared to Land leads to runways
        /// built with no follow-on list, while Cleared for the Option leads to runways built with
        /// Send or a traffic-direction choice.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var typeOptions = new List<MessageOption>();

            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (flightStrip != null)
            {
                string landingTypeString = string.Empty;
                if (flightStrip.State.TryGetValue(EntityState.LandingType, out landingTypeString))
                {
                    var landingType = (LandingType)Enum.Parse(typeof(LandingType), landingTypeString);
                }
            }

            typeOptions.Add(new MessageOption
            {
                Label = "Send"
            });

            typeOptions.Add(new MessageOption
            {
                Label = "Make Right Traffic",
                FullString = "after the option, make right traffic"
            });

            typeOptions.Add(new MessageOption
            {
                Label = "Make Left Traffic",
                FullString = "after the option, make left traffic"
            });

            // Both runway lists are built from the emitting entity.
            var stepOptions = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, typeOptions);

            var landingOptions = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, null);

            var landingOrOption = new List<MessageOption>();
            landingOrOption.Add(new MessageOption
            {
                Label = "Cleared to Land",
                FullString = "cleared to land",
                Children = landingOptions
            });

            landingOrOption.Add(new MessageOption
            {
                Label = "Cleared for the Option",
                FullString = "Cleared for the option",
                Children = stepOptions
            });

            var patterns = new List<MessageOption>();

            patterns.Add(new MessageOption
            {
                Label = "Number 1",
                FullString = "number 1",
                Children = landingOrOption
            });

            patterns.Add(new MessageOption
            {
                Label = "Number 2",
                FullString = "number 2",
                Children = landingOrOption
            });

            patterns.Add(new MessageOption
            {
                Label = "Number 3",
                FullString = "number 3",
                Children = landingOrOption
            });

            patterns.Add(new MessageOption
            {
                Label = "Number 4",
                FullString = "number 4",
                Children = landingOrOption
            });

            patterns.Add(new MessageOption
            {
                Label = "Number 5",
                FullString = "number 5",
                Children = landingOrOption
            });
            patterns.Add(new MessageOption
            {
                Label = "Number 6",
                FullString = "number 6",
                Children = landingOrOption
            });

            patterns.Add(new MessageOption
            {
                Label = "Number 7",
                FullString = "number 7",
                Children = landingOrOption
            });

            patterns.Add(new MessageOption
            {
                Label = "Number 8",
                FullString = "number 8",
                Children = landingOrOption
            });

            MessageOptions.AddRange(patterns);
        }

        public override string ToString(bool synth)
        {
            var appr = string.Empty;
            // Index 0 is the sequence number, index 1 the clearance kind and index 2 the runway.
            // The sentence orders them number, runway, clearance, e.g. "<receiver>, wind 270 at
            // 12, number 2, <runway>, cleared to land".
            var landingType = SelectedOptions[0].ToString(synth);
            var runway = SelectedOptions[1].ToString(synth);
            var positioning = SelectedOptions[2].ToString(synth);
            var afterTheOption = string.Empty;

            // A traffic-direction pick appears as a fourth selection; a trailing Send adds
            // nothing.
            if (SelectedOptions.Count > 3 && SelectedOptions.Last().Label != "Send")
            {
                afterTheOption = $", {SelectedOptions[3].ToString(synth)}";
            }
            string windsText = string.Empty;
            if (WindsAvailable)
            {
                // Below 3 knots the phrase is "wind calm"; when no wind data is available, there
                // is no wind phrase at all.
                if (WindVelocity >= 3)
                {
                    // The direction is rounded to the nearest ten using Math.Round's default
                    // round-half-to-even and printed as three digits. For example, 357 gives 35.7,
                    // then 36, then "360"; 345 gives 34.5, then 34, then "340".
                    var windDirectionRounded = Math.Round(WindDirection / 10) * 10;
                    var windVelocityText = synth ? ATCUtilities.ConvertToSynthetizableString(WindVelocity.ToString()) : WindVelocity.ToString();
                    var windDirectionText = synth ? ATCUtilities.ConvertToSynthetizableString(windDirectionRounded.ToString("000")) : windDirectionRounded.ToString("000");
                    var windGustsText = string.Empty;
                    // Gusts are spoken only when they are stronger than the steady wind and at
                    // least 15 knots, e.g. "12 gusting 18".
                    if (WindGustVelocity > WindVelocity && WindGustVelocity >= 15)
                    {
                        windGustsText = " gusting " + (synth ? ATCUtilities.ConvertToSynthetizableString(WindGustVelocity.ToString()) : WindGustVelocity.ToString());
                    }
                    windsText = $"wind {windDirectionText} at {windVelocityText}{windGustsText}, ";
                }
                else
                {
                    windsText = "wind calm, ";
                }
            }

            return
                $"{Receiver.ToString(synth)}, {windsText}{landingType}, {positioning}, {runway}{afterTheOption}";
        }
    }
}
