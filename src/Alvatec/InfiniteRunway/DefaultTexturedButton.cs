/*
 * A Button that draws a stock background texture, chosen by its size, in place of the plain
 * background and outline.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
  public class DefaultTexturedButton : Button
  {
    /// <summary>
    /// Loaded once in the static constructor and shared by every instance, so
    /// InfiniteRunwayGame.Instance must exist before the first button is created.
    /// </summary>
    private static Texture2D defaultBackground140x50;
    private static Texture2D defaultBackground70x50;
    private static Texture2D defaultBackground100x50;

    static DefaultTexturedButton()
    {
      defaultBackground140x50 = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Button_140x50");
      defaultBackground70x50 = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Button_70x50");
      defaultBackground100x50 = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Button_100x50");
    }

    protected override void OnBoundsChanged()
    {
      base.OnBoundsChanged();

      // Only exact 70x50 and 100x50 bounds switch textures. Any other size, such as 120x50, keeps
      // the image set before, which starts as the 140x50 one.
      if (this.Bounds.Width == 70 && this.Bounds.Height == 50)
      {
        this._image = defaultBackground70x50;
      }
      else if (this.Bounds.Width == 100 && this.Bounds.Height == 50)
      {
        this._image = defaultBackground100x50;
      }
    }

    public DefaultTexturedButton()
      : base()
    {
      this.ShowBackground = false;
      this.ShowOutline = false;

      this.Image = defaultBackground140x50;
    }
  }
}
