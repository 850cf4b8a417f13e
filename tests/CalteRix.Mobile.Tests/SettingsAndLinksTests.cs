/*
 * Checks the settings page, the about link, the in-app browser and link handling on the scan tab.
 * Each test starts from a fresh install with Authenticator as the startup page. The settings test
 * drives the real controls found in the page tree and reads the results back from SettingsService
 * and Application.Current. The Toolbar helper runs a toolbar item's command with its parameter, as
 * a tap would.
 */
using System.Linq;
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Services;
using CalteRix.Mobile.ViewModels;
using CalteRix.Mobile.Views;
using Plugin.Fingerprint;
using Xamarin.Forms;
using Xunit;
using static CalteRix.Mobile.Tests.AppHarness;

namespace CalteRix.Mobile.Tests
{
    public class SettingsAndLinksTests
    {
        public SettingsAndLinksTests()
        {
            FreshInstall();
            SettingsService.StartupPage = StartupPage.Authenticator;
        }

        /// <summary>
        /// Single throws unless exactly one toolbar item has this text, so a missing or duplicated
        /// item fails the test.
        /// </summary>
        private static void Toolbar(string text)
        {
            var item = CurrentPage.ToolbarItems.Single(i => i.Text == text);
            item.Command.Execute(item.CommandParameter);
        }

        [Fact]
        public void SettingsPageControlsChangeTheirSettings()
        {
            // Set before Start so the settings page offers the biometrics option.
            CrossFingerprint.Current.IsAvailable = true;
            Start();
            WaitUntil(() => Location == "//AuthenticatorView");
            Toolbar("Settings");
            var settings = ViewModel<SettingsViewModel>();
            var page = CurrentPage;
            Assert.True(settings.ShowBiometrics);
            Assert.Contains(Find<Label>(page), l => l.Text == "Version 1.0.0 (1)");

            // Checking a radio button changes both the stored scheme string and the applied theme;
            // "system" maps to OSAppTheme.Unspecified.
            Find<RadioButton>(page).Single(r => (string)r.Value == "dark").IsChecked = true;
            Assert.Equal(("dark", OSAppTheme.Dark), (SettingsService.ColorScheme, Application.Current.UserAppTheme));
            Find<RadioButton>(page).Single(r => (string)r.Value == "system").IsChecked = true;
            Assert.Equal(OSAppTheme.Unspecified, Application.Current.UserAppTheme);

            // The switches are taken in page order: biometrics, Azure authentication, then
            // analytics, as the asserts below show.
            var switches = Find<Switch>(page).ToArray();
            switches[0].IsToggled = true;
            switches[1].IsToggled = true;
            switches[2].IsToggled = false;
            Assert.True(SettingsService.RequireBiometrics);
            Assert.True(SettingsService.UseAzureAuthentication);
            Assert.False(SettingsService.AllowAnalytics);
            // The toggled command is expected to turn analytics back on and to set the switch to
            // match.
            settings.AllowAnalyticsToggledCommand.Execute(null);
            Assert.True(switches[2].IsToggled && SettingsService.AllowAnalytics);

            // Picker index 1 maps to StartupPage.Credentials.
            Find<Picker>(page).Single().SelectedIndex = 1;
            Assert.Equal(StartupPage.Credentials, SettingsService.StartupPage);

            // Editing the entry stores the host at once and shows the change warning; the reset
            // button restores "endpoint.example" both in the view model and in settings, and hides
            // itself.
            Find<Entry>(page).Single().Text = "localhost:1234";
            Assert.Equal("localhost:1234", SettingsService.DefaultEndpointHost);
            Assert.True(settings.ShowHostChangeWarning);
            Find<Button>(page).Single(b => b.Text == "Reset to default").Command.Execute(null);
            Assert.Equal(("endpoint.example", "endpoint.example"), (settings.BaseHost, SettingsService.DefaultEndpointHost));
            Assert.False(settings.ShowHostReset);
        }

        [Fact]
        public void StoredThemeIsAppliedAtStart()
        {
            // Stored before Start, so the theme is expected to be applied during startup.
            SettingsService.ColorScheme = "light";
            Start();

            Assert.Equal(OSAppTheme.Light, Application.Current.UserAppTheme);
        }

        [Fact]
        public void AboutOpensTheAboutAddressWithTheVersion()
        {
            Start();
            WaitUntil(() => Location == "//AuthenticatorView");

            Toolbar("About");

            // The version "1.0.0 (1)" travels in the query string with its space encoded as %20.
            Assert.Contains("Browser: https://endpoint.example/about?appVersion=1.0.0%20(1)", Output);
        }

        [Fact]
        public void InAppBrowserKeepsItsPageOpensOthersOutsideAndClosesOnTheBaseAddress()
        {
            Start();
            ViewModel<AuthenticatorViewModel>().OpenBrowserView.Execute("https://endpoint.example/privacy");
            // The browser view is pushed modally, wrapped in a NavigationPage.
            var browser = (BrowserView)((NavigationPage)CurrentPage).CurrentPage;
            IWebViewController webView = Find<WebView>(browser).Single();

            // Raises Navigating through IWebViewController the way a WebView would, and returns
            // whether the page cancelled the navigation.
            bool Navigate(string url)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, url);
                webView.SendNavigating(args);
                return args.Cancel;
            }

            // Its own address loads in place; another host is cancelled, opened in the external
            // browser, and the modal stays open; the base address is cancelled and closes the
            // modal.
            Assert.False(Navigate("https://endpoint.example/privacy"));
            Assert.True(Navigate("https://other.example/page"));
            Assert.Contains("Browser: https://other.example/page", Output);
            Assert.Single(Shell.Current.Navigation.ModalStack);

            Assert.True(Navigate("https://endpoint.example/"));
            WaitUntil(() => Shell.Current.Navigation.ModalStack.Count == 0);
        }

        [Fact]
        public void ScanTabFollowsNavigationLinksAndRefusesText()
        {
            SettingsService.StartupPage = StartupPage.Scanner;
            Start();
            WaitUntil(() => Location == "//ScanView");

            Scan("ezl://navigate//AuthenticatorView");
            WaitUntil(() => Location == "//AuthenticatorView");

            Shell.Current.GoToAsync("//ScanView");
            // Plain text is not a link, so a toast is expected instead of navigation.
            Scan("hello there");
            Assert.Contains("Toast: Provided link is invalid. Please try again", Output);
        }
    }
}
