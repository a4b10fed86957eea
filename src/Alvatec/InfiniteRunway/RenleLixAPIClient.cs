using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.LocalAPI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A client of another game's local API. Connected, it reads the other side's state list and
    /// values over TCP (APITCPConnection's protocol); it receives no manifest, and its events are
    /// not raised.
    /// </summary>
    public class RenleLixAPIClient
    {
        /// <summary>
        /// A state of the other side with its last value received.
        /// </summary>
        public class State
        {
            public int ID;
            public string Path;
            public object Value;
        }

        static readonly Type[] StateTypes = { typeof(bool), typeof(int), typeof(float), typeof(double), typeof(string), typeof(long) };

        BinaryWriter writer;
        readonly HashSet<int> received = new HashSet<int>();

        public string RemoteHost { get; private set; }

        public StateInfo[] StateInfo { get; private set; } = new StateInfo[0];

        public List<State> States { get; private set; } = new List<State>();

        /// <summary>
        /// The state list is read and every state's value has come once.
        /// </summary>
        public bool AllStatesReady { get; private set; }

        /// <summary>
        /// Connects on a worker thread, asks for the state list, then for every state's value.
        /// </summary>
        public void Connect(string host, int port)
        {
            RemoteHost = host;
            Task.Run(() =>
            {
                var client = new TcpClient();
                client.Connect(host, port);
                writer = new BinaryWriter(client.GetStream(), Encoding.UTF8);
                var reader = new BinaryReader(client.GetStream(), Encoding.UTF8);
                GetState(APITCPConnection.CommandList);

                // Every answer is the id, the size and that many bytes; a text starts with its length.
                while (true)
                {
                    int id = reader.ReadInt32();
                    byte[] data = reader.ReadBytes(reader.ReadInt32());
                    if (id == APITCPConnection.CommandList)
                        ReadStateList(Encoding.UTF8.GetString(data, 4, data.Length - 4));
                    else
                        ReadValue(id, data);
                }
            });
        }

        /// <summary>
        /// Asks the other side for the state's value.
        /// </summary>
        public void GetState(int id)
        {
            lock (received)
            {
                writer.Write(id);
                writer.Write(APITCPConnection.ActionGet);
            }
        }

        void ReadStateList(string list)
        {
            var infos = new List<StateInfo>();
            foreach (var line in list.Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                var fields = line.Split(',', 3);
                int type = int.Parse(fields[1]);
                if (type >= 0 && type < StateTypes.Length)
                    infos.Add(new StateInfo { ID = int.Parse(fields[0]), Type = StateTypes[type], Path = fields[2] });
            }

            StateInfo = infos.ToArray();
            States = infos.Select(info => new State { ID = info.ID, Path = info.Path }).ToList();
            foreach (var info in infos)
                GetState(info.ID);
        }

        void ReadValue(int id, byte[] data)
        {
            var state = States.FirstOrDefault(s => s.ID == id);
            if (state == null)
                return;

            var type = StateInfo.First(s => s.ID == id).Type;
            state.Value = type == typeof(bool) ? BitConverter.ToBoolean(data, 0) : type == typeof(int) ? BitConverter.ToInt32(data, 0) :
                type == typeof(float) ? BitConverter.ToSingle(data, 0) : type == typeof(double) ? BitConverter.ToDouble(data, 0) :
                type == typeof(long) ? BitConverter.ToInt64(data, 0) : (object)Encoding.UTF8.GetString(data, 4, data.Length - 4);

            lock (received)
            {
                received.Add(id);
                AllStatesReady = received.Count == States.Count;
            }
        }

        public event EventHandler ManifestReceived;

        public event EventHandler StateReceived;

        /// <summary>
        /// The add-on runways the other side offers.
        /// </summary>
        public APIManifest Manifest { get; } = new APIManifest();

        /// <summary>
        /// The flight recordings the other side holds.
        /// </summary>
        public DataRecordDocument DataRecordDocument { get; } = new DataRecordDocument();

        /// <summary>
        /// Receives nothing while unconnected.
        /// </summary>
        public void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Applies the received states; there are none while unconnected.
        /// </summary>
        public void ApplyState()
        {
        }
    }
}
