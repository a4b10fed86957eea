/*
 * Listens for UDP datagrams on port 15000 and raises DataReceived with each non-empty payload. It
 * re-arms the asynchronous receive after every datagram or error until Stop closes the socket and
 * clears the field.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Alvatec.InfiniteRunway
{
    public class BroadcastReceiver
    {
        /// <summary>
        /// Starting with an empty handler lets Receive raise the event without checking for null.
        /// </summary>
        public event EventHandler DataReceived = (a, b) => { };  //to expose the event we raise

        /// <summary>
        /// Binds the port as soon as the object is constructed, before StartListening is called.
        /// </summary>
        UdpClient udp = new UdpClient(15000);

        public void StartListening()
        {
            udp.BeginReceive(Receive, new object());
        }

        private void Receive(IAsyncResult ar)
        {
            try
            {
                IPEndPoint ip = new IPEndPoint(IPAddress.Any, 15000);
                if (udp != null)
                {
                    byte[] bytes = udp.EndReceive(ar, ref ip);
                    if (bytes.Length > 0)
                    {
                        // The raw bytes are passed as the sender argument, so handlers cast sender
                        // to byte[].
                        DataReceived(bytes, EventArgs.Empty);
                    }
                    if (udp != null)
                        udp.BeginReceive(new AsyncCallback(Receive), new object());
                }
            }
            catch (Exception)
            {
                try
                {
                    // After an error, a cleared field stops the chain of re-armed receives, which
                    // is how Stop ends the listening.
                    if (udp != null)
                        udp.BeginReceive(new AsyncCallback(Receive), new object());
                }
                catch (Exception)
                {
                }
            }
        }

        internal void Stop()
        {
            try
            {
                udp.Close();
                udp = null;
            }
            catch (Exception)
            {
            }
        }
    }
}
