using System.Threading.Tasks;
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    /// <summary>
    /// First page: the privacy policy is accepted once, then the app goes on to the start page
    /// behind the fingerprint check, and handles the link it was started with.
    /// </summary>
    public class WelcomeViewModel : BaseViewModel
    {
        private bool _showPrivacyPrompt = !SettingsService.PrivacyPolicyAccepted;
        private bool _checkboxChecked;

        public bool ShowPrivacyPrompt
        {
            get => _showPrivacyPrompt;
            set => SetProperty(ref _showPrivacyPrompt, value);
        }

        public bool CheckboxChecked
        {
            get => _checkboxChecked;
            set => SetProperty(ref _checkboxChecked, value, onChanged: () => OnPropertyChanged(nameof(ContinueColor)));
        }

        public Color ContinueColor => (Color)Application.Current.Resources[CheckboxChecked ? "ThemePrimary" : "NeutralTertiary"];

        public AsyncCommand ContinueCommand { get; }

        public WelcomeViewModel()
        {
            ContinueCommand = new AsyncCommand(async () =>
            {
                if (!CheckboxChecked)
                    return;

                SettingsService.PrivacyPolicyAccepted = true;
                ShowPrivacyPrompt = false;
                await GoOn();
            });
        }

        /// <summary>
        /// Once the policy is accepted the page only passes through.
        /// </summary>
        public async void OnAppearing()
        {
            if (!ShowPrivacyPrompt)
                await GoOn();
        }

        private async Task GoOn()
        {
            if (SettingsService.RequireBiometrics)
            {
                var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration("CalteRix", "Confirm it's you"));
                if (!result.Authenticated)
                {
                    AppService.Current.CloseApp();
                    return;
                }
            }

            var startPage = SettingsService.StartupPage switch
            {
                StartupPage.Credentials => "CredentialListView",
                StartupPage.Authenticator => "AuthenticatorView",
                _ => "ScanView"
            };
            await Shell.Current.GoToAsync($"///{startPage}");

            // The start link is handled as if it was scanned on the Scan tab.
            if (!string.IsNullOrEmpty(App.Link))
                await new ScanViewModel().ScanResultCommand.ExecuteAsync(new ZXing.Result(App.Link, null, null, ZXing.BarcodeFormat.QR_CODE));
        }
    }
}
