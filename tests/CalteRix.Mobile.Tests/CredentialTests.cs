/*
 * Drives the credential screens of a freshly installed app. Each test opens on
 * //CredentialListView, adds entries through the editor, and checks listing, search, sorting,
 * details, delete, validation and CSV import and export through the view models, the Shell
 * location and the printed output. AddCredential is internal, so other tests in the assembly can
 * use it too. It returns only once the list is showing again, so the next step can read the list
 * straight away.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using static CalteRix.Mobile.Tests.AppHarness;

namespace CalteRix.Mobile.Tests
{
    public class CredentialTests
    {
        public CredentialTests()
        {
            FreshInstall();
            SettingsService.StartupPage = StartupPage.Credentials;
            Start();
            WaitUntil(() => Location == "//CredentialListView");
        }

        /// <summary>
        /// Gives the names in the order the list shows them, so sort checks can compare whole
        /// arrays.
        /// </summary>
        private static string[] ListedNames() => ViewModel<CredentialListViewModel>().Credentials.Select(c => c.Name).ToArray();

        /// <summary>
        /// Saving opens the details page under the list. The test waits for the saved credential to
        /// load there before going back, so the new entry is stored before the list is read.
        /// </summary>
        internal static void AddCredential(string name, string url, string login, string password)
        {
            ViewModel<CredentialListViewModel>().Navigate.Execute("CredentialEditView");
            var editor = ViewModel<CredentialEditViewModel>();
            editor.Credential.Name = name;
            editor.Credential.TargetResource = url;
            editor.Credential.Login = login;
            editor.Credential.Password = password;
            editor.SaveCommand.Execute(null);
            WaitUntil(() => Location == "//CredentialListView/CredentialView");
            var details = ViewModel<CredentialViewModel>();
            WaitUntil(() => details.Credential?.Name == name);
            details.GoBack.Execute(null);
            WaitUntil(() => Location == "//CredentialListView");
        }

        [Fact]
        public void AddedCredentialsAreListedAndSearched()
        {
            AddCredential("Gmail", "mail.google.com", "alice@gmail.com", "p1");
            AddCredential("Spotify", "spotify.com", "alice", "p2");
            AddCredential("Work", "intranet.example", "alice@mailbox.example", "p3");

            // For these names, the order added and name order are the same.
            Assert.Equal(new[] { "Gmail", "Spotify", "Work" }, ListedNames());

            // The padded, upper-case query still matches, so it is trimmed and compared ignoring
            // case. Work's only "mail" is in its login, so the search covers logins too, while
            // Spotify has none and is left out.
            ViewModel<CredentialListViewModel>().SearchQuery = " MAIL ";
            Assert.Equal(new[] { "Gmail", "Work" }, ListedNames());
        }

        [Fact]
        public void ChosenSortOrderIsStoredAndKept()
        {
            // The logins run in reverse of the names, so name order (Alpha, Beta, Gamma) and login
            // order (xia Gamma, yan Alpha, zed Beta) differ.
            AddCredential("Beta", null, "zed", "p1");
            AddCredential("Alpha", null, "yan", "p2");
            AddCredential("Gamma", null, "xia", "p3");

            // The queued text picks the action-sheet button with that exact label.
            Answer("Name (from Z to A)");
            ViewModel<CredentialListViewModel>().SortCommand.Execute(null);
            Assert.Equal(new[] { "Gamma", "Beta", "Alpha" }, ListedNames());

            Answer("Login (from A to Z)");
            ViewModel<CredentialListViewModel>().SortCommand.Execute(null);
            Assert.Equal(new[] { "Gamma", "Alpha", "Beta" }, ListedNames());
            Assert.Equal(SortBy.LoginAZ, SettingsService.OrderCredentials);

            // Starting again without FreshInstall keeps the stored entries and settings, so the
            // list comes back sorted by login.
            Start();
            WaitUntil(() => ListedNames().Length == 3);
            Assert.Equal(new[] { "Gamma", "Alpha", "Beta" }, ListedNames());

            // With no queued answer the sheet is cancelled. Its print shows the stored order
            // marked "(current)", and cancelling leaves the setting unchanged.
            ViewModel<CredentialListViewModel>().SortCommand.Execute(null);
            Assert.Contains("Login (from A to Z) (current)", Output);
            Assert.Equal(SortBy.LoginAZ, SettingsService.OrderCredentials);
        }

        private static CredentialViewModel OpenDetails(string name)
        {
            var list = ViewModel<CredentialListViewModel>();
            // Single throws unless exactly one listed entry has this name.
            list.SelectedItem = list.Credentials.Single(c => c.Name == name);
            list.ItemSelectedCommand.Execute(null);
            var details = ViewModel<CredentialViewModel>();
            WaitUntil(() => details.Credential?.Name == name);
            return details;
        }

        [Fact]
        public async System.Threading.Tasks.Task DetailsCopyThePasswordAndEditIsListed()
        {
            // With a null login, the details page hides the login row.
            AddCredential("Gmail", "mail.google.com", null, "secret-1");

            var details = OpenDetails("Gmail");
            Assert.False(details.ShowLogin);
            // The command parameter names the field to copy.
            details.CopyCommand.Execute("Password");
            Assert.Equal("secret-1", await Clipboard.GetTextAsync());
            Assert.Contains("Toast: Copied!", Output);

            details.EditCommand.Execute(null);
            var editor = ViewModel<CredentialEditViewModel>();
            WaitUntil(() => editor.Credential.Name == "Gmail");
            editor.Credential.Name = "Google";
            editor.SaveCommand.Execute(null);
            // After saving an edit, the app returns to the details page, which shows the new name.
            WaitUntil(() => Location.EndsWith("/CredentialView"));
            Assert.Equal("Google", ViewModel<CredentialViewModel>().Credential.Name);

            ViewModel<CredentialViewModel>().GoBack.Execute(null);
            WaitUntil(() => Location == "//CredentialListView");
            Assert.Equal(new[] { "Google" }, ListedNames());
        }

        [Fact]
        public void DeleteRemovesOnlyAfterYes()
        {
            AddCredential("Gmail", null, "alice", "p1");

            // With the answer queue empty, the delete alert is printed as cancelled and nothing is
            // deleted.
            OpenDetails("Gmail").DeleteCommand.Execute(null);
            Assert.Contains("Alert: Delete - Are you sure? [Yes/No] -> cancelled", Output);
            Answer("No");
            ViewModel<CredentialViewModel>().DeleteCommand.Execute(null);
            Assert.EndsWith("/CredentialView", Location);

            Answer("Yes");
            ViewModel<CredentialViewModel>().DeleteCommand.Execute(null);
            WaitUntil(() => Location == "//CredentialListView");
            Assert.Empty(ListedNames());
        }

        [Fact]
        public void UnknownDetailsGoBack()
        {
            ViewModel<CredentialListViewModel>().Navigate.Execute("CredentialView?id=missing");

            WaitUntil(() => Location == "//CredentialListView");
            Assert.Contains("Toast: Something went wrong. We couldn't find this entry", Output);
        }

        [Fact]
        public void EditorRequiresNameAndPassword()
        {
            ViewModel<CredentialListViewModel>().Navigate.Execute("CredentialEditView");
            var editor = ViewModel<CredentialEditViewModel>();
            editor.Credential.Password = "p1";
            // The name is checked first, so this save reports only the missing name.
            editor.SaveCommand.Execute(null);
            Assert.Contains("Toast: Name is required", Output);

            editor.Credential.Name = "Gmail";
            // A password of only a space counts as missing.
            editor.Credential.Password = " ";
            editor.SaveCommand.Execute(null);
            Assert.Contains("Toast: Password is required", Output);

            Assert.EndsWith("/CredentialEditView", Location);
            // Neither failed save stored anything, and the editor is still open.
            Assert.Empty(DependencyService.Get<IDataStore<CredentialModel>>().GetItemsAsync().Result);
        }

        [Fact]
        public void CsvImportAddsOnlyNewRowsAndExportImportsBack()
        {
            // The first CSV row repeats this entry, so only Spotify and Work are new (two). The
            // quoted "p,3" keeps its comma inside one field.
            AddCredential("Gmail", "https://mail.google.com", "alice", "p1");
            var csv = Path.GetTempFileName();
            File.WriteAllText(csv, "name,url,username,password,note\n"
                + "Gmail,https://mail.google.com,alice,p1,\n"
                + "Spotify,https://spotify.com,alice,p2,music\n"
                + "Work,,bob,\"p,3\",\n");
            ViewModel<CredentialListViewModel>().Navigate.Execute("SettingsView");
            var settings = ViewModel<SettingsViewModel>();

            FilePicker.PickedFile = csv;
            settings.ImportPasswordsCommand.Execute(null);
            Assert.Contains("Toast: Imported 2 new entries", Output);
            // Importing again finds no new rows, and a file without the header is malformed. Each
            // gives the same toast, so there are two in total.
            settings.ImportPasswordsCommand.Execute(null);
            File.WriteAllText(csv, "just some text\nwithout a header");
            settings.ImportPasswordsCommand.Execute(null);
            Assert.Equal(2, Regex.Matches(Output, "Toast: File is malformed or no new entries were found").Count);

            // Output is cleared so that the export toast matched below comes from this export.
            ClearOutput();
            settings.ExportPasswordsCommand.Execute(null);
            var exported = Regex.Match(Output, "Toast: Passwords were saved into file '(.+)'").Groups[1].Value;
            Assert.StartsWith("name,url,username,password", File.ReadAllText(exported));
            Assert.StartsWith(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Download"), exported);

            // After clearing storage, the exported file brings back all three entries. Work's
            // password still holds its comma, so the export writes that field back in a form the
            // import reads as "p,3".
            SecureStorage.RemoveAll();
            FilePicker.PickedFile = exported;
            settings.ImportPasswordsCommand.Execute(null);
            Assert.Contains("Toast: Imported 3 new entries", Output);
            var work = DependencyService.Get<IDataStore<CredentialModel>>().GetItemsAsync().Result.Last();
            Assert.Equal(("Work", "bob", "p,3"), (work.Name, work.Login, work.Password));
        }
    }
}
