/*
 * Asks the platform for an app review only when a remote configuration switch allows it, the
 * installed version has not been asked before, and enough flight time has built up since the last
 * request. The version and the total flight hours at each request are persisted through
 * Xamarin.Essentials preferences. The check therefore works across launches, and each version
 * string is asked about at most once.
 */
using System;

namespace Alvatec.InfiniteRunway
{
    public static class AppReviewHelper
    {
        private const string AppReviewLastRequestedAppVersionString = "AppReviewLastRequestedAppVersion";
        private const string AppReviewLastRequestedTotalFlightHoursString = "AppReviewLastRequestedTotalFlightHours";

        /// <summary>
        /// Request review if the application deems it appropriate
        /// </summary>
        public static void RequestReviewIfAppropriate()
        {
            // These defaults apply when the global configuration is missing or invalid. If the
            // configuration is valid but a value fails to parse, TryParse sets that value to false
            // or 0 instead.
            bool appReviewEnabled = false;
            int hoursBetweenAppReviewRequests = 2;

            var globalConfiguration = InfiniteRunwayGame.Instance.GlobalConfiguration;
            if (globalConfiguration != null && globalConfiguration.IsValid)
            {
                Boolean.TryParse(globalConfiguration.GetValue("AppReviewEnabled"), out appReviewEnabled);
                Int32.TryParse(globalConfiguration.GetValue("AppReviewFlightHoursBetweenRequests"), out hoursBetweenAppReviewRequests);
            }

            var currentAppVersionString = string.Format("{0}.{1}.{2}",
                Framework.Platform.AppVersion.Major, 
                Framework.Platform.AppVersion.Minor, 
                Framework.Platform.AppVersion.Build);
            // The two-part fallback can never equal the three-part current version, so a first run
            // passes the version check.
            var lastRequestedAppVersionString = Xamarin.Essentials.Preferences.Get(AppReviewLastRequestedAppVersionString, "0.0");

            var totalFlightHours = ApplicationSettings.Instance.Statistics.TotalFlightTime.TotalHours;
            var lastRequestedTotalFlightHours = Xamarin.Essentials.Preferences.Get(AppReviewLastRequestedTotalFlightHoursString, 0d);

            // All three conditions must hold. With a 2-hour gap, 10.5 total hours and 8 stored
            // gives 2.5 and passes, while a difference of exactly 2 does not, since the comparison
            // is strict.
            if (appReviewEnabled &
                !currentAppVersionString.Equals(lastRequestedAppVersionString) &
                (totalFlightHours - lastRequestedTotalFlightHours) > hoursBetweenAppReviewRequests)
            {
                Xamarin.Essentials.Preferences.Set(AppReviewLastRequestedAppVersionString, currentAppVersionString);
                Xamarin.Essentials.Preferences.Set(AppReviewLastRequestedTotalFlightHoursString, totalFlightHours);

                Framework.Platform.RequestReview();
            }
        }
    }
}
