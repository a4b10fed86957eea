namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// How opaque kinds of controls are drawn; the main menu's buttons fully.
    /// </summary>
    public static class Opacities
    {
        public static float ButtonMainMenu = 1f;
    }
}
