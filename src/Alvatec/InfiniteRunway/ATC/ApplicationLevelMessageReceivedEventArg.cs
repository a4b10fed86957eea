using System;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway.ATC
{

    #region Application Level Message Handlers

    /// <summary>
    /// Packet that is sent to the client by the server when the client successfully connects to the server
    /// </summary>
    public partial class WelcomePacketReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Welcome packet from the server
        /// </summary>
        public WelcomePacket Packet { get; set; }

        /// <summary>
        /// Each payload class has a public setter and a private getter, so code outside the class
        /// can fill in the properties but cannot read them back through these members.
        /// </summary>
        public WelcomePacketReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Packet that is sent to the client when its been disconnected from the server
    /// </summary>
    public class DisconnectionPacketReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Reason for disconnection from the server
        /// </summary>
        public DisconnectionReason Reason { get; set; }
        /// <summary>
        /// Disconnection message from the server that can be shown
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Both Reason and Message stay at their defaults until a caller assigns them, so a message
        /// that is never set is null.
        /// </summary>
        public DisconnectionPacketReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a text message comes over the network
    /// </summary>
    public partial class TextMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Text Message packet
        /// </summary>
        public TextMessage Packet { get; set; }

        public TextMessageReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when flight strip list is received from the server
    /// </summary>
    public class FlightStripsUpdateReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// New flight strips from the server
        /// </summary>
        public ATCFlightStrip[] FlightStrips { get; set; }

        /// <summary>
        /// The array is assigned by reference and is never copied or checked here, so it may be
        /// null or empty when nothing is set.
        /// </summary>
        public FlightStripsUpdateReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when weather report update list is received from the server
    /// </summary>
    public class WeatherUpdateReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// List of weather reports
        /// </summary>
        public WeatherReport[] WeatherReports { get; set; }

        public WeatherUpdateReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when server statistics are received
    /// </summary>
    public class ServerStatisticsReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// List of entity statistic updates
        /// </summary>
        public EntityStats[] EntityStats { get; set; }
        /// <summary>
        /// Contains world server statistics
        /// </summary>
        public ServerStats ServerStats { get; set; }

        /// <summary>
        /// EntityStats and ServerStats are set independently, so either one may be left null when
        /// only the other is assigned.
        /// </summary>
        public ServerStatisticsReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when server responds to client's PING
    /// </summary>
    public class PongReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Pong!
        /// </summary>
        public Pong Packet { get; set; }

        public PongReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a ATC message comes over the network
    /// </summary>
    public partial class ATCMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Message that comes over the network
        /// </summary>
        public MessageBase Message { get; set; }
        /// <summary>
        /// The entity that sent the message
        /// </summary>
        public WorldEntity Emitter { get; set; }
        /// <summary>
        /// The entity that will receive the message
        /// <remarks>
        /// For now, when you send an ATC message the receiver is always your ATC
        /// </remarks>
        /// </summary>
        public WorldEntity Receiver { get; set; }

        /// <summary>
        /// Message, Emitter and Receiver are separate properties with no check that they are
        /// consistent with each other; any of them can be left null.
        /// </summary>
        public ATCMessageReceivedEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when one of the computers has just sent their position information
    /// </summary>
    public class PositionReportEventArgs : EventArgs
    {
        /// <summary>
        /// Position Update Report from a computer
        /// </summary>
        public PositionReport Report { get; set; }

        public PositionReportEventArgs() : base() { }
    }

    /// <summary>
    /// Event thet is fired off when we receive a new call sign from the server
    /// </summary>
    public class CallSignUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// New call sign from the server
        /// </summary>
        public CallSignUpdate CallSignUpdate { get; set; }

        public CallSignUpdateEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a list of position reports comes over the network
    /// </summary>
    public class PositionReportListEventArgs : EventArgs
    {
        /// <summary>
        /// Position Reports List from Server
        /// </summary>
        public PositionReport[] Reports { get; set; }

        public DateTime ReceivedTime { get; set; }

        /// <summary>
        /// The reports array holds PositionReport values of the same type that
        /// PositionReportEventArgs carries one at a time.
        /// </summary>
        public PositionReportListEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a list of aircraft update signs comes from the network
    /// </summary>
    public class AircraftStateUpdateListEventArgs : EventArgs
    {
        /// <summary>
        /// State Update List from Server
        /// </summary>
        public AircraftStateInfo[] StateUpdates { get; set; }

        public AircraftStateUpdateListEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when we are getting disciplinary action from the ATC
    /// </summary>
    public class DisciplinaryActionNotificationEventArgs : EventArgs
    {
        /// <summary>
        /// New Notification from the Server
        /// </summary>
        public DisciplinaryActionNotification Notification { get; set; }

        public DisciplinaryActionNotificationEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a list of currently connected ATC comes from the server
    /// </summary>
    public partial class ActiveATCListEventArgs : EventArgs
    {
        /// <summary>
        /// Active ATC List
        /// </summary>
        public ActiveATCList2 List { get; set; }
        /// <summary>
        /// ATCs that have just disconnected from the server and are no longer available
        /// </summary>
        public System.Collections.Generic.Dictionary<Guid, ATCFrequencyInfo> DisconnectedFacilities { get; set; }
        /// <summary>
        /// ATCs that have just connected to the server and are available for contact
        /// </summary>
        public System.Collections.Generic.Dictionary<Guid, ATCFrequencyInfo> NewFacilities { get; set; }

        /// <summary>
        /// Both dictionaries are keyed by Guid, so each facility appears at most once in each
        /// dictionary, although one Guid may appear in both.
        /// </summary>
        public ActiveATCListEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a list of frequencies is received from the server based off our request
    /// to tune these frequencies
    /// </summary>
    public partial class ATCFrequencyTuningConfirmationEventArgs : EventArgs
    {
        /// <summary>
        /// The frequencies array is stored as assigned, with no copy and no null check.
        /// </summary>
        public FrequencyInfo[] Frequencies { get; set; }

        /// <summary>
        /// The parameterless constructor leaves Frequencies null until a caller sets it.
        /// </summary>
        public ATCFrequencyTuningConfirmationEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a list of disconnected entity IDs is received from the server
    /// </summary>
    public class DisconnectedEntitiesListEventArgs : EventArgs
    {
        /// <summary>
        /// The IDs are Guids, matching the Guid keys used for facilities in ActiveATCListEventArgs;
        /// duplicates are not filtered here.
        /// </summary>
        public Guid[] IDs { get; set; }

        public DisconnectedEntitiesListEventArgs() : base() { }
    }

    /// <summary>
    /// Event that is fired off when a list of entity info is received from the server
    /// </summary>
    public class EntityInfoUpdateListEventArgs : EventArgs
    {
        /// <summary>
        /// Entities carries WorldEntity values, the same type used for Emitter and Receiver in
        /// ATCMessageReceivedEventArgs.
        /// </summary>
        public WorldEntity[] Entities { get; set; }

        /// <summary>
        /// The parameterless constructor leaves Entities null until a caller assigns it.
        /// </summary>
        public EntityInfoUpdateListEventArgs() : base() { }
    }
    #endregion

}
