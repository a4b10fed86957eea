using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// A frequency as the controller's page works it: its facility's id, name and callsign, its
    /// CTAF and the messages heard on it.
    /// </summary>
    public partial class FrequencyInfo
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Callsign { get; set; }

        public string Ctaf { get; private set; }

        public List<MessageBase> Messages { get; } = new List<MessageBase>();

        public void SetCtaf(string ctaf)
        {
            Ctaf = ctaf;
        }

        public void SetInfo(string frequency, string callsign)
        {
            Name = frequency;
            Callsign = callsign;
        }

        public void AddMessage(MessageBase message)
        {
            Messages.Add(message);
        }

        public static implicit operator FrequencyInfo(Frequency frequency)
        {
            return new FrequencyInfo { ID = frequency.ID, Name = frequency.Name, Callsign = frequency.Callsign, IntegerFrequency = frequency.IntegerFrequency, Type = frequency.Type };
        }
    }

    public partial class ATCFrequencyTuningConfirmationEventArgs
    {
        public FrequencyInfo Frequency => Frequencies?.FirstOrDefault();

        public bool FacilityAdded { get; set; }
    }

    public partial class ATCMessageReceivedEventArgs
    {
        public NetworkedAircraft Aircraft => ATCManager.Instance?.Airplanes.Find(a => a.Entity == Emitter);
    }

    /// <summary>
    /// A message as the controller's log names it: its kind, its addressee and frequency, its
    /// options and its text.
    /// </summary>
    public partial class MessageBase
    {
        public MessageType MessageType { get; set; }

        public string To => Receiver?.ID.ToString();

        public string FromWorldFrequency => FrequencyEntity?.Name;

        public MessageOption[] Options => MessageOptions?.ToArray() ?? new MessageOption[0];

        public string MessageString => Label;
    }

    public partial class ActiveATCListEventArgs
    {
        public int ActiveATCCount => List?.Frequencies?.Length ?? 0;
    }

    public partial class ActiveATCList2
    {
        public ActiveATCList2 Clone()
        {
            var list = (ActiveATCList2)MemberwiseClone();
            list.Frequencies = (ATCFrequencyInfo[])Frequencies?.Clone();
            return list;
        }
    }

    /// <summary>
    /// Radar contact: the distance and the VOR it is given from.
    /// </summary>
    public class RadarContactMessage : MessageBase
    {
        public float Units { get; set; }

        public string VORName { get; set; }
    }

    public partial class TextMessage
    {
        public string Content => Text;

        public string Base36Code { get; set; }

        /// <summary>
        /// A message of the text kind as the text message it carries.
        /// </summary>
        public static explicit operator TextMessage(MessageBase message)
        {
            return new TextMessage { Text = message.Label };
        }
    }
}

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// The world as the controller's page reads it: its jobs and tuned frequencies, its place and
    /// the aircraft the session reports.
    /// </summary>
    public partial class NetworkedATCWorld
    {
        public ATCJobBoard ATCJobBoard { get; } = new ATCJobBoard();

        /// <summary>
        /// The letter of the ATIS information the controller publishes.
        /// </summary>
        public string CurrentATISInfo { get; set; }

        public List<FrequencyInfo> TunedFrequencies { get; } = new List<FrequencyInfo>();

        public Coordinate Location => Entity?.Location ?? default;

        public List<NetworkedAircraft> NetworkedAircraft => ATCManager.Instance?.Airplanes ?? new List<NetworkedAircraft>();

        public AirportLookup Airports { get; } = new AirportLookup();

        /// <summary>
        /// The airports of the aviation data by code.
        /// </summary>
        public class AirportLookup
        {
            public AirportDefinition Find(string icao)
            {
                return Alvatec.InfiniteRunway.Airports.Find(icao);
            }
        }
    }
}
