// Stand-in for Microsoft.AppCenter, its Analytics and Crashes (the packages are not served here,
// and there is no App Center service to send to): started services print what they would send;
// calls before Start are ignored, as the SDK does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly HashSet<Type> _started = new HashSet<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            foreach (var service in services)
                _started.Add(service);
        }

        internal static void Send(Type service, string text, IDictionary<string, string> properties)
        {
            if (!_started.Contains(service))
                return;

            var details = properties is null ? string.Empty : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Console.WriteLine($"{service.Name}: {text}{details}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenter.Send(typeof(Analytics), name, properties);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            AppCenter.Send(typeof(Crashes), $"{exception.GetType().Name}: {exception.Message}", properties);
    }
}
