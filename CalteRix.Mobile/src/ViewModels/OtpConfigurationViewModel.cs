/*
 * Backs the page for viewing, editing and deleting one stored one-time password entry. Shell
 * navigation sets Id from the id query value. That loads the entry from the data store into
 * Configuration and builds a QR code image from its URI. The QR code and the clipboard copy both
 * use Uri, which is derived from Configuration. Save checks the required fields and then either
 * updates the loaded entry or adds a new one, depending on whether Id was set, before returning to
 * the authenticator list. Delete asks for confirmation first.
 */
using CalteRix.Mobile.Services;
using SimpleOTP.Models;
using System.IO;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    [QueryProperty(nameof(Id), "id")]
    public class OtpConfigurationViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved once per instance through the dependency service; every load, save and delete
        /// on this page goes through this store.
        /// </summary>
        readonly IDataStore<OTPConfiguration> _store = DependencyService.Get<IDataStore<OTPConfiguration>>();

        private string _id;
        /// <summary>
        /// Starts as an empty entry, so a page opened without an id edits a new configuration that
        /// Save adds rather than updates.
        /// </summary>
        private OTPConfiguration _config = new OTPConfiguration();
        private ImageSource _qrCodeSource;
        private bool _showQr;
        private bool _hideSecret = true;
        /// <summary>
        /// The secret starts hidden, so this initial glyph has to match the one HideSecret picks
        /// for true.
        /// </summary>
        private string _hideIcon = "\uE7B3";

        public string Id
        {
            get { return _id; }
            set
            {
                // The id is stored before loading because LoadData reads Id to fetch the entry; a
                // null id skips loading and keeps the blank configuration.
                SetProperty(ref _id, value);
                if (value != null)
                {
                    LoadData();
                }
            }
        }

        public OTPConfiguration Configuration
        {
            get { return _config; }
            // Uri has no backing field, so bindings only learn its new value through this extra
            // notification.
            set { SetProperty(ref _config, value); if (value != null) { OnPropertyChanged(nameof(Uri)); } }
        }

        public string Uri => Configuration?.GetUri()?.AbsoluteUri;

        public ImageSource QrCodeSource
        {
            get { return _qrCodeSource; }
            set { SetProperty(ref _qrCodeSource, value); }
        }

        public bool ShowQR
        {
            get { return _showQr; }
            set { SetProperty(ref _showQr, value); }
        }

        public bool HideSecret
        {
            get { return _hideSecret; }
            set
            {
                SetProperty(ref _hideSecret, value);
                // The icon follows the flag: the first glyph while the secret is hidden, the
                // second while it is shown.
                HideIcon = value ? "\uE7B3" : "\uED1A";
            }
        }

        public string HideIcon
        {
            get { return _hideIcon; }
            set { SetProperty(ref _hideIcon, value); }
        }

        public Command ToggleShareCommand { get; }
        public Command ToggleSecretCommand { get; }
        public AsyncCommand CopyCommand { get; }

        public AsyncCommand SaveCommand { get; }
        public AsyncCommand DeleteCommand { get; }

        public OtpConfigurationViewModel()
        {
            ToggleShareCommand = new Command(() => ShowQR = !ShowQR);
            ToggleSecretCommand = new Command(() => HideSecret = !HideSecret);

            CopyCommand = new AsyncCommand(async () =>
            {
                // Copies the same URI that the QR code encodes; the toast is sent on the main
                // thread after the clipboard call completes.
                await Clipboard.SetTextAsync(Uri);
                Device.BeginInvokeOnMainThread(() => AppService.Current.SendToast("Copied!"));
            });

            SaveCommand = new AsyncCommand(Save);
            DeleteCommand = new AsyncCommand(DeleteItem);
        }

        async void LoadData()
        {
            var item = await _store.GetItemAsync(Id);
            if (item is null)
            {
                // the entry is gone: say so and return to the previous screen once the page is
                // pushed, leaving nothing to save or share
                Device.BeginInvokeOnMainThread(async () =>
                {
                    AppService.Current.SendToast("Something went wrong. We couldn't find this entry");
                    await Shell.Current.GoToAsync("..");
                });
                return;
            }

            // Configuration must be set before the image source, because GetQrCode reads Uri,
            // which is computed from Configuration.
            Configuration = item;
            // GetQrCode is passed as a factory rather than called here, so a new stream is
            // produced whenever the image source asks for one.
            QrCodeSource = ImageSource.FromStream(GetQrCode);
        }

        Stream GetQrCode()
        {
            using var qrGenerator = new QRCoder.QRCodeGenerator();
            // Error correction level Q lets a scanner recover the code even when roughly a quarter
            // of it is damaged or obscured.
            using var data = qrGenerator.CreateQrCode(Uri, QRCoder.QRCodeGenerator.ECCLevel.Q);
            using var qr = new QRCoder.BitmapByteQRCode(data);

            // Renders 20 pixels per module, with dark modules in the first colour on white; the
            // generator objects are disposed on return, but the byte array lives on inside the
            // returned stream.
            var code = qr.GetGraphic(20, "#323130", "#FFFFFF");
            return new MemoryStream(code);
        }

        async Task Save()
        {
            // The three checks run in order and stop at the first blank field, so one attempt
            // shows at most one toast.
            if (string.IsNullOrWhiteSpace(Configuration.AccountName))
            {
                Device.BeginInvokeOnMainThread(() => AppService.Current.SendToast("Account name is required"));
                return;
            }

            if (string.IsNullOrWhiteSpace(Configuration.IssuerLabel))
            {
                Device.BeginInvokeOnMainThread(() => AppService.Current.SendToast("Service name is required"));
                return;
            }

            if (string.IsNullOrWhiteSpace(Configuration.Secret))
            {
                Device.BeginInvokeOnMainThread(() => AppService.Current.SendToast("Secret string is required"));
                return;
            }

            // The secret is upper-cased before it is stored, for both new and updated entries.
            Configuration.Secret = Configuration.Secret.ToUpperInvariant();
            // A non-null Id means the entry came from the store through LoadData, so it is
            // updated; otherwise the blank entry created with the view model is added.
            if (Id != null)
            {
                await _store.UpdateItemAsync(Configuration);
            }
            else
            {
                await _store.AddItemAsync(Configuration);
            }

            await Shell.Current.GoToAsync($"//{nameof(Views.AuthenticatorView)}");
        }

        async Task DeleteItem()
        {
            // Nothing is deleted unless the user picks Yes; removal is by Id, so it only affects
            // an entry that was loaded.
            var confirmed = await Application.Current.MainPage.DisplayAlert("Delete", "Are you sure?", "Yes", "No");
            if (!confirmed)
                return;

            await _store.DeleteItemAsync(Id);
            await Shell.Current.GoToAsync($"//{nameof(Views.AuthenticatorView)}");
        }
    }
}
