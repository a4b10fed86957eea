/*
 * Plays a recorded replay file back as if it were a live connection, raising a message-received
 * event for each packet once the replay clock passes that packet's recorded time. ConnectAsync
 * opens the file through LiveReplaySystem, subscribes to its time-reset event, sets the clock
 * fields from the file's start time and starts ProcessPackets on a background task. That loop and
 * the reset handler share currentPacket, the clock fields and both stopwatches under a lock on
 * this instance. Pause and Resume stop or restart both stopwatches, and Disconnect ends the loop.
 */
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
	public class ReplayRUDPClient : RUDPClientBase
	{
		private SynchronizationContext synchronizationContext;
		private readonly string replayFile;
		private DateTime resetTime;
		private ManualResetEvent connectionCompletedEvent = new ManualResetEvent(false);
		protected DateTime countingTime;

		/// <summary>
		/// A timer used to count time while playback speed is sped up or slowed down.
		/// </summary>
		private Stopwatch timeCounter;

		/// <summary>
		/// When the replay is not paused and plaback speed is normal, the current time is calculated by adding this stopwatch to <see cref="ResetTime"/>.
		/// </summary>
		private Stopwatch packetStopwatch = null;
		private PacketBase currentPacket=null;
		private bool running = true;

		public ReplayRUDPClient(string replayFile) : base()
		{
			this.synchronizationContext = new SynchronizationContext();
			this.replayFile = replayFile;
			timeCounter = Stopwatch.StartNew();
		}

		public DateTime CurrentTime { get; set; }

		/// <summary>
		/// Setting ResetTime also moves countingTime, so the scaled-speed clock restarts from the
		/// same base as the normal-speed clock.
		/// </summary>
		public DateTime ResetTime
		{
			get => resetTime; set
			{
				resetTime = value;
				countingTime = ResetTime;
			}
		}



		public DateTime LastPacketTime { get; set; }

		public override async Task<bool> ConnectAsync(string hostname, int port, int connectionTimeout, int MTU)
		{
			LiveReplaySystem.OpenFile(replayFile);
			LiveReplaySystem.TimeReset += LiveReplaySystem_TimeReset;
			LastPacketTime = LiveReplaySystem.StartTime;
			ResetTime = LiveReplaySystem.StartTime;
			CurrentTime = LastPacketTime;
			countingTime = ResetTime;
			IsConnected = true;
			this.packetStopwatch = Stopwatch.StartNew();
			var t = Task.Factory.StartNew(() =>
			{
				this.ProcessPackets();
			});
			
			return IsConnected;
		}

		/// <summary>
		/// On a time jump, the aircraft states are forced and delivered first, then the entity
		/// info, so listeners can snap to the new time. After that, the pending packet is dropped
		/// and the clocks restart at e.NewTime.
		/// </summary>
		private void LiveReplaySystem_TimeReset(object sender, ReplayTimeResetEventArgs e)
		{
			foreach (var updateAircraftState in e.AircraftStateUpdateList.StateUpdates) {
				updateAircraftState.Force = true;
			}
			if (e.AircraftStateUpdateList.StateUpdates.Any()) {
				OnMessageReceived(new RUDPMessageReceivedEventArgs() { Message = e.AircraftStateUpdateList });
			}

			if (e.EntityInfoUpdateList.Entities.Any()) {
				OnMessageReceived(new RUDPMessageReceivedEventArgs() { Message = e.EntityInfoUpdateList  });
			}

			lock (this) {
				currentPacket = null;
				this.packetStopwatch = Stopwatch.StartNew();
				ResetTime = e.NewTime;
				LastPacketTime = ResetTime;
				LiveReplaySystem.Paused = false;
			}
		}

		private void ProcessPackets()
		{

			var delta = TimeSpan.Zero;

			bool paused = false;

			do {
				lock (this) {
					try {
						// At most one packet is held at a time. The next one is read only after
						// the last has been delivered, and none is read while paused.
						if (currentPacket == null && !LiveReplaySystem.Paused) {
							currentPacket = LiveReplaySystem.ReadPacket(out var packetTime);
							LastPacketTime = packetTime;
						}
						
						if (currentPacket != null)
						{
							// A packet stamped 10:00:05 waits, re-checked every pass, until
							// CurrentTime is later than 10:00:05.
							if (CurrentTime > LastPacketTime) {
								OnMessageReceived(new RUDPMessageReceivedEventArgs() { Message = currentPacket });
								currentPacket = null;
							}
						}
						else
						{
							//no data, end of file, pause
							LiveReplaySystem.Paused = true;
						}

						Thread.Sleep(8);

						// The local paused flag catches changes, so Pause or Resume runs once for
						// each change of LiveReplaySystem.Paused rather than on every pass.
						if (LiveReplaySystem.Paused && !paused)
							Pause();
						else if (paused && !LiveReplaySystem.Paused)
							Resume(); 

						paused = LiveReplaySystem.Paused;
						
						if (!LiveReplaySystem.Paused) {
							// At scale 4, about 8 ms of real time adds 32 ms to countingTime.
							// ResetTime and packetStopwatch are then rebased, so returning to
							// scale 1 carries on from this point.
							if (LiveReplaySystem.TimeScale != 1) {
								countingTime+= TimeSpan.FromMilliseconds(timeCounter.Elapsed.TotalMilliseconds * LiveReplaySystem.TimeScale);
								CurrentTime = countingTime;
								timeCounter.Restart();
								ResetTime = countingTime;
								packetStopwatch.Restart();
							}
							else
							{
								// timeCounter is restarted here so that a later speed change
								// scales only the time that passes after it.
								CurrentTime = ResetTime + packetStopwatch.Elapsed;
								countingTime = CurrentTime;
								timeCounter.Restart();
							}

							// Time is clamped at the file's end and playback pauses, so the clock
							// never runs past the recording.
							if (CurrentTime > LiveReplaySystem.EndTime) {
								CurrentTime = LiveReplaySystem.EndTime;
								LiveReplaySystem.Paused = true;
							}
							LiveReplaySystem.CurrentTime = CurrentTime;

						}

					}
					catch (Exception) {
						
					}
				}
			} while (this.running);
		}

		public void Resume()
		{
			if (this.packetStopwatch == null)
				return;
			this.packetStopwatch.Start();
			this.timeCounter.Start();
		}

		public void Pause()
		{
			if (this.packetStopwatch == null)
				return;
			this.packetStopwatch.Stop();
			this.timeCounter.Stop();
		}

		public override void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0)
		{
		}

		public override void Disconnect()
		{
			// The loop checks running only after each pass, so it stops once the current pass is
			// finished.
			this.running = false;
		}
	}
}
