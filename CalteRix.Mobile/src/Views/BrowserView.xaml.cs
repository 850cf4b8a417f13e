using CalteRix.Mobile.Helpers;
using CalteRix.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalteRix.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BrowserView : ContentPage
    {
        public string Url { get; set; }

        public BrowserView(string url)
        {
            InitializeComponent();
            // Url raises no change notice, so it is set before BindingContext for the binding to
            // read it.
            Url = url;
            BindingContext = this;
        }

        async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            var uri = new Uri(e.Url);
            // Loading the page's own address also raises Navigating, and returning here lets it
            // load.
            if (uri == new Uri(Url))
            {
                return;
            }

            // The page is the root of a modal NavigationPage, so closing it pops the modal; the
            // navigation is cancelled before the await, while the WebView still reads it.
            if (uri == Endpoints.BaseUri)
            {
                e.Cancel = true;
                await Navigation.PopModalAsync();
            }
            else
            {
                var viewModel = new BaseViewModel();
                viewModel.OpenUri.Execute(e.Url);
                e.Cancel = true;
            }
        }
    }
}
