using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.Cloud
{
    #region Grading
    /// <summary>
    /// A grading rule definition.
    /// </summary>
    [DataContract()]
    public class GradeRuleDefinition
    {
        /// <summary>
        /// None of these DataMember attributes gives a Name. The serialized names are the property
        /// names, so renaming a property changes the contract.
        /// </summary>
        string _name;
        string _description;
        string _property;
        RuleOperator _operator;
        double _period;
        int _order;
        int _group;
    
        /// <summary>
        /// Gets or sets the rule name.
        /// </summary>
        /// <value>
        /// The rule name.
        /// </value>
        [DataMember()]
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [DataMember()]
        public string Description { get { return _description; } set { _description = value; } }

        /// <summary>
        /// Gets or sets the rule property.
        /// </summary>
        /// <value>
        /// The property.
        /// </value>
        [DataMember()]
        public string Property { get { return _property; } set { _property = value; } }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>
        /// The operator.
        /// </value>
        [DataMember()]
        public RuleOperator Operator { get { return _operator; } set { _operator = value; } }

        /// <summary>
        /// Gets or sets the period.
        /// </summary>
        /// <value>
        /// The period.
        /// </value>
        [DataMember()]
        public double Period { get { return _period; } set { _period = value; } }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        [DataMember()]
        public int Order { get { return _order; } set { _order = value; } }

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>
        /// The group.
        /// </value>
        [DataMember()]
        public int Group { get { return _group; } set { _group = value; } }
    }

    /// <summary>
    /// Describes a single grade rule.
    /// </summary>
    [DataContract()]
    public class GradeRule
    {
        /// <summary>
        /// RuleIndex points into the master RuleDefinitions array of the owning GradeConfiguration.
        /// Reordering that array changes which definition each rule refers to.
        /// </summary>
        int _ruleIndex;
        /// <summary>
        /// ReferenceValue has no DataMember, so only ReferenceValueString is serialized. A
        /// deserialized rule reads ReferenceValue as zero.
        /// </summary>
        double _referenceValue;
        double _userValue;
        RulePassState _state;
        string _userValueString;
        string _referenceValueString;
        /// <summary>
        /// Definition has no DataMember, so it is null after deserialization. RuleIndex is the only
        /// serialized link to the entry in GradeConfiguration.RuleDefinitions.
        /// </summary>
        GradeRuleDefinition _definition;

        /// <summary>
        /// The rule index in the 'master' list.
        /// </summary>
        /// <value>
        /// The index of the rule.
        /// </value>
        [DataMember()]
        public int RuleIndex { get { return _ruleIndex; } set { _ruleIndex = value; } }

        /// <summary>
        /// Gets or sets the reference value.
        /// </summary>
        /// <value>
        /// The reference value.
        /// </value>
        public double ReferenceValue { get { return _referenceValue; } set { _referenceValue = value; } }

        /// <summary>
        /// Gets or sets the user value.
        /// </summary>
        /// <value>
        /// The user value.
        /// </value>
        [DataMember()]
        public double UserValue { get { return _userValue; } set { _userValue = value; } }

        /// <summary>
        /// Gets or sets the state of the rule.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [DataMember()]
        public RulePassState State { get { return _state; } set { _state = value; } }

        /// <summary>
        /// Gets or sets the user value as a string.
        /// </summary>
        /// <value>
        /// The user value.
        /// </value>
        [DataMember()]
        public string UserValueString { get { return _userValueString; } set { _userValueString = value; } }

        /// <summary>
        /// Gets or sets the reference value as a string.
        /// </summary>
        /// <value>
        /// The reference value.
        /// </value>
        [DataMember()]
        public string ReferenceValueString { get { return _referenceValueString; } set { _referenceValueString = value; } }

        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>
        /// The definition.
        /// </value>
        public GradeRuleDefinition Definition { get { return _definition; } set { _definition = value; } }
    }

    /// <summary>
    /// Describes a grade.
    /// </summary>
    [DataContract()]
    public class Grade
    {
        /// <summary>
        /// Each grade carries its own rules array. Index locates the grade in the master list.
        /// </summary>
        GradeRule[] _rules;
        int _index;
        string _name;
        RulePassState _state;

        /// <summary>
        /// Gets or sets the rules.
        /// </summary>
        /// <value>
        /// The rules.
        /// </value>
        [DataMember()]
        public GradeRule[] Rules { get { return _rules; } set { _rules = value; } }

        /// <summary>
        /// Gets or sets the index within the master list.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        [DataMember()]
        public int Index { get { return _index; } set { _index = value; } }

        /// <summary>
        /// Gets or sets the name of the grade.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [DataMember()]
        public string Name { get { return _name; } set { _name = value; } }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        [DataMember()]
        public RulePassState State { get { return _state; } set { _state = value; } }
    }

    /// <summary>
    /// Defines a set of grade 'rules'
    /// </summary>
    [DataContract()]
    public class GradeConfiguration
    {
        /// <summary>
        /// GradeIndex is a plain int held beside the Grades array. Nothing in this class keeps it
        /// inside that array's bounds.
        /// </summary>
        Grade[] _grades;
        int _gradeIndex;
        /// <summary>
        /// The internal setter still works with DataMember, because the data contract serializer
        /// can set non-public members. Deserialization fills this array.
        /// </summary>
        GradeRuleDefinition[] _ruleDefinitions;
        /// <summary>
        /// GradeName has no DataMember, so it is not serialized with the configuration. It is null
        /// after deserialization.
        /// </summary>
        string _gradeName;

        /// <summary>
        /// Gets or sets the grades.
        /// </summary>
        /// <value>
        /// The grades.
        /// </value>
        [DataMember()]
        public Grade[] Grades { get { return _grades; } set { _grades = value; } }

        /// <summary>
        /// Gets or sets the grade index.
        /// </summary>
        /// <value>
        /// The grade index.
        /// </value>
        [DataMember()]
        public int GradeIndex { get { return _gradeIndex; } set { _gradeIndex = value; } }

        /// <summary>
        /// Gets or sets the master list of rule definitions.
        /// </summary>
        /// <value>
        /// The rule definitions.
        /// </value>
        [DataMember()]
        public GradeRuleDefinition[] RuleDefinitions { get { return _ruleDefinitions; } internal set { _ruleDefinitions = value; } }

        /// <summary>
        /// Gets the name of the grade.
        /// </summary>
        /// <value>
        /// The name of the grade.
        /// </value>
        public string GradeName { get { return _gradeName; } private set { _gradeName = value; } }
    }

    #endregion
  
    #region SOON

    /// <summary>
    /// Request for the details of the users in UserIDs, made on behalf of RequestorID.
    /// </summary>
    [DataContract()]
    public class UserDetailsRequest
    {
        string _requestorID;
        string[] _userIDs;
        bool _forceRefresh;

        [DataMember()]
        public string RequestorID { get { return _requestorID; } set { _requestorID = value; } }

        [DataMember()]
        public string[] UserIDs { get { return _userIDs; } set { _userIDs = value; } }

        /// <summary>
        /// ForceRefresh is serialized with the request. When it is false, the request does not ask
        /// for a refresh.
        /// </summary>
        [DataMember()]
        public bool ForceRefresh { get { return _forceRefresh; } set { _forceRefresh = value; } }
    }

    /// <summary>
    /// This light report holds coordinates and altitude as float. PositionReport holds them as
    /// double.
    /// </summary>
    [DataContract()]
    public class FlightPositionReportLight
    {
        bool _isAirplanePosition;
        bool _isDestination;
        float _lat;
        float _long;
        float _alt;

        /// <summary>
        /// IsAirplanePosition and IsDestination have no DataMember and are never serialized. A
        /// received report has both set to false.
        /// </summary>
        public bool IsAirplanePosition { get { return _isAirplanePosition; } set { _isAirplanePosition = value; } }

        public bool IsDestination { get { return _isDestination; } set { _isDestination = value; } }

        [DataMember()]
        public float Latitude { get { return _lat; } set { _lat = value; } }

        [DataMember()]
        public float Longitude { get { return _long; } set { _long = value; } }

        [DataMember()]
        public float Altitude { get { return _alt; } set { _alt = value; } }

        [DataMember()]
        public DateTime Date { get; set; }
    }

    [DataContract()]
    public class FlightInfo
    {
        string _flightID;

        [DataMember()]
        public string FlightID { get { return _flightID; } set { _flightID = value; } }
    }

    /// <summary>
    /// Wraps the ATC rating list so it is serialized as a single contract.
    /// </summary>
    [DataContract()]
    public class ATCSettings
    {
        ATCRatings[] _atcRatings;

        [DataMember()]
        public ATCRatings[] ATCRatings { get { return _atcRatings; } set { _atcRatings = value; } }
    }

    /// <summary>
    /// One grade level with its thresholds. ShortPeriod, MediumPeriod and LongPeriod are doubles,
    /// while every count and minimum is an int.
    /// </summary>
    [DataContract()]
    public class GradeLevel
    {
        string _name;
        int _id;
        int _minXP;
        int _minFlightTime;
        int _minLandingCount;
        int _maxReportsShortPeriod;
        int _maxViolationsShortPeriod;
        int _maxReportsMediumPeriod;
        int _maxViolationsMediumPeriod;
        int _minFlightTimeLongPeriod;
        int _minLandingCountLongPeriod;
        double _longPeriod;
        double _mediumPeriod;
        double _shortPeriod;

        [DataMember()]
        public string Name { get { return _name; } set { _name = value; } }

        [DataMember()]
        public int Id { get { return _id; } set { _id = value; } }

        [DataMember()]
        public int MinXP { get { return _minXP; } set { _minXP = value; } }

        [DataMember()]
        public int MinFlightTime { get { return _minFlightTime; } set { _minFlightTime = value; } }

        [DataMember()]
        public int MinLandingCount { get { return _minLandingCount; } set { _minLandingCount = value; } }

        [DataMember()]
        public int MaxReportsShortPeriod { get { return _maxReportsShortPeriod; } set { _maxReportsShortPeriod = value; } }

        [DataMember()]
        public int MaxViolationsShortPeriod { get { return _maxViolationsShortPeriod; } set { _maxViolationsShortPeriod = value; } }

        [DataMember()]
        public int MaxReportsMediumPeriod { get { return _maxReportsMediumPeriod; } set { _maxReportsMediumPeriod = value; } }

        [DataMember()]
        public int MaxViolationsMediumPeriod { get { return _maxViolationsMediumPeriod; } set { _maxViolationsMediumPeriod = value; } }

        [DataMember()]
        public int MinFlightTimeLongPeriod { get { return _minFlightTimeLongPeriod; } set { _minFlightTimeLongPeriod = value; } }

        [DataMember()]
        public int MinLandingCountLongPeriod { get { return _minLandingCountLongPeriod; } set { _minLandingCountLongPeriod = value; } }

        [DataMember()]
        public double LongPeriod { get { return _longPeriod; } set { _longPeriod = value; } }

        [DataMember()]
        public double MediumPeriod { get { return _mediumPeriod; } set { _mediumPeriod = value; } }

        [DataMember()]
        public double ShortPeriod { get { return _shortPeriod; } set { _shortPeriod = value; } }
    }

    /// <summary>
    /// One ATC rating. Index and Name are both serialized.
    /// </summary>
    [DataContract()]
    public class ATCRatings
    {
        int _index;
        string _name;

        [DataMember()]
        public int Index { get { return _index; } set { _index = value; } }

        [DataMember()]
        public string Name { get { return _name; } set { _name = value; } }
    }

    /// <summary>
    /// Scope and RankingType together select which leaderboard is requested.
    /// </summary>
    [DataContract()]
    public class RankingRequest
    {
        TimeScope _scope;
        RankingType _rankingType;

        [DataMember()]
        public TimeScope Scope { get { return _scope; } set { _scope = value; } }

        [DataMember()]
        public RankingType RankingType { get { return _rankingType; } set { _rankingType = value; } }
    }

    [DataContract()]
    public class RankingResult
    {
        string _displayName;
        string _userID;
        double _value;
        string _valueString;

        [DataMember()]
        public string DisplayName { get { return _displayName; } set { _displayName = value; } }

        [DataMember()]
        public string UserID { get { return _userID; } set { _userID = value; } }

        [DataMember()]
        public double Value { get { return _value; } set { _value = value; } }

        /// <summary>
        /// ValueString has no DataMember, so only Value is serialized. A received result has
        /// ValueString null.
        /// </summary>
        public string ValueString { get { return _valueString; } set { _valueString = value; } }
    }

    [DataContract()]
    public class PositionReport
    {
        string _id;
        string _flightID;
        double _latitude;
        double _longitude;
        double _altitude;
        double _speed;
        double _track;
        double _verticalSpeed;

        /// <summary>
        /// The wire name is fixed to lowercase "id", so renaming this property keeps the contract.
        /// Every other member here is serialized under its property name.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get { return _id; } set { _id = value; } }

        [DataMember()]
        public string FlightID { get { return _flightID; } set { _flightID = value; } }

        [DataMember()]
        public double Latitude { get { return _latitude; } set { _latitude = value; } }

        [DataMember()]
        public double Longitude { get { return _longitude; } set { _longitude = value; } }

        /// <summary>
        /// Date is an auto-property. Unlike the other members, it has no backing field declared
        /// here.
        /// </summary>
        [DataMember()]
        public DateTime Date { get; set; }

        [DataMember()]
        public double Altitude { get { return _altitude; } set { _altitude = value; } } // ft

        [DataMember()]
        public double Speed { get { return _speed; } set { _speed = value; } } // knots

        [DataMember()]
        public double Track { get { return _track; } set { _track = value; } }

        [DataMember()]
        public double VerticalSpeed { get { return _verticalSpeed; } set { _verticalSpeed = value; } }
    }

    /// <summary>
    /// This record goes out both as a data contract and as protocol buffers. A new property needs
    /// both attributes, with a new ProtoMember tag, to appear in both forms.
    /// </summary>
    [DataContract()]
    [ProtoContract()]
    public class SubscriptionData
    {
        SubscriptionStatus[] _subscriptions;
        string _state;
        string _token;

        /// <summary>
        /// Protobuf tags 1 to 4 identify these fields in serialized data. Keep each number with its
        /// property, and never renumber or reuse one.
        /// </summary>
        [DataMember()]
        [ProtoMember(1)]
        public SubscriptionStatus[] Subscriptions { get { return _subscriptions; } set { _subscriptions = value; } }

        [DataMember()]
        [ProtoMember(2)]
        public string State { get { return _state; } set { _state = value; } }

        /// <summary>
        /// LastChecked is a non-nullable DateTime. When nothing sets it, DateTime.MinValue is
        /// serialized.
        /// </summary>
        [DataMember()]
        [ProtoMember(3)]
        public DateTime LastChecked { get; set; }

        [DataMember()]
        [ProtoMember(4)]
        public string Token { get { return _token; } set { _token = value; } }
    }
    #endregion
}
