namespace Alvatec.Framework
{
    /// <summary>
    /// How the scene behind the UI is shown: as it is, or blurred.
    /// </summary>
    public enum Filter
    {
        None,
        BackgroundBlur
    }
}
