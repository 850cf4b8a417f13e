// Stand-in for Xamarin.Essentials' Browser (its netstandard build only throws): there is no system
// browser here, so the address it would open is printed.
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public enum BrowserTitleMode
    {
        Default,
        Show,
        Hide
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public Color? PreferredControlColor { get; set; }
        public Color? PreferredToolbarColor { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            Console.WriteLine($"Browser: {uri.AbsoluteUri}");
            return Task.CompletedTask;
        }
    }
}
