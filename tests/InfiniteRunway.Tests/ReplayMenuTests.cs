using System;
using System.Collections.Generic;
using System.IO;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class ReplayMenuTests
    {
        readonly GameStart start;

        public ReplayMenuTests(GameStart start)
        {
            this.start = start;
        }

        // Replays on the main menu opens the replay menu, which lists the recording in the replay folder.
        [Fact]
        public void ReplaysOpensTheReplayMenuListingTheRecordingInTheReplayFolder()
        {
            string id = Guid.NewGuid().ToString();
            string trk = Path.Combine(LiveReplaySystem.ReplayStorageDirectory, id + ".trk");
            Directory.CreateDirectory(LiveReplaySystem.ReplayStorageDirectory);
            File.WriteAllBytes(trk, new byte[16]);
            File.WriteAllText(Path.ChangeExtension(trk, ".json"), Serializer.SerializeJson(new LiveReplaySystem.RecorderFileManifest { FlightID = id, Comments = "Circuits" }));
            try
            {
                start.AsUIThread(() =>
                {
                    var container = WindowContainer.Instance;
                    PageNavigationTests.Tap(container.CurrentPage.UIManager.FindControl("replaysButton"));
                    var page = Assert.IsType<ReplayMenuPage>(container.CurrentPage);
                    start.Game.RunOneFrame();

                    var grid = (DataGrid)page.UIManager.FindControl("replayFilesDataGrid");
                    var entry = Assert.Single((List<ReplayFileEntry>)grid.ItemsSource, e => e.Id == id);
                    Assert.Equal("Circuits", entry.Comment);
                    Assert.True(grid.Visible);
                    container.GoBack();
                });
            }
            finally
            {
                File.Delete(trk);
                File.Delete(Path.ChangeExtension(trk, ".json"));
            }
        }
    }
}
