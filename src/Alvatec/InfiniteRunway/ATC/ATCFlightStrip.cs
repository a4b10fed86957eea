/*
 * Keeps the controller-side record of one flight: a dictionary of string values keyed by the
 * EntityState integers, the flight plan, tuned frequencies and the recent messages. SetState and
 * RemoveState are the write path: they change the dictionary, keep six mirror properties in step
 * with it and raise Updated. The protobuf members carry the strip over the network, and
 * LastMessages exposes the internal list as an array copy taken under a lock. GetATISInformation
 * reads the stored ATIS entry back for one airport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Integer keys for ATCFlightStrip.State; they are static readonly fields rather than
    /// constants, so they cannot be switch labels and are compared with if chains instead.
    /// </summary>
    public class EntityState
    {
        public static readonly int None = 0;
        public static readonly int PatternPosition = 1;
        public static readonly int PatternEntry = 2;
        public static readonly int DepartureDirection = 3;
        public static readonly int TakeoffType = 4;
        public static readonly int PatternHand = 5;
        public static readonly int LandingType = 6;
        public static readonly int CurrentRunway = 7;
        public static readonly int CurrentAirport = 8;
        public static readonly int AssignedHeading = 9;
        public static readonly int AssignedAltitude = 10;
        public static readonly int PendingTakeoffClearance = 11;
        public static readonly int AssignedAirspeed = 12;
        public static readonly int AirspeedRequirement = 13;
        public static readonly int ATCGuidance = 14;
        public static readonly int FuelState = 15;
        public static readonly int FlightTime = 16;
        public static readonly int Hold = 17;
        public static readonly int ATISInformation = 18;
        public static readonly int ProcedureName = 19;
        public static readonly int ProcedureType = 20;

    }

    [ProtoContract]
    public class ATCFlightStrip
    {
        [ProtoMember(1)]
        public Guid EntityID { get; set; }
        
        [ProtoMember(2)]
        public Guid FlightID { get; set; }

        [ProtoMember(3)]
        public Dictionary<int, string> State { get; set; }
                
        [ProtoMember(4)]
        public FlightPlanInfo FlightPlan { get; set; }
        
        [ProtoMember(5)]
        public FrequencyInfo[] TunedFrequencies { get; set; }

        
        /// <summary>
        /// The getter locks the list and returns a copy; the setter builds a new list from the
        /// array and throws ArgumentNullException when given null.
        /// </summary>
        [ProtoMember(6)]
        public MessageBase[] LastMessages 
        {
            get
            {
                lock (LastMessagesList)
                {
                    return LastMessagesList.ToArray();
                }
            }
            set
            {
                LastMessagesList = new List<MessageBase>(value);
            }
        }

        public List<MessageBase> LastMessagesList { get; set; }

        public ATCFlightStrip()
        {
            // Reset supplies the empty dictionary, flight plan and message list that the other
            // members expect to exist.
            Reset();
        }

        /// <summary>
        /// Only State, FlightPlan and the message list are replaced; the mirror properties,
        /// frequencies, taxi path and flight state keep their values.
        /// </summary>
        public void Reset()
        {
            State = new Dictionary<int, string>();
            FlightPlan = new FlightPlanInfo();
            LastMessagesList = new List<MessageBase>();
        }

        /// <summary>
        /// The empty delegate means Updated can be raised without checking for subscribers.
        /// </summary>
        public event EventHandler Updated = delegate { };


        /// <summary>
        /// Adds or overwrites the value, copies it to the matching property for the six mirrored
        /// keys, and raises Updated on every call, even when the value is unchanged.
        /// </summary>
        internal void SetState(int key, string value)
        {
            State[key] = value;

            if(key == EntityState.AssignedAirspeed)
            {
                AssignedAirspeed = value;
            }
            else if (key == EntityState.AirspeedRequirement)
            {
                AirspeedRequirement = value;
            }
            else if (key == EntityState.AssignedAltitude)
            {
                AssignedAltitude = value;
            }
            else if (key == EntityState.AssignedHeading)
            {
                AssignedHeading = value;
            }
            else if (key == EntityState.CurrentRunway)
            {
                CurrentRunway = value;
            }
            else if (key == EntityState.PatternHand)
            {
                PatternHand = value;
            }
            
            Updated(this, EventArgs.Empty);
        }

        

        public string AirspeedRequirement { get; set; }

        public string AssignedAirspeed { get; set; }

        public string AssignedAltitude { get; set; }

        public string PatternHand { get; set; }

        public string CurrentRunway { get; set; }

        public string AssignedHeading { get; set; }

        public DateTime LastFlightPlanReceived { get; internal set; }

        /// <summary>
        /// The taxi route last cleared, drawn on the map; and the flight's state as its strip shows it.
        /// </summary>
        public TaxiwayPathItem[] CurrentTaxiPathItems { get; set; }

        public NetworkedAircraftFlightState FlightState { get; set; }

        /// <summary>
        /// Removing an absent key is allowed; mirrored properties become string.Empty rather than
        /// null, and Updated is raised either way.
        /// </summary>
        internal void RemoveState(int key)
        {
            if (State.ContainsKey(key))
                State.Remove(key);

            if (key == EntityState.AssignedAirspeed)
            {
                AssignedAirspeed = string.Empty;
            }
            else if (key == EntityState.AirspeedRequirement)
            {
                AirspeedRequirement = string.Empty;
            }
            else if (key == EntityState.AssignedAltitude)
            {
                AssignedAltitude = string.Empty;
            }
            else if (key == EntityState.AssignedHeading)
            {
                AssignedHeading = string.Empty;
            }
            else if (key == EntityState.CurrentRunway)
            {
                CurrentRunway = string.Empty;
            }
            else if (key == EntityState.PatternHand)
            {
                PatternHand = string.Empty;
            }

            Updated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Expects the stored value as slash-separated parts: the airport ICAO, the value to
        /// return, and optional text. For example, 'ABCD/X/no pattern work allowed' with ICAO
        /// 'ABCD' returns 'X' and sets message to 'no_pattern_work'; a different ICAO (compared
        /// case-sensitively), a missing entry or a single part returns an empty string.
        /// </summary>
        public string GetATISInformation(string ICAO, out string message)
        {
            message = string.Empty;
            //parse out the airport for which the stored ATIS information is.
            string atisInfo;
            if (State.TryGetValue(EntityState.ATISInformation, out atisInfo))
            {
                var atisSplit = atisInfo.Split('/');
                if (atisSplit.Length >= 2 && ICAO == atisSplit[0])
                {
                    if (atisSplit.Length == 3)
                    {
                        if (atisSplit[2].Contains("no pattern work allowed"))
                        {
                            message = "no_pattern_work";
                        }
                        return atisSplit[1];
                    }
                    else
                    {
                        return atisSplit[1];
                    }

                }
            }

            return string.Empty;
        }

    }
}
