namespace Alvatec.InfiniteRunway.UI
{
  /// <summary>
  /// The job board as the menu adds it for a live situation. Its rows and refresh are in
  /// ATCJobBoardControl.cs, which isn't built yet; until then the board stays empty.
  /// </summary>
  public partial class ATCJobBoardControl : Grid
  {
  }
}
