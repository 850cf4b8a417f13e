// Part of the headless stand-in for the Xamarin.Forms Android platform: the services Device asks
// the platform for. The main thread is the host's; work posted to it waits until the host runs
// what is pending, as a looper does.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Headless
{
    internal class PlatformServices : IPlatformServices
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly ConcurrentQueue<Action> _pending = new ConcurrentQueue<Action>();

        internal Thread MainThread { get; set; }

        public bool IsInvokeRequired => Thread.CurrentThread != MainThread;

        /// <summary>
        /// The theme is fixed at Light here, whereas the Android platform reads it from the
        /// device's UI mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => _pending.Enqueue(action);

        /// <summary>
        /// Runs the posted work, and the work that it posts, on the calling thread.
        /// </summary>
        internal void RunPending()
        {
            while (_pending.TryDequeue(out var action))
                action();
        }

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using var md5 = MD5.Create();
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", string.Empty);
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small or NamedSize.Caption => 12,
            NamedSize.Medium or NamedSize.Subtitle => 16,
            NamedSize.Large => 20,
            NamedSize.Title => 22,
            NamedSize.Header => 24,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _client.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the headless platform");

        public void OpenUriAction(Uri uri) => Console.WriteLine($"Browser: {uri.AbsoluteUri}");

        /// <summary>
        /// The callback runs on a thread-pool timer here, not on the main thread as the Android
        /// platform's handler-based timer does.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null, interval, interval);
        }

        public void QuitApplication() => Console.WriteLine("Application quit");

        /// <summary>
        /// Every view measures zero by zero here, whereas the Android platform measures the native
        /// view its renderer made.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        private class TimerTicker : Ticker
        {
            private Timer _timer;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => SendSignals(), null, 0, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
