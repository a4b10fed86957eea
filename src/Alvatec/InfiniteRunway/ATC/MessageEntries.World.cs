using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway.ATC
{
    // The ATC world the network page's message list (MessageEntriesListBox) and its rows are
    // written against, on the built world; nothing creates the list, so these are its plainest
    // form.

    public enum UserState { Idle, Flight }

    public enum AtcMessageReplyValue { NONE, AUTHENTICATION_INVALID }

    public enum AtcMessageType { NONE, GROUND_TAXI_TO_RUNWAY, NUMBER_UPDATE, AIRCRAIT_CONTACT_OTHER }

    public enum MessageOptionIndex { COMMON_COMMENTS }

    public static class SessionUtility
    {
        public static bool DevMode { get; set; }
        public static bool ReleaseOverride { get; set; }
    }

    /// <summary>
    /// A message option's place in its message; compares with the option index it stands for.
    /// </summary>
    public class MessageIndex : MessageBase
    {
        public MessageOptionIndex Index { get; }

        public MessageIndex(MessageOptionIndex index)
        {
            Index = index;
        }

        public static bool operator ==(MessageIndex a, MessageOptionIndex b) => a?.Index == b;
        public static bool operator !=(MessageIndex a, MessageOptionIndex b) => !(a == b);
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => (int)Index;
    }

    public partial class MessageOption
    {
        public string UIString { get; set; }
        public bool HasComment { get; set; }
        public MessageIndex Index { get; set; }
    }

    public partial class MessageBase
    {
        public AtcMessageReplyValue? ReplyValue { get; set; }
        public float Delay { get; set; }
        public AtcMessageType Code { get; set; }
        public string UISummary => Label;
        public Guid ATCEntityID { get; set; }
        public ATCFrequency Frequency { get; set; }

        public MessageBase Clone()
        {
            return (MessageBase)MemberwiseClone();
        }
    }

    public class AircraftRequestIFR : MessageBase { }
    public class AircraftRequestVFR : MessageBase { }
    public class AircraftAtTakeoffRequest : MessageBase { }

    public class AcceptFlight : MessageBase
    {
        public AcceptFlight(NetworkedAirline airline)
        {
        }

        public int AircraftCount { get; set; }
    }

    public class NetworkedAirline
    {
        public List<NetworkedAircraft> CateredAircraft { get; } = new List<NetworkedAircraft>();
    }

    public static class MessageOptions
    {
        /// <summary>
        /// The messages an airline's aircraft may send on any frequency.
        /// </summary>
        public static List<MessageBase> GetCommonDefinitions(NetworkedAirline airline)
        {
            return new List<MessageBase>();
        }
    }

    public partial class AircraftContactOtherFrequencyResponse
    {
        public string Name { get; set; }
        public string Route { get; set; }
    }

    public partial class ATCMessageReceivedEventArgs
    {
        public WorldEntity Entity => Emitter;
    }

    public partial class WorldEntity
    {
        public Guid EntityID => ID;

        public AirportDefinition Airport { get; set; }

        public FrequencyInfo[] GetFrequenciesForAgent(WorldEntity agent)
        {
            return new FrequencyInfo[0];
        }
    }

    public partial class FrequencyInfo
    {
        public Frequency Frequency { get; set; }

        public string FrequencyName => Type.ToString().ToUpperInvariant();

        public void ConnectToFrequency(FrequencyInfo[] frequencies)
        {
        }

        public static bool FrequenciesChanged(FrequencyInfo[] a, FrequencyInfo[] b)
        {
            return !a.SequenceEqual(b);
        }
    }

    public partial class ATCFrequencyInfo
    {
        string atcType, name;

        public string FrequencyName => AtcType;

        public Guid EntityID => Entity?.ID ?? Guid.Empty;
    }

    /// <summary>
    /// A frequency the player's flight is tuned to.
    /// </summary>
    public class ATCFrequency : FrequencyInfo
    {
        public void DisconnectActiveFrequency()
        {
        }

        public static explicit operator ATCFrequencyInfo(ATCFrequency frequency)
        {
            return new ATCFrequencyInfo { AtcType = frequency.FrequencyName, Name = frequency.Name };
        }
    }

    /// <summary>
    /// The player's flight: the frequencies it is tuned to and the one selected, and its name.
    /// </summary>
    public class AgentFlight
    {
        public ATCFrequency[] ActiveFrequencies { get; set; } = new ATCFrequency[0];
        public ATCFrequency SelectedFrequency { get; set; }
        public string DisplayName { get; set; }
        public string DisplayUsername { get; set; }

        public void AddFrequency(Frequency frequency)
        {
        }
    }

    /// <summary>
    /// The player in the world: the flight it flies, where it is and what it does.
    /// </summary>
    public class ATCAgent : AirplaneEntity
    {
        public class AgentLocation
        {
            public Coordinate? Location { get; set; }
        }

        public AgentFlight Flight { get; set; } = new AgentFlight();
        public new AgentLocation Location { get; } = new AgentLocation();
        public UserState State { get; set; }

        public bool IsInFlightPlan()
        {
            return false;
        }
    }

    public partial class NetworkedAircraft
    {
        public AgentFlight Flight { get; set; }

        public string CallSign => Callsign;

        public string AircraftType()
        {
            return Entity?.AircraftID.ToString();
        }
    }
}

namespace RenleLix.Cloud.Multiplayer.Shared
{
    public partial class NetworkedATCWorld
    {
        public ATCAgent Agent { get; set; }
        public List<WorldEntity> AllEntities { get; } = new List<WorldEntity>();
        public List<MessageBase> Messages { get; } = new List<MessageBase>();
        public NetworkedAirline LocalAirline { get; set; }
        public List<NetworkedAirline> Airlines { get; } = new List<NetworkedAirline>();

        public AirportDefinition CenterOfMap()
        {
            return null;
        }

        /// <summary>
        /// The messages a controller may answer the entity with.
        /// </summary>
        public List<MessageBase> GetPossibleReplies(WorldEntity entity)
        {
            return new List<MessageBase>();
        }

        public void SendMessage(MessageBase message)
        {
            SendPacketAsync(message);
        }
    }
}

namespace NativeBehaviours.View
{
    /// <summary>
    /// The app's root view, which an error is shown over; a desktop window has none.
    /// </summary>
    public static class View
    {
        public static object TryGetRootViewController()
        {
            return null;
        }
    }
}
