/*
 * Plays recorded traffic back through the same MessageReceived event that the live client uses.
 * ProcessPackets loops while running; on its first pass it starts the stopwatches. It then pulls
 * packets from LiveReplaySystem into pooled streams for as long as the next packet's timestamp is
 * not later than CurrentTime, raising each one as a byte array. Between passes, CurrentTime
 * advances to ResetTime plus the time counted since the last reset, so stopping that counter
 * freezes playback time. Send and Disconnect do nothing in this class.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;

namespace Alvatec.InfiniteRunway
{
    public class ReplayRUDPClient : RUDPClientBase
    {
        private ManualResetEvent connectionCompletedEvent;
        private SynchronizationContext synchronizationContext;
        private readonly string replayFile;
        private bool running;
        private System.Diagnostics.Stopwatch packetStopwatch;
        private PacketBase currentPacket;
        private System.Diagnostics.Stopwatch timeCounter;

        public ReplayRUDPClient(string replayFile)
        {
            this.replayFile = replayFile;
        }

        public DateTime CurrentTime { get; set; }
        public DateTime ResetTime { get; set; }
        public DateTime LastPacketTime { get; set; }

        /// <summary>
        /// Restarts the counter so CurrentTime is measured from the new reset point: a ResetTime of
        /// T with 3 s then counted gives CurrentTime T + 3 s.
        /// </summary>
        private void LiveReplaySystem_TimeReset(object sender, ReplayTimeResetEventArgs e)
        {
            timeCounter.Restart();
            ResetTime = e.Time;
        }

        private void ProcessPackets()
        {
            // The stopwatch is created once and kept across calls, and its IsRunning flag marks
            // whether the first-pass setup below has already run.
            if (packetStopwatch == null)
            {
                packetStopwatch = new System.Diagnostics.Stopwatch();
            }

            while (running)
            {
                try
                {
                    // Get the simulation time
                    if (!packetStopwatch.IsRunning)
                    {
                        // The live replay system class is calling our time reset event handler
                        // to get the first time of the loaded replay.
                        packetStopwatch.Restart();
                        timeCounter = new System.Diagnostics.Stopwatch();
                        timeCounter.Start();
                        LiveReplaySystem.TimeReset += LiveReplaySystem_TimeReset;
                        LiveReplaySystem.TimeReset -= LiveReplaySystem_TimeReset;
                    }

                    // Alright, now that we have a simulation time, keep iterating until we exceed it.
                    var reachedEnd = false;

                    // Packets are drained in timestamp order until one lies past CurrentTime or
                    // the end is reported. A packet stamped exactly at CurrentTime is still
                    // raised.
                    while (LiveReplaySystem.CurrentUAWSPacketTime <= CurrentTime && !reachedEnd)
                    {
                        var stream = memoryStreamPool1.Take();

                        // The stream is taken before the end check, so the end-of-replay pass
                        // returns it to the pool in the else branch.
                        reachedEnd = LiveReplaySystem.AggregrateIntoBuffer(stream);

                        if (!reachedEnd)
                        {
                            // The packet bytes are copied out, so the stream is cleared and goes
                            // back to memoryStreamPool1 once the packet is raised.
                            OnMessageReceived(new RUDPMessageReceivedEventArgs(stream.ToArray()));
                            stream.SetLength(0);
                            memoryStreamPool1.Add(stream);
                            LastPacketTime = LiveReplaySystem.CurrentUAWSPacketTime;
                        }
                        else
                        {
                            memoryStreamPool1.Add(stream);
                        }
                    }

                    // Once the end is reached, CurrentTime stops advancing, but the outer loop
                    // keeps sleeping and polling while running is true.
                    if (!reachedEnd)
                    {
                        CurrentTime = ResetTime + timeCounter.Elapsed;
                    }

                    // The 0.1 s sleep sets the pacing: packets that fall due within one interval
                    // are raised together on the next pass.
                    Thread.Sleep(TimeSpan.FromSeconds(0.1));
                }
                catch (Exception ex)
                {
                    // An exception is only logged, and the while loop carries on with its next
                    // pass while running stays true.
                    UXDebug.Log("ProcessPackets: " + ex);
                }
            }
        }

        public void Resume()
        {
            // Resume only has an effect once playback has started; before that it does
            // nothing.
            if (timeCounter != null)
            {
                timeCounter.Start();
                packetStopwatch.Restart();

                Task.Run(RunPlayback);
            }
        }

        /// <summary>
        /// timeCounter is created on the first pass of ProcessPackets, so Pause must come after
        /// that pass. Stopping the counter holds CurrentTime where it is.
        /// </summary>
        public void Pause()
        {
            timeCounter.Stop();
        }

        internal override void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0)
        {
        }

        internal override void Disconnect()
        {
            
        }

        private void RunPlayback()
        {
        }
    }

    /// <summary>
    /// Shared base for the live and replay clients. It holds the buffer and stream pools the
    /// subclasses take from, counters readable from outside, and the events that subclasses raise
    /// through OnMessageReceived and OnDisconnected.
    /// </summary>
    public class RUDPClientBase
    {
        protected BlockingCollection<byte[]> scratchDataBufferPool;
        protected BlockingCollection<MemoryStream> memoryStreamPool1;
        protected BlockingCollection<MemoryStream> memoryStreamPool2;
        public int MaxDataBufferSizeRequested;
        public int TotalAllocatedDataBuffers;
        public int TotalAllocatedScratchDataBuffers;
        public int TotalAllocatedMemoryStreams;
        public int DataBuffersTake;
        public int DataBuffersPut;

        public event EventHandler<RUDPMessageReceivedEventArgs> MessageReceived;
        public event EventHandler<DisconnectionEventArgs> Disconnected;

        public bool IsConnected
        {
            set { isConnected = value; }
        }

        /// <summary>
        /// These counts give how many pooled items are available to Take right now, not how many
        /// were allocated in total.
        /// </summary>
        public int RemainingScratchDataBufferPool
        {
            get { return scratchDataBufferPool.Count; }
        }

        public int RemainingMemoryStreamPool1
        {
            get { return memoryStreamPool1.Count; }
        }

        public int RemainingMemoryStreamPool2
        {
            get { return memoryStreamPool2.Count; }
        }

        public bool UseCompression
        {
            set { useCompression = value; }
        }

        public bool UseLZ4Compression
        {
            set { useLZ4Compression = value; }
        }

        private bool useCompression;
        private bool useLZ4Compression;
        private bool isConnected;

        public RUDPClientBase()
        {
        }

        internal virtual void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0)
        {
        }

        internal virtual void Disconnect()
        {
        }

        internal void OnDisconnected(DisconnectionEventArgs disconnectionEventArgs)
        {
            // The null-conditional call skips raising the event when no handler is attached.
            Disconnected?.Invoke(this, disconnectionEventArgs);
        }

        internal void OnMessageReceived(RUDPMessageReceivedEventArgs messageReceivedEventArgs)
        {
            MessageReceived?.Invoke(this, messageReceivedEventArgs);
        }
    }
}
