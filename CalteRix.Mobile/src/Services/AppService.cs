/*
 * Resolves the platform's IAppService through Xamarin.Forms DependencyService on every access.
 */
using Xamarin.Forms;

namespace CalteRix.Mobile.Services
{
    public static class AppService
    {
        public static IAppService Current => DependencyService.Get<IAppService>();
    }
}
