/*
 * Aircraft request for pushback, sent to ground. UpdateMessageOptions first copies any ATIS
 * information found on the emitter's flight strip for the receiver's airport. It then offers a
 * plain Send option and a "Request Specific Runway" option whose children are the receiver's
 * runways. ToString builds the text from the stored ATIS information and, when the runway branch
 * was chosen, from the second selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
  /// <summary>
  /// Sent when an aircraft requests pushback from the ground
  /// </summary>
  [ProtoContract]
  [DataContract]
  [MessageMetadata(ATCEntityType.Ground)]
  public class AircraftPushbackRequest : ATCMessage
  {
    /// <summary>
    /// This code marks the specific-runway option, and ToString tests the first selection against
    /// it.
    /// </summary>
    public const string RunwayRequest = "0";

    /// <summary>
    /// This is serialized with the message, so the text can be rebuilt from the stored value after
    /// transfer.
    /// </summary>
    [ProtoMember(1)]
    public string ATISInformation { get; set; }

    public AircraftPushbackRequest()
    {
      Label = "Request Pushback";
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
      // With no strip for the emitter, ATISInformation keeps whatever value it already had.
      var flightStrip = ATCFlightStripsManager.GetFlightStrip(this.Emitter.ID);
      if (flightStrip != null)
      {
        string airportIcao;
        // The returned airport ICAO is not used here. Only a non-empty result replaces the stored
        // value.
        string atisInformation = flightStrip.GetATISInformation((this.Receiver as ATCEntity).AirportDefinition.ICAO, out airportIcao);
        if (!string.IsNullOrEmpty(atisInformation))
        {
          this.ATISInformation = atisInformation;
        }
      }

      // Send has no Code, so choosing it never matches RunwayRequest.
      this.MessageOptions.Add(new MessageOption()
      {
        Label = "Send"
      });

      var option = new MessageOption()
      {
        Label = "Request Specific Runway",
        Code = RunwayRequest
      };

      this.MessageOptions.Add(option);
      var options = ATCUtilities.GetRunwayOptions(this.Receiver as ATCEntity, null);
      foreach (var item in options)
      {
        // Runway children are placed in message group 0.
        item.MessageGroup = 0;
      }

      // The runways become children of the runway-request option, so choosing that branch gives
      // selections [runway request, runway].
      option.Children.AddRange(options);
      // The base update runs after the Send and runway options are in place.
      base.UpdateMessageOptions();
    }

    public override string ToString(bool synth)
    {
      string atisInformation = string.Empty;
      if (!string.IsNullOrEmpty(this.ATISInformation))
      {
        atisInformation = $" with information {this.ATISInformation}";
      }

      string message = string.Empty;
      // The synth and display variants differ only in how pushback is spelled.
      if (synth)
      {
        message = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready for push back{atisInformation}";
      }
      else
      {
        message = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, ready for pushback{atisInformation}";
      }

      // These guards allow a null or empty selection. When index 0 is the runway request, index 1
      // is the chosen runway, for example ", requesting <runway>".
      if (this.SelectedOptions != null && SelectedOptions.Any() && this.SelectedOptions[0] != null
        && this.SelectedOptions[0].Code == RunwayRequest)
      {
        message = message + $", requesting {this.SelectedOptions[1].ToString(synth)}";
      }

      return message;
    }
  }
}
