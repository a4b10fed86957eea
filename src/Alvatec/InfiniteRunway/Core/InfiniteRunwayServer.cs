/*
 * Sends text to connected TCP clients and raises MessageReceived, which starts with an empty
 * handler so that raising it never needs a null check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Alvatec.InfiniteRunway.Core
{
	public class InfiniteRunwayServer
	{
		TcpListener _socketlistener;
		TcpListener _webSocketListener;

		List<TcpClient> _clients;

		public event EventHandler<MessageReceivedEventArgs> MessageReceived = delegate {};

		public InfiniteRunwayServer()
		{
		}
		
		public void Create()
		{
		}

		void WebSocketClientAccepted(IAsyncResult o)
		{
		}

		void TcpClientAccepted(IAsyncResult o)
		{

		}

		void Read(IAsyncResult ar)
		{
			
		}

        void ProcessWebMessage(WebSocketStateObject state, string data)
        {
        }

        void Receive(TcpClient client)
		{
		}
		
		public void Send(TcpClient client, String data)
		{
			// A null client or null data makes Send return without writing anything.
			if (client == null || data == null) 
			{
				return;
			}

			StreamWriter sWriter = new StreamWriter (client.GetStream());
			sWriter.Write(data);
			// Flush pushes the buffered text onto the network stream now, rather than leaving it
			// held in the writer's buffer.
			sWriter.Flush();
		}

		void SendCallback(IAsyncResult ar)
		{
		}
	
	}
}
