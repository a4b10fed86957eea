using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    /// <summary>
    /// Semantic interface to various analytics providers.
    /// </summary>
    public interface IAnalyticsProvider
    {
        /// <summary>
        /// Enables analytics
        /// </summary>
        void SetEnabled(bool enabled);

        /// <summary>
        /// Returns whether analytics is enabled
        /// </summary>
        /// <returns></returns>
        bool IsEnabled();

        /// <summary>
        /// Sets Some kind of unique user id representation for tracking
        /// </summary>
        /// <param name="userId"></param>
        void SetUserId(string userId);

        /// <summary>
        /// Tracks a custom event with a given name and array of property arguments
        /// </summary>
        /// <param name="name"></param>
        /// <param name="properties"></param>
        void TrackEvent(string name, IDictionary<string, string> properties = null);

        /// <summary>
        /// Reports a caught exception rather than a named event. As with TrackEvent, properties add
        /// context and may be left null.
        /// </summary>
        void TrackError(Exception exception, IDictionary<string, string> properties = null);

        /// <summary>
        ///  Checks it the app crashed on its last run so we can send crash info.
        /// </summary>
        bool HasCrashedInLastSession();

        // AnalyticsService's calls, answered by the members above.
        bool Enabled { get { return IsEnabled(); } set { SetEnabled(value); } }

        void Identify(string userId, IDictionary<string, string> traits = null) { SetUserId(userId); }

        void TrackEvent(string category, string action, string label, long value, IDictionary<string, string> properties = null) { TrackEvent(action, properties); }

        void TrackScreen(string screenName) { TrackEvent(screenName); }

    }
}
