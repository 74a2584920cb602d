/*
 * Help page whose verPaginaOnline handler asks PagesController to open the online help page.
 */
using System;
using Xamarin.Forms;

namespace JalriRio
{
	public partial class ayudaPage : ContentPage
	{
		public ayudaPage()
		{
			InitializeComponent();
		}

        private void verPaginaOnline(object sender, EventArgs e){
            PagesController.getPController().onPageAyudaOnlineClick ();
        }


	}
}
