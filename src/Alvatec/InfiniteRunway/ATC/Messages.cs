namespace Alvatec.InfiniteRunway.ATC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using ProtoBuf;

    #region Port 1 Packets

    /// <summary>
    /// Aircraft changed its squawk code.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class AircraftSquawkCodeUpdate : PacketBase
    {
        /// <summary>
        /// Gets or sets id of the emitter.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { set; get; }

        /// <summary>
        /// Gets or sets new squawk code.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public short Code { set; get; }
    }

    /// <summary>
    /// Information about entities with specified ids requested from server.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EntityInfoRequest : PacketBase
    {
        /// <summary>
        /// Gets or sets an array of world entity's ids.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid[] IDs { set; get; }
    }

    /// <summary>
    /// Informationm about entities with specified ids requested from server.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FlightStripsInfoRequest : PacketBase
    {
        /// <summary>
        /// Gets or sets an array of world entity's ids.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid[] IDs { set; get; }
    }

    /// <summary>
    /// Informationm about aircraft landing or disappearing from the ATC.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class EndFlightMessage : PacketBase
    {
        /// <summary>
        /// Gets or sets id of the emitter.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { set; get; }

        /// <summary>
        /// Gets or sets aircraft's ICAO code.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string ICAO { get; set; }

        /// <summary>
        /// Gets or sets aircraft's location where it landed or disappered.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public Coordinate Location { set; get; }
    }

    /// <summary>
    /// Weather reports for the specified airports requested from server.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class WeatherUpdateRequest : PacketBase
    {
        /// <summary>
        /// Gets or set an array of ICAO codes of nearest airports.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string[] ICAO { get; set; }
    }

    /// <summary>
    /// Server's response containing weather report from the requested airports.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class WeatherUpdateResponse : PacketBase
    {
        /// <summary>
        /// Gets or sets an array of weather reports.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public WeatherReport[] Reports { get; set; }
    }

    /// <summary>
    /// Represents weather layer with precipitation type and descriptor.
    /// </summary>
    public class WeatherLayer
    {
        /// <summary>
        /// Gets or sets precipitation type.
        /// </summary>
        public Precipitation Precipitation { get; set; }

        /// <summary>
        /// Gets or sets precipitation descriptor type.
        /// </summary>
        public PrecipitationDescriptor Descriptor { get; set; }

        /// <summary>
        /// The heights of the air the layer covers and of its weather light, read by the
        /// atmosphere's wind.
        /// </summary>
        public float layerFloor, layerCeiling, baseWeatherLightHeight, weatherLightHeight;
    }

    /// <summary>
    /// Contains information about weather cloud layer.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CloudLayer
    {
        /// <summary>
        /// Gets or sets cloud layer's floor in feet above ground.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int Floor { get; set; }

        /// <summary>
        /// Gets or sets cloud layer's ceiling in feet above ground.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public int Ceiling { get; set; }

        /// <summary>
        /// Gets or sets cloud layer's coverage.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public CloudCoverage Coverage { get; set; }
    }

    /// <summary>
    /// Weather report for specific airport.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class WeatherReport : PacketBase
    {
        /// <summary>
        /// Holds assigned weather flight rule.
        /// </summary>
        private WeatherFlightRule weatherFlightRule;

        /// <summary>
        /// Gets or sets airport's ICAO code.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string ICAO { get; set; }

        /// <summary>
        /// Gets or sets cloud layers.
        /// </summary>
        public CloudLayer[] CloudLayers { get; set; }

        /// <summary>
        /// Gets or sets temperature on the ground in Celsius.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public float Temperature { get; set; }

        /// <summary>
        /// Gets or sets dew point in Celsius.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public float DewPoint { get; set; }

        /// <summary>
        /// Gets or sets wind direction.
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public short WindDirection { get; set; }

        /// <summary>
        /// Gets or sets wind speed in knots.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public short WindSpeed { get; set; }

        /// <summary>
        /// Gets or sets wind gust in knots.
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public short WindGust { get; set; }

        /// <summary>
        /// Gets or sets altimeter setting in hPa.
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public float Altimeter { get; set; }

        /// <summary>
        /// Gets or sets visibility in meters.
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public float Visibility { get; set; }

        /// <summary>
        /// Gets or sets raw report from aviation weather service.
        /// </summary>
        [DataMember]
        [ProtoMember(9)]
        public string RawData { get; set; }

        /// <summary>
        /// Gets or sets weather layers on the ground.
        /// </summary>
        public WeatherLayer[] WeatherLayers { get; set; }

        /// <summary>
        /// Gets or sets weather report time in UTC.
        /// </summary>
        [DataMember]
        [ProtoMember(10)]
        public DateTime ReportTimeUTC { get; set; }

        /// <summary>
        /// Gets or sets report's status.
        /// </summary>
        [ProtoIgnore]
        [IgnoreDataMember]
        public WeatherReportStatus Status { get; set; }

        /// <summary>
        /// Gets weather flight rule valid for the weather report.
        /// </summary>
        [IgnoreDataMember]
        [ProtoIgnore]
        public WeatherFlightRule WeatherFlightRule
        {
            get
            {
                // The rule is recomputed from Visibility only while Status is Available; in any
                // other status the getter returns whatever was last stored, either by the setter
                // or by an earlier computation. Because the field is not serialized, a report that
                // arrives over the wire without a set Status yields the default rule.
                if (this.Status == WeatherReportStatus.Available)
                {
                    // Visibility is in meters. A value of exactly 2000 still counts as IFR, so the
                    // boundary is inclusive here. Negative or NaN values need care: negative ones
                    // fall into IFR, and NaN fails both comparisons and ends in VFR.
                    if (this.Visibility <= 2000)
                    {
                        this.weatherFlightRule = WeatherFlightRule.IFR;
                    } 
                    else if (this.Visibility < 5000)
                    {
                        // Values from just above 2000 up to but not including 5000 give MVFR. For
                        // example, 4999.9 is MVFR and 5000 is VFR.
                        this.weatherFlightRule = WeatherFlightRule.MVFR;
                    }
                    else
                    {
                        this.weatherFlightRule = WeatherFlightRule.VFR;
                    }
                }

                return this.weatherFlightRule;
            }

            // A value assigned here is overwritten by the next read whenever Status is Available,
            // so setting the rule manually only lasts while the report is in some other status.
            set
            {
                this.weatherFlightRule = value;
            }
        }

    /// <summary>
    /// Gets or sets weather TAF.
    /// </summary>
    [DataMember]
    [ProtoMember(12)]
    public string RawTAF { get; set; }

    /// <summary>
    /// Gets or sets whether AWOS or ASOS does not provide wind information.
    /// </summary>
    [DataMember]
    [ProtoMember(13)]
    public bool NoWindInformation { get; set; }

    /// <summary>
    /// Gets or sets whether variableWinds is set to true.
    /// </summary>
    public bool VariableWinds { get; set; }

    /// <summary>
    /// Gets or sets wind variable start direction.
    /// </summary>
    public float VariableWindsStartDirection { get; set; }

    /// <summary>
    /// Gets or sets wind variable end direction.
    /// </summary>
    public float VariableWindsEndDirection { get; set; }
    }

    #endregion

    /// <summary>
    /// Sent when someone from the world entities becomes active ATC.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ActiveATCList : PacketBase
    {
        /// <summary>
        /// Gets or sets an array of active ATC entities.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public WorldEntity[] Entities { get; set; }
    }

    /// <summary>
    /// Determines the base class for all messages.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [ProtoInclude(1550, typeof(ATCMessage))]
    public partial class MessageBase : PacketBase, ISynthesizable
    {
        /// <summary>
        /// Gets or sets the emitter of the message.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public WorldEntity Emitter { get; set; }

        /// <summary>
        /// Gets or sets the receiver of the message.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public WorldEntity Receiver { get; set; }

        /// <summary>
        /// Gets or sets a label that should be 
        /// shown in selection tree.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets a collection of message's options.
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public List<MessageOption> MessageOptions { get; set; }
    
        /// <summary>
        /// Gets or sets a collection of parent messages.
        /// </summary>
        [IgnoreDataMember]
        public List<Type> ParentMessages { get; set; }

        /// <summary>
        /// Gets or sets collection of options for this message.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public List<MessageOption> ParentMessageOptions { get; set; }

        /// <summary>
        /// Gets or sets a collection of selected options.
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public List<MessageOption> SelectedOptions { get; set; }
    
        /// <summary>
        /// Gets or sets entity this message is associated with, e.g. inbound. Used for enhanced speech.
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public WorldEntity FrequencyEntity { get; set; }

        /// <summary>
        /// Gets or sets collection of states.
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public Dictionary<int, string> State { get; set; }

        /// <summary>
        /// Gets a value indicating if message can be seen by any ATC station.
        /// </summary>
        [IgnoreDataMember]
        public virtual MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.Ground | MessageVisibilitySelection.Airborne;
            }
        }

        /// <summary>
        /// Sets the messages state.
        /// </summary>
        public virtual void SetState()
        {
            // This throws if SelectedOptions has been replaced with null, because the constructor
            // is the only place that guarantees a list. Options in group 0 or null options are
            // skipped, so group 0 never enters State. If two selected options share a group, the
            // later one wins.
            foreach (var option in SelectedOptions)
            {
                // The indexer assignment overwrites any existing entry for the group instead of
                // throwing on a duplicate key, so State holds one code per group.
                if (option != null && option.MessageGroup != 0)
                   this.State[option.MessageGroup] = option.Code;
            }
        }

        /// <summary>
        /// Gets a flag indicating if message is an acknowledge.
        /// </summary>
        [IgnoreDataMember]
        public virtual bool IsAcknowledge
        {
            get
            { 
                return false;
            }
        }

        /// <summary>
        /// Indictes if message can be shown right away to the user.
        /// </summary>
        /// <param name="strip">ATC flight strip.</param>
        /// <param name="lastReceivedMessage">Last received message, can be null.</param>
        /// <returns>True if message can be shown, false otherwise.</returns>
        public virtual bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var result = true;

            // does not this message has a parent?
            if (lastReceivedMessage != null)
            {
                // If a previous message exists, this message can be shown when it declares no
                // parents or when the previous message's exact runtime type is among them. Derived
                // types of a listed parent do not match, because the comparison uses type
                // equality.
                result = this.ParentMessages.Count == 0 ||
                    this.ParentMessages.Where(y => y == lastReceivedMessage.GetType()).Any();
            }
            else
            {
                // this is an initial message, we can show it if our class does not have a parent.
                result = !this.ParentMessages.Any();
            }

            return result;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBase"/> class.
        /// </summary>
        public MessageBase()
        {
            // All collections are created here so that SetState, CanShow, IsReplyTo and the option
            // walk can iterate without null checks. A deserializer that does not run constructors
            // would leave them null.
            this.ParentMessages = new List<Type>();
            this.SelectedOptions = new List<MessageOption>();
            this.MessageOptions = new List<MessageOption>();
            this.State = new Dictionary<int, string>();
        }

        /// <summary>
        /// Gets or sets parent message.
        /// </summary>
        [IgnoreDataMember]
        public MessageBase ParentMessage { get; set; }

        /// <summary>
        /// Updates the message options via server, if required.
        /// </summary>
        public virtual void UpdateMessageOptions()
        {
        }

        /// <summary>
        /// Walks the message's option tree.
        /// </summary>
        public void ShowMessageOptionTree()
        {
            foreach (var option in this.MessageOptions)
            {
                this.ShowOption(option, 0);
            }
        }

        /// <summary>
        /// Shows an option.
        /// </summary>
        /// <param name="option">An option to show.</param>
        /// <param name="depth">Current depth.</param>
        private void ShowOption(MessageOption option, int depth)
        {
            // The indentation has one space per depth level, so a grandchild option is prefixed
            // with two spaces. The built string is not emitted anywhere in this method.
            var str = string.Empty;
            for (int i = 0; i < depth; i++)
            {
                str += " ";
            }

            str += option.Label;

            // Children are ignored by both serializers, so options received over the wire keep
            // only the list created by their own constructor. The null check covers instances
            // where Children was set to null explicitly.
            if (option.Children != null)
            {
                foreach (var child in option.Children)
                {
                    this.ShowOption(child, depth + 1);
                }
            }
        }

        /// <summary>
        /// Represents callback for message sending.
        /// </summary>
        public virtual void Sending()
        {
        }

        /// <summary>
        /// Returns string representation of the message with a timestamp prefix.
        /// </summary>
        /// <returns>A string.</returns>
        public override string ToString()
        {
            return this.ToString(false);
        }
        
        /// <summary>
        /// Returns string representation of the message with a timestamp prefix.
        /// </summary>
        /// <returns>A string.</returns>
        public string GetStringWithTimestamp()
        {
            // TimeStamp is read as a Windows file time, counted in 100-nanosecond ticks since 1601
            // UTC. Out-of-range values make FromFileTimeUtc throw.
            var date = DateTime.FromFileTimeUtc(this.TimeStamp);
            var str = this.ToString();
            
            // A null label from ToString becomes empty, so the formatted line always ends in text
            // rather than relying on null formatting.
            if (string.IsNullOrEmpty(str))
            {
               str = string.Empty;
            }

            // Seconds are appended with two digits because the short time string usually omits
            // them. For example, a time with 7 seconds gives something like "14:05:07: text",
            // depending on the current culture.
            return string.Format("{0}:{1:#00}: {2}", date.ToShortTimeString(), date.Second, str);
        }

        /// <summary>
        /// Returns an synthesizable string.
        /// </summary>
        public virtual string SynthetizableString
        {
            get
            {
                // This returns the same Label as the display form unless an override of
                // ToString(bool) makes the two differ.
                return this.ToString(true);
            }
        }

        /// <summary>
        /// Called when message is sent.
        /// </summary>
        public virtual void MessageSent()
        {
        }

        /// <summary>
        /// Returns string representation of the message.
        /// </summary>
        /// <param name="synthesizable">Indicates if the string should be synthetizable.</param>
        /// <returns>A string.</returns>
        public virtual string ToString(bool synthesizable)
        {
            return this.Label;
        }

        /// <summary>
        /// Gets whether message is used as parent message.
        /// </summary>
        /// <param name="type">Message's type, e.g. BeaconCodeMessage.</param>
        /// <returns>True if it is parent message, false otherwise.</returns>
        public bool IsReplyTo(Type type)
        {
            // This checks only the types declared directly; inherited or derived message types do
            // not count as a match.
            foreach (var msg in this.ParentMessages)
            {
                if (msg == type)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called when the message is added to the flight strip.
        /// </summary>
        /// <param name="flightStrip">A flight strip.</param>
        internal virtual void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
        }

    /// <summary>
    /// Gets or sets whether the message is a direct message or not, used for speech.
    /// </summary>
    [DataMember]
    [ProtoMember(9)]
    public bool DirectMessage { get; set; }

    /// <summary>
    /// Gets or sets a custom voice for the AI, leave null to use default ground or tower voice.
    /// </summary>
    [DataMember]
    [ProtoMember(10)]
    public string Voice { get; set; }

    /// <summary>
    /// Gets or sets the custom voice pitch.
    /// </summary>
    [DataMember]
    [ProtoMember(11)]
    public int VoicePitch { get; set; }

    /// <summary>
    /// Gets shortcut name for the message.
    /// </summary>
    /// <returns>A name.</returns>
    public virtual string GetShortcutName()
        {
            // An empty string means the message has no shortcut name.
            return string.Empty;
        }
    }

    /// <summary>
    /// Represents selectable options for message.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public partial class MessageOption : ISynthesizable
    {
        /// <summary>
        /// Holds the synthetizable string.
        /// </summary>
        private string synthetizableString = string.Empty;

        /// <summary>
        /// Gets or sets a code of the option e.g. 1321, N475L otherwise
        /// short label is used, e.g. 'Cleared for takeoff runway {R1}'.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public string Code{ get; set; }

        /// <summary>
        /// Gets or sets a label that should be shown in option list.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets a message group the option belongs to.
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public int MessageGroup { get; set; }

        /// <summary>
        /// Gets a collection of optional message's children.
        /// </summary>
        [IgnoreDataMember]
        [ProtoIgnore]
        public List<MessageOption> Children { get; set; }

        /// <summary>
        /// Gets or sets custom data.
        /// </summary>
        [ProtoIgnore]
        public object Tag { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageOption"/> class.
        /// </summary>
        public MessageOption()
        {
            // Options are enabled by default, and Children always starts as an empty list so that
            // tree walks can recurse without null checks.
            this.Children = new List<MessageOption>();
            this.Enabled = true;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // The lowercased Label is the fallback, which throws if both FullString and Label are
            // null or empty.
            if (string.IsNullOrEmpty(this.FullString))
            {
                return this.Label.ToLower();
            }
            else
            {
                return this.FullString;
            }
        }

        /// <summary>
        /// Gets or sets an string which is synthetizable via text to speech.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public string SynthetizableString
        {
            get
            {
                // Priority runs explicit value, then FullString, then Label. Assigning null or an
                // empty string restores the fallback rather than clearing the value, and the
                // fallback Label may itself be null.
                if (string.IsNullOrEmpty(this.synthetizableString))
                {
                    if (string.IsNullOrEmpty(this.FullString))
                    {
                        return this.Label;
                    }
                    else
                    {
                        return this.FullString;
                    }
                }

                return synthetizableString;
            }
            
            set
            {
                synthetizableString = value;
            }
        }

        /// <summary>
        /// Gets or sets a string that represents the option.
        /// </summary>
        [ProtoMember(6)]
        public string FullString { get; set; }

        /// <summary>
        /// With synthesizable false this returns the display form, which is lowercased Label or
        /// FullString. Otherwise it returns the speech form, which is not lowercased.
        /// </summary>
        public string ToString(bool synthesizable)
        {
            if (synthesizable == false)
            {
                return this.ToString();
            }
            else
            {
                return this.SynthetizableString;
            }
        }
        
        /// <summary>
        /// Gets or sets a flag indicating if the option is enabled and can be selected.
        /// </summary>
        [ProtoIgnore]
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the shortcut text for the item.
        /// </summary>
        public string ShortcutText { get; set; }
    }
}
