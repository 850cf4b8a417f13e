/*
 * Keeps the launch link in a static property, registers two data stores with the dependency
 * service, and on start begins analytics and crash reporting, applies the color scheme, then sets
 * the shell as the main page.
 */
using CalteRix.Mobile.Services;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static string Link { get; private set; }

        public App(string uri = "")
        {
            InitializeComponent();

            // Static so any page can read it; empty when the app starts without a link.
            Link = uri;
            
            // Registered in the constructor, before OnStart builds the shell, so its pages can
            // resolve these stores.
            DependencyService.Register<CredentialDataStore>();
            DependencyService.Register<AuthenticatorDataStore>();
        }

        protected override void OnStart()
        {
            AppCenter.Start(Config.AppCenterSecret, typeof(Analytics), typeof(Crashes));
            SettingsService.ApplyColorScheme();
            // Created after the color scheme is applied.
            MainPage = new AppShell();
        }
    }
}
