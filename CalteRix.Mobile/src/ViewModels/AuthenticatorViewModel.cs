using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using CalteRix.Mobile.Services;
using SimpleOTP;
using SimpleOTP.Models;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    public class AuthenticatorViewModel : BaseViewModel
    {
        private readonly IDataStore<OTPConfiguration> _store = DependencyService.Get<IDataStore<OTPConfiguration>>();

        /// <summary>
        /// Reference to the currently selected item on the list
        /// </summary>
        private OTPFactory _selectedItem;

        private string _searchQuery;

        /// <summary>
        /// The list of configurations
        /// </summary>
        public ObservableRangeCollection<OTPFactory> Configurations { get; } = new();

        /// <summary>
        /// Selected item from the list is bound here
        /// </summary>
        public OTPFactory SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        /// <summary>
        /// The query to search by
        /// </summary>
        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                SetProperty(ref _searchQuery, value);
                // Every assignment re-runs the search, so setting the same text again still
                // reloads the list from the store.
                Search(value);
            }
        }

        /// <summary>
        /// Command to copy a code to the clip board
        /// </summary>
        public AsyncCommand<OTPCode> CopyCodeCommand { get; } = new(async code =>
        {
            // The code is read at the moment of the tap, so the clipboard holds the code valid at
            // that time.
            await Clipboard.SetTextAsync(code.GetCode());
            AppService.Current.SendToast("Code copied to the clipboard");
        });

        /// <summary>
        /// Command for when an item on the list is selected
        /// </summary>
        public AsyncCommand ItemSelectedCommand { get; }

        public AuthenticatorViewModel()
        {
            ItemSelectedCommand = new AsyncCommand(ItemSelected);
        }

        public void OnAppearing()
        {
            // Assigning an empty query reloads every entry, since any issuer or account name
            // contains the empty string.
            SearchQuery = string.Empty;
        }

        /// <summary>
        /// Navigate to the details page for a selected item
        /// </summary>
        /// <returns></returns>
        private async Task ItemSelected()
        {
            if (SelectedItem is null)
                return;

            // The id is read before SelectedItem is cleared, because clearing it makes
            // SelectedItem null.
            var id = SelectedItem.Configuration.Id.ToString();
            // reset selected item to unselect it
            SelectedItem = null;

            await Shell.Current.GoToAsync($"OtpConfigurationView?id={id}");
        }

        /// <summary>
        /// Searches for the query and updates the list
        /// </summary>
        /// <param name="query"></param>
        private async void Search(string query)
        {
            // trim whitespaces and convert to lowercase
            query = query.Trim().ToLowerInvariant();

            // Each match gets a fresh OTPFactory built with 10, so the whole list is rebuilt on
            // every keystroke.
            var items = (await _store.GetItemsAsync())
                // only if the query shows on the issuer or account name 
                .Where(i => i.IssuerLabel.ToLowerInvariant().Contains(query) || i.AccountName.ToLowerInvariant().Contains(query))
                // create the OTP to expose the code
                .Select(i => new OTPFactory(i, 10))
                // store it in a runtime array
                .ToArray();

            // clear the list before updating it, otherwise Windows will insert new items and create a weird effect
            Configurations.Clear();
            // The items are added in one range call after the clear, so the list gets one add
            // notification rather than one per item.
            Configurations.AddRange(items, NotifyCollectionChangedAction.Add);
        }
    }
}
