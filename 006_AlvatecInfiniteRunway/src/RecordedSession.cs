using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// One recorded flight: its aircraft, its key frames, and the commands executed during it.
    /// </summary>
    public class RecordedSession
	{
		string aircraftID;
		List<FlightKeyFrame> keyFrames;

		List<FlightKeyFrame> keyFramePool;
		protected List<SimulatorCommand> executedCommands = new List<SimulatorCommand>();

        ReplayManager replayManager;

		int MaxKeyFrames;
		int currentPoolIndex;

		/// <summary>
		/// The aircraft ID is stored as its Guid string.
		/// </summary>
		public Guid AircraftID { set => aircraftID = value.ToString(); }
        public TimeSpan Duration { set;  get; }

		public string Name { set; get; }

		public Coordinate StartLocation { set; get; }

		/// <summary>
		/// The list passed in is stored as it is, so the caller and this session share it.
		/// </summary>
		public List<FlightKeyFrame> KeyFrames { set { keyFrames = value; } }

		public TimeSpan TotalTime { set; get; }

		#region Constructors
		public RecordedSession(ReplayManager replayManager)
        {
        }

		#endregion 

		#region Inherited methods
		void CreateKeyFramePool()
		{
		}
		void AddKeyFrameToPool()
		{
		}

		internal void AddKeyFrame(long time)
		{
		} 

		internal void Destroy()
		{
		}
		internal void RemoveKeys(int fromIndex)
		{
		} 
		#endregion
	}
}
