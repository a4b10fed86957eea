namespace Alvatec.InfiniteRunway.Utilities
{
    /// <summary>
    /// The app's texts by tag: the pages' localizer.
    /// </summary>
    public class Language
    {
        public static Language Instance { get; } = new Language();

        public string GetTag(string tag)
        {
            return PageBase.Localizer.Instance.GetString(tag);
        }
    }
}
