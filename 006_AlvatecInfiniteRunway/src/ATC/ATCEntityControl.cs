using Microsoft.Xna.Framework.Graphics;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The panel of one controller position (tower, ground, approach...) that the map is told of.
    /// </summary>
    public class ATCEntityControl : ATCEntityControlBase
    {
        public ATCEntityControl(NetworkedATCWorld world, string id, ATCEntityType type, string name, string callsign, Texture2D image, Coordinate location, bool selected, bool madeMistakes)
        {
            ID = id;
            Name = name;
        }
    }
}
