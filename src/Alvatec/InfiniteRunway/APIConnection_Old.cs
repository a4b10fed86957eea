/*
 * Exchanges length-prefixed JSON messages over a TCP network stream. Incoming text is decoded into
 * APICall objects and handed to the connector, and outgoing objects are written in the same
 * framing. The constructor starts a background loop that reads framed messages with ReadCommand
 * and passes each one to ProcessCommand. Dot-separated property paths are resolved by reflection
 * from SimInterface.Instance, so GetValue can report a value and SetValue can assign parsed text.
 * WriteObject, Dispose and the reader loop all use the NetworkStream property, and the
 * disconnected flag set on a failed write stops later writes.
 */
using Alvatec.Framework;
using Alvatec.PRIRETRO;
using Alvatec.InfiniteRunway.Core;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    [Obsolete]
    public class APIConnection_Old : IDisposable
    {
        /// <summary>
        /// Does nothing here; a derived class supplies the transport that actually writes the
        /// object.
        /// </summary>
        public virtual void WriteObject<T>(T state)
        {
        }

        public virtual void Dispose()
        {
        }
    }

    [Obsolete]
    public class TCPConnection_Old : APIConnection_Old
    {
        private bool messageEventsHookedUp;
        private RenleLixTCPConnector connector;
        private bool disconnected;
        /// <summary>
        /// Set by WriteObject after an IOException; once it is true, WriteObject returns without
        /// writing.
        /// </summary>
        public bool IsDisconnected { get => disconnected; set => disconnected = value; }
        private System.Threading.ReaderWriterLockSlim bufferLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);
        private System.Text.StringBuilder sendBuffer = new StringBuilder();

        public TCPConnection_Old(RenleLixTCPConnector connector, NetworkStream networkStream)
        {
            this.connector = connector;
            this.NetworkStream = networkStream;
            disconnected = false;
            // The reader loop runs on a pool thread, so the constructor returns at once and
            // messages arrive while other members are in use.
            System.Threading.Tasks.Task.Run(() =>
            {
                while (true)
                {
                    try
                    {
                        // Dispose sets NetworkStream to null, which ends the loop on its next
                        // pass.
                        if (NetworkStream == null){
                            break;
                        }
                        var cmd = ReadCommand(NetworkStream);
                        if (string.IsNullOrEmpty(cmd))
                        {
                            break; //connection was closed
                        }
                        ProcessCommand(cmd);
                    }
                    catch (IOException)
                    {
                        // An IOException ends the loop; any other exception is dropped and reading
                        // continues with the next message.
                        break;
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        string ReadCommand(NetworkStream networkStream)
        {
            // A message is a four-byte length followed by that many UTF-8 bytes. A length of zero
            // or less, including the 0 that ReadInt returns at end of stream, gives null, which
            // the reader loop treats as a closed connection.
            var len = ReadInt(networkStream);
            if (len <= 0)
            {
                return null;
            }
            using (var buffer = new MemoryStream())
            {
                // The chunk is capped at 81920 bytes. For a length of 100000, the first pass reads
                // up to 81920 bytes and later passes read the remaining 18080.
                var chunk = new byte[Math.Min(len, 81920)];
                while (len != 0)
                {
                    var read = networkStream.Read(chunk, 0, Math.Min(len, chunk.Length));
                    // A zero-byte read means the peer closed the stream mid-message, so the
                    // partial data is discarded.
                    if (read == 0)
                    {
                        return null;
                    }
                    buffer.Write(chunk, 0, read);
                    len -= read;
                }
                // GetBuffer can be longer than the bytes written, so decoding is limited to
                // buffer.Length.
                return Encoding.UTF8.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
            }
        }

        private void ProcessCommand(string str)
        {
            // Deserialization and dispatch are queued through Dispatcher.BeginInvoke, so the
            // reader loop does not wait for them; an exception in either is ignored.
            Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    var cmd = Serializer.DeserializeJsonDataContract<APICall>(str);
                    connector.ProcessCommand(cmd, this);
                }
                catch (Exception)
                {
                }
            });
        }

        class PropertyPathInfo
        {
            public System.Reflection.PropertyInfo Property { get; set; }
            public object Instance { get; set; }
        }

        /// <summary>
        /// For the path "A.B", call p=0 finds A on the object, reads its value and recurses with
        /// p=1. That call finds B and returns it together with A's object as Instance. A missing
        /// name returns null, and a null intermediate value throws when its type is read.
        /// </summary>
        private PropertyPathInfo GetProperty(object currentObject, string[] items, int p)
        {
            var currentItem = items[p];
            var properties = currentObject.GetType().GetProperties();

            foreach (var prop in properties)
            {
                if (prop.Name == currentItem)
                {
                    if (p == items.Length - 1)
                    {
                        return new PropertyPathInfo { Instance = currentObject, Property = prop };
                    }
                    else
                    {
                        var nextObject = prop.GetValue(currentObject);
                        return GetProperty(nextObject, items, p + 1);
                    }
                }
            }
            return null;
        }
        protected void GetValue(string path, string value)
        {
            var items = path.Split('.');
            var simInterface = SimInterface.Instance;
            var resp = GetProperty(simInterface, items, 0);
            if (resp != null)
            {
                // The reply carries the value's ToString text under the requested path; nothing is
                // sent when the path does not resolve.
                var currentValue = resp.Property.GetValue(resp.Instance);
                //return result
                this.WriteObject(new GetValueResponse() { Result = APIResult.OK, Parameters = new CallParameter[] { new CallParameter { Name = path, Value = currentValue.ToString()} } });
            }
        }
        protected void SetValue(string path, string value)
        {
            var items = path.Split('.');
            var simInterface = SimInterface.Instance;
            var resp = GetProperty(simInterface, items, 0);
            if (resp != null)
            {
                // Only bool, int and enum properties are assigned, and only when the text parses;
                // any other case leaves the property unchanged and sends no reply.
                if (resp.Property.PropertyType == typeof(bool))
                {
                    bool boolValue = false;
                    if (bool.TryParse(value, out boolValue))
                    {
                        resp.Property.SetValue(resp.Instance, boolValue);
                    }
                }
                else if (resp.Property.PropertyType == typeof(int))
                {
                    int intValue = 0;
                    if (int.TryParse(value, out intValue))
                    {
                        resp.Property.SetValue(resp.Instance, intValue);
                    }
                }
                else if (resp.Property.PropertyType.IsEnum)
                {
                    int intValue = 0;
                    if (int.TryParse(value, out intValue))
                    {
                        resp.Property.SetValue(resp.Instance, intValue);
                    }
                }

            }
        }

        public override void WriteObject<T>(T state)
        {
            if (this.IsDisconnected)
            {
                return;
            }
            try
            {
                var text = Serializer.SerializeJsonDataContract<T>(state);
                var data = Encoding.UTF8.GetBytes(text);
                // The prefix counts bytes, not characters, and uses the machine's byte order,
                // matching BitConverter.ToInt32 in ReadInt.
                var len = BitConverter.GetBytes(data.Length);
                if (NetworkStream != null)
                {
                    NetworkStream.Write(len, 0, len.Length);
                    NetworkStream.Write(data, 0, data.Length);
                }
            }
            catch (IOException)
            {
                disconnected = true;
            }
            catch
            {

            }
        }

        int ReadInt(NetworkStream networkStream)
        {
            var x = new byte[4];
            var offset = 0;
            while (offset < 4)
            {
                var read = networkStream.Read(x, offset, 4 - offset);
                if (read == 0)
                {
                    // Returns 0 when the stream ends before four bytes arrive, which ReadCommand
                    // treats as a closed connection.
                    return 0;
                }
                offset += read;
            }
            return BitConverter.ToInt32(x, 0);
        }

        public NetworkStream NetworkStream { get; set; }

        public override void Dispose()
        {
            // Clearing the property after closing stops the reader loop and makes WriteObject skip
            // writing.
            if (this.NetworkStream != null)
            {
                NetworkStream.Close();
                this.NetworkStream.Dispose();
                this.NetworkStream = null;
            }
        }
    }
}
