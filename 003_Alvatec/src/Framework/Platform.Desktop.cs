using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Alvatec.Framework
{
    /// <summary>
    /// Desktop host helpers.
    /// </summary>
    public static class Platform
    {
        public static string UserAgent { get; } = $"Desktop/{typeof(Platform).Assembly.GetName().Version} ({RuntimeInformation.OSDescription})";

        /// <summary>
        /// Opens the address in the desktop's browser or mail program.
        /// </summary>
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
