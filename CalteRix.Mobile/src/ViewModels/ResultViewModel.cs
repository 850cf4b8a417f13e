/*
 * Shows a one-time password code for a stored credential when a matching OTP entry exists. Shell
 * navigation sets Id, which loads the credential. It then searches the OTP store for an entry
 * whose issuer label appears in the credential's name and whose account name equals its login. A
 * match creates the code generator, and that makes the code visible.
 */
using SimpleOTP;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using SimpleOTP.Models;
using System.Linq;

namespace CalteRix.Mobile.ViewModels
{
    [QueryProperty(nameof(Id), "id")]
    public class ResultViewModel : BaseViewModel
    {
        private string _id;
        private bool _showCode;
        private OTPFactory _generator;

        public string Id
        {
            get => _id;
            set
            {
                SetProperty(ref _id, value);
                if (value != null)
                    LoadData();
            }
        }

        public bool ShowCode
        {
            get => _showCode;
            set => SetProperty(ref _showCode, value);
        }

        public OTPFactory Generator
        {
            get => _generator;
            set
            {
                // ShowCode is set before the generator is stored, and it is true exactly when a
                // non-null generator is assigned.
                ShowCode = value != null;
                SetProperty(ref _generator, value);
            }
        }

        public AsyncCommand CopyCodeCommand { get; }

        public ResultViewModel()
        {
            CopyCodeCommand = new AsyncCommand(async () =>
            {
                await Clipboard.SetTextAsync(Generator.CurrentCode.GetCode("000000"));
                AppService.Current.SendToast("Code copied to the clipboard");
            });
        }

        readonly IDataStore<CredentialModel> credentials = DependencyService.Get<IDataStore<CredentialModel>>();
        readonly IDataStore<OTPConfiguration> otps = DependencyService.Get<IDataStore<OTPConfiguration>>();

        async void LoadData()
        {
            var credential = await credentials.GetItemAsync(Id);

            // Takes the first match only. The issuer is checked with Contains, not equality, so a
            // credential named "Example Mail" with login "user1" matches an entry with issuer
            // "Example" and account "user1".
            var otp = (await otps.GetItemsAsync()).ToList().FirstOrDefault(i => credential.Name.Contains(i.IssuerLabel) && i.AccountName == credential.Login);
            if (otp != null)
            {
                Generator = new OTPFactory(otp, 10);
            }
        }

    }
}
