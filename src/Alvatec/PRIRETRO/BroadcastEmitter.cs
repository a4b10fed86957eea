/*
 * Sends UDP datagrams to the limited broadcast address, so that listeners on the local network
 * segment can receive them. The constructor builds the UdpClient and the target endpoint through
 * CreateUdpClient and keeps both in fields.
 */
using System.Net;
using System.Net.Sockets;
using Alvatec.InfiniteRunway.Utils;
using ProtoBuf;

namespace Alvatec.PRIRETRO
{
    public class BroadcastEmitter
    {
        private UdpClient client;

        private IPEndPoint ip;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BroadcastEmitter()
        {
            CreateUdpClient();
        }


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateUdpClient()
		{
			// Port 15000 is where BroadcastReceiver listens.
			client = new UdpClient { EnableBroadcast = true };
			ip = new IPEndPoint(IPAddress.Broadcast, 15000);
		}

        private static bool enabled = false;

        public static bool Enabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Dispose()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SendData<T>(T packet)
		{
		}

		bool sending = false;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void Recreate()
		{
		}
	}
}
