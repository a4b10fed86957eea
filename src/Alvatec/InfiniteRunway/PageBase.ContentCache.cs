using Microsoft.Xna.Framework.Content;

namespace Alvatec.InfiniteRunway
{
    public partial class PageBase
    {
        /// <summary>
        /// The game's content, from which pages load their images.
        /// </summary>
        public static ContentManager ContentCache => InfiniteRunwayGame.Instance.Content;
    }
}
