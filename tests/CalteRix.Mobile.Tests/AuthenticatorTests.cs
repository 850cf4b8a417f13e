using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static CalteRix.Mobile.Tests.AppHarness;

namespace CalteRix.Mobile.Tests
{
    public class AuthenticatorTests
    {
        private const string Mail = "otpauth://totp/Mail:alice@example.com?secret=JBFHX9CSUMMI2IFV&issuer=Mail";
        private const string Bank = "otpauth://totp/Bank:alice?secret=GEZDGNBVGY3TQOJQGEZDGNBVGY3TQOJQ&issuer=Bank";

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts from a fresh install.
        /// The startup page is set before Start so the app opens on the authenticator list.
        /// </summary>
        public AuthenticatorTests()
        {
            FreshInstall();
            SettingsService.StartupPage = StartupPage.Authenticator;
            Start();
            WaitUntil(() => Location == "//AuthenticatorView");
        }

        /// <summary>
        /// Waits for the list location first. ViewModel only waits for the current page's
        /// BindingContext to have the asked type, so it would time out while another page is
        /// showing.
        /// </summary>
        private static AuthenticatorViewModel List()
        {
            WaitUntil(() => Location == "//AuthenticatorView");
            return ViewModel<AuthenticatorViewModel>();
        }

        /// <summary>
        /// Waiting for the scan page's view model makes sure that page is CurrentPage before Scan,
        /// which needs exactly one ZXingScannerView on it.
        /// </summary>
        private static void ScanOnScanPage(string link)
        {
            List().Navigate.Execute("OtpScanView");
            ViewModel<OtpScanViewModel>();
            Scan(link);
        }

        /// <summary>
        /// GoBack is taken from whichever page is current, so this works from both the scan page
        /// and the configuration page.
        /// </summary>
        private static void BackToList()
        {
            ViewModel<BaseViewModel>().GoBack.Execute(null);
            WaitUntil(() => Location == "//AuthenticatorView");
        }

        /// <summary>
        /// Scanning a new link opens its configuration page under the list, with the issuer read
        /// from the link.
        /// </summary>
        [Fact]
        public void ScannedLinksAreListedWithCodesAndSearched()
        {
            ScanOnScanPage(Mail);
            WaitUntil(() => Location == "//AuthenticatorView/OtpConfigurationView");
            Assert.Equal("Mail", ViewModel<OtpConfigurationViewModel>().Configuration.IssuerLabel);
            BackToList();
            ScanOnScanPage(Bank);
            WaitUntil(() => Location == "//AuthenticatorView/OtpConfigurationView");
            BackToList();

            var list = List();
            WaitUntil(() => list.Configurations.Count == 2);
            // Every listed entry is expected to show a six-digit code.
            Assert.All(list.Configurations, c => Assert.Matches("^[0-9]{6}$", c.CurrentCode.GetCode()));

            // The query is in upper case but still leaves one entry, so matching ignores case.
            list.SearchQuery = "BANK";
            WaitUntil(() => list.Configurations.Count == 1);
            list.CopyCodeCommand.Execute(list.Configurations[0].CurrentCode);
            Assert.Matches("^[0-9]{6}$", Clipboard.GetTextAsync().Result);
            Assert.Contains("Toast: Code copied to the clipboard", Output);

            // ItemSelectedCommand is run with null and reads SelectedItem, so SelectedItem has to
            // be set first.
            list.SelectedItem = list.Configurations[0];
            list.ItemSelectedCommand.Execute(null);
            var details = ViewModel<OtpConfigurationViewModel>();
            WaitUntil(() => details.Configuration.AccountName == "alice");
        }

        [Fact]
        public void DuplicateAsksAndOtherLinksAreRefused()
        {
            ScanOnScanPage(Mail);
            WaitUntil(() => Location == "//AuthenticatorView/OtpConfigurationView");
            BackToList();

            // A link with another scheme is refused with a toast, and the app stays on the scan
            // page, so Scan can be called again.
            ScanOnScanPage("ezl://send/abc?key=a2V5&target=example.com");
            Assert.Contains("Toast: Provided link is not a valid OTP AUTH URI", Output);
            // "No" is queued before the duplicate scan so it answers the "already added" alert.
            // The app then stays on the scan page and adds nothing, leaving one entry.
            Answer("No");
            Scan(Mail);
            Assert.Contains("Alert: You've already added this service", Output);
            Assert.Equal("//AuthenticatorView/OtpScanView", Location);
            BackToList();

            WaitUntil(() => List().Configurations.Count == 1);
        }

        [Fact]
        public void UnknownEntryGoesBack()
        {
            // An id that matches no entry makes the configuration page go back to the list with a
            // toast.
            List().Navigate.Execute("OtpConfigurationView?id=missing");

            WaitUntil(() => Location == "//AuthenticatorView");
            Assert.Contains("Toast: Something went wrong. We couldn't find this entry", Output);
        }

        [Fact]
        public void ManualEntryChecksFieldsAndSavesUpperCaseSecret()
        {
            List().Navigate.Execute("OtpScanView");
            ViewModel<OtpScanViewModel>().Navigate.Execute("OtpConfigurationView");
            var details = ViewModel<OtpConfigurationViewModel>();

            // The checks run in a fixed order, account name, then service name, then secret, and
            // each save reports only the first missing field.
            details.SaveCommand.Execute(null);
            Assert.Contains("Toast: Account name is required", Output);
            details.Configuration.AccountName = "bob";
            details.SaveCommand.Execute(null);
            Assert.Contains("Toast: Service name is required", Output);
            details.Configuration.IssuerLabel = "Chat";
            details.SaveCommand.Execute(null);
            Assert.Contains("Toast: Secret string is required", Output);

            // A lower-case secret is accepted and stored in upper case.
            details.Configuration.Secret = "jbakq3syrdoz7pza";
            details.SaveCommand.Execute(null);
            var list = List();
            WaitUntil(() => list.Configurations.Count == 1);
            Assert.Equal("JBFHX9CSUMMI2IFV", list.Configurations[0].Configuration.Secret);
        }

        [Fact]
        public void ShareGivesTheLinkAndQrAndDeleteAsks()
        {
            ScanOnScanPage(Mail);
            var details = ViewModel<OtpConfigurationViewModel>();
            // The QR image is set asynchronously, so the test waits for it before sharing.
            WaitUntil(() => details.QrCodeSource != null);

            details.ToggleShareCommand.Execute(null);
            Assert.True(details.ShowQR);
            // CopyCommand puts the entry's Uri on the clipboard. The same link is scanned again at
            // the end to check that it round-trips.
            details.CopyCommand.Execute(null);
            var link = Clipboard.GetTextAsync().Result;
            Assert.Equal(details.Uri, link);
            var qr = new MemoryStream();
            ((StreamImageSource)details.QrCodeSource).Stream(CancellationToken.None).Result.CopyTo(qr);
            Assert.True(qr.Length > 0);

            // With "No" the delete is refused and the page stays; with "Yes" the entry is removed
            // and the list is empty.
            Answer("No");
            details.DeleteCommand.Execute(null);
            Assert.EndsWith("/OtpConfigurationView", Location);
            Answer("Yes");
            details.DeleteCommand.Execute(null);
            Assert.Empty(List().Configurations);

            ScanOnScanPage(link);
            WaitUntil(() => Location == "//AuthenticatorView/OtpConfigurationView");
            var scanned = ViewModel<OtpConfigurationViewModel>().Configuration;
            Assert.Equal(("Mail", "alice@example.com", "JBFHX9CSUMMI2IFV"), (scanned.IssuerLabel, scanned.AccountName, scanned.Secret));
        }

        [Fact]
        public void ExportThenImportRestoresEntries()
        {
            ScanOnScanPage(Mail);
            BackToList();
            ScanOnScanPage(Bank);
            BackToList();
            List().Navigate.Execute("SettingsView");
            var settings = ViewModel<SettingsViewModel>();

            settings.ExportOtpCommand.Execute(null);
            // The export's file path is taken only from the toast that reports it.
            var exported = Regex.Match(Output, "Toast: OTP configurations were saved into file '(.+)'").Groups[1].Value;
            // Clearing secure storage removes the saved entries, so the import finds both as new.
            SecureStorage.RemoveAll();
            FilePicker.PickedFile = exported;
            settings.ImportOtpCommand.Execute(null);
            Assert.Contains("Toast: Imported 2 new entries", Output);
            // Importing the same file again finds no new entries and gives the "malformed" toast,
            // which is the first of the two counted below.
            settings.ImportOtpCommand.Execute(null);
            // A file with a valid link plus a line that is not a link gives the same toast even
            // with storage cleared. That makes two toasts, and nothing is imported, as the empty
            // list shows.
            File.WriteAllText(exported, Mail + "\nnot a link");
            SecureStorage.RemoveAll();
            settings.ImportOtpCommand.Execute(null);
            Assert.Equal(2, Regex.Matches(Output, "Toast: File is malformed or no new entries were found").Count);

            settings.GoBack.Execute(null);
            Assert.Empty(List().Configurations);
        }
    }
}
