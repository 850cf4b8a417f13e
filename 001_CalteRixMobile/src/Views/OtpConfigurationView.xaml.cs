using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using CalteRix.Mobile.ViewModels;

namespace CalteRix.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OtpConfigurationView : ContentPage
	{
		public OtpConfigurationView ()
		{
			// Also creates the OtpConfigurationViewModel that the XAML sets as BindingContext.
			InitializeComponent ();
		}
	}
}
