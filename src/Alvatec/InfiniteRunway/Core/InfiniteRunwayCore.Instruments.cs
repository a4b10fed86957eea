using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The cockpit instruments draw into one shared canvas every frame.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public const int InstrumentCanvasSize = 2048;

        partial void InitializeInstruments()
        {
            InstrumentManager.Initialize(graphicsDevice, InstrumentCanvasSize, InstrumentCanvasSize);
        }

        partial void DrawInstruments(GameTime gameTime, RenderingContext context)
        {
            InstrumentManager.Update(gameTime, context);
            // The states written this frame (power, boot, amp draw) are read from the next one on.
            StateManager.SubmitSets();
        }
    }
}
