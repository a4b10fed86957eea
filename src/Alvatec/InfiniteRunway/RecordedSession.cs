/*
 * Holds the key frames of one recorded flight in time order. AddKeyFrame creates a frame stamped
 * with the time and the current list count, lets the owning ReplayManager fill it through its
 * record event, and appends it. Once the list exceeds 6000 frames, the oldest is dropped.
 * RemoveKeys cuts off the tail so recording can continue from an earlier frame.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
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
		/// The Guid is stored in its string form and cannot be read back through this property.
		/// </summary>
		public Guid AircraftID { set => aircraftID = value.ToString(); }
        public TimeSpan Duration { set;  get; }

		public string Name { set; get; }

		public Coordinate StartLocation { set; get; }

		public List<FlightKeyFrame> KeyFrames { get { return keyFrames; } set { keyFrames = value; } }

		public TimeSpan TotalTime { set; get; }

		#region Constructors
		/// <summary>
		/// A session keeps the last ten minutes of key frames.
		/// </summary>
		public RecordedSession(ReplayManager replayManager)
        {
			this.replayManager = replayManager;
			keyFrames = new List<FlightKeyFrame>();
			MaxKeyFrames = 6000;
        }

		#endregion 

		#region Inherited methods
		void CreateKeyFramePool()
		{
		}
		void AddKeyFrameToPool()
		{
		}

		/// <summary>
		/// A frame of the flight at that time (ms), filled by those recording it.
		/// </summary>
		internal void AddKeyFrame(long time)
		{
			var keyFrame = new FlightKeyFrame { Time = time, Index = keyFrames.Count };
			// The record event fires before the frame is added, so handlers fill the frame while
			// it is not yet in KeyFrames.
			replayManager.OnRecordKeyFrame(keyFrame);
			keyFrames.Add(keyFrame);
			// Only one frame is removed per call, which keeps the list at 6000 as long as frames
			// are added one at a time.
			if (keyFrames.Count > MaxKeyFrames)
				keyFrames.RemoveAt(0);
		} 

		internal void Destroy()
		{
		}
		internal void RemoveKeys(int fromIndex)
		{
			// For example, 10 frames with fromIndex 4 keeps frames 0 to 3. A fromIndex at or
			// beyond Count removes nothing.
			if (fromIndex < keyFrames.Count)
				keyFrames.RemoveRange(fromIndex, keyFrames.Count - fromIndex);
		} 
		#endregion
	}
}
