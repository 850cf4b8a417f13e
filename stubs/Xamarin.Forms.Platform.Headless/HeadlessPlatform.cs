// Stand-in for the Xamarin.Forms Android platform (no Android here): what its renderers do for the
// app's pages, without drawing them. Platform services for Device, system resources, the
// application started with its main page enabled, alerts and action sheets printed and answered
// from a queue the host fills (cancelled when it is empty), and after every Shell navigation the
// shown page created and sent Appearing, the page it covers Disappearing.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Headless
{
    public static class HeadlessPlatform
    {
        private static readonly object _subscriber = new object();
        private static bool _initialized;
        private static Page _shownPage;

        /// <summary>
        /// What the user answers to the next alerts and action sheets, by button text.
        /// </summary>
        public static Queue<string> Answers { get; } = new Queue<string>();

        public static void Init()
        {
            if (_initialized)
                return;

            _initialized = true;
            Device.PlatformServices = new PlatformServices();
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
            Application.Current = application;
            _shownPage = null;
            application.SendStart();

            var mainPage = application.MainPage;
            mainPage.IsPlatformEnabled = true;

            if (mainPage is Shell shell)
            {
                shell.Navigated += (_, __) => ShowCurrentPage(shell);
                ShowCurrentPage(shell);
            }
            else
            {
                Show(mainPage);
            }
        }

        private static string NextAnswer(string prompt)
        {
            var answer = Answers.Count > 0 ? Answers.Dequeue() : null;
            Console.WriteLine($"{prompt} -> {answer ?? "cancelled"}");
            return answer;
        }

        private static void ShowCurrentPage(Shell shell)
        {
            if (shell != Application.Current?.MainPage)
                return;

            if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
                content.GetOrCreateContent();

            Show(shell.Navigation.ModalStack.LastOrDefault() ?? shell.CurrentPage);
        }

        private static void Show(Page page)
        {
            if (page == _shownPage)
                return;

            _shownPage?.SendDisappearing();
            _shownPage = page;

            if (page is null)
                return;

            page.IsPlatformEnabled = true;
            page.SendAppearing();
        }
    }
}
