/*
 * A Button subtype built from an AircraftDataModel, adding no members.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.UI
{
  public class PurchaseButton : Button
  {
    public PurchaseButton(AircraftDataModel dm)
    {

    }
  }
}
