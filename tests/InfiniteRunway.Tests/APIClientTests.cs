using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    // The API client page's client reads another game's states over its local API: here the started game's own,
    // served by the local API's connection on a free port (another test run may hold the game's port 10112).
    [Collection("Game")]
    public class APIClientTests
    {
        readonly GameStart start;

        public APIClientTests(GameStart start)
        {
            this.start = start;
        }

        [Fact]
        public void TheClientReadsTheStateListAndEveryValue()
        {
            double altitude = 1234.5;
            StateManager.Register("tests/apiclient/altitude", () => altitude, v => altitude = v);
            var client = start.Game.APIClient;

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using var connection = new APITCPConnection(listener.AcceptTcpClient().GetStream());
            listener.Stop();
            for (int i = 0; i < 200 && !client.AllStatesReady; i++)
                Thread.Sleep(50);

            Assert.True(client.AllStatesReady);
            Assert.Equal("127.0.0.1", client.RemoteHost);
            var state = client.States.Single(s => s.Path == "tests/apiclient/altitude");
            Assert.Equal(1234.5, state.Value);
            Assert.Equal(typeof(double), client.StateInfo.Single(s => s.ID == state.ID).Type);
        }
    }
}
