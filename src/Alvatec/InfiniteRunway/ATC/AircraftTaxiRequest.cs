/*
 * Aircraft request to taxi, sent to ground. UpdateMessageOptions offers three choices: the active
 * runway, a specific runway with the receiver's runways as children, or parking. It also copies
 * any ATIS information from the emitter's flight strip. ToString branches on the Code of the first
 * selection.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Sent when an aircraft requests to taxi from the ground
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground)]
  public class AircraftTaxiRequest : ATCMessage
  {
    /// <summary>
    /// This is serialized with the message, so ToString can append it after transfer.
    /// </summary>
    [ProtoMember(1)]
    public string ATISInformation { get; set; }

    public AircraftTaxiRequest()
    {
      Label = "Request Taxi";
    }

    public override MessageVisibilitySelection Visibility
    {
      get
      {
        return MessageVisibilitySelection.Ground;
      }
    }

    public override void UpdateMessageOptions()
    {
      // The runway list is built first because it becomes the children of the "Runway" choice
      // below.
      var options = ATCUtilities.GetRunwayOptions(this.Receiver as ATCEntity, null);
      foreach (var item in options)
      {
        item.MessageGroup = 0;
      }

      var messageOptions = new List<MessageOption>();
      messageOptions.Add(new MessageOption()
      {
        Label = "Active Runway",
        Code = "Active"
      });

      // Choosing this branch gives selections [Runway, runway], and ToString reads the runway from
      // index 1.
      messageOptions.Add(new MessageOption()
      {
        Label = "Request Specific Runway",
        Code = "Runway",
        Children = options
      });

      messageOptions.Add(new MessageOption()
      {
        Label = "Parking",
        Code = "Parking"
      });

      // Only a non-empty ATIS string replaces the stored value; a missing strip leaves it
      // unchanged.
      var flightStrip = ATCFlightStripsManager.GetFlightStrip(this.Emitter.ID);
      if (flightStrip != null)
      {
        string airportIcao;
        string atisInformation = flightStrip.GetATISInformation((this.Receiver as ATCEntity).AirportDefinition.ICAO, out airportIcao);
        if (!string.IsNullOrEmpty(atisInformation))
        {
          this.ATISInformation = atisInformation;
        }
      }

      // The choices are appended in the order Active, Runway, Parking.
      this.MessageOptions.AddRange(messageOptions);
    }

    public override string ToString(bool synth)
    {
      string result = string.Empty;
      string information = string.Empty;
      if (!string.IsNullOrEmpty(this.ATISInformation))
      {
        information = $" with information {this.ATISInformation}";
      }

      // SelectedOptions[0] must exist. If its code is none of the three, ToString returns an empty
      // string.
      var option = this.SelectedOptions[0].Code;
      if (option == "Active")
      {
        result = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready to taxi{information}";
      }
      else if (option == "Runway")
      {
        result = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready to taxi to {this.SelectedOptions[1].ToString(synth)}{information}";
      }
      else if (option == "Parking")
      {
        // Parking uses the first selection's own text as the destination and leaves out the ATIS
        // information.
        result = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, request taxi to {this.SelectedOptions[0].ToString(synth)}";
      }

      return result;
    }
  }
}
