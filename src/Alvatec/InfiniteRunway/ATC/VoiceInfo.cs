/*
 * Describes one speech voice by its name, language, index, gender and display name, in a class
 * marked as both a data contract and a protobuf contract; the platform AVSpeechSynthesisVoice it
 * maps to can be set only from within the assembly.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;
using AVFoundation;
namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract, ProtoContract]
	public class VoiceInfo
	{
		private string name;
		private string language;
		private int index;
		private AVSpeechSynthesisVoice voice;
		private string gender;
		private string displayName;
		public string Name { private get; set; }
		public string Language { private get; set; }
		public int Index { private get; set; }
		public AVSpeechSynthesisVoice Voice { get; internal set; }
		public string Gender { get; internal set; }
		public string DisplayName { get; internal set; }
		private string voiceID;
		public string VoiceID { get; }
	}
}
