/*
 * Declares an empty control type deriving from UIControl, with no added state or behavior.
 */
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using Color = Microsoft.Xna.Framework.Color;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Alvatec.InfiniteRunway
{
    public class HudControl : UIControl
    {

        public HudControl()
        {
        }
    }
}
