/*
 * Base for the view models: SetProperty stores a value and raises a change notification only when
 * it differs. The shared commands navigate through Shell, open links in the system browser styled
 * with the NeutralPrimary and White resource colors, or push a BrowserView page modally. Version
 * is read from AppService on every access.
 */
using CalteRix.Mobile.Services;
using CalteRix.Mobile.Views;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    public class BaseViewModel : BindableObject
    {
        private bool _isBusy = false;

        public string Version { get { return AppService.Current.GetVersion(); } }

        /// <summary>
        /// ".." is Shell's relative route one level back; each view model instance builds its own
        /// copies of these commands.
        /// </summary>
        public ICommand GoBack { get; } = new Command(async () => { await Shell.Current.GoToAsync(".."); });

        public IAsyncCommand<string> Navigate { get; } = new AsyncCommand<string>(async (path) => await Shell.Current.GoToAsync(path));

        public IAsyncCommand<string> OpenUri { get; } = new AsyncCommand<string>(async (uri) => await OpenLink(uri));

        public IAsyncCommand<string> OpenBrowserView { get; } = new AsyncCommand<string>(async (url) => await Shell.Current.Navigation.PushModalAsync(new NavigationPage(new BrowserView(url))));

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Returns false and raises nothing when the default comparer finds the values equal;
        /// otherwise onChanged runs before PropertyChanged, whose name CallerMemberName fills from
        /// the calling property.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;
            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        private static async Task OpenLink(string uri)
        {
            BrowserLaunchOptions options = new()
            {
                LaunchMode = BrowserLaunchMode.SystemPreferred,
                PreferredControlColor = (Color)Application.Current.Resources["NeutralPrimary"],
                PreferredToolbarColor = (Color)Application.Current.Resources["White"],
                TitleMode = BrowserTitleMode.Hide
            };
            // new Uri accepts only an absolute, well-formed address and throws on anything else.
            await Browser.OpenAsync(new Uri(uri), options);
        }
    }
}
