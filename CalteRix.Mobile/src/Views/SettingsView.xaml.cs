using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsView : ContentPage
    {
        public SettingsView()
        {
            // Also creates the SettingsViewModel that the XAML sets as BindingContext.
            InitializeComponent();
        }
    }
}
