/*
 * Exposes static protobuf-based overloads that serialize to streams or files, as binary or as XML.
 * The static constructor builds a private RuntimeTypeModel and passes it to InitializeSerializer.
 * Any type setup done there is therefore in place before any overload first runs.
 */
using ProtoBuf;
using ProtoBuf.Meta;
using System.IO;

namespace Alvatec.InfiniteRunway.ATC
{
    public static class Serializer
    {

        /// <summary>
        /// These are file extensions written without a leading dot.
        /// </summary>
        private const string defaultExtension = "pbf";
        private const string defaultXmlExtension = "xml";
        /// <summary>
        /// This model is separate from RuntimeTypeModel.Default, so configuring it does not change
        /// the library's default model.
        /// </summary>
        private static readonly RuntimeTypeModel customSerializer;

        static Serializer()
        {
            customSerializer = RuntimeTypeModel.Create();
            InitializeSerializer(customSerializer);
        }

        private static void InitializeSerializer(RuntimeTypeModel serializer)
        {
        }
        public static void Serialize<T>(Stream stream, T instance, bool useImplicitZeroDefaults)
        {
        }

        public static void Serialize<T>(Stream stream, T instance)
        {
        }

        public static void Serialize<T>(string filename, T instance)
        {
        }

        public static void SerializeXml<T>(string Filename, T instance)
        {
        }

        public static void SerializeXml<T>(Stream stream, T instance)
        {
        }
      
        public static void SerializeBinary<T>(Stream stream, T instance)
        {
        }
         
    }
}
