/*
 * Declares an empty page type deriving from PageBase with a do-nothing constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;


namespace Alvatec.InfiniteRunway
{
    #region TestPage
    public class TestPage : PageBase
    {
        public TestPage()
        {
           
        }
    }
    #endregion
}
