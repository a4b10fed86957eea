using System.Runtime.InteropServices;

namespace Alvatec.Framework
{
    /// <summary>
    /// Desktop host helpers.
    /// </summary>
    public static class Platform
    {
        public static string UserAgent { get; } = $"Desktop/{typeof(Platform).Assembly.GetName().Version} ({RuntimeInformation.OSDescription})";
    }
}
