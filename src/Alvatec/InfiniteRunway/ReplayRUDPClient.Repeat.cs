/*
 * Plays back a recorded session through LiveReplaySystem as if it were a live connection. A
 * background loop reads packets one at a time and raises MessageReceived for each once the
 * playback clock passes that packet's timestamp. The clock follows a stopwatch at normal speed, or
 * accumulates scaled elapsed time when TimeScale is not 1, and it stops while paused and at the
 * recording's end. A TimeReset event pushes forced state snapshots and restarts the clock at the
 * new time. ConnectAsync starts all this, and Disconnect ends the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;

namespace Alvatec.InfiniteRunway {
	public class ReplayRUDPClient : RUDPClientBase {
		private readonly ManualResetEvent connectionCompletedEvent;
		private readonly string replayFile;
		private SynchronizationContext synchronizationContext;

		public ReplayRUDPClient(string replayFile)
			: base() {
			connectionCompletedEvent = new ManualResetEvent(false);
			synchronizationContext = new SynchronizationContext();
			this.replayFile = replayFile;
		}

		public DateTime CurrentTime { get; set; }
		/// <summary>
		/// Setting it also moves countingTime, so the scaled clock continues from the new base.
		/// </summary>
		public DateTime ResetTime {
			get {
				return resetTime;
			}

			set {
				resetTime = value;
				countingTime = ResetTime;
			}
		}

		public DateTime LastPacketTime { get; set; }

		protected DateTime countingTime;

		private bool running = true;
		private System.Diagnostics.Stopwatch packetStopwatch;
		private DateTime resetTime;

		System.Diagnostics.Stopwatch timeCounter = System.Diagnostics.Stopwatch.StartNew();

		public async override Task<bool> ConnectAsync(string hostname, int port, int connectionTimeout, int MTU) {
			LiveReplaySystem.OpenFile(replayFile);
			LiveReplaySystem.TimeReset += LiveReplaySystem_TimeReset;

			LastPacketTime = LiveReplaySystem.StartTime;
			ResetTime = LiveReplaySystem.StartTime;
			CurrentTime = LastPacketTime;
			countingTime = ResetTime;
			IsConnected = true;

			packetStopwatch = System.Diagnostics.Stopwatch.StartNew();
			timeCounter.Restart();

			// The loop runs on its own task, and the method returns true without waiting for any
			// packet.
			var task = Task.Factory.StartNew(() => {
				ProcessPackets();
			});


			return IsConnected;
		}

		/// <summary>
		/// Marks every state update as forced before sending it. The state and entity lists are
		/// sent only if non-empty. Then the stopwatch restarts and ResetTime moves, so the clock
		/// resumes from e.NewTime, and playback is unpaused.
		/// </summary>
		private void LiveReplaySystem_TimeReset(object sender, ReplayTimeResetEventArgs e) {
			foreach (var stateUpdate in e.AircraftStateUpdateList.StateUpdates) {
				stateUpdate.Force = true;
			}

			if (e.AircraftStateUpdateList.StateUpdates.Any()) {
				OnMessageReceived(new RUDPMessageReceivedEventArgs() { Message = e.AircraftStateUpdateList });
			}

			if (e.EntityInfoUpdateList.Entities.Any()) {
				OnMessageReceived(new RUDPMessageReceivedEventArgs() { Message = e.EntityInfoUpdateList });
			}

			packetStopwatch = System.Diagnostics.Stopwatch.StartNew();
			ResetTime = e.NewTime;
			LastPacketTime = ResetTime;
			LiveReplaySystem.Paused = false;
		}

		/// <summary>
		/// A packet already read but not yet delivered, because its timestamp is still ahead of
		/// CurrentTime.
		/// </summary>
		ATC.PacketBase currentPacket;
		private void ProcessPackets() {
			TimeSpan averageTaskWaitTime = TimeSpan.Zero;

			bool paused = false;
			while (running) {
				try {
					lock (this) {
						// A new packet is read only after the previous one has been delivered.
						if (currentPacket == null && !LiveReplaySystem.Paused) {
							DateTime packetTime;
							currentPacket = LiveReplaySystem.ReadPacket(out packetTime);
							LastPacketTime = packetTime;
						}

						if (currentPacket != null) {
							// Delivery waits until the clock is strictly past the packet time. A
							// null read instead pauses playback.
							if (CurrentTime > LastPacketTime) {
								OnMessageReceived(new RUDPMessageReceivedEventArgs() { Message = currentPacket });
								currentPacket = null;
							}
						} else {
							LiveReplaySystem.Paused = true;
						}

						// Waits 8 ms per iteration while still holding the lock.
						Thread.Sleep(8);

						// Pause and Resume run only when LiveReplaySystem.Paused changes, which
						// the local paused flag tracks.
						if (LiveReplaySystem.Paused && !paused) {
							Pause();
						} else if (paused && !LiveReplaySystem.Paused) {
							Resume();
						}

						paused = LiveReplaySystem.Paused;

						if (!LiveReplaySystem.Paused) {
							// Example: at TimeScale 2 with 10 ms since the last restart, the clock
							// advances 20 ms. At scale 1 the time is recomputed from ResetTime
							// plus the stopwatch instead of accumulated.
							if (LiveReplaySystem.TimeScale != 1) {
								countingTime += TimeSpan.FromMilliseconds(timeCounter.Elapsed.TotalMilliseconds * LiveReplaySystem.TimeScale);
								CurrentTime = countingTime;
								timeCounter.Restart();
							} else {
								CurrentTime = ResetTime + packetStopwatch.Elapsed;
								countingTime = CurrentTime;
								timeCounter.Restart();
							}

							// Clamps the clock to the recording's end and pauses there.
							if (CurrentTime > LiveReplaySystem.EndTime) {
								CurrentTime = LiveReplaySystem.EndTime;
								LiveReplaySystem.Paused = true;
							}

							LiveReplaySystem.CurrentTime = CurrentTime;
						}
					}
				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Does nothing before ConnectAsync has created packetStopwatch.
		/// </summary>
		public void Resume() {
			if (packetStopwatch == null)
				return;

			packetStopwatch.Start();
			timeCounter.Start();
		}

		public void Pause() {
			if (packetStopwatch == null)
				return;

			packetStopwatch.Stop();
			timeCounter.Stop();
		}

		internal override void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0) { }

		/// <summary>
		/// Only clears running, so the loop exits at its next check.
		/// </summary>
		internal override void Disconnect() {
			running = false;
		}
	}
}
