/*
 * Shows three dots in one grid row that mark which of the first three HUD pages is current. Each
 * dot's on or off state comes from a lambda over the hud field, wrapped in a CascadingValueSource,
 * so the dots follow the assigned Hud2's currentPageIndex without the HUD pushing anything. Until
 * HUD is set every lambda returns false and the dots show their off color.
 */
using Alvatec.Framework;
using Alvatec.Sounds;

namespace Alvatec.InfiniteRunway
{
    public class HUDPageIndicator : Grid
    {
        /// <summary>
        /// Captured by the three dot lambdas below; assigning HUD later changes what they read
        /// without rebuilding the dots.
        /// </summary>
        Hud2 hud;
        public Hud2 HUD
        {
            set
            {
                hud = value;
            }
        }

        public HUDPageIndicator()
            : base()
        {
            sizeProporton = 0.02f;
            // The dots differ only in grid column and the page index they test; a currentPageIndex
            // outside 0 to 2 leaves all three off.
            Add(new Ellipse
            {
                OnColor = new Framework.Color(255, 255, 255),
                OffColor = new Framework.Color(255, 255, 255, 128),
                Value = new CascadingValueSource<bool>(() =>
                {
                    return hud != null && hud.currentPageIndex==0;
                })
            }, 0, 0);

            Add(new Ellipse
            {
                OnColor = new Framework.Color(255, 255, 255),
                OffColor = new Framework.Color(255, 255, 255, 128),
                Value = new CascadingValueSource<bool>(() =>
                {
                    return hud != null && hud.currentPageIndex == 1;
                })
            }, 0, 1);

            Add(new Ellipse
            {
                OnColor = new Framework.Color(255, 255, 255),
                OffColor = new Framework.Color(255, 255, 255, 128),
                Value = new CascadingValueSource<bool>(() =>
                {
                    return hud != null && hud.currentPageIndex == 2;
                })
            }, 0, 2);
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }
    }
}
