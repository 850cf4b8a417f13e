using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanView : ContentPage
    {
        public ScanView()
        {
            // Loads the XAML, which creates ScanViewModel as binding context and starts scanning.
            InitializeComponent();
        }
    }
}
