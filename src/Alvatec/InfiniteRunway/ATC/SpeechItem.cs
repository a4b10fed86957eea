/*
 * Holds one message waiting to be spoken, with the voice, frequency, time and pitch multiplier
 * that go with it, and flags for priority and forcing.
 */
using System;
namespace Alvatec.InfiniteRunway.ATC
{
	public class SpeechItem
	{
		private MessageBase message;
		private bool priority;
		private string voice;
		private bool force;
		private float pitchMultiplier;
		public MessageBase Message { get; set; }
		public bool Priority { private get; set; }
		public string Voice { private get; set; }
		public Guid Frequency { private get; set; }
		public DateTime Time { private get; set; }
		public bool Force { private get; set; }
		public float PitchMultiplier { get; internal set; }
	}
}
