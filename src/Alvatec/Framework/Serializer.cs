/*
 * Serialization helpers over protobuf-net, DataContract XML and JSON, and Newtonsoft JSON. The
 * static constructor creates a private protobuf model that writes zero values explicitly. It
 * registers the XNA vector, quaternion and matrix structs on both that model and the default one.
 * Writers choose a model by flag, but the protobuf reader always uses the private model.
 * CreatePBFArray can LZ4-compress the bytes behind a length prefix that ReadInt reads back. The
 * path-based reader opens from TitleContainer and returns default on any failure.
 */
using System;

using System.IO;
using System.Xml;
using System.Text;
using ProtoBuf;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;

using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
	public static class Serializer
	{
		const string defaultExtension = "pbf";
		const string defaultXmlExtension = "xml";

		/// <summary>
		/// UseImplicitZeroDefaults is false here, so zero-valued members are written rather than
		/// omitted as protobuf defaults.
		/// </summary>
		static readonly ProtoBuf.Meta.RuntimeTypeModel customSerializer;

		static Serializer()
		{
			customSerializer = ProtoBuf.Meta.RuntimeTypeModel.Create();
            customSerializer.UseImplicitZeroDefaults = false;

			InitializeSerializer(customSerializer);
			// The default model needs the same registrations so that the
			// useImplicitZeroDefaults=true path, which goes through ProtoBuf.Serializer, can also
			// handle the math structs.
			InitializeSerializer(ProtoBuf.Meta.RuntimeTypeModel.Default);
		}

		static void InitializeSerializer(ProtoBuf.Meta.RuntimeTypeModel serializer)
		{
			// Add(type, false) skips attribute scanning, and the listed members get field numbers
			// 1, 2, … in order: Vector2 X=1 and Y=2, Matrix M11=1 through M44=16. Reordering these
			// lists breaks data that has already been stored.
			serializer.Add(typeof(Vector2), false).Add("X", "Y");
			serializer.Add(typeof(Vector3), false).Add("X", "Y", "Z");
			serializer.Add(typeof(Quaternion), false).Add("W", "X", "Y", "Z");
			serializer.Add(typeof(Matrix), false).Add("M11", "M12", "M13", "M14",
													   "M21", "M22", "M23", "M24",
													   "M31", "M32", "M33", "M34",
													   "M41", "M42", "M43", "M44");

		}

		public static void Serialize<T>( Stream stream, T instance, bool useImplicitZeroDefaults ) {
            // false selects the private model, which writes zeros explicitly; true selects the
            // default model.
            if (!useImplicitZeroDefaults)
            {
                customSerializer.Serialize(stream, instance);
            }
            else
            {
                ProtoBuf.Serializer.Serialize<T>(stream, instance);
            }
		}

		public static void Serialize<T>( Stream stream, T instance) {
            // This overload always takes the default-model path.
            Serialize<T>(stream, instance, true);
		}

		public static void Serialize<T>( string filename, T instance)
		{
            try
            {
            	filename = Path.ChangeExtension(filename, defaultExtension);

            	Stream stream = null;

                Serialize(stream, instance);

                stream.Close();
            }
            catch (Exception)
            {
                throw;
            }
		}

		public static T Deserialize<T>( Stream stream )
		{
            // The read always uses the private model, whichever model wrote the data. The null
            // value argument makes protobuf-net create a new instance.
            return (T)customSerializer.Deserialize( stream, null, typeof(T));
		}

		/// <summary>
		/// The item's protobuf bytes; compressed, they are a 4-byte uncompressed length followed by
		/// one LZ4 block, as ReadInt and LZ4Codec.Decode read them back.
		/// </summary>
		public static byte[] CreatePBFArray<T>(T item, bool compress)
		{
			var stream = new MemoryStream();
			customSerializer.Serialize(stream, item);
			if (!compress)
				return stream.ToArray();
			// The buffer is sized for LZ4's worst case plus the 4-byte length prefix.
			byte[] encoded = new byte[4 + K4os.Compression.LZ4.LZ4Codec.MaximumOutputSize((int)stream.Length)];
			// BitConverter uses the machine's byte order, and ReadInt does too, so the round trip
			// holds between machines with the same endianness.
			BitConverter.GetBytes((int)stream.Length).CopyTo(encoded, 0);
			// GetBuffer avoids a copy, but only the first Length bytes are valid, hence the
			// explicit count.
			int length = K4os.Compression.LZ4.LZ4Codec.Encode(stream.GetBuffer(), 0, (int)stream.Length, encoded, 4, encoded.Length - 4);
			// This trims the buffer to the bytes actually written: a 1000-byte payload that
			// compresses to 300 leaves a 304-byte array.
			Array.Resize(ref encoded, 4 + length);
			return encoded;
		}

		public static int ReadInt(Stream stream)
		{
			byte[] bytes = new byte[4];
			// ReadExactly throws EndOfStreamException if fewer than four bytes remain.
			stream.ReadExactly(bytes, 0, 4);
			return BitConverter.ToInt32(bytes, 0);
		}




		public static T Deserialize<T>( string filename)
		{

            try
            {
            	filename = Path.ChangeExtension(filename, defaultExtension);					
				// "Data\\ships.xml" becomes "Data/ships.pbf" where the separator is '/', so
				// content paths written with backslashes still resolve.
				filename = filename.Replace('\\', Path.DirectorySeparatorChar);

            	Stream stream = null;
				System.Console.WriteLine("Deserialize, from TitleContainer: {0}", filename );
				stream = TitleContainer.OpenStream(filename);

                // Any exception in opening or parsing falls through to the catch below, so callers
                // cannot tell a missing file from a corrupt one.
                T ret = Deserialize<T>(stream);                
                stream.Close();
                return ret;
            }
            catch (Exception)
            {
                // File not found / access etc, so don't do anything
                return default(T);
            }
		}

		#region XML Serialize/Deserialize

		public static void SerializeXml<T>(string Filename, T instance)
		{
			var serializer = new DataContractSerializer(typeof(T)); 
		}

		public static void SerializeXml<T>(Stream stream, T instance)
		{
			var serializer = new DataContractSerializer(typeof(T)); 
			XmlWriter xmlwriter = XmlWriter.Create(stream);
			serializer.WriteObject(xmlwriter, instance);
			// Without Flush, buffered XML may never reach the stream. The writer is not disposed,
			// so the caller's stream stays open.
			xmlwriter.Flush();

		}

		public static void SerializeBinary<T>(Stream stream, T instance)
		{
			var serializer = new DataContractSerializer(typeof(T)); 

			serializer.WriteObject(stream, instance);
			// Flush pushes any buffered bytes to the caller's stream, which stays open.
			stream.Flush();
		}

		#endregion
		
		public static T DeserializeXml<T>(Stream stream)
		{

			Type InstanceType = typeof(T);
			try
			{
				DataContractSerializer deserial = new DataContractSerializer(InstanceType);
				// Malformed XML or a type mismatch throws inside the try, so the method returns
				// default(T) instead of propagating the error.
				XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings());
				T ret = (T)deserial.ReadObject(reader);
				reader.Close();
				return ret;
			}
			catch (Exception)
			{
				return default(T);
			}
		}

		public static string SerializeToString<T>( T obj )
		{
			DataContractSerializer serializer = new DataContractSerializer(typeof(T));
			MemoryStream stream = new MemoryStream();
			XmlWriter xmlwriter = XmlWriter.Create(stream, new XmlWriterSettings() { Indent = true });
			serializer.WriteObject(xmlwriter, obj);

			xmlwriter.Flush();

			// The stream is rewound so the whole written buffer can be copied into a byte array
			// and decoded as UTF-8.
			stream.Seek(0, SeekOrigin.Begin);                    
			byte[] data = new byte[stream.Length];
			stream.Read(data, 0, (int)stream.Length);

			string result = Encoding.UTF8.GetString(data, 0, data.Length);  
			
			stream.Close();
			return result;
		}

		public static string SerializeJson<T>(T data)
		{
			var serializer = new DataContractJsonSerializer(typeof(T));
			string jsonData = string.Empty;

			using (var stream = new MemoryStream())
			{
				serializer.WriteObject(stream, data);
				jsonData = Encoding.Default.GetString(stream.ToArray());
			}

			return jsonData;
		}

		public static T DeserializeJson<T>(string jsonData)
		{
			// Null or empty input returns default(T) without constructing a serializer.
			if (string.IsNullOrEmpty(jsonData))
			{
				return default(T);
			}

			var stream = new MemoryStream();

			try
			{
				var bytes = Encoding.UTF8.GetBytes(jsonData);
				stream.Write(bytes, 0, bytes.Length);
				stream.Seek(0, SeekOrigin.Begin);

				var serializer = new DataContractJsonSerializer(typeof(T));
				// Parse errors propagate to the caller, unlike DeserializeXml. The finally block
				// still disposes the stream.
				return (T)serializer.ReadObject(stream);
			}
			finally
			{
				if (stream != null)
				{
					stream.Dispose();
				}
			}
		}

		public static string SerializeJsonDataContract<T>(T data)
		{
			return SerializeJson(data);
		}

		public static T DeserializeJsonDataContract<T>(string jsonData)
		{
			return DeserializeJson<T>(jsonData);
		}

		public static T DeserializeJsonFromStreamDataContract<T>(Stream stream)
		{
			// Reading starts at the stream's current position, and the stream is left open.
			return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
		}

		public static void SerializeJsonToFile<T>(string filename, T data)
		{
			// File.WriteAllText creates the file or overwrites it entirely.
			File.WriteAllText(filename, SerializeJson(data));
		}

		public static T DeserializeJsonFromFile<T>(string filename)
		{
			return DeserializeJson<T>(File.ReadAllText(filename));
		}

		public static void SerializeJsonToFile_NewtonSoft<T>(string filename, T data)
		{
			// The output is indented and follows Newtonsoft's attribute rules rather than
			// DataContract's.
			File.WriteAllText(filename, Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.Indented));
		}
	}
}
