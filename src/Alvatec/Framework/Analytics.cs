/*
 * Static entry point that forwards analytics calls to one provider chosen through SetProvider.
 * Until a provider is set, every call does nothing and IsEnabled reports false, so callers need no
 * null checks of their own.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    public static class Analytics
    {
        public enum EventType
        {
            PageChanged,
            AircraftSelected,
            AuthLogin,
            AuthStarted,
            StartLocationSelected
        }

        /// <summary>
        /// Null until SetProvider runs; a later call replaces it for all callers.
        /// </summary>
        private static IAnalyticsProvider provider;

        public static void SetProvider(IAnalyticsProvider provider)
        {
            Analytics.provider = provider;
        }

        public static void SetEnabled(bool enabled)
        {
            provider?.SetEnabled(enabled);
        }

        public static bool IsEnabled()
        {
            // Falls back to false when no provider is set.
            return provider?.IsEnabled() ?? false;
        }

        public static void SetUserId(string userId)
        {
            provider?.SetUserId(userId);
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            provider?.TrackEvent(name, properties);
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            provider?.TrackError(exception, properties);
        }
    }
}
