using System.Reflection;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class SceneryFrameTests
    {
        readonly GameStart start;

        public SceneryFrameTests(GameStart start)
        {
            this.start = start;
        }

        // A model submitted for a frame is drawn by that frame and gone from the next, not piled up.
        [Fact]
        public void TheFrameTakesTheSceneryModelsSubmittedForIt()
        {
            FieldInfo submitted = typeof(SceneryModelManager).GetField("submittedInstanceCount", BindingFlags.NonPublic | BindingFlags.Static);
            SceneryModelManager.Submit(new[] { 0 }, new[] { MatrixD.Identity }, new[] { 0.0 }, 1);
            Assert.Equal(1, (int)submitted.GetValue(null));
            start.AsUIThread(start.Game.RunOneFrame);
            Assert.Equal(0, (int)submitted.GetValue(null));
        }
    }
}
