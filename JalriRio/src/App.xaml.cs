/*
 * Starts the app on menuInicioPage inside a NavigationPage with its bar hidden, prepares files and
 * settings on start, and saves or reloads settings as the app sleeps and resumes. Update downloads
 * run off the UI thread, and the start menu's loading indicator is stopped once they finish.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
	public partial class App : Application
	{
        public static int ScreenWidth;
		public App ()
		{
            InitializeComponent();

            ContentPage mainPage = new menuInicioPage();
            NavigationPage.SetHasNavigationBar(mainPage, false);
            MainPage = new NavigationPage(mainPage);
        }

		protected override void OnStart ()
		{
            DataParserController.getDataParserController().crearArchivos();
            DataParserController.getDataParserController().loadSettings();
            descargarActualizaciones();
        }


        private async void descargarActualizaciones()
        {

            // The continuation after the await resumes on the captured UI context, and it needs
            // menuInicioPage to still be the top of the main stack for stopLoading to run.
            await System.Threading.Tasks.Task.Factory.StartNew(() => {

                DataParserController.getDataParserController().descargarActualizaciones();
            });
            (PagesController.getPController().getLastPage() as menuInicioPage).stopLoading();
        }

		protected override void OnSleep ()
		{
            DataParserController.getDataParserController().saveSettings();


        }

		protected override void OnResume ()
		{
            DataParserController.getDataParserController().loadSettings();
        }
	}
}
