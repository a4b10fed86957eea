/*
 * Serves one TCP client with a binary request/response protocol read on a background task. Each
 * request starts with an int id and a bool action in BinaryReader encoding. Id -1 asks for a text
 * catalogue of states and commands. Ids with bit 20 set run an input command. Any other id is a
 * StateHandle that is either set from a typed payload or read back as id, size and value. The loop
 * ends on an IOException or once Dispose has cleared the stream.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public class APITCPConnection : APIConnection
    {
        /// <summary>
        /// Request id for the catalogue; the same value also fills the type column of command
        /// entries in that catalogue.
        /// </summary>
        public const int CommandList = -1;
        /// <summary>
        /// Bit 20, which is 1048576; a request id of 1048579 runs command index 3.
        /// </summary>
        public const int CommandBase = 0x1 << 20;

        /// <summary>
        /// Values of the action flag that follows every id: true means a typed value follows to be
        /// stored, false asks for a reply.
        /// </summary>
        public const bool ActionSet = true;
        public const bool ActionGet = false;

        protected NetworkStream networkStream;

        private BinaryWriter writer;
        private BinaryReader reader;
        private bool disconnected;

        public bool IsDisconnected
        {
            get { return disconnected; }
            set { disconnected = value; }
        }

        protected System.Threading.ReaderWriterLockSlim bufferLock = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);

        public APITCPConnection(NetworkStream networkStream)
        {
            this.networkStream = networkStream;

            // Both wrap the same stream; BinaryWriter and BinaryReader use little-endian byte
            // order for numbers.
            writer = new BinaryWriter(this.networkStream, Encoding.UTF8);
            reader = new BinaryReader(this.networkStream, Encoding.UTF8);

            disconnected = false;

            // Reading starts as soon as the object is built, on a thread-pool task, with one
            // request handled per pass.
            System.Threading.Tasks.Task.Run(() =>
            {
                while (true)
                {
                    try
                    {
                        if (this.networkStream == null) // No more network stream, so we presume someone disposed of this object. Exit.
                            return;
                        ReadCommand(this.networkStream);
                    }
                    catch (System.IO.IOException)
                    {
                        // Method forcibly aborted, meaning the Dispose thinks we are disconnected. We indicate just such that and quit.
                        disconnected = true;
                        break;
                    }
                    catch (System.Exception)
                    {
                        // Any other exception, such as a failing command, keeps the connection
                        // marked as connected and the loop goes on to read the next request.
                        disconnected = false;
                    }
                }

                // Close network stream
                this.networkStream.Close();
                this.networkStream.Dispose();
            });
        }

        /// <summary>
        /// Fixed 256 KiB buffers cap the UTF-8 size of strings in both directions.
        /// </summary>
        private readonly byte[] receiveBuffer = new byte[256 * 1024];
        private readonly byte[] sendBuffer = new byte[256 * 1024];

        /// <summary>
        /// Closing the stream makes the reader task's pending read fail, and the loop ends either
        /// in the IOException branch or at the null check on its next pass.
        /// </summary>
        public override void Dispose()
        {
            if (networkStream != null)
            {
                writer.Dispose();
                reader.Dispose();

                networkStream.Close();
                networkStream.Dispose();
                networkStream = null;
            }
        }

        private void ReadCommand(NetworkStream networkStream)
        {
            // Every request carries the action bool, even a catalogue or command request where it
            // is not used.
            int id = ReadInt();
            bool action = ReadBoolean();

            if (id == CommandList)
            {
                SendCommandList(networkStream);
                return;
            }

            if ((id & CommandBase) == CommandBase)
            {
                // This is a command, execute
                int cmdId = id - CommandBase;
                var commands = Core.InputService.Instance.Commands;
                // An out-of-range command index is ignored and gets no reply; commands never send
                // a reply.
                if (cmdId < 0 || cmdId >= commands.Count)
                    return;
                commands[cmdId].Execute(null);
                return;
            }

            // Any id that is neither the list id nor a command is treated as a state handle.
            var type = StateManager.GetStateType((StateHandle)id);
            // For a state type outside these six, a set reads no payload and a get replies with
            // only the id.
            if (action == ActionSet)
            {
                if (type == typeof(bool))
                {
                    StateManager.SetValue((StateHandle)id, ReadBoolean());
                }
                else if (type == typeof(int))
                {
                    StateManager.SetValue((StateHandle)id, ReadInt());
                }
                else if (type == typeof(float))
                {
                    StateManager.SetValue((StateHandle)id, ReadFloat());
                }
                else if (type == typeof(double))
                {
                    StateManager.SetValue((StateHandle)id, ReadDouble());
                }
                else if (type == typeof(string))
                {
                    StateManager.SetValue((StateHandle)id, ReadString());
                }
                else if (type == typeof(long))
                {
                    StateManager.SetValue((StateHandle)id, ReadLong());
                }
            }
            else
            {
                // A get reply is the id, then a byte size, then the value. For an int state
                // holding 7, that is the id, 4 and 7, each written as four little-endian bytes.
                SendInt(id);

                if (type == typeof(bool))
                {
                    StateManager.GetValue((StateHandle)id, out bool value);
                    SendInt(1);
                    SendBoolean(value);
                }
                else if (type == typeof(int))
                {
                    StateManager.GetValue((StateHandle)id, out int value);
                    SendInt(sizeof(int));
                    SendInt(value);
                }
                else if (type == typeof(float))
                {
                    StateManager.GetValue((StateHandle)id, out float value);
                    SendInt(sizeof(float));
                    SendFloat(value);
                }
                else if (type == typeof(double))
                {
                    StateManager.GetValue((StateHandle)id, out double value);
                    SendInt(sizeof(double));
                    SendDouble(value);
                }
                else if (type == typeof(string))
                {
                    StateManager.GetValue((StateHandle)id, out string value);
                    // SendString writes its own size and length prefixes, so it takes the place of
                    // the SendInt(size) used by the other types.
                    SendString(value);
                }
                else if (type == typeof(long))
                {
                    StateManager.GetValue((StateHandle)id, out long value);
                    SendInt(sizeof(long));
                    SendLong(value);
                }
            }

        }

        private void SendCommandList(NetworkStream networkStream)
        {
            // Each catalogue line has the form "id,type,name\n".
            var list = Alvatec.InfiniteRunway.StateManager.GetStateList();

            // Lets build up these
            var sb = new StringBuilder();
            for (int x = 0; x < list.Length; x++)
            {
                var item = list[x];
                sb.AppendFormat("{0},{1},{2}\n", item.id, item.type, item.name);
            }

            // Determine commands available
            // Lets build up our command mapping
            for (int x = 0; x < Core.InputService.Instance.Commands.Count; x++)
            {
                var item = Core.InputService.Instance.Commands[x];
                // Command entries use CommandBase plus their index as the id, -1 as the type and a
                // "commands/" prefix on the name; command index 1 gets the id 1048577.
                sb.AppendFormat("{0},{1},{2}\n", CommandBase + x, CommandList, "commands/" + item.Name);
            }

            // Response payload
            SendInt(CommandList);
            // The catalogue reply is the id -1 followed by one string in SendString format.
            SendString(sb.ToString());
        }

        #region StateManagerData
        private void SendInt(int v)
        {
            writer.Write(v);
        }

        private void SendBoolean(bool v)
        {
            writer.Write(v); ;
        }

        private void SendString(string v)
        {
            // A null string is sent as an empty one, giving the prefixes 4 and 0 and no bytes.
            if (string.IsNullOrEmpty(v))
            {
                v = string.Empty;
            }
            // Encodes into sendBuffer; text longer than 256 KiB in UTF-8 makes GetBytes throw
            // instead of being sent.
            int length = Encoding.UTF8.GetBytes(v, 0, v.Length, sendBuffer, 0);

            // Sending "abc" writes 7 (the four-byte length field plus three bytes), then 3, then
            // the three bytes.
            writer.Write(length + 4); // int dim + string length
            writer.Write(length);
            // The encoded bytes go straight to the stream after the two prefixes.
            networkStream.Write(sendBuffer, 0, length);
        }

        private void SendFloat(float v)
        {
            writer.Write(v);
        }

        private void SendDouble(double v)
        {
            writer.Write(v);
        }

        private void SendLong(long v)
        {
            writer.Write(v);
        }

        private int ReadInt()
        {
            return reader.ReadInt32();
        }

        private double ReadDouble()
        {
            return reader.ReadDouble();
        }

        private float ReadFloat()
        {
            return reader.ReadSingle();
        }

        private long ReadLong()
        {
            return reader.ReadInt64();
        }

        private bool ReadBoolean()
        {
            return reader.ReadBoolean();
        }

        private string ReadString()
        {
            // An incoming string has only its byte length in front of it, without the extra size
            // prefix that SendString adds.
            var dim = ReadInt();

            // A negative or oversized length throws an IOException, which ends the reader loop and
            // marks the connection disconnected.
            if (dim < 0 || dim > receiveBuffer.Length)
                throw new IOException("Invalid string length received.");

            int offset = 0;
            int remainder = dim;

            // Read may return fewer bytes than asked for, so it is repeated until all dim bytes
            // have arrived. A return of zero means the peer closed the stream and throws
            // EndOfStreamException, which is an IOException.
            while (offset != dim)
            {
                int byteRead = networkStream.Read(receiveBuffer, offset, remainder);
                if (byteRead <= 0)
                    throw new EndOfStreamException();
                remainder -= byteRead;
                offset += byteRead;
            }


            return Encoding.UTF8.GetString(receiveBuffer, 0, dim);
        }
        #endregion
    }
}
