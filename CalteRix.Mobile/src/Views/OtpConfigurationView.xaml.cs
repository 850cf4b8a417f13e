/*
 * Code-behind for a XAML-defined page; the constructor only builds its compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OtpConfigurationView : ContentPage
	{
		public OtpConfigurationView ()
		{
			// Named XAML elements are unset until this call runs.
			InitializeComponent ();
		}
	}
}
