/*
 * Holds one station's weather as a packet, along with the cloud and weather layer types it can
 * carry. WeatherReport sends its readings, raw text and report time under fixed protobuf tags. The
 * layer arrays, status, flight rule and variable wind fields carry no member tags, so they exist
 * only on the local object.
 */
using System;
using ProtoBuf;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
	/// Has no contract attributes, so neither serializer maps this type.
	/// </summary>
	public class WeatherLayer
	{
		/// <summary>
		/// Starts at None, so a new layer reads as no precipitation until it is set.
		/// </summary>
		private Precipitation precipitation = Precipitation.None;

		public Precipitation Precipitation
		{
			get { return precipitation; }
			set { precipitation = value; }
		}

		private PrecipitationDescriptor precipitationDescriptor = PrecipitationDescriptor.None;

		public PrecipitationDescriptor Descriptor
		{
			get { return precipitationDescriptor; }
			set { precipitationDescriptor = value; }
		}
	}

	[DataContract]
	[ProtoContract]
	public class CloudLayer
	{
		[DataMember]
		[ProtoMember(1)]
		public int Floor { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public int Ceiling { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public CloudCoverage Coverage { get; set; }
	}

	[DataContract]
	[ProtoContract]
	public class WeatherReport : PacketBase
	{
		/// <summary>
		/// Tag numbers identify fields on the wire, so existing tags must keep their numbers; tag
		/// 11 is not assigned here.
		/// </summary>
		[DataMember]
		[ProtoMember(1)]
		public String ICAO { get; set; }

		[DataMember]
		[ProtoMember(2)]
		public float Temperature { get; set; }

		[DataMember]
		[ProtoMember(3)]
		public float DewPoint { get; set; }

		[DataMember]
		[ProtoMember(4)]
		public Int16 WindDirection { get; set; }

		[DataMember]
		[ProtoMember(5)]
		public Int16 WindSpeed { get; set; }

		[DataMember]
		[ProtoMember(6)]
		public Int16 WindGust { get; set; }

		[DataMember]
		[ProtoMember(7)]
		public float Altimeter { get; set; }

		[DataMember]
		[ProtoMember(8)]
		public float Visibility { get; set; }

		[DataMember]
		[ProtoMember(9)]
		public String RawData { get; set; }

		[DataMember]
		[ProtoMember(10)]
		public DateTime ReportTimeUTC { get; set; }

		[DataMember]
		[ProtoMember(12)]
		public String RawTAF { get; set; }

		[DataMember]
		[ProtoMember(13)]
		public bool NoWindInformation { get; set; }

		/// <summary>
		/// With no DataMember or ProtoMember, this property and the next are skipped by both
		/// serializers and come back null after deserialization.
		/// </summary>
		public CloudLayer[] CloudLayers { get; set; }

		public WeatherLayer[] WeatherLayers { get; set; }

		[ProtoIgnore]
		[IgnoreDataMember]
		public WeatherReportStatus Status { get; set; }

		[ProtoIgnore]
		[IgnoreDataMember]
		public WeatherFlightRule WeatherFlightRule { get; set; }

		public bool VariableWinds { get; set; }

		public float VariableWindsStartDirection { get; set; }

		public float VariableWindsEndDirection { get; set; }
	}
}
