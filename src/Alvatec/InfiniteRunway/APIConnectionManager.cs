/*
 * Accepts TCP API clients on IPv4 port 10112 and IPv6 port 10113, each on its own long-running
 * task, and wraps every accepted stream in an APITCPConnection added to one shared list. A third
 * task reads UDP datagrams on port 4242 and turns six-double pose packets into camera offsets on
 * the current OnboardSubCamera. The offsets are taken relative to the first pose received after a
 * reset. Start must be called once before anything runs; repeat calls do nothing. StartBroadcaster
 * runs last and gathers the local addresses for the broadcast emitter.
 */
using Alvatec.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    public class APIConnectionManager
    {
        TcpListener listener;
        TcpListener listenerV6;
        PRIRETRO.BroadcastEmitter broadcastEmitter;
        private bool enableBroadcasting;
        private float broadcastTimer;
        /// <summary>
        /// Filled once by StartBroadcaster from GetLocalIP.
        /// </summary>
        private string[] localIPAddresses;
        /// <summary>
        /// Both accept tasks append to this list and nothing in this class removes entries, so
        /// GetActiveConnections counts every connection accepted since start.
        /// </summary>
        private List<APIConnection> connections = new List<APIConnection>();
        /// <summary>
        /// Guards StartServer so a second Start call does not try to bind the same ports again.
        /// </summary>
        private bool started;

        public void Start()
        {
            StartServer();
        }

        private void StartServer()
        {
            if (started)
                return;
            // Set before any task starts, so a repeat call returns at once.
            started = true;

            var ipEndPoint = new IPEndPoint(IPAddress.Any, 10112);
            var ipEndPointV6 = new IPEndPoint(IPAddress.IPv6Any, 10113);

            // Captured by both accept loops and never reset on success, so failures from either
            // loop add to one total; whichever loop makes it pass 10 exits for good.
            int errorCount = 0;

            Task.Factory.StartNew(() =>
            {
                // A null listener makes the loop create and start a listener on its first pass and
                // again after any error.
                listener = null;
                while (true)
                {
                    try
                    {
                        if (listener == null)
                        {
                            listener = new TcpListener(ipEndPoint);
                            listener.Start();
                        }

                        // Blocks this task until a client connects.
                        var tcpClient = listener.AcceptTcpClient();
                        // Turns off Nagle batching so small replies leave at once instead of
                        // waiting to be coalesced.
                        tcpClient.NoDelay = true;
                        if (tcpClient.Connected)
                        {
                            var stream = tcpClient.GetStream();

                            connections.Add(new APITCPConnection(stream));
                        }
                    }
                    catch (System.Exception)
                    {
                        // Dropping the reference makes the next pass bind a fresh listener.
                        listener = null;
                        errorCount++;
                        if (errorCount > 10)
                        {
                            break;
                        }
                        // Waits five seconds before trying to bind again, so a port that stays
                        // busy costs at most about a minute of retries across both loops.
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            }, TaskCreationOptions.LongRunning);

            Task.Factory.StartNew(() =>
            {
                // Same accept-and-retry loop as the IPv4 one, sharing errorCount with it.
                listenerV6 = null;

                while (true)
                {
                    try
                    {
                        if (listenerV6 == null)
                        {
                            listenerV6 = new TcpListener(ipEndPointV6);
                            listenerV6.Start();
                        }

                        var tcpClient = listenerV6.AcceptTcpClient();
                        tcpClient.NoDelay = true;
                        if (tcpClient.Connected)
                        {
                            var stream = tcpClient.GetStream();

                            connections.Add(new APITCPConnection(stream));
                        }
                    }
                    catch (System.Exception)
                    {
                        listenerV6 = null;
                        errorCount++;
                        if (errorCount > 10)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            }, TaskCreationOptions.LongRunning);

            Task.Factory.StartNew(() =>
            {
                UdpClient receivingUdpClient = new UdpClient(4242);

                // With a one-second timeout, Receive throws when no datagram arrives for a second;
                // the catch resets the override, so tracking that goes quiet hands the camera back
                // and the next packet recalibrates.
                receivingUdpClient.Client.ReceiveTimeout = 1000;
                while (true)
                {
                    try
                    {
                        System.Net.IPEndPoint object_PC = new System.Net.IPEndPoint(System.Net.IPAddress.Any, 4242);
                        byte[] anyReplyBytes = receivingUdpClient.Receive(ref object_PC);

                        if (anyReplyBytes != null)
                        {
                            // Only 48-byte datagrams are used: six 8-byte doubles in host byte
                            // order, read as x, y, z, yaw, pitch, roll. Datagrams of any other
                            // size are ignored.
                            if (anyReplyBytes.Length == 48)
                            {
                                double x = BitConverter.ToDouble(anyReplyBytes, 0);
                                double y = BitConverter.ToDouble(anyReplyBytes, 8);
                                double z = BitConverter.ToDouble(anyReplyBytes, 16);
                                double yaw = BitConverter.ToDouble(anyReplyBytes, 24);
                                double pitch = BitConverter.ToDouble(anyReplyBytes, 32);
                                double roll = BitConverter.ToDouble(anyReplyBytes, 40);
                                ProcessOpenTrack(x, y, z, yaw, pitch, roll);
                            }
                        }
                        else
                        {
                            ResetCameraOverride();
                        }
                    }
                    catch
                    {
                        ResetCameraOverride();
                    }
                }
            }, TaskCreationOptions.LongRunning);

            StartBroadcaster();
        }

        private void ResetCameraOverride()
        {
            // A zero calibration position makes the next ProcessOpenTrack call take a fresh
            // reference pose.
            CalibrationPosition = new Vector3D(0, 0, 0);

            if (Core.InfiniteRunwayCore.Instance != null
                && Core.InfiniteRunwayCore.Instance.CurrentCamera is Core.OnboardSubCamera)
            {
                (Core.InfiniteRunwayCore.Instance.CurrentCamera as Core.OnboardSubCamera).EnableAngleOverride = false;
            }
        }
        /// <summary>
        /// Reference pose; a zero-length position means no reference has been taken yet.
        /// </summary>
        private Vector3D CalibrationPosition;
        private Vector3D CalibrationAngle;

        private void ProcessOpenTrack(double x, double y, double z, double yaw, double pitch, double roll)
        {
            Vector3D pos = new Vector3D(x, y, z);
            Vector3D angle = new Vector3D(yaw, pitch, roll);

            // The first pose after a reset becomes the reference, so its deltas are zero. A pose
            // that lies exactly at the origin is re-taken as the reference on every packet, which
            // keeps its position delta at zero.
            if (CalibrationPosition.Length() == 0)
            {
                CalibrationPosition = pos;
                CalibrationAngle = angle;
            }

            // Reference minus current: with a reference x of 10 and a current x of 30, posDelta.X
            // is -20.
            Vector3D posDelta = CalibrationPosition - pos;
            Vector3D angleDelta = CalibrationAngle - angle;

            if (Core.InfiniteRunwayCore.Instance != null
                && Core.InfiniteRunwayCore.Instance.CurrentCamera != null
                && Core.InfiniteRunwayCore.Instance.CurrentCamera is Core.OnboardSubCamera)
            {
                var subCam = Core.InfiniteRunwayCore.Instance.CurrentCamera as Core.OnboardSubCamera;
                subCam.EnableAngleOverride = true;
                // Position deltas are divided by 100, and Y and Z are negated: the posDelta.X of
                // -20 becomes a TargetXOffset of -0.2.
                subCam.TargetXOffset = posDelta.X / 100;
                subCam.TargetYOffset = -posDelta.Y  / 100;
                subCam.TargetZOffset = -posDelta.Z / 100;
                // Angles are mapped across axes. The pitch delta drives the X angle at 1.5 times.
                // The negated yaw delta drives the Y angle at 1.75 times: a yaw going from 0 to 10
                // degrees gives 10 degrees × 1.75 ≈ 0.305 rad. Roll is passed through unscaled.
                subCam.TargetXAngleOverride = MathHelperD.ToRadians(angleDelta.Y) * 1.5;
                subCam.TargetYAngleOverride = MathHelperD.ToRadians(-angleDelta.X) * 1.75;
                subCam.TargetZAngleOverride = MathHelperD.ToRadians(angleDelta.Z) * 1;
            }
        }

        /// <summary>
        /// Any failure is swallowed and leaves enableBroadcasting false.
        /// </summary>
        private void StartBroadcaster()
        {
            try
            {
                localIPAddresses = GetLocalIP();

                broadcastEmitter = new PRIRETRO.BroadcastEmitter();
                enableBroadcasting = true;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Returns the textual form of every usable unicast address on every interface, IPv4 and
        /// IPv6 together.
        /// </summary>
        public static string[] GetLocalIP()
        {
            List<string> addresses = new List<string>();

            foreach (var networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
            {
                foreach (var localIPAddress in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    var address = localIPAddress.Address;
                    // Skips unspecified addresses, IPv6 link-local, IPv4 self-assigned
                    // 169.254.x.x, and loopback.
                    if (!address.Equals(IPAddress.Any) && !address.Equals(IPAddress.IPv6Any)
                    && !address.IsIPv6LinkLocal && !address.ToString().StartsWith("169.254.")
                    && !IPAddress.IsLoopback(address))
                    {
                        addresses.Add(address.ToString());
                    }

                }
            }
            return addresses.ToArray(); ;
        }

        public int GetActiveConnections()
        {
            return connections.Count();
        }
    }
}
