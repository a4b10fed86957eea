using System;
using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway.ATC
{
    // The ATC world the network page (ATCPage) and its message list are written against, on the
    // built world; nothing opens the page, so these are its plainest form.

    public enum LogMessageType { Information, ATCBroadcast, ServerMessage, ServerBroadcast, NetworkError }

    [Flags]
    public enum TextMessageTypeFlags { Message = 1, Private = 2, ControllerToController = 4, Server = 8, ServerBroadcast = 16 }

    /// <summary>
    /// A line of the network log.
    /// </summary>
    public class LogMessage : MessageBase
    {
        public LogMessage(string text) : this(text, LogMessageType.Information)
        {
        }

        public LogMessage(string text, LogMessageType type)
        {
            Label = text;
            Type = type;
        }

        public LogMessage(string format, params object[] parameters) : this(string.Format(format, parameters))
        {
        }
    }

    public partial class MessageBase
    {
        public LogMessageType Type { get; set; }
    }

    public partial class ATCMessageReceivedEventArgs
    {
        public ATCMessageReceivedEventArgs(MessageBase message)
        {
            Message = message;
        }
    }

    public partial class TextMessageReceivedEventArgs
    {
        public TextMessageTypeFlags MessageType { get; set; }
        public WorldEntity Entity { get; set; }
        public string Message => Packet?.Text;
    }

    public partial class WelcomePacketReceivedEventArgs
    {
        public string WelcomeText { get; set; }
    }

    /// <summary>
    /// An aircraft of the world as the network page lists it: its pilot, type and position.
    /// </summary>
    public class WorldAircraft
    {
        public class PilotInfo
        {
            public string PilotName { get; set; }
            public string Callsign { get; set; }
        }

        public PilotInfo Pilot { get; set; } = new PilotInfo();
        public NamedSetting Type { get; set; } = new NamedSetting();
        public Coordinate Position { get; set; }
    }

    public class NamedSetting
    {
        public string Name { get; set; }
    }

    public class WeatherProfile : NamedSetting
    {
        public float MinTemp { get; set; }
        public float MaxTemp { get; set; }
    }

    public class FlightManifest
    {
        public string CallSign { get; set; }
    }

    /// <summary>
    /// A request in raw data from an entity (its first byte the request's code).
    /// </summary>
    public class ATCDataMessage : MessageBase
    {
        public byte[] Data { get; set; }
        public WorldEntity Sender { get; set; }
    }

    /// <summary>
    /// The answer to a request: the runway the entity is cleared to.
    /// </summary>
    public class ATCClearToMessage : MessageBase
    {
        public ATCClearToMessage(byte[] data, WorldEntity sender)
        {
            Receiver = sender;
        }

        public string ClearedTo { get; set; }
    }

    public partial class ATCManager
    {
        public static ATCManager Current => Instance;

        public static void SendATCMessage(MessageBase message)
        {
            Instance?.World.SendMessage(message);
        }

        public static SettingsCodec DefaultWorldXmlSettingsCodec { get; } = new SettingsCodec();

        public event EventHandler AircraftAdded;
        public event EventHandler AircraftRemoved;

        public NetworkedAircraft HighlightAircraft { get; set; }

        public void Clear()
        {
            Airplanes.Clear();
        }

        /// <summary>
        /// The world's settings file as text.
        /// </summary>
        public class SettingsCodec
        {
            public string Decompress(byte[] data)
            {
                return System.Text.Encoding.UTF8.GetString(data);
            }
        }
    }
}

namespace RenleLix.Cloud.Multiplayer.Shared
{
    public partial class NetworkedATCWorld
    {
        public bool ConnectionPending => ConnectionState == ConnectionState.Connecting;
        public Dictionary<Guid, WorldAircraft> Aircraft { get; } = new Dictionary<Guid, WorldAircraft>();
        public string Address => Hostname;
        public int Port { get; set; }
        public int ClientsOnline { get; set; }
        public NamedSetting ActiveFlightSeries { get; set; } = new NamedSetting();
        public string ActiveRules { get; set; }
        public WeatherProfile WeatherProfile { get; set; } = new WeatherProfile();
        public NamedSetting CurrentWeatherPreset { get; set; } = new NamedSetting();
        public string WeatherSpokesperson { get; set; }
        public NamedSetting CurrentFlightGridServer { get; set; } = new NamedSetting();
        public FlightManifest FlightManifest { get; set; } = new FlightManifest();
        public string FlightPlan { get; set; }
        public string DisconnectionMessage { get; set; }
        public string CurrentAtcRunway { get; set; }
        public string CurrentAtcTakeoffRunway { get; set; }

        /// <summary>
        /// A world made from its settings (the server it joins).
        /// </summary>
        public NetworkedATCWorld Deserialize(string settings)
        {
            return new NetworkedATCWorld();
        }

        public void Connect(bool useCompression)
        {
            _ = Connect(Hostname, Port, ConnectionProtocol.UDP, 60, useCompression);
        }

        public void Disconnect()
        {
            Disconnect(ConnectionClosedReason.UserDisconnected);
        }

        public void Stop()
        {
            Dispose();
        }
    }
}
