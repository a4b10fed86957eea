/*
 * Analytics provider backed by App Center, which the constructor starts with its analytics and
 * crash services. It passes events, errors, user ids and the enabled flag to App Center, and
 * blocks on App Center's async queries to return plain values.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    public class MicrosoftAppCenter : IAnalyticsProvider
    {
        public MicrosoftAppCenter(string apiKey)
        {
            AppCenter.Start(apiKey, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
        }

        public void SetEnabled(bool enabled)
        {
            // The returned task is not awaited, so this can return before the change takes effect.
            AppCenter.SetEnabledAsync(enabled);
        }

        public bool IsEnabled()
        {
            // Blocks the caller until App Center answers.
            return AppCenter.IsEnabledAsync().Result;
        }

        public void SetUserId(string userId)
        {
            AppCenter.SetUserId(userId);
        }

        public void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            try
            {
                // Any exception from event tracking is swallowed, while TrackError below lets
                // exceptions reach the caller.
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, properties);
            }
            catch (Exception e)
            {
                // Ignore
            }
        }

        public void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Crashes.TrackError(exception, properties);
        }

        public bool HasCrashedInLastSession()
        {
            return Crashes.HasCrashedInLastSessionAsync().Result;
        }
    }
}
