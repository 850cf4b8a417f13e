/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CredentialEditView : ContentPage
    {
        public CredentialEditView()
        {
            // Builds the controls declared in the XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
