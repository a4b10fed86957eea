/*
 * Builds speed instructions for tower, approach, departure and center positions.
 * UpdateMessageOptions offers a tree for assigning a speed in knots or mach, as exact, at least or
 * at most, plus several fixed instructions. Sending compares an exact assigned knots value with
 * the aircraft's indicated airspeed and stores whether it must speed up or slow down. ToString and
 * GetShortcutName turn the selection into spoken text and a short label. Emitter must be set
 * before UpdateMessageOptions, and Sending must run before ToString.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata (new ATCEntityType [] {
        ATCEntityType.Tower,
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center
    })]
    public class ApproachSpeedRequest : ATCMessage
    {
        // Option codes, matched by string value against SelectedOptions[0].Code in every method
        // below.
        public static readonly string MaintainPresentSpeed = "MaintainPresentSpeed";
        public static readonly string MaintainSlowestPracticalSpeed = "MaintainSlowestPracticalSpeed";
        public static readonly string MaintainBestForwardSpeed = "MaintainBestForwardSpeed";
        public static readonly string MaintainSpeed = "MaintainSpeed";
        public static readonly string DoNotExceed = "DoNotExceed";
        public static readonly string SpeedAtDiscretion = "SpeedAtDiscretion";
        public static readonly string AdjustSpeedToFollow = "AdjustSpeedToFollow";

        public ApproachSpeedRequest()
        {
            Label = "Request Speed";
        }

        // Serialized, so the receiver can word the change without live position data. Only Sending
        // sets it, and only for an exact requirement; Above and Below leave it as it was.
        [ProtoMember(1)]
        public AirspeedDifference AirspeedDifference { get; set; }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            MessageOption speed = SelectedOptions[0];
            // These five instructions remove any numeric limit from the strip. MaintainSpeed
            // leaves the states alone here, and its chosen options carry the AssignedAirspeed and
            // AirspeedRequirement groups.
            if (speed.Code == ApproachSpeedRequest.MaintainPresentSpeed ||
                speed.Code == ApproachSpeedRequest.MaintainSlowestPracticalSpeed ||
                speed.Code == ApproachSpeedRequest.SpeedAtDiscretion ||
                speed.Code == ApproachSpeedRequest.MaintainBestForwardSpeed ||
                speed.Code == ApproachSpeedRequest.AdjustSpeedToFollow)
            {
                flightStrip.RemoveState(EntityState.AirspeedRequirement);
                flightStrip.RemoveState(EntityState.AssignedAirspeed);
            }

            base.UpdateFlightStrip(flightStrip);
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            // A tower emitter gets only the fixed instructions, with no numeric speed assignment.
            if (Emitter.Type != ATCEntityType.Tower)
            {
                // One shared requirement list is the leaf level under every speed value, so a full
                // path is [0] Maintain Speed, [1] range group, [2] speed, [3] requirement.
                List<MessageOption> dest = new List<MessageOption>
                {
                    new MessageOption()
                    {
                        Label = "Send",
                        MessageGroup = EntityState.AirspeedRequirement,
                        Code = AirspeedRequirement.Maintain.ToString()
                    },
                    new MessageOption()
                    {
                        Label = "Or Greater",
                        MessageGroup = EntityState.AirspeedRequirement,
                        Code = AirspeedRequirement.Above.ToString()
                    },
                    new MessageOption()
                    {
                        Label = "Or Below",
                        MessageGroup = EntityState.AirspeedRequirement,
                        Code = AirspeedRequirement.Below.ToString()
                    }
                };
                options.Add(new MessageOption()
                {
                    Label = "Maintain Speed",
                    Code = ApproachSpeedRequest.MaintainSpeed,
                    Children = GetSpeedOptions(dest)
                });
            }

            options.Add(new MessageOption()
            {
                Label = "Speed at your discretion",
                Code = ApproachSpeedRequest.SpeedAtDiscretion
            });
            options.Add(new MessageOption()
            {
                Label = "Maintain Present Speed",
                Code = ApproachSpeedRequest.MaintainPresentSpeed
            });
            options.Add(new MessageOption()
            {
                Label = "Maintain Slowest Practical Speed",
                Code = ApproachSpeedRequest.MaintainSlowestPracticalSpeed
            });
            options.Add(new MessageOption()
            {
                Label = "Maintain Best Forward Speed",
                Code = ApproachSpeedRequest.MaintainBestForwardSpeed
            });
            options.Add(new MessageOption()
            {
                Label = "Adjust Speed to Follow",
                FullString = "adjust speed to follow aircraft ahead",
                Code = ApproachSpeedRequest.AdjustSpeedToFollow
            });
            
            MessageOptions.AddRange(options);
        }

        private List<MessageOption> GetSpeedOptions(List<MessageOption> childOptions)
        {
            List<MessageOption> optionsList = new List<MessageOption>();
            List<MessageOption> belowOptions = new List<MessageOption>();
            // Knots from 100 to 250 in steps of 10, sixteen values. Each Tag is a boxed int, which
            // GetSpeedDifference relies on. The spoken form spells digits with zero as a word,
            // e.g. 250 gives '2 5 Zero ' followed by 'knots'.
            for (int i = 100; i <= 250; i += 10)
            {
                belowOptions.Add(new MessageOption()
                {
                    Label = string.Format("{0:n0}kts", i),
                    SynthetizableString = string.Format("{0} knots", InsertSpaces(i.ToString())),
                    Tag = i,
                    Children = childOptions,
                    MessageGroup = EntityState.AssignedAirspeed,
                    Code = i.ToString()
                });
            }
            optionsList.Add(new MessageOption()
            {
                Label = "<= 250 kts",
                Children = belowOptions
            });

            List<MessageOption> aboveOptions = new List<MessageOption>();
            // Knots from 260 to 400 in steps of 10, fifteen values, built the same way.
            for (int i = 260; i <= 400; i += 10)
            {
                aboveOptions.Add(new MessageOption()
                {
                    Label = string.Format("{0:n0}kts", i),
                    SynthetizableString = string.Format("{0} knots", InsertSpaces(i.ToString())),
                    Tag = i,
                    Children = childOptions
                    , MessageGroup = EntityState.AssignedAirspeed,
                    Code = i.ToString()
                });
            }
            optionsList.Add(new MessageOption()
            {
                Label = "> 250 kts",
                Children = aboveOptions
            });

            aboveOptions = new List<MessageOption>();
            // Mach values step by 0.01 in float, so Tag is a float and GetSpeedDifference treats
            // them as Maintain. The spoken digits come from rounding i*100, e.g. 0.78 gives 78 and
            // 'Mach point 7 8 '.
            for (float i = 0.53f; i <= 0.99f; i += 0.01f)
            {
                aboveOptions.Add(new MessageOption()
                {
                    Label = string.Format("mach {0:#0.00}", i),
                    SynthetizableString = string.Format("Mach point {0}", InsertSpaces(Math.Round(i * 100).ToString())),
                    Tag = i,
                    Children = childOptions,
                    MessageGroup = EntityState.AssignedAirspeed,
                    Code = i.ToString()
                });
            }
            optionsList.Add(new MessageOption()
            {
                Label = "Mach",
                Children = aboveOptions
            });

            return optionsList;
        }

        public override void Sending()
        {
            // Only an exact ('Send') requirement computes the direction of change. [2] is the
            // speed value and [3] the requirement, as in the path above.
            if (SelectedOptions[0].Code == ApproachSpeedRequest.MaintainSpeed)
            {
                MessageOption speedIndicator = SelectedOptions[2];
                if (SelectedOptions[3].Code == AirspeedRequirement.Maintain.ToString())
                    this.AirspeedDifference = GetSpeedDifference(Receiver, speedIndicator);
            }

            base.Sending();
        }

        // Compares the target knots with current indicated airspeed, which is divided by 100
        // before the m/s-to-knots conversion. A target above current gives Increase, otherwise
        // Reduce. A mach target (non-int Tag) or an unknown position gives Maintain.
        private AirspeedDifference GetSpeedDifference(WorldEntity receiver, MessageOption speed)
        {
            if (receiver.LastPosition != null)
            {
                if (speed.Tag is int)
                {
                    int desiredSpeed = (int)speed.Tag;
                    float currentSpeed = ATCUtilities.ConvertMetersPerSecToKnots(receiver.LastPosition.IndicatedAirspeed / 100f);

                    if (desiredSpeed > currentSpeed)
                        return AirspeedDifference.Increase;
                    else
                        return AirspeedDifference.Reduce;
                }
                else
                {
                    return AirspeedDifference.Maintain;
                }
            }
            return AirspeedDifference.Maintain;
        }

        // Puts a space after every character, then replaces each '0' with 'Zero', e.g. '120'
        // becomes '1 2 Zero '.
        private static string InsertSpaces(string p)
        {
            string final = string.Empty;
            foreach (char c in p)
            {
                final += c.ToString() + " ";
            }
            return final.Replace("0", "Zero");
        }

        public override string ToString(bool synth)
        {
            string speedMessage = string.Empty;
            MessageOption speed = SelectedOptions[0];
            if (speed.Code == ApproachSpeedRequest.MaintainSpeed)
            {
                MessageOption speedIndicator = SelectedOptions[2];
                MessageOption speedRequirement = SelectedOptions[3];
                // The verb comes from the AirspeedDifference stored by Sending. Increase gives
                // 'increase speed to' and Reduce gives 'reduce speed to'. Maintain, as for mach,
                // keeps 'maintain'.
                if (speedRequirement.Code == AirspeedRequirement.Maintain.ToString())
                {
                    string increase = "maintain";
                    if (AirspeedDifference == AirspeedDifference.Increase)                    
                        increase = "increase speed to";                    
                    else if (AirspeedDifference == AirspeedDifference.Reduce)                    
                        increase = "reduce speed to";
                        
                    return string.Format("{0}, {1} {2}",
                        Receiver.ToString(synth),
                        increase,
                        speedIndicator.ToString(synth));
                }
                else if (speedRequirement.Code == AirspeedRequirement.Above.ToString())
                {
                    // Above and Below ignore the stored difference and word the limit itself.
                    return string.Format("{0}, maintain {1} or greater",
                        Receiver.ToString(synth),
                        speedIndicator.ToString(synth));
                }
                else if (speedRequirement.Code == AirspeedRequirement.Below.ToString())
                {
                    return string.Format("{0}, do not exceed {1}",
                        Receiver.ToString(synth),
                        speedIndicator.ToString(synth));
                }
            }
            else if (speed.Code == ApproachSpeedRequest.MaintainPresentSpeed)
            {
                // The fixed instructions speak the selected option's own ToString(synth) after the
                // callsign.
                return string.Format("{0}, {1}",
                    Receiver.ToString(synth),
                    SelectedOptions[0].ToString(synth));
            }
            else if (speed.Code == ApproachSpeedRequest.MaintainSlowestPracticalSpeed)
            {
                return string.Format("{0}, {1}",
                    Receiver.ToString(synth),
                    SelectedOptions[0].ToString(synth));
            }
            else if (speed.Code == ApproachSpeedRequest.SpeedAtDiscretion)
            {
                return string.Format("{0}, {1}",
                    Receiver.ToString(synth),
                    SelectedOptions[0].ToString(synth));
            }
            else if (speed.Code == ApproachSpeedRequest.MaintainBestForwardSpeed)
            {
                return string.Format("{0}, {1}",
                    Receiver.ToString(synth),
                    SelectedOptions[0].ToString(synth));
            }
            else if (speed.Code == ApproachSpeedRequest.AdjustSpeedToFollow)
            {
                return string.Format("{0}, {1}",
                    Receiver.ToString(synth),
                    SelectedOptions[0].ToString(synth));
            }
            // An unmatched code or requirement yields an empty string.
            return speedMessage;
        }

        // Short strip labels. An exact speed reads 'SPD = ' plus the speed option's plain
        // ToString, and an Or Below limit reads 'SPD < ...'. Unmatched selections give an empty
        // string.
        public override string GetShortcutName()
        {
            string speedMessage = string.Empty;
            MessageOption speed = SelectedOptions[0];
            if (speed.Code == ApproachSpeedRequest.MaintainSpeed)
            {
                MessageOption speedIndicator = SelectedOptions[2];
                MessageOption speedRequirement = SelectedOptions[3];
                if (speedRequirement.Code == AirspeedRequirement.Maintain.ToString())                
                    return string.Format("SPD = {0}", speedIndicator.ToString());                    
                else if (speedRequirement.Code == AirspeedRequirement.Above.ToString())                
                    return string.Format("SPD >= {0}", speedIndicator.ToString());                    
                else if (speedRequirement.Code == AirspeedRequirement.Below.ToString())                
                    return string.Format("SPD < {0}", speedIndicator.ToString());                    
            }
            else if (speed.Code == ApproachSpeedRequest.MaintainPresentSpeed)            
                return string.Format("SPD: CURRENT");                
            else if (speed.Code == ApproachSpeedRequest.MaintainSlowestPracticalSpeed)
                return string.Format("SPD: SLOW");             
            else if (speed.Code == ApproachSpeedRequest.SpeedAtDiscretion)             
                return string.Format("SPD: ANY");                 
            else if (speed.Code == ApproachSpeedRequest.MaintainBestForwardSpeed)             
                return string.Format("SPD: MAX FWD");                 
            else if (speed.Code == ApproachSpeedRequest.AdjustSpeedToFollow)
                return string.Format("SPD: FLW");                 
            return speedMessage;
        }
    }
}
