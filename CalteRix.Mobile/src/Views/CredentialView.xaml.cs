/*
 * Code-behind for a XAML-compiled view that only loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CredentialView
    {
        public CredentialView()
        {
            // Builds the XAML-declared controls; skipping it leaves the view empty.
            InitializeComponent();
        }
    }
}
