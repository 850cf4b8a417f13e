/*
 * Turns the text of a scanned QR code into one of three actions, chosen by the link type the URI
 * parser reports: moving to an in-app route, setting the transmission target, or adding a one-time
 * password entry after a duplicate check. IsBusy drops scans that arrive while one is still being
 * handled. The finally block clears it after success, early return or failure alike. Any exception
 * while parsing or acting produces the same generic toast.
 */
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.Views;
using SimpleOTP.Models;
using System.Linq;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    /// <summary>
    /// Handles all scannable link types: in-app navigation, receivers to send to and one-time
    /// password entries.
    /// </summary>
    public class ScanViewModel : BaseViewModel
    {
        public AsyncCommand<ZXing.Result> ScanResultCommand { get; }
        public string ServiceLink => SettingsService.DefaultEndpointHost;
        public string ServiceHref => "https://" + SettingsService.DefaultEndpointHost + "/";

        public ScanViewModel() : base()
        {
            ScanResultCommand = new AsyncCommand<ZXing.Result>(ProcessScanResult);
        }

        async System.Threading.Tasks.Task ProcessScanResult(ZXing.Result result)
        {
            if (IsBusy || result == null) 
                return;

            try
            {
                IsBusy = true;
                // Every link kind is accepted here, unlike the one-time password scan page.
                var linkType = Services.UriParser.ProcessUri(result.Text, out var data, false);

                // Link types without a case here are parsed and then ignored, with no toast or
                // navigation.
                switch (linkType)
                {
                    case LinkType.Navigation:
                        await Shell.Current.GoToAsync(data as string);
                        break;

                    case LinkType.TargetConfiguration:
                        // Setting the target is the only action for a receiver link; no
                        // navigation follows.
                        TransmissionService.Target = (ReceiverInfo)data;
                        break;

                    case LinkType.OtpConfiguration:
                        var config = (OTPConfiguration)data;

                        var dataStore = DependencyService.Get<IDataStore<OTPConfiguration>>();
                        // An entry counts as a duplicate only when both issuer label and account
                        // name match exactly; the secret is not compared.
                        var duplicate = (await dataStore.GetItemsAsync()).Any(i => i.IssuerLabel == config.IssuerLabel && i.AccountName == config.AccountName);
                        if (duplicate)
                        {
                            // A duplicate the user declines stays one, cancelling the add.
                            duplicate = !await Device.InvokeOnMainThreadAsync(async() => await Application.Current.MainPage.DisplayAlert("You've already added this service", "We found another one-time password with for this account on your device. Add it anyway?", "Yes", "No"));
                        }

                        // This return still runs the finally block, so IsBusy is cleared when the
                        // user declines a duplicate.
                        if (duplicate)
                            return;

                        await dataStore.AddItemAsync(config);
                        await Device.InvokeOnMainThreadAsync(async () => 
                        {
                            // The absolute route opens the new entry's page on top of the
                            // authenticator list, passing its id, wherever the scan page was
                            // opened from.
                            await Shell.Current.GoToAsync($"//{nameof(AuthenticatorView)}/{nameof(OtpConfigurationView)}?id={config.Id}");
                        });
                        break;
                }
            }
            catch
            {
                await Device.InvokeOnMainThreadAsync(() => 
                {
                    AppService.Current.SendToast("Provided link is invalid. Please try again");
                });
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
