/*
 * Covers the first-run welcome page and the biometric check at start. Start(privacyAccepted:
 * false) keeps the app on the welcome page until the checkbox is ticked and Continue is run. The
 * fingerprint plugin's IsAvailable and AcceptsFinger flags, set before Start, choose whether
 * authentication succeeds. A link passed to Start is held back until the welcome step is done.
 */
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.ViewModels;
using Plugin.CurrentActivity;
using Plugin.Fingerprint;
using Xamarin.Forms;
using Xunit;
using static CalteRix.Mobile.Tests.AppHarness;

namespace CalteRix.Mobile.Tests
{
    public class WelcomeTests
    {
        public WelcomeTests() => FreshInstall();

        [Fact]
        public void StartOpensTheWelcomePage()
        {
            Start(privacyAccepted: false);

            Assert.Equal("//WelcomeView", Location);
            Assert.Contains("Shell is at //WelcomeView", Output);
        }

        [Fact]
        public void ContinueNeedsTheCheckboxAndIsRememberedOnce()
        {
            Start(privacyAccepted: false);
            var welcome = ViewModel<WelcomeViewModel>();
            Assert.True(welcome.ShowPrivacyPrompt);
            // Continue shows the NeutralTertiary color until the checkbox is ticked, then
            // ThemePrimary.
            Assert.Equal(Application.Current.Resources["NeutralTertiary"], welcome.ContinueColor);

            // Without the checkbox, Continue leaves the app on the welcome page.
            welcome.ContinueCommand.Execute(null);
            Assert.Equal("//WelcomeView", Location);

            welcome.CheckboxChecked = true;
            Assert.Equal(Application.Current.Resources["ThemePrimary"], welcome.ContinueColor);
            welcome.ContinueCommand.Execute(null);
            // No startup page was set after FreshInstall, so the scanner view is expected.
            WaitUntil(() => Location == "//ScanView");

            SettingsService.StartupPage = StartupPage.Authenticator;
            // Restarting goes straight to the chosen startup page, without the welcome page.
            Start();
            WaitUntil(() => Location == "//AuthenticatorView");
        }

        [Fact]
        public void PrivacyLinkOpensThePolicy()
        {
            Start(privacyAccepted: false);

            ViewModel<WelcomeViewModel>().OpenUri.Execute(Helpers.Endpoints.PrivacyUriString);

            Assert.Contains("Browser: https://endpoint.example/privacy", Output);
        }

        [Fact]
        public void RefusedFingerprintClosesTheApp()
        {
            SettingsService.RequireBiometrics = true;
            // AcceptsFinger stays unset, so authentication is refused; the activity finishes and
            // the shell never leaves the welcome route.
            CrossFingerprint.Current.IsAvailable = true;

            Start();

            Assert.True(CrossCurrentActivity.Current.Activity.IsFinishing);
            Assert.Equal("//WelcomeView", Location);
        }

        [Fact]
        public void AcceptedFingerprintGoesToTheStartPage()
        {
            SettingsService.RequireBiometrics = true;
            SettingsService.StartupPage = StartupPage.Credentials;
            CrossFingerprint.Current.IsAvailable = true;
            CrossFingerprint.Current.AcceptsFinger = true;

            Start();

            WaitUntil(() => Location == "//CredentialListView");
            Assert.False(CrossCurrentActivity.Current.Activity.IsFinishing);
        }

        [Fact]
        public void StartLinkIsHandledAfterContinue()
        {
            // The otpauth link opens the OTP configuration view only after Continue; the account
            // name is read from the label after the "Example:" issuer prefix.
            Start("otpauth://totp/Example:alice@example.com?secret=JBFHX9CSUMMI2IFV&issuer=Example", privacyAccepted: false);
            Assert.Equal("//WelcomeView", Location);

            var welcome = ViewModel<WelcomeViewModel>();
            welcome.CheckboxChecked = true;
            welcome.ContinueCommand.Execute(null);

            WaitUntil(() => Location.StartsWith("//AuthenticatorView/OtpConfigurationView"));
            Assert.Equal("alice@example.com", ViewModel<OtpConfigurationViewModel>().Configuration.AccountName);
        }
    }
}
