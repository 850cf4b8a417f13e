/*
 * Each setting is read with a default that is returned until a value is first stored, so a fresh
 * install needs no setup. Enum settings are stored as their int values and cast back on read.
 * Setting ColorScheme stores the text and then pushes it to the running Application;
 * ApplyColorScheme can also be called alone to reapply whatever is stored.
 */
using CalteRix.Mobile.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalteRix.Mobile.Services
{
    /// <summary>
    /// User settings, kept in Preferences under the property names.
    /// </summary>
    public static class SettingsService
    {
        /// <summary>
        /// Host of the service; null or empty goes back to Config.DefaultEndpointHost.
        /// </summary>
        public static string DefaultEndpointHost
        {
            get => Preferences.Get(nameof(DefaultEndpointHost), Config.DefaultEndpointHost);
            set
            {
                // Removing the key is what brings the default back, because Preferences.Get
                // returns a stored empty string as it is.
                if (string.IsNullOrEmpty(value))
                    Preferences.Remove(nameof(DefaultEndpointHost));
                else
                    Preferences.Set(nameof(DefaultEndpointHost), value);
            }
        }

        public static bool UseAzureAuthentication
        {
            get => Preferences.Get(nameof(UseAzureAuthentication), false);
            set => Preferences.Set(nameof(UseAzureAuthentication), value);
        }

        public static SortBy OrderCredentials
        {
            // An int with no matching SortBy member still casts, giving an unnamed enum value
            // rather than an error.
            get => (SortBy)Preferences.Get(nameof(OrderCredentials), (int)SortBy.MostUsed);
            set => Preferences.Set(nameof(OrderCredentials), (int)value);
        }

        /// <summary>
        /// "light", "dark", or anything else for the system's theme; applied when set.
        /// </summary>
        public static string ColorScheme
        {
            // Null means no choice was made, which ApplyColorScheme treats like any other unknown
            // text.
            get => Preferences.Get(nameof(ColorScheme), null);
            set
            {
                // Storing must come first because ApplyColorScheme reads the value back through
                // the getter.
                Preferences.Set(nameof(ColorScheme), value);
                ApplyColorScheme();
            }
        }

        public static bool RequireBiometrics
        {
            get => Preferences.Get(nameof(RequireBiometrics), false);
            set => Preferences.Set(nameof(RequireBiometrics), value);
        }

        public static bool AllowAnalytics
        {
            // This is the only setting here that defaults to true.
            get => Preferences.Get(nameof(AllowAnalytics), true);
            set => Preferences.Set(nameof(AllowAnalytics), value);
        }

        public static StartupPage StartupPage
        {
            get => (StartupPage)Preferences.Get(nameof(StartupPage), (int)StartupPage.Scanner);
            set => Preferences.Set(nameof(StartupPage), (int)value);
        }

        /// <summary>
        /// Set once the privacy policy has been accepted on the welcome page.
        /// </summary>
        public static bool PrivacyPolicyAccepted
        {
            get => Preferences.Get(nameof(PrivacyPolicyAccepted), false);
            set => Preferences.Set(nameof(PrivacyPolicyAccepted), value);
        }

        public static void ApplyColorScheme()
        {
            // Matching is case-sensitive, so "Dark" falls to Unspecified; Application.Current must
            // already exist.
            Application.Current.UserAppTheme = ColorScheme switch
            {
                "light" => OSAppTheme.Light,
                "dark" => OSAppTheme.Dark,
                _ => OSAppTheme.Unspecified
            };
        }
    }
}
