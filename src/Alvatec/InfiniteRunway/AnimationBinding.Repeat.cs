/*
 * Names the flight values that an aircraft animation can be bound to: instrument readings, engine
 * values, control axes and surface positions. Each member is marked for data-contract
 * serialization by name. Members are numbered in order, starting from the negative state handle.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// AnimationBindings: control the IFR Aircraft animations	
	/// </summary>
	[DataContract]
	public enum AnimationBinding
	{
		/// <summary>
		/// StateHandle is pinned to -1, so numbering starts at zero with Airspeed, FuelLevel is 1,
		/// and the last member, LeftSlats, is 40.
		/// </summary>
		[EnumMember]
		StateHandle = -1,

        [EnumMember]
		Airspeed,
        
		[EnumMember]
		FuelLevel,
        
		[EnumMember]
		Eng1N1,
        
		[EnumMember]
		Eng2N1,

        [EnumMember]
        GForces,
        
		[EnumMember]
		MagHeading,
        
		[EnumMember]
		Eng1FuelFlow,
        
		[EnumMember]
		Eng2FuelFlow,
        
		[EnumMember]
		Eng3FuelFlow,
        
		[EnumMember]
		Eng4FuelFlow,
        
		[EnumMember]
		Eng1N2,
        
		[EnumMember]
		Eng2N2,
        
		[EnumMember]
		Eng1OilPressure,
        
		[EnumMember]
		Eng2OilPressure,
        
		[EnumMember]
		Eng1OilTemperature,
        
		[EnumMember]
		Eng2OilTemperature,
        
		[EnumMember]
		VerticalSpeed,

        [EnumMember]
		AltitudeMSL,
        
		[EnumMember]
		MaxGForces,
        
		[EnumMember]
		MinGForces,
        
		[EnumMember]
		Pitch,
        
		[EnumMember]
		Bank,
        
		[EnumMember]
		TotalFuelQuantity,
        
		[EnumMember]
		LandingGear,

        [EnumMember]
		FlapsAngle,
        
		[EnumMember]
		ILSLocalizer,
        
		[EnumMember]
		ILSGlideslope,
        
		[EnumMember]
		Nav1Distance,
        
		[EnumMember]
		Nav1Course,
        
		[EnumMember]
		SlipAngle,

        /// <summary>
        /// Inserting or removing a member anywhere above shifts the numeric value of every member
        /// after it, though names written by the data-contract serializer stay the same.
        /// </summary>
        [EnumMember]
		ElevatorAxisControl,
        
		[EnumMember]
		RollAxisControl,
        
		[EnumMember]
		RudderAxisControl,
        
		[EnumMember]
		Throttle,

        [EnumMember]
		MaxAirspeed,
        
		[EnumMember]
		Flaps,
        
		[EnumMember]
		Spoilers,
        
		[EnumMember]
		LeftSpoiler,
        
		[EnumMember]
		RightSpoiler,
        
		[EnumMember]
		RightSlats,
        
		[EnumMember]
		LeftSlats
	}
}
