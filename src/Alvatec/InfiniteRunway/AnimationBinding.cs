using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway {
    /// <summary>
    /// Aircraft values that an animation can be bound to.
    /// </summary>
    [DataContract]
    public enum AnimationBinding
    {
        /// <summary>
        /// Binding to aircraft airspeed.
        /// </summary>
        [EnumMember]
        Airspeed,
        /// <summary>
        /// Binding to aircraft fuel level.
        /// </summary>
        [EnumMember]
        FuelLevel,
        /// <summary>
        /// Binding to aircraft engine N1 (low pressure spool) rate.
        /// </summary>
        [EnumMember]
        Eng1N1,
        /// <summary>
        /// Binding to aircraft engine N1 (low pressure spool) rate.
        /// </summary>
        [EnumMember]
        Eng2N1,
        /// <summary>
        /// Binding to aircraft gForces (sum of axis).
        /// </summary>
        [EnumMember]
        GForces,
        /// <summary>
        /// Binding to aircraft magnetic heading.
        /// </summary>
        [EnumMember]
        MagHeading,
        /// <summary>
        /// Binding to aircraft engine fuel flow rate.
        /// </summary>
        [EnumMember]
        Eng1FuelFlow,
        /// <summary>
        /// Binding to aircraft engine fuel flow rate.
        /// </summary>
        [EnumMember]
        Eng2FuelFlow,
        /// <summary>
        /// Binding to aircraft engine fuel flow rate.
        /// </summary>
        [EnumMember]
        Eng3FuelFlow,
        /// <summary>
        /// Binding to aircraft engine fuel flow rate.
        /// </summary>
        [EnumMember]
        Eng4FuelFlow,
        /// <summary>
        /// Binding to aircraft engine N2 (high pressure spool) rate.
        /// </summary>
        [EnumMember]
        Eng1N2,
        /// <summary>
        /// Binding to aircraft engine N2 (high pressure spool) rate.
        /// </summary>
        [EnumMember]
        Eng2N2,
        /// <summary>
        /// Binding to aircraft engine oil pressure.
        /// </summary>
        [EnumMember]
        Eng1OilPressure,
        /// <summary>
        /// Binding to aircraft engine oil pressure. 
        /// </summary>
        [EnumMember]
        Eng2OilPressure,
        /// <summary>
        /// Binding to aircraft engine oil temperature.
        /// </summary>
        [EnumMember]
        Eng1OilTemperature,
        /// <summary>
        /// Binding to aircraft engine oil temperature.
        /// </summary>
        [EnumMember]
        Eng2OilTemperature,
        /// <summary>
        /// Binding to aircraft vertical speed.
        /// </summary>
        [EnumMember]
        VerticalSpeed,
        /// <summary>
        /// Binding to aircraft above MSL altitude.
        /// </summary>
        [EnumMember]
        AltitudeMSL,
        /// <summary>
        /// Binding to aircraft maximum recorded gForces, useful for checking export.
        /// </summary>
        [EnumMember]
        MaxGForces,
        /// <summary>
        /// Binding to aircraft mimimum recorded gForces, useful for checking export.
        /// </summary>
        [EnumMember]
        MinGForces,
        /// <summary>
        /// Binding to aircraft pitch.
        /// </summary>
        [EnumMember]
        Pitch,
        /// <summary>
        /// Binding to aircraft bank.
        /// </summary>
        [EnumMember]
        Bank,
        /// <summary>
        /// Binding to aircraft total fuel quantity.
        /// </summary>
        [EnumMember]
        TotalFuelQuantity,
        /// <summary>
        /// Binding to aircraft landing gear state.
        /// </summary>
        [EnumMember]
        LandingGear,
        /// <summary>
        /// Binding to aircraft flaps angle.
        /// </summary>
        [EnumMember]
        FlapsAngle,
        /// <summary>
        /// Binding to aircraft ILSLocalizer.
        /// </summary>
        [EnumMember]
        ILSLocalizer,
        /// <summary>
        /// Binding to aircraft ILSGlideslope.
        /// </summary>
        [EnumMember]
        ILSGlideslope,
        /// <summary>
        /// Binding to aircraft NAV1Distance.
        /// </summary>
        [EnumMember]
        Nav1Distance,
        /// <summary>
        /// Binding to aircraft NAV1Course.
        /// </summary>
        [EnumMember]
        Nav1Course,
        /// <summary>
        /// Binding to aircraft slip angle.
        /// </summary>
        [EnumMember]
        SlipAngle,
        /// <summary>
        /// Binding to aircraft elevator axis control.
        /// </summary>
        [EnumMember]
        ElevatorAxisControl,
        /// <summary>
        /// Binding to aircraft roll axis control.
        /// </summary>
        [EnumMember]
        RollAxisControl,
        /// <summary>
        /// Binding to aircraft rudder axis control.
        /// </summary>
        [EnumMember]
        RudderAxisControl,
        /// <summary>
        /// Binding to throttle axis control.
        /// </summary>
        [EnumMember]
        Throttle,
        /// <summary>
        /// Binding to maximum airspeed state.
        /// </summary>
        [EnumMember]
        MaxAirspeed,
        /// <summary>
        /// Binding to flaps states.
        /// </summary>
        [EnumMember]
        Flaps,
        /// <summary>
        /// Binding to spoiler states.
        /// </summary>
        [EnumMember]
        Spoilers,
        /// <summary>
        /// Binding to LeftSpoiler states.
        /// </summary>
        [EnumMember]
        LeftSpoiler,
        /// <summary>
        /// Binding to RightSpoiler states.
        /// </summary>
        [EnumMember]
        RightSpoiler,
        /// <summary>
        /// Binding to RightSlats states.
        /// </summary>
        [EnumMember]
        RightSlats,
        /// <summary>
        /// Binding to LeftSlats states.
        /// </summary>
        [EnumMember]
        LeftSlats,

        /// <summary>
        /// StateHandle is pinned to -1 so it sits outside the run of real bindings, which count up
        /// from zero. Adding new members before it does not shift its value.
        /// </summary>
        [EnumMember]
        StateHandle = -1

    };
}
