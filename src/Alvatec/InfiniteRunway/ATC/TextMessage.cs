using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[DataContract]
	[ProtoContract]
	public partial class TextMessage : PacketBase
	{
		string text;

		/// <summary>
		/// Member 1 is scoped to the subtype registered under tag 110 in PacketBase.
		/// </summary>
		[DataMember]
		[ProtoMember (1)]
		public string Text { get { return text; } set { text = value; } }
	}
}
