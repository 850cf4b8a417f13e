using CalteRix.Mobile.Helpers;

using Xamarin.CommunityToolkit.ObjectModel;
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
    }
}
