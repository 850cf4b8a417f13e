/*
 * Fills a whole page with a centred, spinning activity indicator in the theme colour, with the
 * Shell tab bar hidden.
 */
using Xamarin.Forms;

namespace CalteRix.Mobile.Views
{
    public class ProcessingView : ContentPage
    {
        public ProcessingView()
        {
            // Applies only while this page is shown inside a Shell.
            SetValue(Shell.TabBarIsVisibleProperty, false);

            ActivityIndicator indicator = new ActivityIndicator();

            indicator.VerticalOptions = LayoutOptions.Center;
            indicator.HorizontalOptions = LayoutOptions.Center;
            indicator.IsRunning = true;

            // This throws unless the app resources hold a ThemePrimary entry that is a Color.
            indicator.Color = (Color)Application.Current.Resources["ThemePrimary"];

            Content = indicator;
        }
    }
}
