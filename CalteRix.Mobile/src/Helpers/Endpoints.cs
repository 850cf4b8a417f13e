/*
 * Builds the app's web addresses from the configured endpoint host, recomputing them on every read
 * so a changed host takes effect at once; BaseUri ends in a slash, so relative names such as
 * privacy append to it.
 */
using System;
using CalteRix.Mobile.Services;

namespace CalteRix.Mobile.Helpers
{
    public static class Endpoints
    {
        public static Uri BaseUri => new Uri($"https://{SettingsService.DefaultEndpointHost}/");
        public static Uri PrivacyUri => new Uri(BaseUri, "privacy");
        public static Uri AboutUri => new Uri(BaseUri, $"about?appVersion={AppService.Current.GetVersion()}");
        public static Uri ApiEndpoint => new Uri(BaseUri, "api/send");


        public static string BaseUriString => BaseUri.AbsoluteUri;
        public static string PrivacyUriString => PrivacyUri.AbsoluteUri;
        public static string AboutUriString => AboutUri.AbsoluteUri;
    }
}
