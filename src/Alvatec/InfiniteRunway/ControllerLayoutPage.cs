/*
 * Shows a fixed controller-layout page loaded from XML, whose OK button returns to the previous
 * page.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.UI;
using Alvatec.InfiniteRunway.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Alvatec.InfiniteRunway
{
  public class ControllerLayoutPage : PageBase
  {
    public ControllerLayoutPage()
    {
      LoadFromXaml("UI/Pages/ControllerLayoutPage.xml");

      Button okButton = this.UIManager.FindControl("okButton") as Button;
      okButton.ButtonClicked += (sender, e) =>
      {
        WindowContainer.Instance.GoBack();
      };
      // These are unscaled coordinates, unlike the resolution-scaled sizes computed on the
      // achievements page.
      AdPosition = new Vector2(800, 215);
    }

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
