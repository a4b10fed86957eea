/*
 * A checkbox drawn as on and off textures picked by its size, with its base rendering drawn on
 * top. Each instance loads the small and large texture pairs. OnBoundsChanged selects the active
 * pair, and Render draws the checked or unchecked texture of that pair into the transformed
 * bounds.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
  public class DefaultTexturedCheckBox : CheckBox
  {
    /// <summary>
    /// Every instance loads its own references to all four textures.
    /// </summary>
    Texture2D checkedTexture_70x50;
    Texture2D uncheckedTexture_70x50;

    Texture2D checkedTexture_100x50;
    Texture2D uncheckedTexture_100x50;

    /// <summary>
    /// The active pair used by Render. It is assigned only in OnBoundsChanged.
    /// </summary>
    Texture2D checkedTexture;
    Texture2D uncheckedTexture;

    public DefaultTexturedCheckBox()
    {
      this.uncheckedTexture_70x50 = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/CheckBox_Off_70x50");
      this.checkedTexture_70x50 = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/CheckBox_On_70x50");

      this.uncheckedTexture_100x50 = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/CheckBox_Off_100x50");
      this.checkedTexture_100x50 = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/CheckBox_On_100x50");


      this.ForegroundColor = Microsoft.Xna.Framework.Color.White;
      this.PressedForegroundColor = Microsoft.Xna.Framework.Color.White;

      this.ShowBackground = false;
      this.ShowOutline = false;
    }

    protected override void OnBoundsChanged()
    {
      // Any size within 70x50 takes the small set, exactly 100x50 takes the large set, and every
      // other size falls back to the small set. For example, 100x40 fails both tests and gets the
      // 70x50 textures.
      if (this.Bounds.Width <= 70 && this.Bounds.Height <= 50)
      {
        this.checkedTexture = this.checkedTexture_70x50;
        this.uncheckedTexture = this.uncheckedTexture_70x50;
      }
      else if (this.Bounds.Width == 100 && this.Bounds.Height == 50)
      {
        this.checkedTexture = this.checkedTexture_100x50;
        this.uncheckedTexture = this.uncheckedTexture_100x50;
      }
      else
      {
        this.checkedTexture = this.checkedTexture_70x50;
        this.uncheckedTexture = this.uncheckedTexture_70x50;
      }

      base.OnBoundsChanged();
    }

    public override void Render(RenderingContext context)
    {
      if (this.Checked)
      {
        // The texture is drawn before base.Render, so the base output appears over it.
        context.DrawImage(this.checkedTexture, this.TransformedBounds);
      }
      else
      {
        context.DrawImage(this.uncheckedTexture, this.TransformedBounds);
      }

      base.Render(context);
    }
  }
}
