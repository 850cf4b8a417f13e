/*
 * Wires the app's Shell navigation to TransmissionService events. Routes are registered so pages
 * can be opened by name. A data request opens the credential list tab for credential data and the
 * scan tab for anything else. A started transmission pushes the processing page, and completion
 * replaces it with the result page.
 */
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();

            Routing.RegisterRoute("SettingsView", typeof(SettingsView));
            Routing.RegisterRoute("ResultView", typeof(ResultView));
            Routing.RegisterRoute("ProcessingView", typeof(ProcessingView));
            Routing.RegisterRoute("OtpScanView", typeof(OtpScanView));
            Routing.RegisterRoute("OtpConfigurationView", typeof(OtpConfigurationView));
            Routing.RegisterRoute("CredentialView", typeof(CredentialView));
            Routing.RegisterRoute("CredentialEditView", typeof(CredentialEditView));

            // The events may be raised off the UI thread, so each handler switches to the main
            // thread before navigating.
            TransmissionService.DataRequested += async (_, e) =>
            {
                await Device.InvokeOnMainThreadAsync(() => { OnDataRequested(e); });
            };

            TransmissionService.TransmissionStarted += async (s, e) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await GoToAsync(nameof(ProcessingView)); 
                });
            };
            TransmissionService.TransmissionCompleted += async (s, e) =>
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // The "../" pops ProcessingView first, so the result page takes its place; an
                    // id of 7 yields "../ResultView?id=7".
                    await GoToAsync($"../{nameof(ResultView)}?id={e.Id}");
                });
            };
        }

        private async void OnDataRequested(Type targetType)
        {
            // Only CredentialModel goes to the credential list; any other type, including null,
            // falls through to the scan tab.
            if (targetType == typeof(CredentialModel))
            {
                string target = string.IsNullOrEmpty(TransmissionService.Target.Target) ? string.Empty : "?target=" + Uri.EscapeDataString(TransmissionService.Target.Target);
                // The "///" prefix makes the route absolute: it switches to the tab and drops any
                // pushed pages. The target query is added, escaped, only when a target is set.
                await GoToAsync($"///{nameof(CredentialListView)}{target}");
            }
            else
            {
                await GoToAsync($"///{nameof(ScanView)}");
            }
        }
    }
}
