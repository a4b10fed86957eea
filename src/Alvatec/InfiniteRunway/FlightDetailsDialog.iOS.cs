/*
 * Supplies the iOS overrides of the dialog's Dispose and Render; Dispose calls the Canvas base so
 * the base cleanup still runs.
 */
using Alvatec.Framework;
using RenleLix.DataTypes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    public partial class FlightDetailsDialog
    {
        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Render(RenderingContext context)
        {
        }
    }
}
