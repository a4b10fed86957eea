/*
 * Builds the tower's takeoff clearance. UpdateMessageOptions assembles the choices, Sending
 * samples the simulator wind just before sending, and ToString and GetShortcutName turn the chosen
 * options and that wind into spoken and short text. The wind lives in ProtoMember properties, so
 * the values captured in Sending travel with the serialized message, and those are the values
 * ToString prints. Both option building and text look up the receiver's flight strip to learn
 * whether it was filed as a pattern takeoff.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class TowerTakeOffResponse : ATCMessage
    {
        [ProtoMember(1)] public float WindDirection { get; set; }

        [ProtoMember(2)] public float WindVelocity { get; set; }

        [ProtoMember(3)] public float WindGustVelocity { get; set; }

        /// <summary>
        /// False unless Sending resolved both the direction and velocity handles; while it is
        /// false, ToString leaves the wind out entirely.
        /// </summary>
        [ProtoMember(4)] public bool WindsAvailable { get; set; }


        public TowerTakeOffResponse()
        {
            Label = "Cleared for Takeoff";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            // Every choice goes into this list, which is handed to GetRunwayOptions with the
            // emitter; only what that call returns is added to MessageOptions.
            var options = new List<MessageOption>();

            // One list instance is shared as Children by the pattern-hand option and all three
            // straight-out options, so a change to it shows under each of them.
            var firstChildOptions = new List<MessageOption>();
            firstChildOptions.Add(new MessageOption { Label = "Send" });
            firstChildOptions.Add(new MessageOption { Label = "Request Immediate Takeoff", Code = "Immediate" });

            options.Add(new MessageOption {Label = "Send", ShortcutText = "No Dept Instr."});

            var ff34 = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (ff34 != null) {
                // Enum.Parse throws ArgumentException if the stored string is not a TakeoffType
                // name, so the strip value must match the enum exactly.
                if (ff34.State.ContainsKey(EntityState.TakeoffType)) {
                    var taketype = (TakeoffType) Enum.Parse(typeof(TakeoffType), ff34.State[EntityState.TakeoffType]);
                    // Left and right traffic are offered only for strips filed as pattern
                    // takeoffs. Both carry the PatternHand message group that ToString searches
                    // for.
                    if (taketype == TakeoffType.Pattern) {
                        options.Add(new MessageOption {
                            MessageGroup = EntityState.PatternHand,
                            Label = "Make Right Traffic",
                            Code = PatternHand.Right.ToString(),
                            Children = firstChildOptions,
                            ShortcutText = "Rgt Tfc"
                        });
                        options.Add(new MessageOption {
                            MessageGroup = EntityState.PatternHand,
                            Label = "Make Left Traffic",
                            Code = PatternHand.Left.ToString(),
                            Children = firstChildOptions,
                            ShortcutText = "Lft Tfc"
                        });
                    }
                }

                // A hard cast, so an emitter of any other type throws here; the altitudes below
                // come from the elevation of its airport definition.
                var ARPt = ((ATCEntity) Emitter).AirportDefinition;
                var elevation = ARPt.ElevationInFeet;
                // Each altitude is the elevation plus an offset, rounded up to the next thousand
                // or five hundred feet. For an elevation of 1234 ft, 5234 gives 6000, 3234 gives
                // 4000 and 1734 gives 2000. The int cast drops any fraction of the elevation
                // before the offset is added.
                int ANG_One = RoundUp((int) elevation + 4000, 1000);
                int ANG_Tau = RoundUp((int) elevation + 2000, 1000);
                int ANG_HalfK = RoundUp((int) elevation + 500, 500);

                // All three straight-out choices share the Code StraightOutDeparture, which
                // ToString and GetShortcutName use to find them; they differ only in their text.
                options.Add(new MessageOption {
                    Label = $"Straight Out ({ANG_One}ft)",
                    Code = "StraightOutDeparture",
                    FullString = $"fly runway heading until at or above {ANG_One} feet",
                    Children = firstChildOptions,
                    ShortcutText = $"{ANG_One}ft"
                });

                options.Add(new MessageOption {
                    Label = $"Straight Out ({ANG_Tau}ft)",
                    Code = "StraightOutDeparture",
                    FullString = $"fly runway heading until at or above {ANG_Tau} feet",
                    Children = firstChildOptions,
                    ShortcutText = $"{ANG_Tau}ft"
                });

                options.Add(new MessageOption {
                    Label = $"Straight Out ({ANG_HalfK}ft)",
                    Code = "StraightOutDeparture",
                    FullString = $"fly runway heading until at or above  {ANG_HalfK} feet",
                    Children = firstChildOptions,
                    ShortcutText = $"{ANG_HalfK}ft"
                });

                options.Add(new MessageOption { Label = "Request Immediate Takeoff", Code = "Immediate" });
            }

            var runwayOptions = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, options);
            MessageOptions.AddRange(runwayOptions);
        }

        public override void Sending()
        {
            var windDirection = StateManager.GetHandle("environment/wind_direction_true");
            var windVelocity = StateManager.GetHandle("environment/wind_velocity");
            var windGustVelocity = StateManager.GetHandle("environment/wind_gust_velocity");

            // Reset first so that, when the wind handles cannot be resolved, the message carries
            // no wind rather than values left from an earlier call.
            WindsAvailable = false;
            if (windDirection != StateHandle.Invalid && windVelocity != StateHandle.Invalid)
            {

                StateManager.GetValue(windDirection, out float dir);
                StateManager.GetValue(windVelocity, out float vel);
                StateManager.GetValue(windGustVelocity, out float gust);

                // After the conversion to degrees, C#'s % keeps the sign of the left operand, so a
                // negative angle stays negative until the wrap further down.
                dir = (float)MathHelperD.ToDegrees(dir) % 360;

                // Convert meters per second to knots
                vel = (float)ATCUtilities.ConvertMetersPerSecToKnots(vel);
                gust = (float)ATCUtilities.ConvertMetersPerSecToKnots(gust);

                var Magnetic_Variation = ATCAviationDataManager.AviationDataManger.GetMagneticVariation(Receiver.LastPosition.Location);
                // Subtracting the variation turns the true bearing into a magnetic one. The result
                // is wrapped again into the 0 to 360 degree range.
                dir -= Magnetic_Variation;
                // For a true direction of 10 and a variation of 15, dir becomes -5, and (-5 % 360
                // + 360) % 360 gives 355.
                dir = ((dir % 360) + 360) % 360;

                // The values are rounded to whole degrees and knots before they are stored, so
                // neither the serialized properties nor the printed text carry fractions.
                WindDirection = (float)System.Math.Round(dir);
                WindVelocity = (float)System.Math.Round(vel);
                WindGustVelocity = (float)System.Math.Round(gust);

                WindsAvailable = true;
            }

            base.Sending();
        }


        /// <summary>
        /// Rounds up to the next multiple with integer arithmetic: (5234 + 999) / 1000 * 1000 =
        /// 6000, while an exact multiple such as 5000 stays 5000.
        /// </summary>
        private int RoundUp(int numToRound, int multiple)
        {
            return (numToRound + multiple - 1) / multiple * multiple;
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public override string ToString(bool synthesizable)
        {
            var trafficPattern = string.Empty;
            var directionString = string.Empty;
            var departure = SelectedOptions[0];
            var hand = SelectedOptions.Where(x => x.MessageGroup == EntityState.PatternHand).FirstOrDefault();
            if (hand != null) {
                trafficPattern = string.Format(", {0}", hand.ToString(synthesizable));
            }
            // When a straight-out option is selected, its text overwrites trafficPattern. It is
            // prefixed with ", unable pattern work" if the strip says the takeoff is a pattern
            // takeoff.
            var straightout = SelectedOptions.Where(x => x.Code == "StraightOutDeparture").FirstOrDefault();
            if (straightout != null) {
                var patternText = string.Empty;
                var ff = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
                if (ff != null) {
                    if (ff.State.ContainsKey(EntityState.TakeoffType)) {
                        var taketype = (TakeoffType)Enum.Parse(typeof(TakeoffType), ff.State[EntityState.TakeoffType]);
                        if (taketype == TakeoffType.Pattern) {
                            patternText = ", unable pattern work";
                        }
                    }
                }
                trafficPattern = string.Format("{0}, {1}", patternText, straightout.ToString(synthesizable));
            }


            if (SelectedOptions.Where(x => x.Code == "Immediate").Any())
            {
                directionString = "immediate ";
            }

            var windString = string.Empty;
            if (WindsAvailable)
            {
                // Below 3 knots the wind is spoken as calm, whatever the direction and gust.
                if (WindVelocity >= 3)
                {
                    // The direction is rounded to the nearest ten and padded to three digits. 272
                    // prints 270. 45 prints 040, because Math.Round rounds 4.5 to the even 4. 355
                    // prints 360.
                    var dRound = (System.Math.Round(WindDirection / 10d) * 10d);

                    var windVelocityString = synthesizable ? ATCUtilities.ConvertToSynthetizableString(WindVelocity.ToString()) : WindVelocity.ToString();
                    var windDirectionString = synthesizable ? ATCUtilities.ConvertToSynthetizableString(dRound.ToString("000")) : dRound.ToString("000");

                    var windGustString = string.Empty;
                    // A gust is mentioned only when it exceeds the steady wind and is at least 15
                    // knots: 12 gusting 18 adds " gusting 18", while 12 gusting 14 adds nothing.
                    if ((WindGustVelocity > WindVelocity) && (WindGustVelocity >= 15))
                    {
                        windGustString = string.Format(" gusting {0}", synthesizable ? ATCUtilities.ConvertToSynthetizableString(WindGustVelocity.ToString()) : WindGustVelocity.ToString());
                    }

                    windString = $"wind {windDirectionString} at {windVelocityString}{windGustString}, ";
                }
                else
                {
                    windString = "wind calm, ";
                }
            }
            // For example, wind 270 at 12 gusting 18 with an immediate choice gives the receiver,
            // "wind 270 at 12 gusting 18", the first selection and "cleared for immediate
            // takeoff", followed by any pattern text.
            var result = $"{Receiver.ToString(synthesizable)}, {windString}{departure.ToString(synthesizable)}, cleared for {directionString}takeoff{trafficPattern}";
            return result;
        }

        /// <summary>
        /// Uses the same selection lookups as ToString, but abbreviated. The straight-out part uses
        /// the option's ShortcutText, pattern strips add ", no patt.", and the first selection
        /// comes last instead of before the clearance.
        /// </summary>
        public override string GetShortcutName()
        {
            var trafficPattern = string.Empty;
            var directionString = string.Empty;
            var departure = SelectedOptions[0];
            var hand = SelectedOptions.Where(x => x.MessageGroup == EntityState.PatternHand).FirstOrDefault();
            if (hand != null) {
                trafficPattern = string.Format(", {0}", hand.ToString(false));
            }
            var straightout = SelectedOptions.Where(x => x.Code == "StraightOutDeparture").FirstOrDefault();
            if (straightout != null) {
                var patternText = string.Empty;
                var ff = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
                if (ff != null) {
                    if (ff.State.ContainsKey(EntityState.TakeoffType)) {
                        var taketype = (TakeoffType)Enum.Parse(typeof(TakeoffType), ff.State[EntityState.TakeoffType]);
                        if (taketype == TakeoffType.Pattern) {
                            patternText = ", no patt.";
                        }
                    }
                }
                trafficPattern = string.Format("{0}, {1}", patternText, straightout.ShortcutText);
            }

            if (SelectedOptions.Where(x => x.Code == "Immediate").Any())
            {
                directionString = "imm. ";
            }
            var result = $"Clr {directionString} T/O {trafficPattern} {departure.ToString(false)}";
            return result;
        }
    }
}
