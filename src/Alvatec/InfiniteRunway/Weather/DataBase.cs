using System.Text.RegularExpressions;

namespace Alvatec.InfiniteRunway.Weather
{
    /// <summary>
    /// Fills a format's %s places with the given texts in order; without a format the texts are joined.
    /// </summary>
    public static class DataBase
    {
        public static string GetString(string fmt, params string[] args)
        {
            if (fmt == null)
                return string.Concat(args);
            int i = 0;
            return Regex.Replace(fmt, "%s", m => i < args.Length ? args[i++] : "");
        }
    }
}
