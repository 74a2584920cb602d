/*
 * Shows online help by adding, after InitializeComponent, a web view that fills the page's stack
 * and loads a fixed remote help page.
 */
using Xamarin.Forms;

namespace JalriRio
{
	public partial class ayudaOnlinePage : ContentPage
	{
        WebView ayudaWebView;

		public ayudaOnlinePage()
		{
			InitializeComponent();

            ayudaWebView = new WebView{ Source = "https://appsvc.example/ayudaapp.html"};
            ayudaWebView.IsVisible = true;
            ayudaWebView.VerticalOptions = LayoutOptions.FillAndExpand;
            ayudaWebView.HorizontalOptions = LayoutOptions.FillAndExpand;

            this.stack.Children.Add(ayudaWebView);
       
		}
	}
}
