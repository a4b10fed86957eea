/*
 * Converts objects to and from bytes using two protobuf models: the library's default model and a
 * private copy built with implicit zero defaults turned off. It also converts objects to and from
 * JSON text with DataContractJsonSerializer. The two-argument Serialize and the file overload
 * write with the default model, but every Deserialize overload reads with the custom model. The
 * file overloads always use the .pbf extension and hide failures: saving returns quietly and
 * loading returns default(T).
 */
using System;
using System.Text;
using ProtoBuf;
using ProtoBuf.Meta;
using System.IO;
using RenleLix.Cloud.Multiplayer.Shared;
using System.Runtime.Serialization.Json;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Serializes objects, primarily WorldEntities
    /// </summary>
    public static class Serializer
    {
        private const string defaultExtension = "pbf"; //protocol buffers file
        private const string defaultXmlExtension = "xml";

        /// <summary>
        /// Created once in the static constructor and shared by every call that writes or reads
        /// with the custom model.
        /// </summary>
        static readonly RuntimeTypeModel customSerializer;
        static Serializer()
        {
            customSerializer = RuntimeTypeModel.Create();
            // Zero is no longer taken as the implicit default, so zero-valued members are written
            // out instead of being skipped.
            customSerializer.UseImplicitZeroDefaults = false;
            InitializeSerializer(customSerializer);
            InitializeSerializer(RuntimeTypeModel.Default);
        }

        static void InitializeSerializer(RuntimeTypeModel serializer)
        {
        }

        public static void Serialize<T>(Stream stream, T instance, bool useImplicitZeroDefaults)
        {
            
            // True sends the object to the library's global default model; false sends it to the
            // private custom model.
            if (useImplicitZeroDefaults)
                ProtoBuf.Serializer.Serialize<T>(stream, instance);
            else
                customSerializer.Serialize(stream, instance);
        }

        public static void Serialize<T>(Stream stream, T instance)
        {
            Serialize<T>(stream, instance, true);
        }

        public static void Serialize<T>(string filename, T instance)
        {
            try
            {
                // Replaces any existing extension or adds one if there is none, for example
                // "plane.dat" becomes "plane.pbf".
                filename = Path.ChangeExtension(filename, defaultExtension);
                Stream fileStream = File.Create(filename);
                Serializer.Serialize(fileStream, instance);
                fileStream.Close();
            }
            catch(Exception)
            {
                // Any exception from creating the file or serializing ends here, so the caller
                // gets no sign that nothing was saved.
                return;
            }
        }

        public static T Deserialize<T>(Stream stream, int length = 0)
        {
            // A nonzero length limits how many bytes are read; 0 reads to the end of the stream.
            if (length != 0)
                return (T)customSerializer.Deserialize(stream, null, typeof(T), length);

            return (T)customSerializer.Deserialize(stream, null, typeof(T));
        }

        public static T Deserialize<T>(string filename)
        {
            try
            {
                filename = Path.ChangeExtension(filename, defaultExtension);
                // Done after the extension change so Windows-style separators resolve on platforms
                // that use '/'.
                filename = filename.Replace('\\', Path.DirectorySeparatorChar);
                Stream fileStream = File.OpenRead(filename);

                T result = Deserialize<T>(fileStream);
                fileStream.Close();
                fileStream.Dispose();

                return result;
            }
            catch(Exception)
            {
                // A missing file or unreadable data gives default(T), which is null for reference
                // types.
                return default(T);
            }
        }

        public static string SerializeJson<T>(T data)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
            String serializedData = string.Empty;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                ser.WriteObject(memoryStream, data);

                // ToArray copies only the bytes written, and they are decoded as UTF-8 to match
                // the serializer's output.
                serializedData = Encoding.UTF8.GetString(memoryStream.ToArray());
            }

            return serializedData;
        }

        public static T DeserializeJson<T>(string jsonData)
        {
            // Null or empty input returns default(T) without calling the serializer.
            if (String.IsNullOrEmpty(jsonData))
                return default(T);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                var buffer = Encoding.UTF8.GetBytes(jsonData);

                memoryStream.Write(buffer, 0, buffer.Length);
                // Writing leaves the position at the end, so without this rewind ReadObject would
                // find no data.
                memoryStream.Seek(0, SeekOrigin.Begin);

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

                return (T)serializer.ReadObject(memoryStream);
            }
        }

        public static T DeserializeJsonFromStream<T>(Stream currentStream)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));

            // Reads from the stream's current position and leaves the stream open for the caller.
            return (T)serializer.ReadObject(currentStream);
        }
    }
}
