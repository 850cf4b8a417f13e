/*
 * Backs the credential add and edit page. Shell passes an id query value into Id, which loads that
 * credential from the IDataStore; with no id, a new empty CredentialModel is left to fill in. Save
 * checks the required fields, then updates or adds depending on whether Id is set, and navigates
 * to the details page. HidePassword keeps PasswordIcon in step with the password visibility.
 */
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    [QueryProperty(nameof(Id), "id")]
    public class CredentialEditViewModel : BaseViewModel
    {
        private string _id;

        public string Id
        {
            get => _id;
            set
            {
                // Setting Id to null keeps the fresh model, so Save later treats the entry as new.
                SetProperty(ref _id, value);
                if (value != null)
                    LoadData();
            }
        }

        public CredentialModel Credential
        {
            get => _credential;
            set => SetProperty(ref _credential, value);
        }

        public bool HidePassword
        {
            get => _hidePassword;
            set
            {
                SetProperty(ref _hidePassword, value);
                // The icon follows the flag here; the initial _passwordIcon is the same glyph as
                // the hidden state, matching _hidePassword starting true.
                if (value)
                    PasswordIcon = "\uE7B3";
                else
                    PasswordIcon = "\uED1A";
            }
        }

        public string PasswordIcon
        {
            get => _passwordIcon;
            set => SetProperty(ref _passwordIcon, value);
        }

        public Command TogglePasswordCommand { get; }

        public AsyncCommand SaveCommand { get; }

        public AsyncCommand DomainHintCommand { get; }

        #region Private fields

        private readonly IDataStore<CredentialModel> _store = DependencyService.Get<IDataStore<CredentialModel>>();
        private CredentialModel _credential = new CredentialModel();
        private bool _hidePassword = true;
        private string _passwordIcon = "\uE7B3";

        #endregion Private fields

        public CredentialEditViewModel()
        {
            TogglePasswordCommand = new Command(() => HidePassword = !HidePassword);
            SaveCommand = new AsyncCommand(Save);
            DomainHintCommand = new(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Target domain", "Specifying the URL for target website will help you filter results when scanning a QR code", "OK");
            });
        }

        private async void LoadData()
        {
            // Replaces the whole Credential object, so bindings on it refresh through this
            // property's notification.
            Credential = await _store.GetItemAsync(Id);
        }

        private async Task Save()
        {
            // Name is checked before Password, so only the first missing field is reported; the
            // toast is posted to the main thread.
            if (string.IsNullOrWhiteSpace(Credential.Name))
            {
                Device.BeginInvokeOnMainThread(() => AppService.Current.SendToast("Name is required"));
                return;
            }

            if (string.IsNullOrWhiteSpace(Credential.Password))
            {
                Device.BeginInvokeOnMainThread(() => AppService.Current.SendToast("Password is required"));
                return;
            }

            // A non-null Id means the page was opened for an existing credential.
            if (Id != null)
                await _store.UpdateItemAsync(Credential);
            else
                await _store.AddItemAsync(Credential);

            // Navigate back: an edit replaces the details page it came from, and a new entry,
            // added from the list, opens its own details by its new id
            await Shell.Current.GoToAsync(Id != null ? $"../../CredentialView?id={Id}" : $"../CredentialView?id={Credential.Id}");
        }
    }
}
