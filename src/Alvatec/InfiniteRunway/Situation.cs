/*
 * A saved session setup holds its name, weather, flight plan, aircraft and saved aircraft state,
 * start location, time of day and ATC setup, and both a data contract and protobuf write it. The
 * aircraft is kept by AircraftID. Neither serializer stores the AircraftModel object, so after
 * loading only the ID is set until a model is assigned again. The start location lives in one
 * field that two properties reach, one for each serializer.
 */
using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Weather;
using Microsoft.Xna.Framework;
using ProtoBuf;
namespace Alvatec.InfiniteRunway
{
    [DataContract]
    [ProtoContract]
    public partial class Situation
    {
        private string name;

        private WeatherState weather;

        /// <summary>
        /// New situations start with an empty flight plan, position reset turned on and the noon
        /// preset. The DataContract serializer builds objects without running constructors, so
        /// these initial values do not apply to members that such data lacks.
        /// </summary>
        private FlightPlan flightPlan = new FlightPlan();

        private AircraftDataModel aircraftModel;

        private SavedAircraftState aircraftState;

        private bool resetAirplanePosition = true;

        private SituationStartLocation _runway;

        private TimePreset _timePreset = TimePreset.Noon;

        private ATCSituation atcSituation;

        [DataMember]
        [ProtoMember(1)]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// When no value is set, LastSave is default(DateTime), which is DateTime.MinValue.
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public DateTime LastSave { get; set; } = default(DateTime);

        [DataMember]
        [ProtoMember(3)]
        public WeatherState Weather
        {
            get
            {
                return this.weather;
            }
            set
            {
                this.weather = value;
            }
        }

        [DataMember]
        [ProtoMember(4)]
        public FlightPlan FlightPlan
        {
            get
            {
                return this.flightPlan;
            }
            set
            {
                this.flightPlan = value;
            }
        }

        [DataMember]
        [ProtoMember(5)]
        public Guid AircraftID { get; set; }

        public AircraftDataModel AircraftModel
        {
            get
            {
                return this.aircraftModel;
            }
            set
            {
                // Assigning null throws here before either field changes. Assigning a model also
                // overwrites AircraftID, so the ID and the model stay matched.
                this.AircraftID = value.ID;
                this.aircraftModel = value;
            }
        }

        [DataMember]
        [ProtoMember(6)]
        public SavedAircraftState AircraftState
        {
            get
            {
                return this.aircraftState;
            }
            set
            {
                this.aircraftState = value;
            }
        }

        [DataMember]
        [ProtoMember(7)]
        public bool ResetAirplanePosition
        {
            get
            {
                return this.resetAirplanePosition;
            }
            set
            {
                this.resetAirplanePosition = value;
            }
        }

        /// <summary>
        /// Runway and StartLocation share _runway. Runway is the DataContract copy and protobuf
        /// skips it; StartLocation is protobuf tag 12. Both names read and write the same object,
        /// but a copy read back without a place (a cleared location) is no start location.
        /// </summary>
        [DataMember]
        [ProtoIgnore]
        [Obsolete("Don't use that anymore please...")]
        public SituationStartLocation Runway
        {
            get
            {
                return this._runway;
            }
            set
            {
                // Example: after ResetLocation a location has Location equal to
                // default(Coordinate), so assigning it here stores null and StartLocation also
                // returns null. The same object assigned through StartLocation is kept as it is.
                this._runway = value != null && value.Location.Equals(default(Coordinate)) ? null : value;
            }
        }

        [DataMember]
        [ProtoMember(9)]
        public DateTime LocalTime { get; set; } = new DateTime(2019, 03, 04, 10, 15, 00);

        [DataMember]
        [ProtoMember(10)]
        public TimePreset TimePreset
        {
            get
            {
                return this._timePreset;
            }
            set
            {
                this._timePreset = value;
            }
        }

        [ProtoMember(12)]
        public SituationStartLocation StartLocation
        {
            get
            {
                return this._runway;
            }
            set
            {
                this._runway = value;
            }
        }

        /// <summary>
        /// ATCSituation has no DataMember, so only the protobuf form keeps it.
        /// </summary>
        [ProtoMember(13)]
        public ATCSituation ATCSituation
        {
            get
            {
                return this.atcSituation;
            }
            set
            {
                this.atcSituation = value;
            }
        }

        public Situation()
        {
        }

        public DateTime CurrentTime
        {
            set
            {
            }
        }
    }
}
