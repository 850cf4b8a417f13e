/*
 * Welcome page code-behind that passes each appearance of the page on to its view model.
 */
using CalteRix.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeView : ContentPage
    {
        public WelcomeView()
        {
            // Also creates the WelcomeViewModel that the XAML sets as BindingContext.
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must still be a WelcomeViewModel here; otherwise the as-cast yields null
        /// and the call throws.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as WelcomeViewModel).OnAppearing();
        }
    }
}
