namespace Alvatec.Framework.Images
{
    /// <summary>
    /// Glyphs of the image font in its Android style. The font is not shipped, so the glyphs are
    /// plain-text placeholders.
    /// </summary>
    public static class Android
    {
        public const string ToggleOn = "[x]";
        public const string ToggleOff = "[ ]";
    }
}
