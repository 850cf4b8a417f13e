/*
 * Backs the settings page, mirroring each stored setting in a field and writing changes straight
 * back to the settings service. Each setting setter ignores an unchanged value, persists the new
 * one and then raises the change notification. The import and export commands work on the
 * credential and OTP data stores and report the outcome with a toast. The constructor marks the
 * switch for the current theme and checks whether fingerprint authentication is available, which
 * decides whether the biometric option is shown.
 */
using Xamarin.Forms;
using CalteRix.Mobile.Services;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CalteRix.Mobile.Models;
using Plugin.Fingerprint;
using SimpleOTP.Models;
using Xamarin.CommunityToolkit.ObjectModel;

namespace CalteRix.Mobile.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// These initialisers read the settings once, when the view model is created; the fields
        /// are only updated afterwards through their own setters.
        /// </summary>
        private string _theme = SettingsService.ColorScheme;
        private bool _showBiometrics;
        private bool _requireBiometrics = SettingsService.RequireBiometrics;
        private bool _useAzureAuthentication = SettingsService.UseAzureAuthentication;
        private string _baseHost = SettingsService.DefaultEndpointHost;

        /// <summary>
        /// The host in effect when the page opened; it stays fixed, so the change warning reflects
        /// edits made while this page is open.
        /// </summary>
        private readonly string _currentHost = SettingsService.DefaultEndpointHost;
        private bool _allowAnalytics = SettingsService.AllowAnalytics;
        private int _startPage = (int)SettingsService.StartupPage;

        public ICommand BiometricsToggledCommand { get; }
        public ICommand AadAuthenticationToggledCommand { get; }

        public AsyncCommand ImportPasswordsCommand { get; } = new AsyncCommand(async () =>
        {
            var imported = await DependencyService.Get<IDataStore<CredentialModel>>().ImportAsync();
            // A count of zero or less gets the single failure message, which covers both a
            // malformed file and one with no new entries.
            AppService.Current.SendToast(imported > 0 ? $"Imported {imported} new entries" : $"File is malformed or no new entries were found. Nothing has been imported");
        });

        public AsyncCommand ExportPasswordsCommand { get; } = new AsyncCommand(async () =>
        {
            var path = await DependencyService.Get<IDataStore<CredentialModel>>().ExportAsync();
            // A null or blank path is treated as a failed export.
            AppService.Current.SendToast(!string.IsNullOrWhiteSpace(path) ? $"Passwords were saved into file '{path}'" : "Something went wrong");
        });

        public AsyncCommand ImportOtpCommand { get; } = new AsyncCommand(async () =>
        {
            var imported = await DependencyService.Get<IDataStore<OTPConfiguration>>().ImportAsync();
            AppService.Current.SendToast(imported > 0 ? $"Imported {imported} new entries" : $"File is malformed or no new entries were found. Nothing has been imported");
        });

        public AsyncCommand ExportOtpCommand { get; } = new AsyncCommand(async () =>
        {
            var path = await DependencyService.Get<IDataStore<OTPConfiguration>>().ExportAsync();
            AppService.Current.SendToast(!string.IsNullOrWhiteSpace(path) ? $"OTP configurations were saved into file '{path}'" : "Something went wrong");
        });

        public AsyncCommand PasswordExportInfoCommand { get; } = new AsyncCommand(async () =>
        {
            await Application.Current.MainPage.DisplayAlert("Password export/import", "You can import passwords with a CSV file from any Chromium browser (Google Chome, Microsoft Edge, Opera, Barve, etc)", "OK");
        });

        /// <summary>
        /// One flag per theme option: index 0 for light, 1 for dark and 2 for any other value; the
        /// constructor sets the matching flag.
        /// </summary>
        public ObservableCollection<bool> ThemeSwitchValues { get; } = new ObservableCollection<bool> { false, false, false };

        public string Theme
        {
            get { return _theme; }
            set
            {
                if (_theme == value) return;

                // The setting is written before the field, so the stored value already holds the
                // new theme when bindings are notified.
                SettingsService.ColorScheme = value;
                SetProperty(ref _theme, value);
            }
        }

        public bool ShowBiometrics
        {
            get { return _showBiometrics; }
            set { SetProperty(ref _showBiometrics, value); }
        }

        public bool RequireBiometrics
        {
            get { return _requireBiometrics; }
            set
            {
                if (_requireBiometrics == value) return;

                SettingsService.RequireBiometrics = value;
                SetProperty(ref _requireBiometrics, value);
            }
        }

        public bool UseAzureAuthentication
        {
            get { return _useAzureAuthentication; }
            set
            {
                if (_useAzureAuthentication == value)
                    return;

                SettingsService.UseAzureAuthentication = value;
                SetProperty(ref _useAzureAuthentication, value);
            }
        }

        public bool ShowHostEditor => Config.IsDebug;
        /// <summary>
        /// The warning compares against the host at page open, while the reset button compares
        /// against the built-in default, so the two can differ.
        /// </summary>
        public bool ShowHostChangeWarning => _baseHost != _currentHost;
        public bool ShowHostReset => _baseHost != Config.DefaultEndpointHost;

        public string BaseHost
        {
            get => _baseHost;
            set
            {
                if (_baseHost == value)
                    return;

                SettingsService.DefaultEndpointHost = value;
                SetProperty(ref _baseHost, value);
                // Both flags are computed from the host, so their notifications are raised by hand
                // after it changes.
                OnPropertyChanged(nameof(ShowHostChangeWarning));
                OnPropertyChanged(nameof(ShowHostReset));
            }
        }

        public bool AllowAnalytics
        {
            get => _allowAnalytics;
            set
            {
                if (_allowAnalytics == value)
                    return;

                SettingsService.AllowAnalytics = value;
                SetProperty(ref _allowAnalytics, value);
            }
        }

        public int StartPage
        {
            get => _startPage;
            set
            {
                if (_startPage == value)
                    return;

                // The int from the view is cast to the StartupPage enum as-is, so the picker's
                // indices must line up with the enum's values.
                SettingsService.StartupPage = (Enums.StartupPage)value;
                SetProperty(ref _startPage, value);
            }
        }

        public ICommand ResetHost { get; }

        public ICommand AllowAnalyticsToggledCommand { get; }

        public SettingsViewModel()
        {
            BiometricsToggledCommand = new Command(() => RequireBiometrics = !RequireBiometrics);
            AadAuthenticationToggledCommand = new Command(() => UseAzureAuthentication = !UseAzureAuthentication);
            ResetHost = new Command(() =>
            {
                // Setting null first makes the next assignment differ from the current field, so
                // the equality guard cannot skip it. The second line then takes whatever host the
                // settings service reports after being given null.
                BaseHost = null;
                BaseHost = SettingsService.DefaultEndpointHost;
            });

            AllowAnalyticsToggledCommand = new Command(() => AllowAnalytics = !AllowAnalytics);

            var index = Theme switch
            {
                "light" => 0,
                "dark" => 1,
                _ => 2
            };

            // Exactly one switch starts on; for example, a stored "dark" theme turns on index 1.
            ThemeSwitchValues[index] = true;

            // The availability check is waited on, so ShowBiometrics is known before the
            // constructor returns.
            var isAvailableTask = CrossFingerprint.Current.IsAvailableAsync(false);
            isAvailableTask.Wait();
            ShowBiometrics = isAvailableTask.Result;
        }
    }
}
