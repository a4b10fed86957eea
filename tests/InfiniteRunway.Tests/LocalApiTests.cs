using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    // An outside program reads and writes the simulator's states over TCP port 10112.
    public class LocalApiTests
    {
        [Fact]
        public void AnswersAGetAndAppliesASetOnTheNextFrame()
        {
            double altitude = 1500.0;
            var handle = StateManager.Register("tests/localapi/altitude", () => altitude, v => altitude = v);

            // The port is the machine's: a simulator in another process (another test run) that
            // holds it would answer instead, from its own states, so wait for it to go.
            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == 10112) && DateTime.UtcNow < deadline)
                System.Threading.Thread.Sleep(250);
            new APIConnectionManager().Start();

            using var client = new TcpClient();
            deadline = DateTime.UtcNow.AddSeconds(10);
            while (!client.Connected)
            {
                try { client.Connect("127.0.0.1", 10112); }
                catch (SocketException) when (DateTime.UtcNow < deadline) { System.Threading.Thread.Sleep(100); }
            }
            client.ReceiveTimeout = 5000;
            var writer = new BinaryWriter(client.GetStream(), Encoding.UTF8);
            var reader = new BinaryReader(client.GetStream(), Encoding.UTF8);

            // get: id, false -> id, size of a double, the value
            writer.Write((int)handle);
            writer.Write(false);
            Assert.Equal((int)handle, reader.ReadInt32());
            Assert.Equal(8, reader.ReadInt32());
            Assert.Equal(1500.0, reader.ReadDouble());

            // set: id, true, the value; it waits for the frame's SubmitSets
            writer.Write((int)handle);
            writer.Write(true);
            writer.Write(2750.5);
            writer.Write((int)handle);
            writer.Write(false);
            reader.ReadInt32();
            reader.ReadInt32();
            Assert.Equal(1500.0, reader.ReadDouble());

            StateManager.SubmitSets();
            Assert.Equal(2750.5, altitude);
        }
    }
}
