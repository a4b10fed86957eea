/*
 * Stores one vector layer as a protobuf-net contract: vertex coordinates, drawing commands,
 * attribute keys and values, and offset arrays. Before serialization, AttributeValues is written
 * by BinaryFormatter into the private attributeValues field. After deserialization, those bytes
 * are read back through AttributeValueBinder, which admits only a fixed list of value types, and
 * the bytes are then dropped. Callers work only with AttributeValues, never with the raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using ProtoBuf;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Alvatec.Framework
{
    /// <summary>
    /// protobuf-net cannot store object[], so AttributeValues travels as the BinaryFormatter bytes
    /// in field 5.
    /// </summary>
    [ProtoContract]
    public struct VectorLayer
    {
        public enum CommandType : byte
        {
            [ProtoEnum]
            MoveTo = 0x00,
            [ProtoEnum]
            LineTo = 0x01,
            [ProtoEnum]
            ClosePath = 0x02,
            [ProtoEnum]
            Marker = 0x03,
            [ProtoEnum]
            Outline = 0x04
        }

        public enum FeatureType : byte
        {
            [ProtoEnum]
            Points = 0x00,
            [ProtoEnum]
            Lines = 0x01,
            [ProtoEnum]
            Polygons = 0x02,
            [ProtoEnum]
            WideLines = 0x03
        }

        public enum Layers : int
        {
            Pavements = 0,
            Markings,
            Boundaries,
            Runways,
            RunwayNumbers,
            Lights,
            MapItems,
            MapVectors,
            /// <summary>
            /// Total follows the last real layer, so its value (8) is the number of layers and can
            /// size per-layer arrays.
            /// </summary>
            Total
        };


        [ProtoMember(1)]
        public string Name;

        /// <summary>
        /// ZigZag maps small negative ints to small unsigned ones, so negative coordinates stay as
        /// short on the wire as positive ones.
        /// </summary>
        [ProtoMember(2, DataFormat = DataFormat.ZigZag)]
        public int[] Vertices;
  
        [ProtoMember(3)]
        public CommandType[] Commands;

        [ProtoMember(4)]
        public byte[] AttributeKeys;

        /// <summary>
        /// Marked ProtoIgnore so protobuf-net skips it; its content reaches the wire only through
        /// attributeValues.
        /// </summary>
        [ProtoIgnore]
        public object[] AttributeValues;
        [ProtoMember(5)]
        byte[] attributeValues;

        [ProtoMember(6)]
        public uint[] Attributes;
        [ProtoMember(7)]
        public uint[] CommandOffsets;
        [ProtoMember(8)]
        public uint[] AttributeOffsets;

        /// <summary>
        /// protobuf-net runs this before writing fields, so field 5 holds whatever AttributeValues
        /// contains at that moment.
        /// </summary>
        [ProtoBeforeSerialization]
        public void BeforeSerialization()
        {
            var bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, AttributeValues);
                attributeValues = ms.ToArray();
            }
        }

        [ProtoAfterDeserialization]
        public void AfterDeserialization()
        {
            var bf = new BinaryFormatter();
            bf.Binder = new AttributeValueBinder();
            // Field 5 must be present, because a null attributeValues makes the MemoryStream
            // constructor throw.
            using (var ms = new MemoryStream(attributeValues))
            {
                // Deserialization goes through the binder, so only the listed primitive types,
                // string, DateTime and object[] can appear. Any other type throws
                // SerializationException.
                AttributeValues = (object[])bf.Deserialize(ms);
            }

            // Drops the raw bytes once decoded; only AttributeValues stays set.
            attributeValues = null;
        }

        sealed class AttributeValueBinder : SerializationBinder
        {
            /// <summary>
            /// Matched by FullName, such as System.Int32, so the set is built once and shared by
            /// every binder.
            /// </summary>
            static readonly HashSet<string> allowedTypes = new HashSet<string>
            {
                typeof(object[]).FullName,
                typeof(string).FullName,
                typeof(bool).FullName,
                typeof(byte).FullName,
                typeof(sbyte).FullName,
                typeof(char).FullName,
                typeof(short).FullName,
                typeof(ushort).FullName,
                typeof(int).FullName,
                typeof(uint).FullName,
                typeof(long).FullName,
                typeof(ulong).FullName,
                typeof(float).FullName,
                typeof(double).FullName,
                typeof(decimal).FullName,
                typeof(DateTime).FullName
            };

            /// <summary>
            /// Only typeName is checked; assemblyName is ignored, so an allowed type name passes
            /// whatever assembly the stream names.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (!allowedTypes.Contains(typeName))
                    throw new SerializationException("Unexpected attribute value type: " + typeName);

                return Type.GetType(typeName);
            }
        }

    }
}
