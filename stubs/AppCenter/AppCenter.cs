// Stands in for the Microsoft.AppCenter SDK (crash and analytics service): keeps its switch and user id, sends nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static bool enabled = true;

        public static void Start(string appSecret, params Type[] services) { }

        public static Task SetEnabledAsync(bool value)
        {
            enabled = value;
            return Task.CompletedTask;
        }

        public static Task<bool> IsEnabledAsync() { return Task.FromResult(enabled); }

        public static void SetUserId(string userId) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) { }

        /// <summary>
        /// Always false in this stub; the AppCenter SDK reports whether the previous session
        /// crashed.
        /// </summary>
        public static Task<bool> HasCrashedInLastSessionAsync() { return Task.FromResult(false); }
    }
}
