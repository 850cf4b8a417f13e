using CalteRix.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CredentialListView : ContentPage
    {
        public CredentialListView()
        {
            // InitializeComponent also creates the CredentialListViewModel declared as
            // BindingContext in XAML.
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the list each time the page shows, keeping the current search.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as CredentialListViewModel).OnAppearing();
        }
    }
}
