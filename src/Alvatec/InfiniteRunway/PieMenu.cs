/*
 * Draws a circular menu with five fixed, labeled sectors and records each sector's screen-space
 * outline on its MenuItem. Render spaces the spokes evenly around the center, starting at the top.
 * It places each label midway between two spokes and stores a four-point region for each item. It
 * then draws a ring of crossing lines in 10-degree steps between the inner and outer radii.
 * Regions are recomputed from the current bounds on every Render call.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
  public class PieMenu : UIControl
  {
    /// <summary>
    /// Order sets placement: the first item starts at the top and the rest follow clockwise.
    /// </summary>
    List<MenuItem> menuItems = new List<MenuItem>();

    public PieMenu()
    {
      this.menuItems.Add(new MenuItem() { Name = "AP" });
      this.menuItems.Add(new MenuItem() { Name = "CAM" });
      this.menuItems.Add(new MenuItem() { Name = "FLAPS" });
      this.menuItems.Add(new MenuItem() { Name = "GEAR" });
      this.menuItems.Add(new MenuItem() { Name = "SPOILERS" });
    }

    public override void Update(float p)
    {
      base.Update(p);
    }

    public override void Render(RenderingContext context)
    {
      Vector2 prevPos = Vector2.Zero;
      Vector2 prevInnerPos = Vector2.Zero;

      Rectangle bounds = this.TransformedBounds;
      Vector2 center = new Vector2(bounds.Center.X, this.TransformedBounds.Center.Y);

      // Sector width in whole degrees. With five items this is 360 / 5 = 72.
      int menuSize = 360 / this.menuItems.Count;

      int menuIndex = 0;

      // i runs 0, 72, 144, 216, 288, 360. That gives six spoke angles for five sectors, and the
      // last angle equals the first.
      for (int i = 0; i <= 360; i += menuSize)
      {
        // Subtracting 90 degrees puts angle 0 at the top, since screen y grows downward. Outer
        // points lie Width / 2 from the center and inner points Width / 6, so Height plays no part
        // in the radius.
        Vector2 pos = new Vector2(this.TransformedBounds.Center.X + (float)Math.Cos(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 2, this.TransformedBounds.Center.Y + (float)Math.Sin(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 2);
        Vector2 innerPos = new Vector2(this.TransformedBounds.Center.X + (float)Math.Cos(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 6, this.TransformedBounds.Center.Y + (float)Math.Sin(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 6);

        // Labels sit at Width / 3, halfway through the sector at i + menuSize / 2, which is 36
        // degrees for the first sector.
        Vector2 textPos = new Vector2(this.TransformedBounds.Center.X + (float)Math.Cos(MathHelper.ToRadians(i - 90 + menuSize / 2)) * this.TransformedBounds.Width / 3, this.TransformedBounds.Center.Y + (float)Math.Sin(MathHelper.ToRadians(i - 90 + menuSize / 2)) * this.TransformedBounds.Width / 3);

        // The sixth angle only closes the circle and gets no item.
        if (menuIndex < this.menuItems.Count)
        {
          var m = this.menuItems[menuIndex++];

          // Each item's region runs between this spoke and the next one, matching its label.
          Vector2 nextPos = new Vector2(this.TransformedBounds.Center.X + (float)Math.Cos(MathHelper.ToRadians(i + menuSize - 90)) * this.TransformedBounds.Width / 2, this.TransformedBounds.Center.Y + (float)Math.Sin(MathHelper.ToRadians(i + menuSize - 90)) * this.TransformedBounds.Width / 2);
          Vector2 nextInnerPos = new Vector2(this.TransformedBounds.Center.X + (float)Math.Cos(MathHelper.ToRadians(i + menuSize - 90)) * this.TransformedBounds.Width / 6, this.TransformedBounds.Center.Y + (float)Math.Sin(MathHelper.ToRadians(i + menuSize - 90)) * this.TransformedBounds.Width / 6);
          // The corners run inner, outer, next outer, next inner around the sector.
          m.Region = new Region()
          {
            Points = new List<Vector2>() { innerPos, pos, nextPos, nextInnerPos }
          };


          Vector2 measured = context.MeasureString("Consolas20px", m.Name);
          // Subtracting half the measured size centers the text on textPos.
          context.DrawString(m.Name, "Consolas20px", textPos - (measured/2), Color.White);
        }
       

        // Skips the spoke at 0, since the spoke drawn at 360 covers the same position.
        if (i != 0)
        {

          context.DrawLine(ref pos, ref innerPos, Color.Violet);

        }


        prevInnerPos = innerPos;
        prevPos = pos;
      }

      // Second pass: each 10-degree step draws two lines joining the outer and inner points of
      // this angle and the previous angle crosswise. At i = 0 it only seeds the previous points.
      for (int i = 0; i <= 360; i += 10)
      {
        Vector2 pos = new Vector2(this.TransformedBounds.Center.X + (float)Math.Cos(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 2, this.TransformedBounds.Center.Y + (float)Math.Sin(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 2);
        Vector2 innerPos = new Vector2(this.TransformedBounds.Center.X + (float)Math.Cos(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 6, this.TransformedBounds.Center.Y + (float)Math.Sin(MathHelper.ToRadians(i - 90)) * this.TransformedBounds.Width / 6);

        if (i != 0)
        {

          context.DrawLine(ref innerPos, ref prevPos, Color.Violet);
          context.DrawLine(ref prevInnerPos, ref pos, Color.Violet);

        }


        prevInnerPos = innerPos;
        prevPos = pos;
      }

      base.Render(context);
    }
  }

  /// <summary>
  /// Describes one pie entry. SubItems starts as an empty list, and Region stays null until
  /// PieMenu.Render has run.
  /// </summary>
  public class MenuItem
  {
    public string Name { get; set; }

    public Action ItemPressed { get; set; }

    public List<MenuItem> SubItems { get; set; }

    public Region Region { get; set; }

    public MenuItem()
    {
      this.SubItems = new List<MenuItem>();
    }
  }
}
