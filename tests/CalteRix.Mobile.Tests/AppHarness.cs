using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalteRix.Mobile.Example;
using CalteRix.Mobile.Services;
using Plugin.Fingerprint;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Headless;
using Xunit;
using ZXing.Net.Mobile.Forms;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalteRix.Mobile.Tests
{
    /// <summary>
    /// Starts the app as a fresh install through the example's host and acts as its user.
    /// </summary>
    public static class AppHarness
    {
        private static readonly StringWriter _output = new StringWriter();
        private static readonly TextWriter _console = Console.Out;

        static AppHarness()
        {
            Console.SetOut(new TeeWriter(_console, _output));
        }

        /// <summary>
        /// What the app and the stand-ins printed since the last start.
        /// </summary>
        public static string Output
        {
            get
            {
                RunPending();
                lock (_output)
                    return _output.ToString();
            }
        }

        public static string Location
        {
            get
            {
                RunPending();
                return Shell.Current.CurrentState.Location.ToString();
            }
        }

        public static Page CurrentPage => Shell.Current.Navigation.ModalStack.LastOrDefault() ?? Shell.Current.CurrentPage;

        public static void FreshInstall()
        {
            Preferences.Clear();
            SecureStorage.RemoveAll();
            TransmissionService.Target = null;
            TransmissionService.Credential = null;
            HeadlessPlatform.Answers.Clear();
            CrossFingerprint.Current.IsAvailable = false;
            CrossFingerprint.Current.AcceptsFinger = false;
            FilePicker.PickedFile = null;
            ClearOutput();
        }

        public static void ClearOutput()
        {
            lock (_output)
                _output.GetStringBuilder().Clear();
        }

        /// <summary>
        /// Starts the app; with the privacy policy accepted it passes the welcome page.
        /// </summary>
        public static App Start(string link = "", bool privacyAccepted = true)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            SettingsService.PrivacyPolicyAccepted = privacyAccepted;
            return MobileHost.Start(link);
        }

        public static T ViewModel<T>() where T : class
        {
            WaitUntil(() => CurrentPage?.BindingContext is T);
            return (T)CurrentPage.BindingContext;
        }

        public static void Answer(params string[] answers)
        {
            foreach (var answer in answers)
                HeadlessPlatform.Answers.Enqueue(answer);
        }

        /// <summary>
        /// Shows the text as a QR code to the scanner on the current page.
        /// </summary>
        public static void Scan(string text)
        {
            RunPending();
            Find<ZXingScannerView>(CurrentPage).Single().RaiseScanResult(text);
        }

        /// <summary>
        /// Runs the app's posted work; the test thread is the app's main thread, and like the
        /// example it has no synchronization context, so the app's async work is not the test's.
        /// </summary>
        private static void RunPending()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            HeadlessPlatform.RunPending();
        }

        public static IEnumerable<T> Find<T>(Element element)
        {
            if (element is T found)
                yield return found;

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Find<T>(child))
                    yield return descendant;
            }
        }

        public static void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            RunPending();
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException($"Still at {Location}; output:\n{Output}");
                Thread.Sleep(20);
                RunPending();
            }
        }

        private class TeeWriter : TextWriter
        {
            private readonly TextWriter _first;
            private readonly TextWriter _second;

            public TeeWriter(TextWriter first, TextWriter second)
            {
                _first = first;
                _second = second;
            }

            public override System.Text.Encoding Encoding => _first.Encoding;

            public override void Write(char value)
            {
                _first.Write(value);
                lock (_second)
                    _second.Write(value);
            }

            public override void WriteLine(string value)
            {
                _first.WriteLine(value);
                lock (_second)
                    _second.WriteLine(value);
            }
        }
    }
}
