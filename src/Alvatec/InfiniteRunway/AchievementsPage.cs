/*
 * Lists achievements on a page, showing either the completed ones only or the full catalog,
 * toggled by a button. The constructor loads the XML layout, wires the OK and toggle buttons,
 * fills the list through UpdateList, then selects the last row and scrolls to it. Each row is
 * painted by a custom item renderer that shows an icon, the name and the description, with
 * incomplete entries grayed.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;

namespace Alvatec.InfiniteRunway
{
  public class AchievementsPage : PageBase
  {
    /// <summary>
    /// One shared icon, drawn at the left of every row.
    /// </summary>
    Texture2D achievementTexture;
    ListBox entriesList;
    Button achievementsToggle;

    public AchievementsPage()
    {
      LoadFromXaml("UI/Pages/AchievementsPage.xml");

      this.achievementTexture = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI/Achievement");

      Button okButton = this.UIManager.FindControl("okButton") as Button;
      okButton.ButtonClicked += (sender, e) =>
      {
        WindowContainer.Instance.GoBack();
      };

      this.entriesList = this.UIManager.FindControl("entriesListbox") as ListBox;
      this.entriesList.Font = UIUtils.GetFontForCurrentResolution("SegoeWP", 13);
      // Rows are painted by entriesList_RenderingItem.
      this.entriesList.RenderingItem += new RenderingItemDelegate(entriesList_RenderingItem);
      this.entriesList.ItemHeight = UIUtils.ScaleForCurrentResolution(35);

      this.achievementsToggle = this.UIManager.FindControl("viewAllAchivements") as Button;
      // Each click flips between the completed-only and full views, then refreshes the list source
      // and the button label.
      this.achievementsToggle.ButtonClicked += (sender, e) =>
      {
        this.ShowAllAchievements = !this.ShowAllAchievements;
        this.UpdateList();
      };

      // ShowAllAchievements is still false at this point, so the page opens on completed
      // achievements.
      this.UpdateList();

      // The selection index points at the last achievement in the list as currently shown.
      this.entriesList.SelectedIndex = (this.ShowAllAchievements ? AchievementsManager.Achievenents.Count() : AchievementsManager.Achievenents.Count(x => x.Validated)) - 1;
      // When no achievement is completed, the index set above is -1.
      this.entriesList.BringSelectedItemIntoView();
    }

    void UpdateList()
    {
      if (!this.ShowAllAchievements)
      {
        // Where is lazy, so Validated is evaluated again each time the list enumerates this
        // source.
        this.entriesList.ItemsSource = AchievementsManager.Achievenents.Where(x => x.Validated);
        // The label names the view that a click will switch to.
        this.achievementsToggle.Text = "Show All";
      }
      else
      {
        this.entriesList.ItemsSource = AchievementsManager.Achievenents;
        this.achievementsToggle.Text = "Show Mine";
      }
    }

    void entriesList_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle itemBounds, Color foreground, int rowIndex)
    {
      // Both possible sources come from AchievementsManager.Achievenents, so each item is an
      // Achievement.
      Achievement achievement = item as Achievement;

      // The icon box is 19 by 26 before scaling, at the row's top-left corner. Its width also
      // shifts the name to the right.
      Rectangle imageRectangle = new Rectangle(itemBounds.X, itemBounds.Y, UIUtils.ScaleForCurrentResolution(19), UIUtils.ScaleForCurrentResolution(26));

      context.DrawImage(this.achievementTexture, imageRectangle);

      Color textForeground = foreground;
      // This only takes effect in the full view, because the completed-only view holds no entries
      // that fail this test.
      if (!achievement.Validated) textForeground = new Color(0.5f, 0.5f, 0.5f);

      // Splits the row into two columns: the name runs from the icon plus 5 px up to this offset,
      // and the description runs from the offset to the right edge. If scaling leaves values
      // unchanged, the name column is 325 - 19 - 5 = 301 px wide.
      int descriptionOffset = UIUtils.ScaleForCurrentResolution(325);

      context.DrawString(achievement.Name, itemBounds.X + imageRectangle.Width + 5, itemBounds.Y + 2, descriptionOffset - imageRectangle.Width - 5, itemBounds.Height, list.Font, textForeground, TextFormatFlags.Left);
      context.DrawString(achievement.Description, itemBounds.X + descriptionOffset, itemBounds.Y + 2, itemBounds.Width - descriptionOffset, itemBounds.Height, list.Font, textForeground, TextFormatFlags.Left);
    }

    /// <summary>
    /// False by default. Changing it without calling UpdateList leaves the list contents and the
    /// button label as they were.
    /// </summary>
    public bool ShowAllAchievements { get; set; }

    public override void OnNavigatedTo()
    {
      base.OnNavigatedTo();
    }

    public override void OnNavigatedFrom()
    {
      base.OnNavigatedFrom();
    }
  }
}
