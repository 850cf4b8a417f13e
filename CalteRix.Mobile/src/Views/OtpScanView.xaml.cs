/*
 * Code-behind for a page whose controls come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtpScanView : ContentPage
    {
        public OtpScanView()
        {
            // Builds the XAML-declared controls, so it must run before any are used.
            InitializeComponent();
        }
    }
}
