/*
 * Builds the controller's speed instruction as a tree of menu options, keeps the flight strip's
 * speed states in step with it, and renders it as spoken text or as a short strip label.
 * UpdateMessageOptions lays out the tree. Sending works out whether a chosen knots value is an
 * increase or a reduction from the aircraft's last reported indicated airspeed. ToString and
 * GetShortcutName read the selected path back by position, comparing option codes against the
 * string constants declared below.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
	[ProtoContract]
	[MessageMetadata(targets: new[]{ ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center})]
	public  class ApproachSpeedRequest: ATCMessage 
	{

        // Option codes stored in MessageOption.Code and compared by string equality in
        // UpdateFlightStrip, ToString and GetShortcutName; MaintainSpeed opens the numeric tree
        // and ApproachSpeed opens three fixed entries.
        public static readonly string MaintainPresentSpeed = "MaintainPresentSpeed";
        public static readonly string MaintainSlowestPracticalSpeed = "MaintainSlowestPracticalSpeed";
        public static readonly string MaintainBestForwardSpeed = "MaintainBestForwardSpeed";
        public static readonly string MaintainSpeed = "MaintainSpeed";
        public static readonly string DoNotExceed = "DoNotExceed";
        public static readonly string SpeedAtDiscretion = "SpeedAtDiscretion";
        public static readonly string AdjustSpeedToFollow = "AdjustSpeedToFollow";
      
        public static readonly string ApproachSpeed = "ApproachSpeed";

      
        public ApproachSpeedRequest(): base()
		{
			Label = "Request Speed";
		}

    
        // Serialized as field 1. Sending sets it only for a plain Maintain requirement, and
        // ToString reads it to choose between maintain, increase speed to and reduce speed to.
        [ProtoMember(1)]
        public AirspeedDifference AirspeedDifference { get; set; }
		internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
		{
            var speedOption = SelectedOptions[0];
            // Every top-level code except MaintainSpeed clears the strip's airspeed requirement
            // and assigned airspeed before the base update. A numeric Maintain Speed assignment
            // therefore reaches the base call without that clearing.
            if(speedOption.Code == MaintainPresentSpeed ||
				speedOption.Code  == ApproachSpeed ||
                  speedOption.Code == MaintainSlowestPracticalSpeed ||
                  speedOption.Code == SpeedAtDiscretion ||
                  speedOption.Code == MaintainBestForwardSpeed ||
                  speedOption.Code == AdjustSpeedToFollow)
            {    flightStrip.RemoveState(EntityState.AirspeedRequirement);
                flightStrip.RemoveState(EntityState.AssignedAirspeed);
            }

            base.UpdateFlightStrip(flightStrip);
		}
		public override void UpdateMessageOptions()
		{
			var options = new List<MessageOption>();

            // Tower emitters get no Maintain Speed branch, so for them the menu starts at Approach
            // Speed and only the fixed instructions remain.
            if(Emitter.Type != ATCEntityType.Tower)
            {


            // Last level of the Maintain Speed tree. The same list instance is attached as the
            // children of every numeric speed, and its chosen code, read back as
            // SelectedOptions[3], picks plain, or-greater or do-not-exceed wording.
            var optionChilds = new List<MessageOption>()
            {

        new MessageOption()
        {
            Label = "Send", MessageGroup =EntityState.AirspeedRequirement,Code = AirspeedRequirement.Maintain.ToString()
        },
        new MessageOption()
        {
            Label = "Or Greater", MessageGroup =EntityState.AirspeedRequirement,Code = AirspeedRequirement.Above.ToString()
        },
         new MessageOption()
        {
            Label = "Or Below",  MessageGroup =EntityState.AirspeedRequirement,Code = AirspeedRequirement.Below.ToString()
        },

    };



            options.Add(new MessageOption()
            {
                Label = "Maintain Speed",
                Code = MaintainSpeed,
                Children = GetSpeedOptions(optionChilds)
            }); }

            options.Add(new MessageOption()
            {
                Label = "Approach Speed",
                Code = ApproachSpeed,
                Children = GetApproachSpeedOptions()
            });
            options.Add(new MessageOption()
            {
                Label = "Speed at your discretion",
                Code = SpeedAtDiscretion
            });
            options.Add(new MessageOption()
            {
                Label = "Maintain Present Speed",
                Code = MaintainPresentSpeed
            });
            options.Add(new MessageOption()
            {
                Label = "Maintain Slowest Practical Speed",
                Code = MaintainSlowestPracticalSpeed
            });

            options.Add(new MessageOption()
            {
                Label = "Maintain Best Forward Speed",
                Code = MaintainBestForwardSpeed
            });

            options.Add(new MessageOption()
            {
                Label = "Adjust Speed to Follow",
                FullString = "adjust speed to follow aircraft ahead",
                Code = AdjustSpeedToFollow
            });
            MessageOptions.AddRange(options);
		}

		// Returns the three range groups under Maintain Speed: 16 knots values from 100 to 250, 15
		// from 260 to 400, and Mach numbers from 0.53 upward in 0.01 steps. Each speed keeps its
		// number in Tag, an int for knots and a float for Mach, which GetSpeedDifference uses to
		// tell the two apart.
		private List<MessageOption> GetSpeedOptions(List<MessageOption> childOptions)
		{
			var options = new List<MessageOption>();
			var speedOptions1 = new List<MessageOption>();

			for(int i = 100; i <= 250; i+= 10)
			{
                // For i = 120 the label is "120kts" and InsertSpaces gives "1 2 Zero ", so the
                // spoken text becomes "1 2 Zero  knots".
                string textValue = $"{i:n0}kts";

                string synthText = $"{InsertSpaces(i.ToString())} knots";

				speedOptions1.Add(new MessageOption()
				{
					Label = textValue,
                    SynthetizableString = synthText,
					Tag = i,
					Children = childOptions,
                    MessageGroup = EntityState.AssignedAirspeed,
                    Code = i.ToString()
				});
			}
			options.Add(new MessageOption()
			{
				Label = "<= 250 kts",
				Children = speedOptions1
			});
			var speedOptions2 = new List<MessageOption>();
            for (int i = 260; i <= 400; i += 10)
            {
                string textValue = $"{i:n0}kts";
                string synthText = $"{InsertSpaces(i.ToString())} knots";
                speedOptions2.Add(new MessageOption()
                {
                    Label = textValue,
                    SynthetizableString = synthText,
                    Tag = i,
                    Children = childOptions,
                    MessageGroup = EntityState.AssignedAirspeed,
                    Code = i.ToString()
                });
            }
            options.Add(new MessageOption()
            {
                Label = "> 250 kts",
                Children = speedOptions2
            });
            speedOptions2 = new List<MessageOption>();
            // The loop variable is a float, so Tag holds a float and Code is the float's own
            // string form rather than a rounded value.
            for (float i = 0.53f; i <= 0.99f; i += 0.01f)
            {
                string textValue = $"mach {i:#0.00}";
                // For i = 0.53 the label is "mach 0.53"; rounding i * 100 gives 53, which is
                // spoken as "Mach point 5 3 ".
                string synthText = $"Mach point {InsertSpaces(Math.Round(i * 100).ToString())}";
                speedOptions2.Add(new MessageOption()
                {
                    Label = textValue,
                    SynthetizableString = synthText,
                    Tag = i,
                    Children = childOptions,
                    MessageGroup = EntityState.AssignedAirspeed,
                    Code = i.ToString()
                });
            }
            options.Add(new MessageOption()
            {
                Label = "Mach",
                Children = speedOptions2
            });
			return options;
		}
		// Fixed approach-speed choices whose codes 160, 170 and 180 are matched literally in
		// GetShortcutName. They have no children, so the selected path ends at SelectedOptions[1].
		private List<MessageOption> GetApproachSpeedOptions()
		{
			var options = new List<MessageOption>();

            options.Add(new MessageOption()
            {
                Label = $"Maintain 160kts until 4 mile final",
                SynthetizableString = $"maintain 1 6 0 knots until 4 mile final",
                Code = "160",
                Tag = 160,
                MessageGroup = EntityState.AssignedAirspeed
            });
            options.Add(new MessageOption()
            {
                Label = $"Maintain 170kts until 5 mile final",
                SynthetizableString = $"maintain 1 7 0 knots until 5 mile final",
                Code = "170",
                Tag = 170,
                MessageGroup = EntityState.AssignedAirspeed
            });
            options.Add(new MessageOption()
            {
                Label = $"Maintain 180kts until 6 mile final",
                SynthetizableString = $"maintain 1 8 0 knots until 6 mile final",
                Code = "180",
                Tag = 180,
                MessageGroup = EntityState.AssignedAirspeed
            });
            return options;
		}

        public override void Sending()
        {

           // Only the Maintain Speed path with a plain Maintain requirement computes
           // AirspeedDifference, and it is set before base.Sending runs. Or-greater and or-below
           // selections leave the field at its current value.
           if(SelectedOptions[0].Code == MaintainSpeed)
            {
                var speedOption = SelectedOptions[2];
                var speedDiffOption = SelectedOptions[3];
                if(speedDiffOption.Code == AirspeedRequirement.Maintain.ToString())
                {
                    AirspeedDifference = GetSpeedDifference(Receiver, speedOption);
                }
            }
            base.Sending();
            
        }

        // Compares a knots target with the receiver's last indicated airspeed. A Mach target
        // (float Tag), or a receiver with no last position, always yields Maintain.
        private AirspeedDifference GetSpeedDifference(WorldEntity receiver, MessageOption speed)
        {
            if (receiver.LastPosition != null)
            {

                if (speed.Tag is int)
                {
                    var sp = (int)speed.Tag;
                    // The stored airspeed is divided by 100 before the metres-per-second to knots
                    // conversion, so it is treated as hundredths of a metre per second.
                    var indicatedAirSpeed = ATCUtilities.ConvertMetersPerSecToKnots(receiver.LastPosition.IndicatedAirspeed / 100f);
                    // Only a strictly greater target gives Increase, so a target equal to the
                    // current speed falls to Reduce. For example, a target of 200 against 180 kts
                    // gives Increase, and ToString then says "increase speed to".
                    if (sp > indicatedAirSpeed)
                    {
                        return AirspeedDifference.Increase;
                    }
                    else
                    {
                        return AirspeedDifference.Reduce;
                    }
                }
                else
                {
                    var realSpeed = (float)speed.Tag;

                    return AirspeedDifference.Maintain;
                }

            }

            return AirspeedDifference.Maintain;

        }
        // Spells a digit string for speech by emitting each character followed by a space, then
        // replacing every 0 with Zero; "250" becomes "2 5 Zero " with a trailing space.
        static string InsertSpaces(string p)
        {
            var result = string.Empty;

            foreach(var k in p)
            {
                result += $"{k} ";
            }
            result = result.Replace("0", "Zero");
            return result;
        }
        // Reads the selected path by position. Index 0 is the top-level choice. For Maintain
        // Speed, index 2 is the speed and index 3 the requirement; for Approach Speed, index 1 is
        // the fixed entry. Single-step choices are spoken from the top-level option itself, and a
        // path that matches no branch returns the empty string.
        public override string ToString(bool synth)
        {
            var result = string.Empty;
            var speedOption0 = SelectedOptions[0];
            if(speedOption0.Code == MaintainSpeed)
            {
                var speedOption2 = SelectedOptions[2];
                var speedOption3 = SelectedOptions[3];
                if(speedOption3.Code == AirspeedRequirement.Maintain.ToString())
                {
                    var subject = "maintain";
                    if(AirspeedDifference == AirspeedDifference.Increase)
                    {
                        subject = "increase speed to";
                    }else if(AirspeedDifference == AirspeedDifference.Reduce)
                    {
                        subject = "reduce speed to";
                    }
                    return $"{Receiver.ToString(synth)}, {subject} {speedOption2.ToString(synth)}";

                }
                if(speedOption3.Code == AirspeedRequirement.Above.ToString())
                {
                    return $"{Receiver.ToString(synth)}, maintain {speedOption2.ToString(synth)} or greater";
                }
               if( speedOption3.Code == AirspeedRequirement.Below.ToString()) {
                    // The Below requirement is spoken as do not exceed, so the chosen value acts
                    // as an upper limit.
                    return $"{Receiver.ToString(synth)}, do not exceed {speedOption2.ToString(synth)}";
                }
            }
            else
            {

                if (speedOption0.Code == ApproachSpeed)
                {
                    return $"{Receiver.ToString(synth)}, {SelectedOptions[1].ToString(synth)}";
                }
                if (speedOption0.Code == MaintainPresentSpeed)
                {
                    return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";
                }
                if (speedOption0.Code == MaintainSlowestPracticalSpeed)
                {
                    return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";
                }
                if (speedOption0.Code == SpeedAtDiscretion)
                {
                    return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";
                }
                if (speedOption0.Code == MaintainBestForwardSpeed)
                {
                    return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";
                }
                if (speedOption0.Code == AdjustSpeedToFollow)
                {
                    return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";
                }
            }
            return result;
        }
        // Builds a compact strip label from the same positional path as ToString, but uses the
        // options' plain ToString instead of the synthesizable form. An unmatched path, including
        // an approach code other than 160, 170 or 180, gives the empty string.
        public override string GetShortcutName()
        {
            var result = string.Empty;
            var speedOption0 = SelectedOptions[0];
            if (speedOption0.Code == MaintainSpeed)
            {
                var speedOption2 = SelectedOptions[2];
                var speedOption3 = SelectedOptions[3];
                if (speedOption3.Code == AirspeedRequirement.Maintain.ToString())
                {
                    return $"SPD = {speedOption2.ToString()}";

                }
                if (speedOption3.Code == AirspeedRequirement.Above.ToString())
                {
                    return $"SPD >= {speedOption2.ToString()}";
                }
                if (speedOption3.Code == AirspeedRequirement.Below.ToString())
                {
                    // Below is shown with a strict < sign, matching the do not exceed wording.
                    return $"SPD < {speedOption2.ToString()}";
                }
            }
            else
            {
                if (speedOption0.Code == MaintainPresentSpeed)
                {
                    return $"SPD: CURRENT";
                }
                if (speedOption0.Code == ApproachSpeed)
                {
                    var speedOption1 = SelectedOptions[1];
                    if(speedOption1.Code == "160")
                    {
                        return $"160kts/4NM";
                    }
                    if(speedOption1.Code == "170")
                    {
                        return $"170kts/5NM";
                    }
                    if(speedOption1.Code == "180")
                    {
                        return $"180kts/6NM";
                    }
                }
                if (speedOption0.Code == MaintainSlowestPracticalSpeed)
                {
                    return $"SPD: SLOW";
                }
                if (speedOption0.Code == SpeedAtDiscretion)
                {
                    return $"SPD: ANY";
                }
                if (speedOption0.Code == MaintainBestForwardSpeed)
                {
                    return $"SPD: MAX FWD";
                }
                if (speedOption0.Code == AdjustSpeedToFollow)
                {
                    return $"SPD: FLW";
                }
            }
            return result;
        }
    }
}
