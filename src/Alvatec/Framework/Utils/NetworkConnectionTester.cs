/*
 * Probes the reachability of a fixed list of hosts on two endless background loops and collects
 * readable result lines. The constructor starts both loops. One opens a TCP connection to port 80
 * on each host in turn and waits up to 2 seconds; the other pings each host with a 3 second
 * timeout. Each loop re-arms itself after every attempt. When a loop's index reaches the last
 * host, its list is cleared, and if the previous pass began under 10 seconds ago the loop sleeps a
 * full 10 seconds before wrapping to the first host.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace Alvatec.Framework.Utils {
    public class NetworkConnectionTester {
        /// <summary>
        /// Measures the time since the connection loop last restarted a pass.
        /// </summary>
        Stopwatch lastConnectionStats = Stopwatch.StartNew();
        List<string> connectionResponses = new List<string>();
        /// <summary>
        /// Restarted for each connection attempt, so the logged times cover only that attempt.
        /// </summary>
        Stopwatch connectionTime;

        /// <summary>
        /// Host names that both loops visit in this order.
        /// </summary>
        readonly string[] addresses = { "free.fr", "bbc.co.uk", "youtube.com", "google.com", "gmail.com", "speedtest.net", "s3.amazonaws.com", "stackoverflow.com", "itunesconnect.apple.com", "news.ycombinator.com", "reddit.com", "app-home.example", "community.app-home.example", "api.app-service.example", "login.app-service.example" };
        /// <summary>
        /// Both indexes start at 0 and are incremented before use, so each loop's first pass begins
        /// at the second host and later passes begin at the first.
        /// </summary>
        int connectionAddressIndex;
        int pingAddressIndex;
        Ping pingSender = new Ping();
        Stopwatch lastPingStats = Stopwatch.StartNew();
        List<string> pingResponses = new List<string>();

        /// <summary>
        /// The connection to the server that Reconnect opened last.
        /// </summary>
        public StateObject State { get; private set; }

        /// <summary>
        /// Replaces State with a new StateObject for address; neither probe loop reads State.
        /// </summary>
        public void Reconnect(string address) {
            State = new StateObject(address);
        }

        public NetworkConnectionTester() {
            pingSender.PingCompleted += new PingCompletedEventHandler(pingSender_PingCompleted);
            Ping();
            TestConnection();
        }
        
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
        }

        void TestConnection() {
            Task.Run(() => {
                // Reaching the last host ends a pass: the list is cleared and the loop may wait,
                // so passes begin at least 10 seconds apart.
                if (connectionAddressIndex == addresses.Length - 1) {

                    lock (connectionResponses) {
                        connectionResponses.Clear();
                    }

                    if (lastConnectionStats.ElapsedMilliseconds < 10 * 1000) {
                        Thread.Sleep(10 * 1000);
                    }
                    lastConnectionStats.Restart();

                }
                connectionAddressIndex++;
                connectionAddressIndex %= addresses.Length;

                Socket clientSocket = null;
                try {
                    // Only the first resolved address is tried; a failed lookup or an empty
                    // address list falls to the catch and is logged as a failed connection.
                    IPAddress ipAddress = Dns.GetHostEntry(addresses[connectionAddressIndex]).AddressList[0];
                    IPEndPoint remoteEndPoint = new IPEndPoint(ipAddress, 80);

                    clientSocket = new Socket(remoteEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    connectionTime = Stopwatch.StartNew();
                    IAsyncResult connectionResponse = clientSocket.BeginConnect(remoteEndPoint, new AsyncCallback(connectCallback), clientSocket);
                    // Waits up to 2000 ms for the connect; on timeout the line shows the elapsed
                    // time followed by a plus, since the attempt was cut short.
                    bool clientResponded = connectionResponse.AsyncWaitHandle.WaitOne(2000, true);
                    if (!clientResponded) {
                        clientSocket.Close();
                        connectionResponses.Add(string.Format("  Connection Failed {2}ms+ - {0} - {1}", addresses[connectionAddressIndex], "Timeout!", connectionTime.ElapsedMilliseconds));
                    } else {
                        clientSocket.EndConnect(connectionResponse);
                        lock (connectionResponses) {
                            connectionResponses.Add(String.Format("  Connection OK: {0}ms to {1}", connectionTime.ElapsedMilliseconds, addresses[connectionAddressIndex]));
                        }
                    }
                } catch (Exception ex) {
                    connectionResponses.Add(String.Format("  Connection Failed {0} - {1}", addresses[connectionAddressIndex], ex.Message));
                } finally {
                    if (clientSocket != null) {
                        clientSocket.Close();
                    }
                    // Queues the next attempt through a new Task.Run whatever the outcome, so the
                    // loop continues indefinitely without growing the stack.
                    TestConnection();
                }

            });
        }

        public void connectCallback(IAsyncResult asyncConnect) {
        }

        /// <summary>
        /// Logs one of three outcomes: the round-trip time on success, the status on any other
        /// reply, or the error when there is no reply. It then starts the next ping, so only one
        /// ping is outstanding at a time.
        /// </summary>
        void pingSender_PingCompleted(object sender, PingCompletedEventArgs e) {
            if (e.Reply != null)
            {
                if (e.Reply.Status == IPStatus.Success)
                {
                    pingResponses.Add(string.Format("  Ping Reply time={2,5}ms from {0} ({1}) ", e.Reply.Address, e.UserState, e.Reply.RoundtripTime));
                }
                else
                {
                    pingResponses.Add(string.Format("  Ping Reply time={2,5}ms from {0} - {1}", e.UserState, e.Reply.Status, "-----"));
                }
            }
            else
            {
                pingResponses.Add(string.Format("Failed, Reply is null - {0}", e.Error.Message));
            }
            Ping();
        }

        void Ping() {
            Task.Run(() => {
                if (pingAddressIndex == addresses.Length - 1) {
                    pingResponses.Clear();

                    if (lastPingStats.ElapsedMilliseconds < 10 * 1000) {
                        Thread.Sleep(10 * 1000);
                    }
                    lastPingStats.Restart();


                }
                pingAddressIndex++;
                pingAddressIndex %= addresses.Length;
                // The host name is passed as user state so that the completion handler can name
                // the host in its log line.
                pingSender.SendAsync(addresses[pingAddressIndex], 3000, addresses[pingAddressIndex]);
            });
        }
    }
}
