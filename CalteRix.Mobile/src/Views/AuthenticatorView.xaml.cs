/*
 * Loads the page's compiled XAML, then forwards each appearance of the page to its bound
 * authenticator view model.
 */
using CalteRix.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticatorView : ContentPage
    {
        public AuthenticatorView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // BindingContext must already be an AuthenticatorViewModel here, or the as-cast yields
            // null and the call throws.
            base.OnAppearing();
            (BindingContext as AuthenticatorViewModel).OnAppearing();
        }
    }
}
