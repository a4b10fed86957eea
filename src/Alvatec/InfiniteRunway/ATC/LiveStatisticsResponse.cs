/*
 * Carries three parallel arrays: aircraft id strings, and for each one a tick count for the last
 * position received from the plane and for the last position sent to admin. Build has to run once
 * the arrays are filled, for example after deserialization, so that GetTimings can turn an id into
 * an array index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public class LiveStatisticsResponse : PacketBase
	{
		string[] aircraftIDs;
		long[] lastPositionReceivedFromPlaneTimes;
		long[] lastPositionSentToAdminTimes;

		/// <summary>
		/// PacketCount and PacketIndex are not protobuf or data members, so they never leave the
		/// process.
		/// </summary>
		public static int PacketCount;
		int packetIndex;

		[DataMember]
		[ProtoMember (2)]
		public string[] AircraftIDs { get { return aircraftIDs; } set { aircraftIDs = value; } }

		[DataMember]
		[ProtoMember (3)]
		public long[] LastPositionReceivedFromPlaneTimes { get { return lastPositionReceivedFromPlaneTimes; } set { lastPositionReceivedFromPlaneTimes = value; } }

		[DataMember]
		[ProtoMember (4)]
		public long[] LastPositionSentToAdminTimes { get { return lastPositionSentToAdminTimes; } set { lastPositionSentToAdminTimes = value; } }

		Dictionary<string, int> indices;

		public LiveStatisticsResponse()
		{
		}

		public int PacketIndex { get { return packetIndex; } set { packetIndex = value; } }

		public void GetTimings (string entityID, out DateTime lastPositionSent, out DateTime lastPositionReceived)
		{
			lastPositionSent = default (DateTime);
			lastPositionReceived = default (DateTime);
			try {
				// If Build hasn't run, indices is null and this throws NullReferenceException,
				// which the catch below does not handle.
				int index = indices[entityID];
				// The values are DateTime ticks; for an id stored at index 2, both outputs come
				// from element 2. An unknown id leaves both outputs as default(DateTime).
				lastPositionReceived = new DateTime (lastPositionReceivedFromPlaneTimes[index]);
				lastPositionSent = new DateTime(lastPositionSentToAdminTimes[index]);
			} catch (KeyNotFoundException) {
				return;
			}
		}

		public void Build ()
		{
			indices = new Dictionary<string, int> ();
			// A duplicate id maps to its last index. Both timing arrays must be at least as long
			// as aircraftIDs.
			for (int i = 0; i < aircraftIDs.Length; i++)
				indices[aircraftIDs[i]] = i;
		}
	}
}
