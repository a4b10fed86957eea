/*
 * Approach, departure or center vectoring instruction. GetVectoringOptions builds a tree of
 * choices: altitude and heading, altitude, heading, continue as filed, and resume own navigation.
 * When the receiver's strip holds an approach guidance, each heading or altitude branch ends in a
 * Send option and an ILS, GPS or visual clearance for the strip's runway. Sending reads the chosen
 * path by index and stores the turn direction, the climb or descend verb, the maintain text and
 * the clearance flags. ToString and GetVectoringString then turn those stored values into the
 * spoken phrase, so Sending must run before the text is built.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Represents an approach request vectoring
  /// </summary>
  [ProtoContract]
  [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
  public class ApproachVectoringRequest : ATCMessage
  {
    public const int Heading = 0;
    public const int Altitude = 1;
    /// <summary>
    /// These are option codes that are compared as strings; for example, HeadingOnly becomes Code
    /// "1" and ClearedILS becomes Code "4".
    /// </summary>
    public const int HeadingAndAlt = 0;
    public const int HeadingOnly = 1;
    public const int AltitudeOnly = 2;
    public const int ResumeOwnNav = 3;
    public const int ClearedILS = 4;
    public const int ClearedGPS = 5;
    public const int ClearedVisual = 6;
    public const int ContinueAsFiled = 7;

    public ApproachVectoringRequest()
    {
      Label = "Vectoring Instructions";
    }

    /// <summary>
    /// Set in Sending by GetHdgDiff for the heading variants, then read by GetVectoringString.
    /// </summary>
    [ProtoMember(1)]
    public TurnDirection Direction { get; set; }

    /// <summary>
    /// Set in Sending from the chosen altitude for the altitude variants; it chooses between climb,
    /// descend and maintain.
    /// </summary>
    [ProtoMember(2)]
    public AltitudeChange Climb { get; set; }

    /// <summary>
    /// Defaults to "current altitude" in Sending, and is replaced by the altitude option's synth
    /// text when one was chosen. It is used only in the ILS clearance phrase.
    /// </summary>
    [ProtoMember(3)]
    public string MaintainAltString { get; set; }

    /// <summary>
    /// Each of these three flags is true when some selection carries the matching clearance code.
    /// </summary>
    [ProtoMember(4)]
    public bool IncludesILSClearance { get; set; }

    [ProtoMember(5)]
    public bool IncludesGPSClearance { get; set; }

    [ProtoMember(6)]
    public bool IncludesVisualClearance { get; set; }

    /// <summary>
    /// Appends the vectoring tree to MessageOptions.
    /// </summary>
    public override void UpdateMessageOptions()
    {
      var options = this.GetVectoringOptions();
      this.MessageOptions.AddRange(options);
    }

    /// <summary>
    /// Procedure name and type are removed from the strip before the base update runs.
    /// </summary>
    internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
    {
      flightStrip.RemoveState(EntityState.ProcedureName);
      flightStrip.RemoveState(EntityState.ProcedureType);

      base.UpdateFlightStrip(flightStrip);
    }

    /// <summary>
    /// Returns true only when the receiver's strip has current runway, current airport and guidance
    /// entries and the guidance is GPS, ILS or Visual. Despite the name, any of the three counts. A
    /// missing strip, state or key gives false.
    /// </summary>
    private bool HasILS()
    {
      var strip = ATCFlightStripsManager.GetFlightStrip(this.Receiver.ID);

      bool includesIls = false;
      if (strip != null && strip.State != null)
      {
        if (strip.State.ContainsKey(EntityState.CurrentRunway) && strip.State.ContainsKey(
          EntityState.CurrentAirport) &&
          strip.State.ContainsKey(EntityState.ATCGuidance))
        {
          if (strip.State[EntityState.ATCGuidance] == ATCGuidanceType.GPS.ToString() || strip.State[
            EntityState.ATCGuidance] == ATCGuidanceType.ILS.ToString() || strip.State[
            EntityState.ATCGuidance] == ATCGuidanceType.Visual.ToString())
          {

            includesIls = true;
          }
        }
        else
        {
          includesIls = false;
        }
      }

      return includesIls;
    }

    /// <summary>
    /// When HasILS holds, headingAndAltitude becomes [Send, clearance with the runway as child]. It
    /// is passed as the argument to each heading or altitude builder; otherwise null is passed. For
    /// the combined branch, the heading list is handed to the altitude builder.
    /// </summary>
    protected List<MessageOption> GetVectoringOptions()
    {
      var result = new List<MessageOption>();

      List<MessageOption> headingAndAltitude = null;

      if (this.HasILS())
      {
        headingAndAltitude = new List<MessageOption>();
        headingAndAltitude.Add(new MessageOption()
        {
          Label = "Send",
        });

        // The strip is looked up again with the same keys. If the airport or runway lookup fails,
        // the list holds only Send and no clearance.
        var strip = ATCFlightStripsManager.GetFlightStrip(this.Receiver.ID);

        if (strip != null && strip.State.ContainsKey(EntityState.CurrentAirport) && strip.State.ContainsKey(
          EntityState.CurrentRunway) && strip.State.ContainsKey(EntityState.ATCGuidance))
        {
          var airportIcao = strip.State[EntityState.CurrentAirport];
          var runwayIdentifier = strip.State[EntityState.CurrentRunway];
          var guidance = strip.State[EntityState.ATCGuidance];
          var airport = ATCAviationDataManager.AviationDataManger.GetAirport(airportIcao);
          if (airport != null)
          {
            // The airport's runway options are matched by Code against the runway identifier
            // stored on the strip. The match becomes the single child of the clearance option.
            var runway = ATCUtilities.GetRunwayOptions(airport, null, false)
                                    .Where(x => x.Code == runwayIdentifier)
                                    .FirstOrDefault();

            if (runway != null)
            {
              // The strip's guidance picks exactly one clearance: ILS, GPS or Visual.
              if (guidance == ATCGuidanceType.ILS.ToString())
              {
                headingAndAltitude.Add(new MessageOption()
                {
                  Label = "Cleared ILS",
                  Code = ApproachVectoringRequest.ClearedILS.ToString(),
                  Children = new List<MessageOption>() { runway },
                });
              }
              else if (guidance == ATCGuidanceType.GPS.ToString())
              {
                headingAndAltitude.Add(new MessageOption()
                {
                  Label = "Cleared GPS",
                  Code = ApproachVectoringRequest.ClearedGPS.ToString(),
                  Children = new List<MessageOption>() { runway },
                });
              }
              else if (guidance == ATCGuidanceType.Visual.ToString())
              {
                headingAndAltitude.Add(new MessageOption()
                {
                  Label = "Cleared Visual",
                  Code = ApproachVectoringRequest.ClearedVisual.ToString(),
                  Children = new List<MessageOption>() { runway },
                });
              }
            }
          }
        }
      }

      var options = ATCUtilities.GetAltitudeOptions(ATCUtilities.GetHeadingOptions(headingAndAltitude));
      result.Add(new MessageOption()
      {
        Label = "Altitude and Heading",
        Code = ApproachVectoringRequest.HeadingAndAlt.ToString(),
        Children = options,
      });

      options = ATCUtilities.GetAltitudeOptions(headingAndAltitude);
      result.Add(new MessageOption()
      {
        Label = "Altitude",
        Code = ApproachVectoringRequest.AltitudeOnly.ToString(),
        Children = options,
      });

      options = ATCUtilities.GetHeadingOptions(headingAndAltitude);
      result.Add(new MessageOption()
      {
        Label = "Heading",
        Code = ApproachVectoringRequest.HeadingOnly.ToString(),
        Children = options,
      });

      // These two choices have no children, so selecting one ends the path at index 0.
      result.Add(new MessageOption()
      {
        Label = "Continue as filed",
        Code = ApproachVectoringRequest.ContinueAsFiled.ToString(),
      });

      result.Add(new MessageOption()
      {
        Label = "Resume own Navigation",
        Code = ApproachVectoringRequest.ResumeOwnNav.ToString(),
      });

      return result;
    }

    /// <summary>
    /// Reads fixed indices along the chosen path. For AltitudeOnly, the altitude is at index 2. For
    /// HeadingOnly, the heading is at index 1. For HeadingAndAlt, the altitude is at index 2 and
    /// the heading at index 3. An altitude option's Tag must hold an int.
    /// </summary>
    public override void Sending()
    {
      var firstOption = this.SelectedOptions[0];
      MessageOption altOption = null;

      if (firstOption.Code == ApproachVectoringRequest.AltitudeOnly.ToString())
      {
        altOption = this.SelectedOptions[2];
        this.Climb = ATCUtilities.GetAltDiff(this.Receiver, (int)altOption.Tag);
      }
      else if (firstOption.Code == ApproachVectoringRequest.HeadingOnly.ToString())
      {
        var heading = this.SelectedOptions[1];
        this.Direction = ApproachVectoringRequest.GetHdgDiff(this.Receiver, heading);
      }
      else if (firstOption.Code == ApproachVectoringRequest.HeadingAndAlt.ToString())
      {
        altOption = this.SelectedOptions[2];
        this.Climb = ATCUtilities.GetAltDiff(this.Receiver, (int)altOption.Tag);
        var heading = this.SelectedOptions[3];
        this.Direction = ApproachVectoringRequest.GetHdgDiff(this.Receiver, heading);
      }

      var strip = ATCFlightStripsManager.GetFlightStrip(this.Receiver.ID);
      // With no altitude chosen, for example on a heading-only path, the ILS phrase reads
      // "maintain current altitude until established".
      this.MaintainAltString = "current altitude";
      if (altOption != null)
      {
        this.MaintainAltString = $"{altOption.ToString(true)}";
      }

      // Each flag tests for its own clearance code ("4", "5" or "6") anywhere in the selections.
      this.IncludesILSClearance = this.SelectedOptions
        .Where(x => x.Code == ApproachVectoringRequest.ClearedILS.ToString()).Any();

      this.IncludesGPSClearance = this.SelectedOptions
        .Where(x => x.Code == ApproachVectoringRequest.ClearedGPS.ToString()).Any();

      this.IncludesVisualClearance = this.SelectedOptions
        .Where(x => x.Code == ApproachVectoringRequest.ClearedVisual.ToString()).Any();

      // The base send runs only after every derived field is set.
      base.Sending();
    }

    /// <summary>
    /// The first selection's Code chooses the phrase variant.
    /// </summary>
    public override string ToString(bool synth)
    {
      string result = string.Empty;

      var firstOption = this.SelectedOptions[0];

      return this.GetVectoringString(synth, firstOption.Code);
    }

    /// <summary>
    /// Altitude and heading options are found by MessageGroup, not by index. Direction and Climb
    /// come from the values Sending stored.
    /// </summary>
    protected string GetVectoringString(bool synth, String vectoringType)
    {
      var altOption = this.SelectedOptions
        .Where(x => x.MessageGroup == EntityState.AssignedAltitude)
        .FirstOrDefault();

      var hdgOption = this.SelectedOptions
        .Where(x => x.MessageGroup == EntityState.AssignedHeading)
        .FirstOrDefault();

      string result = string.Empty;
      string climbDescendMaintain = string.Empty;
      // If Climb matches none of the three, the verb stays empty and the altitude follows the
      // comma directly.
      if (this.Climb == AltitudeChange.Climb)
      {
        climbDescendMaintain = "climb and maintain";
      }
      else if (this.Climb == AltitudeChange.Descend)
      {
        climbDescendMaintain = "descend and maintain";
      }
      else if (this.Climb == AltitudeChange.Maintain)
      {
        climbDescendMaintain = "maintain";
      }

      // For example, HeadingOnly with Direction Left gives "<receiver>, turn left heading
      // <heading>". A code without a branch here leaves the result empty before any clearance is
      // added.
      if (vectoringType == ApproachVectoringRequest.AltitudeOnly.ToString())
      {
        result = $"{Receiver.ToString(synth)}, {climbDescendMaintain} {altOption.ToString(synth)}";
      }
      else if (vectoringType == ApproachVectoringRequest.HeadingOnly.ToString())
      {
        result = $"{Receiver.ToString(synth)}, turn {this.Direction.ToString().ToLower()} heading {hdgOption.ToString(synth)}";
      }
      else if (vectoringType == ApproachVectoringRequest.HeadingAndAlt.ToString())
      {
        result = $"{Receiver.ToString(synth)}, turn {this.Direction.ToString().ToLower()} heading {hdgOption.ToString(synth)}, {climbDescendMaintain} {altOption.ToString(synth)}";
      }
      else if (vectoringType == ApproachVectoringRequest.ResumeOwnNav.ToString())
      {
        result = $"{Receiver.ToString(synth)}, resume own navigation";
      }
      else if (vectoringType == ApproachVectoringRequest.ContinueAsFiled.ToString())
      {
        result = $"{Receiver.ToString(synth)}, continue as filed";
      }

      // The runway sits right after the clearance option, which follows the last heading or
      // altitude value. For HeadingAndAlt, that means altitude at 2, heading at 3, clearance at 4
      // and runway at 5. For AltitudeOnly it is at 4, and for HeadingOnly at 3.
      if (this.IncludesILSClearance || this.IncludesGPSClearance || this.IncludesVisualClearance)
      {
        MessageOption runway = null;

        if (vectoringType == ApproachVectoringRequest.HeadingOnly.ToString())
        {
          runway = this.SelectedOptions[3];
        }
        else if (vectoringType == ApproachVectoringRequest.HeadingAndAlt.ToString())
        {
          runway = this.SelectedOptions[5];
        }
        else if (vectoringType == ApproachVectoringRequest.AltitudeOnly.ToString())
        {
          runway = this.SelectedOptions[4];
        }
        else
        {
          runway = this.SelectedOptions[3];
        }

        // If more than one flag were set, visual takes precedence over GPS, and GPS over ILS.
        if (this.IncludesVisualClearance)
        {
          result += $", cleared visual approach {runway.ToString(synth)}.";
        }
        else if (this.IncludesGPSClearance)
        {
          result += $", cleared GPS {runway.ToString(synth)} approach.";
        }
        else
        {
          // This branch is reached only when the ILS flag is set, so the conditional yields "ILS".
          // It is the only phrase that uses MaintainAltString.
          result += $", maintain {this.MaintainAltString} until established on the localizer, cleared {(this.IncludesILSClearance ? "ILS" : "GPS")} {runway.ToString(synth)} approach.";
        }

        return result;
      }

      return result;
    }

    /// <summary>
    /// Converts yaw to degrees and subtracts the magnetic variation to get the current heading,
    /// then compares it with the int in the heading option's Tag. When the difference is under 180
    /// degrees, a lower target turns left. Otherwise the turn wraps through north: from 350 to 10,
    /// the difference is 340 and 370 is not below 350, so the result is Right. From 10 to 350, it
    /// is Left. Equal headings give Right.
    /// </summary>
    static TurnDirection GetHdgDiff(WorldEntity receiver, MessageOption heading)
    {
      if (receiver.LastPosition != null)
      {
        int assignedHdg = (int)heading.Tag;

        float magVariation = ATCAviationDataManager.AviationDataManger.GetMagneticVariation(receiver.LastPosition.Location);
        float currentHdg = MathHelper.ToDegrees(receiver.LastPosition.Yaw) - magVariation;

        var diff = currentHdg - assignedHdg;

        if (Math.Abs(currentHdg - assignedHdg) < 180)
        {
          if (assignedHdg < currentHdg)
          {
            return TurnDirection.Left;
          }
          else
          {
            return TurnDirection.Right;
          }
        }
        else
        {
          if (diff > 0)
          {
            if (assignedHdg + 360 < currentHdg)
            {
              return TurnDirection.Left;
            }
            else
            {
              return TurnDirection.Right;
            }
          }
          else
          {
            if (assignedHdg + 360 < currentHdg)
            {
              return TurnDirection.Right;
            }
            else
            {
              return TurnDirection.Left;
            }
          }
        }
      }

      // With no last position, Left is returned.
      return TurnDirection.Left;
    }
  }
}
