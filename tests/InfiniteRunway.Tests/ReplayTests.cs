/*
 * Records packets through the static LiveReplaySystem into a temporary track file, then reads them
 * back, either directly or by replaying the file through an ATC world. The recorder writes on its
 * own thread. Record therefore polls the file length, then the stream's CanWrite, until the writer
 * has written both records and closed the file. The recorder state is static, so the tests share
 * the "ATC" collection, and xUnit never runs tests of one collection in parallel.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("ATC")]
    public class ReplayTests
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own ID.
        /// RecordingIsWrittenAndReadBack checks that this ID comes back through OpenFile.
        /// </summary>
        readonly Guid userID = Guid.NewGuid();

        // Records the packets, the second one 0.2 s after the first, and waits until the writer
        // thread has closed the stream.
        string Record(PacketBase first, PacketBase second)
        {
            // Every recording goes into its own new temp directory, so tests never collide on the
            // file name.
            var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "flight.trk");
            // FileShare.Read lets the polling loop read the file length while the recorder holds
            // the file open for writing.
            var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            LiveReplaySystem.StartRecording(userID, Guid.NewGuid(), "pilot", 37.6, -122.4, LiveReplaySystem.RecordingType.Solo, Guid.NewGuid(), Guid.NewGuid(), stream);
            LiveReplaySystem.PushMessage(first);
            Thread.Sleep(200);
            LiveReplaySystem.PushMessage(second);
            var watch = Stopwatch.StartNew();
            // 52 bytes is two records of 26 (4 + 8 + 4 + 10). The loop therefore waits until both
            // packets are on disk before stopping. The 30 s cap keeps a stalled writer from
            // hanging the test.
            while (new FileInfo(path).Length < 52 && watch.ElapsedMilliseconds < 30000)
                Thread.Sleep(20);
            LiveReplaySystem.StopRecording(37.7, -122.5);
            // The writer thread closes the stream after StopRecording, so CanWrite turning false
            // marks the file as finished.
            while (stream.CanWrite && watch.ElapsedMilliseconds < 30000)
                Thread.Sleep(20);
            return path;
        }

        [Fact]
        public void RecordingIsWrittenAndReadBack()
        {
            // start and end bracket the moment the first packet was pushed, so its recorded time
            // must fall between them.
            var start = DateTime.UtcNow;
            var path = Record(new WelcomePacket { ProtocolVersion = "2.1", ConnectedUserCount = 7 }, new TextMessage { Text = "hello" });
            var end = DateTime.UtcNow;

            // Each record: time length (4), file time (8), payload length (4), then the payload.
            // Both payloads are 10 bytes: a two-byte subtype tag (100 and 110), a length byte and
            // seven bytes of fields ("2.1" and 7; "hello").
            Assert.Equal(2 * (4 + 8 + 4 + 10), new FileInfo(path).Length);
            // OpenFile loads the manifest. EndLongitude -122.5 is the value passed to
            // StopRecording, so the manifest reflects the stop call as well as the start.
            LiveReplaySystem.OpenFile(path);
            Assert.Equal("pilot", LiveReplaySystem.Manifest.UserName);
            Assert.Equal(-122.5, LiveReplaySystem.Manifest.EndLongitude);
            Assert.Equal(userID, LiveReplaySystem.UserID);

            var welcome = Assert.IsType<WelcomePacket>(LiveReplaySystem.ReadPacket(out var firstTime));
            var text = Assert.IsType<TextMessage>(LiveReplaySystem.ReadPacket(out var secondTime));
            Assert.Equal("2.1", welcome.ProtocolVersion);
            Assert.Equal("hello", text.Text);
            Assert.InRange(firstTime, start, end);
            // The second push came 0.2 s after the first, so the gap is at least 0.2 s. The 1 s
            // upper bound leaves room for thread scheduling.
            Assert.InRange((secondTime - firstTime).TotalSeconds, 0.2, 1);
        }

        [Fact]
        public void ARecordingStartedRightAfterAnotherClosesTheFirstFile()
        {
            // This recording is stopped at once with no packets. The next StartRecording, inside
            // Record, must still leave this stream closed.
            var first = new FileStream(Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName, "flight.trk"), FileMode.Create, FileAccess.Write, FileShare.Read);
            LiveReplaySystem.StartRecording(userID, Guid.NewGuid(), "pilot", 37.6, -122.4, LiveReplaySystem.RecordingType.Solo, Guid.NewGuid(), Guid.NewGuid(), first);
            LiveReplaySystem.StopRecording(37.7, -122.5);

            var path = Record(new WelcomePacket { ProtocolVersion = "2.1", ConnectedUserCount = 7 }, new TextMessage { Text = "hello" });

            // CanWrite being false shows that the first stream was closed. The length shows that
            // the second file holds only its own two 26-byte records.
            Assert.False(first.CanWrite);
            Assert.Equal(2 * (4 + 8 + 4 + 10), new FileInfo(path).Length);
        }

        [Fact]
        public void RecordingPlaysBackThroughTheWorld()
        {
            // The text packet comes first, so the world must replay past it before it reaches the
            // welcome packet.
            var path = Record(new TextMessage { Text = "hello" }, new WelcomePacket { ProtocolVersion = "2.1", ConnectedUserCount = 7 });
            var world = new NetworkedATCWorld();
            var welcomed = new ManualResetEventSlim();
            world.WelcomePacketReceived += (sender, e) => welcomed.Set();

            // The last argument is the track path. The welcome event that follows comes from the
            // file, although the host is empty and the port is 0.
            world.Connect("", 0, ConnectionProtocol.UDP, 60, false, 1408, path);

            Assert.True(welcomed.Wait(30000));
            // The world parses the packet's "2.1" string into a Version.
            Assert.Equal(new Version(2, 1), world.ProtocolVersion);
            world.Disconnect(ConnectionClosedReason.UserDisconnected);
        }
    }
}
