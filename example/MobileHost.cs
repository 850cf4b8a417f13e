using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using CalteRix.Mobile.Droid.Services;
using CalteRix.Mobile.Services;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Headless;

namespace CalteRix.Mobile.Example
{
    /// <summary>
    /// Does the Android host's part: the platform, the Android services, and the app started with
    /// the link it was opened with.
    /// </summary>
    public static class MobileHost
    {
        public static App Start(string link)
        {
            HeadlessPlatform.Init();
            Android.App.Application.Context = new Context("com.calterix.mobile", new PackageInfo { VersionName = "1.0.0", LongVersionCode = 1 });
            CrossCurrentActivity.Current.Activity = new Activity();
            DependencyService.Register<IAppService, AndroidAppService>();

            var app = new App(link);
            HeadlessPlatform.LoadApplication(app);
            Console.WriteLine($"Shell is at {Shell.Current.CurrentState.Location}");
            return app;
        }

        public static void Main(string[] args)
        {
            Start(args.FirstOrDefault() ?? string.Empty);
        }
    }
}
