using CalteRix.Mobile.Services;
using SimpleOTP.Models;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    /// <summary>
    /// Handles QR scans that must be one-time password configurations; the parser refuses any
    /// other link type before the cast below.
    /// </summary>
    public class OtpScanViewModel : BaseViewModel
    {
        public AsyncCommand<ZXing.Result> ScanResultCommand { get; }

        public OtpScanViewModel() : base()
        {
            ScanResultCommand = new AsyncCommand<ZXing.Result>(async (result) =>
            {
                // IsBusy drops repeated scan frames while one result is still being processed.
                if (IsBusy || result == null)
                    return;

                try
                {
                    IsBusy = true;
                    // Only otpauth links are accepted here, so the resulting data is an
                    // OTPConfiguration.
                    Services.UriParser.ProcessUri(result.Text, out var data, otpOnly: true);
                    var config = (OTPConfiguration)data;

                    var dataStore = DependencyService.Get<IDataStore<OTPConfiguration>>();
                    // Duplicates are matched on issuer and account name only, not on the secret.
                    var duplicate = (await dataStore.GetItemsAsync()).Any(i => i.IssuerLabel == config.IssuerLabel && i.AccountName == config.AccountName);
                    if (duplicate)
                    {
                        // A duplicate the user declines stays one, which aborts the add.
                        duplicate = !await Device.InvokeOnMainThreadAsync(async () => await Application.Current.MainPage.DisplayAlert("You've already added this service", "We found another one-time password for this account on your device. Add it anyway?", "Yes", "No"));
                    }

                    if (duplicate)
                        return;

                    await dataStore.AddItemAsync(config);
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        // Relative route: goes back one level, then opens the new entry's editor.
                        await Shell.Current.GoToAsync($"../{nameof(Views.OtpConfigurationView)}?id={config.Id}");
                    });
                }
                catch (Exception e) when(e is UriFormatException || e is ArgumentNullException || e is ArgumentException)
                {
                    await Device.InvokeOnMainThreadAsync(() => AppService.Current.SendToast(e.Message));
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
    }
}
