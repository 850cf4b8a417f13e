/*
 * Backs the credential list: each change to SearchQuery or SortMode, and each OnAppearing, reruns
 * Search. Search reloads all credentials from the IDataStore, filters them by the query and
 * refills Credentials in the chosen order. A "target" query value from Shell navigation arrives as
 * SearchQuery and filters at once. SortMode starts from SettingsService and is written back there
 * on change. Selecting an item opens its details page, and SendCommand hands a credential to
 * TransmissionService.
 */
using CalteRix.Mobile.Enums;
using CalteRix.Mobile.Models;
using CalteRix.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace CalteRix.Mobile.ViewModels
{
    [QueryProperty(nameof(SearchQuery), "target")]
    public class CredentialListViewModel : BaseViewModel
    {
        private CredentialModel _selectedItem;

        /// <summary>
        /// Only stores the credential in TransmissionService's static Credential property; nothing
        /// else happens here.
        /// </summary>
        public Command<CredentialModel> SendCommand { get; } = new Command<CredentialModel>((data) => TransmissionService.Credential = data);

        public CredentialModel SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                SetProperty(ref _searchQuery, value);
                // Search runs even when the value is unchanged, since SetProperty's result is not
                // checked.
                Search(value);
            }
        }

        public SortBy SortMode
        {
            get => _sortMode;
            set
            {
                SetProperty(ref _sortMode, value);
                // The choice is persisted before the list is rebuilt with it.
                SettingsService.OrderCredentials = value;
                Search(SearchQuery);
            }
        }

        public AsyncCommand ItemSelectedCommand { get; }

        public AsyncCommand SortCommand { get; }

        private readonly IDataStore<CredentialModel> _store = DependencyService.Get<IDataStore<CredentialModel>>();

        public ObservableRangeCollection<CredentialModel> Credentials { get; } = new ObservableRangeCollection<CredentialModel>();

        private string _searchQuery = string.Empty;
        private SortBy _sortMode = SettingsService.OrderCredentials;

        public CredentialListViewModel()
        {
            SortCommand = new AsyncCommand(async () =>
            {
                // Option positions must match the numeric SortBy values, because the chosen index
                // is cast straight back to SortBy.
                List<string> options = new List<string>() {
                    "Most used",
                    "Name (from A to Z)",
                    "Name (from Z to A)",
                    "Creation date (oldest first)",
                    "Creation date (newest first)",
                    "Login (from A to Z)",
                    "Login (from Z to A)",
                };
                options[Math.Clamp((int)SortMode, 0, options.Count)] += " (current)";
                string action = await Application.Current.MainPage.DisplayActionSheet("Sort by", "Cancel", null, options.ToArray());
                // Cancel or a dismissed sheet gives no matching option, so the mode stays as it
                // is. The marked current option still matches because action is compared with the
                // edited list.
                if (string.IsNullOrWhiteSpace(action) || !options.Contains(action)) return;
                SortMode = (SortBy)options.IndexOf(action);
            });

            ItemSelectedCommand = new AsyncCommand(ItemSelected);
        }

        public void OnAppearing()
        {
            // Rerunning the search on appearance picks up credentials added or edited on other
            // pages.
            Search(SearchQuery);
        }

        private async Task ItemSelected()
        {
            if (SelectedItem == null) return;
            // The id is read before SelectedItem is cleared, since afterwards it is null.
            string id = SelectedItem.Id;
            SelectedItem = null;
            await Shell.Current.GoToAsync($"CredentialView?id={id}");
        }

        /// <summary>
        /// Async void: each call reloads from the store and replaces the whole list, unless the
        /// query changed meanwhile. Matching is case-insensitive on trimmed text, so " Mail "
        /// becomes "mail" and matches "Gmail"; an empty query matches everything.
        /// </summary>
        private async void Search(string query)
        {
            query ??= string.Empty;
            query = query.Trim().ToLowerInvariant();
            // TargetResource and Login may be null and then count as no match.
            IEnumerable<CredentialModel> searchResults = (await _store.GetItemsAsync()).Where(
                (i) =>
                    i.Name.ToLowerInvariant().Contains(query)
                    || (i.TargetResource?.ToLowerInvariant().Contains(query) ?? false)
                    || (i.Login?.ToLowerInvariant().Contains(query) ?? false)
            );
            // A search that finishes after a newer query was typed leaves the list to that one.
            if (query != (SearchQuery ?? string.Empty).Trim().ToLowerInvariant())
                return;
            Credentials.Clear();
            Credentials.AddRange(SortMode switch
            {
                SortBy.MostUsed => searchResults.OrderByDescending((i) => i.UseCount).ThenBy((i) => i.Name),
                SortBy.NameZA => searchResults.OrderByDescending((i) => i.Name).ThenBy((i) => i.Login),
                SortBy.CreationDateOldFirst => searchResults,
                SortBy.CreationDateNewFirst => searchResults.Reverse(),
                SortBy.LoginAZ => searchResults.OrderBy((i) => i.Login).ThenBy((i) => i.Name),
                SortBy.LoginZA => searchResults.OrderByDescending((i) => i.Login).ThenBy((i) => i.Name),
                _ => searchResults.OrderBy((i) => i.Name).ThenBy((i) => i.Login),
            });
        }
    }
}
