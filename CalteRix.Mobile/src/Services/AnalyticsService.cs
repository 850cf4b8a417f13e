/*
 * Forwards named events and caught exceptions to App Center, each with optional key/value pairs,
 * but only while SettingsService.AllowAnalytics is true; when it is false, both calls do nothing.
 */
using System;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace CalteRix.Mobile.Services
{
    /// <summary>
    /// Sends events and errors to App Center while the user allows analytics.
    /// </summary>
    public static class AnalyticsService
    {
        /// <summary>
        /// Null properties pass on as null, but a repeated key makes ToDictionary throw before
        /// anything is sent.
        /// </summary>
        public static void AddEvent(string name, (string Key, string Value)[] properties = null)
        {
            if (SettingsService.AllowAnalytics)
                Analytics.TrackEvent(name, properties?.ToDictionary(p => p.Key, p => p.Value));
        }

        public static void TrackError(Exception exception, (string Key, string Value)[] properties = null)
        {
            if (SettingsService.AllowAnalytics)
                Crashes.TrackError(exception, properties?.ToDictionary(p => p.Key, p => p.Value));
        }
    }
}
