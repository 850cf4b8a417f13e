/*
 * Backs a page that shows one stored credential, chosen by an "id" navigation query value. Shell
 * sets Id, which loads the entry from the injected data store into Credential, and that setter in
 * turn sets ShowLogin. The commands toggle password visibility and its icon, copy a named field to
 * the clipboard, open the edit page with the same id, delete after confirmation, and hand the
 * current credential to TransmissionService.
 */
using System.Threading.Tasks;
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    /// <summary>
    /// Shell assigns the "id" query value to Id when navigating here, and that assignment starts
    /// the load.
    /// </summary>
    [QueryProperty(nameof(Id), "id")]
    public class CredentialViewModel : BaseViewModel
    {
        private readonly IDataStore<CredentialModel> _store = DependencyService.Get<IDataStore<CredentialModel>>();
        private string _id;
        private CredentialModel _credential;
        /// <summary>
        /// The password starts hidden, so the initial icon matches the glyph the HidePassword
        /// setter uses for true.
        /// </summary>
        private bool _hidePassword = true;
        private bool _showLogin;
        private string _passwordIcon = "\uE7B3";

        public string Id
        {
            get => _id;
            set
            {
                SetProperty(ref _id, value);
                // A null id skips loading; LoadData is async void, so the setter returns before
                // the item arrives.
                if (value is not null)
                    LoadData();
            }
        }

        public CredentialModel Credential
        {
            get => _credential;
            set
            {
                SetProperty(ref _credential, value);
                // A missing entry or a blank login both set ShowLogin to false.
                ShowLogin = !string.IsNullOrWhiteSpace(value?.Login);
            }
        }

        public bool HidePassword
        {
            get => _hidePassword;
            set
            {
                SetProperty(ref _hidePassword, value);
                // Each change swaps PasswordIcon between two glyphs, so the icon always follows
                // the hidden state.
                if (value)
                    PasswordIcon = "\uE7B3";
                else
                    PasswordIcon = "\uED1A";
            }
        }

        public bool ShowLogin
        {
            get => _showLogin;
            set => SetProperty(ref _showLogin, value);
        }

        public string PasswordIcon
        {
            get => _passwordIcon;
            set => SetProperty(ref _passwordIcon, value);
        }

        public Command TogglePasswordCommand { get; }
        public AsyncCommand<string> CopyCommand { get; }
        public AsyncCommand DeleteCommand { get; }
        public AsyncCommand EditCommand { get; }
        public Command SendCommand { get; }

        public CredentialViewModel()
        {
            TogglePasswordCommand = new Command(() => { HidePassword = !HidePassword; });
            CopyCommand = new AsyncCommand<string>(CopyToClipboard);
            DeleteCommand = new AsyncCommand(DeleteItem);
            EditCommand = new AsyncCommand(async () => { await Shell.Current.GoToAsync($"CredentialEditView?id={Id}"); });
            // Only stores the current Credential on TransmissionService, which is still null until
            // LoadData has set it.
            SendCommand = new Command(() => { TransmissionService.Credential = Credential; });
        }

        private async void LoadData()
        {
            var item = await _store.GetItemAsync(Id);
            if (item is null)
            {
                // alert the item wasn't found
                Device.BeginInvokeOnMainThread(() =>
                {
                    AppService.Current.SendToast("Something went wrong. We couldn't find this entry");
                });
                // return to the previous screen once the navigation that opened this one is done;
                // the id arrives before the page is pushed
                Device.BeginInvokeOnMainThread(async () => await Shell.Current.GoToAsync(".."));
            }

            // When no item is found, this line still runs, so Credential becomes null and
            // ShowLogin false.
            Credential = item;
        }

        private async Task CopyToClipboard(string propertyName)
        {
            // The property is found by reflection, so the command parameter must be the exact name
            // of a public string property; for example, "Login" copies Credential.Login.
            await Clipboard.SetTextAsync((string)Credential.GetType().GetProperty(propertyName).GetValue(Credential));
            Device.BeginInvokeOnMainThread(() => { AppService.Current.SendToast("Copied!"); });
        }

        private async Task DeleteItem()
        {
            var result = await Application.Current.MainPage.DisplayAlert("Delete", "Are you sure?", "Yes", "No");
            // Answering "No" leaves the store untouched.
            if (!result)
                return;

            // Deletes by the navigation Id, then returns to the previous page.
            await _store.DeleteItemAsync(Id);
            await Shell.Current.GoToAsync("..");
        }
    }
}
