/*
 * Holds application-wide static settings: remote settings, a license flag and an emergency
 * message. It also provides helpers that read the executing assembly's version as a number or a
 * string.
 */
using System;
using System.Xml.Linq;
using System.Reflection;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Utils
{
    public class RemoteSettingsDownloader
    {
        public static RemoteApplicationSettings Settings { get; set; }
        public static bool DownloadedSuccessfully { get; set; }
        /// <summary>
        /// Starts with an empty delegate, so raising the event needs no null check even with no
        /// subscribers.
        /// </summary>
        public static event EventHandler DownloadCompleted = delegate { };
        public static bool IsLicensed = false;

        /// <summary>
        /// IsLicensed is true only when the header XML file loads; any exception while loading sets
        /// it to false.
        /// </summary>
        static void CheckLicense()
        {
            try
            {
                XDocument.Load("WMAppPRHeader.xml");
                IsLicensed = true;

            }
            catch
            {
                IsLicensed = false;
            }
        }

        public static void Download()
        {
            
        }

        /// <summary>
        /// Combines the major and minor version: 2.3.x.x gives 2 + 3 × 0.1 = 2.3; build and
        /// revision are ignored.
        /// </summary>
        public static float GetVersionF()
        {
            var name = Assembly.GetExecutingAssembly().FullName;
            var assemName = new AssemblyName(name);
            var version = assemName.Version.Major + (assemName.Version.Minor * 0.1f);
            return version;
        }

        static string GetVersion()
        {
            var name = Assembly.GetExecutingAssembly().FullName;
            var assemName = new AssemblyName(name);
            var version = assemName.Version.ToString();
            return version;
        }

        public static string EmergencyMessage { get; set; }
        public static bool EnableLicenseEnforcement { get; set; }
        public class RemoteApplicationSettings
        {
            public bool EnableAds { get; set; }
            public string AdFramework { get; set; }
        }
    }
}
