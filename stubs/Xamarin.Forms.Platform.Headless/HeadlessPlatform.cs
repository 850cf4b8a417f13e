// Stand-in for the Xamarin.Forms Android platform (no Android here): what its renderers do for the
// app's pages, without drawing them. Platform services for Device, system resources, the
// application started with its main page enabled, alerts and action sheets printed and answered
// from a queue the host fills (cancelled when it is empty), and the page of the shown ShellContent
// created after every Shell navigation; the main page is sent Appearing, and Shell passes that on.
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Headless
{
    public static class HeadlessPlatform
    {
        private static readonly object _subscriber = new object();
        private static readonly PlatformServices _services = new PlatformServices();
        private static bool _initialized;

        /// <summary>
        /// What the user answers to the next alerts and action sheets, by button text.
        /// </summary>
        public static Queue<string> Answers { get; } = new Queue<string>();

        public static void Init()
        {
            if (_initialized)
                return;

            _initialized = true;
            Device.PlatformServices = _services;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            MessagingCenter.Subscribe<Page, AlertArguments>(_subscriber, Page.AlertSignalName, (_, args) =>
            {
                var answer = NextAnswer($"Alert: {args.Title} - {args.Message} [{args.Accept}/{args.Cancel}]");
                args.SetResult(answer != null && answer == args.Accept);
            });

            MessagingCenter.Subscribe<Page, ActionSheetArguments>(_subscriber, Page.ActionSheetSignalName, (_, args) =>
            {
                var answer = NextAnswer($"Action sheet: {args.Title} [{string.Join("/", args.Buttons)}]");
                args.SetResult(answer ?? args.Cancel);
            });
        }

        /// <summary>
        /// Starts the application and shows its main page, as the platform's activity does.
        /// </summary>
        public static void LoadApplication(Application application)
        {
            _services.MainThread = Thread.CurrentThread;
            Application.Current = application;
            application.SendStart();

            var mainPage = application.MainPage;
            mainPage.IsPlatformEnabled = true;

            if (mainPage is Shell shell)
            {
                shell.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentState))
                        CreateShownContent(shell);
                };
                CreateShownContent(shell);
            }

            mainPage.SendAppearing();
            RunPending();
        }

        /// <summary>
        /// Runs what was posted to the main thread; the host calls it from that thread, as the
        /// looper would run it between events.
        /// </summary>
        public static void RunPending() => _services.RunPending();

        private static string NextAnswer(string prompt)
        {
            var answer = Answers.Count > 0 ? Answers.Dequeue() : null;
            Console.WriteLine($"{prompt} -> {answer ?? "cancelled"}");
            return answer;
        }

        /// <summary>
        /// The renderers create the page of the ShellContent being shown; Shell then sends it
        /// Appearing. A shell that is no longer the main page is not on screen.
        /// </summary>
        private static void CreateShownContent(Shell shell)
        {
            if (shell == Application.Current.MainPage && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                content.GetOrCreateContent();
        }
    }
}
