/*
 * Central navigation hub held as a lazily created singleton: click handlers build or reuse pages
 * and push them onto the application's main navigation stack, while the news section is pushed
 * modally and has its own Detail stack for items and searches. References to the most recent pages
 * are kept so other code can flag them for refresh, select a company in the news menu or find the
 * page on top. Several handlers expect the news page to have been opened first, because they cast
 * novedadesPage and use its Detail navigation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
    public class PagesController
    {
        /// <summary>
        /// Created on the first getPController call and shared afterwards.
        /// </summary>
        static PagesController pController;
        Page novedadesPage;
        Page manualesPage;
        Page favoritosPage;
        Page ajustesPage;
        Page historialPage;
        Page descargasPage;
        buscadorPage buscarPage;
        ajustesDescargasPage ajusteDescargasPage;
        ajustesTipografiaPage ajusteTipografiaPage;
        ayudaPage ayudaPage;
        /// <summary>
        /// Built when the controller is constructed, so this menu exists before any news page is
        /// opened.
        /// </summary>
        novedadesMenuPage novMenuPage = new novedadesMenuPage();

        public PagesController()
        {
        }

        public static PagesController getPController ()
        {
            if (pController == null)
            {
                pController = new PagesController();
            }
            return pController;
        }

        public void setRequiresRefreshManual()
        {
            // The as-cast yields null when the manuals section was never opened, and then nothing
            // is flagged.
            var page = manualesPage as manualesPage;
            if (page != null) {
                page.requiresRefresh = true;
            }
        }


        public void setRequiresRefreshNovedades()
        {
            var page = novedadesPage as novedadesPage;
            if (page != null)
            {
                page.requiresRefresh = true;
            }
        }

        /// <summary>
        /// Matches the company by nombre, not id, and selects only the first matching menu entry;
        /// every ItemsSource entry must be a MenuItemEmpresa or the foreach cast throws.
        /// </summary>
        public async void setNewNovedadesDetailPage(Empresa emp)
        {
            // A news page is created if none exists, but it is not pushed onto any stack here.
            if (novedadesPage == null)
            {
                novedadesPage = new novedadesPage();
            }
            novedadesPage nPage = novedadesPage as novedadesPage;

            foreach(MenuItemEmpresa item in nPage.menuPage.Menu.ItemsSource)
            {
                if (item.Empresa != null && item.Empresa.nombre == emp.nombre)
                {
                    nPage.menuPage.Menu.SelectedItem = item;
                    break;
                }
            }
            
            
        }

        public async void onNovedadesClick(object sender, EventArgs args)
        {
            // A new page on each click replaces the stored reference; it goes on the modal stack,
            // so it is absent from the NavigationStack read by getLastPage.
            novedadesPage = new novedadesPage();
            await Application.Current.MainPage.Navigation.PushModalAsync(novedadesPage);
        }

        public async void onManualesClick(object sender, EventArgs args)
        {
            manualesPage = new manualesPage();
            await Application.Current.MainPage.Navigation.PushAsync(manualesPage); 
        }

        public async void onAyudaClick(object sender, EventArgs args)
        {
            ayudaPage = new ayudaPage();
            await Application.Current.MainPage.Navigation.PushAsync( ayudaPage );
        }

        public async void onManualItemClick(NodoItem nodo)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new manualItemPage(nodo));
        }
        public async void onNovedadItemClick(Novedad novedad, int MoN = 0)
        {
            
            novedadesPage nPage = novedadesPage as novedadesPage;
            // MoN 1 pushes inside the news page's Detail stack and needs novedadesPage to be set;
            // any other value pushes onto the main stack.
            if ( MoN == 1)
            {
                await nPage.Detail.Navigation.PushAsync(new novedadesItem(novedad));
            }
            else
            {
                await Application.Current.MainPage.Navigation.PushAsync(new novedadesItem(novedad));
            }
            
        }

        public novedadesMenuPage getNovMenuPage ()
        {
            ListView menu = novMenuPage.Menu;
            
            // ItemsSource must be a List<MenuItemEmpresa>, since a failed as-cast would throw on
            // Count; a menu with one entry or none is replaced by a freshly built page.
            if ((menu.ItemsSource as List<MenuItemEmpresa>).Count <= 1)
            {
                novMenuPage = new novedadesMenuPage();
            }
            // The template is reassigned on every call, whether or not the page was rebuilt.
            novMenuPage.Menu.ItemTemplate = new DataTemplate(typeof(MenuEmpresaCell));
            return novMenuPage;

        }

        /// <summary>
        /// Returns the top of the news Detail stack, or null when that page is not a novedadesItem or
        /// the news section was never opened.
        /// </summary>
        public novedadesItem getCurrentNovedadItemPage()
        {
            var nPage = novedadesPage as MasterDetailPage;
            if (nPage == null) return null;
            var navigationStack = nPage.Detail.Navigation.NavigationStack;
            var index = navigationStack.Count - 1;
            return navigationStack[index] as novedadesItem;
        }

        public async void onFavoritosClick(object sender, EventArgs args)
        {
            favoritosPage = new favoritosPage();
            await Application.Current.MainPage.Navigation.PushAsync(favoritosPage);
        }

        public async void onDescargasClick()
        {
            descargasPage = new descargasPage();
            await Application.Current.MainPage.Navigation.PushAsync(descargasPage);
        }
        public async void onAjustesClick(object sender, EventArgs args)
        {
            // Settings pages are cached and reused, while the other sections get a new page on
            // each click.
            if (ajustesPage == null)
            {
                ajustesPage = new ajustesPage();
            }
            await Application.Current.MainPage.Navigation.PushAsync(ajustesPage);
        }

        public async void onHistorialClick(object sender, EventArgs args)
        {
            historialPage = new historialPage();
            await Application.Current.MainPage.Navigation.PushAsync(historialPage);
        }

        public async void onBuscarClick(object sender, EventArgs args,string text, int MoN)
        {
            buscarPage = new buscadorPage(text, MoN);
            await Application.Current.MainPage.Navigation.PushAsync(buscarPage);
        }

        public async void onBuscarNovedadClick(object sender, EventArgs args,string text, int MoN)
        {
            buscarPage = new buscadorPage(text, MoN);
            var pageNov = novedadesPage as MasterDetailPage;
            // Searches started from news go onto the Detail stack of novedadesPage, which must
            // already hold a MasterDetailPage.
            await pageNov.Detail.Navigation.PushAsync(buscarPage);
        }

        public async void onAjusteDescargasClick()
        {
            if (ajusteDescargasPage == null)
            {
                ajusteDescargasPage = new ajustesDescargasPage();
            }
            await Application.Current.MainPage.Navigation.PushAsync(ajusteDescargasPage);
        }
        public async void onAjusteTipografiaClick()
        {
            if (ajusteTipografiaPage == null)
            {
                ajusteTipografiaPage = new ajustesTipografiaPage();
            }
            await Application.Current.MainPage.Navigation.PushAsync(ajusteTipografiaPage);
        }

        public async void onPageAyudaOnlineClick()
        {
           await Application.Current.MainPage.Navigation.PushAsync(new ayudaOnlinePage());
        }

        public Page getLastPage()
        {
            // NavigationStack excludes modal pages, so while news is shown modally this returns
            // the page beneath it.
            var navigationStack = Application.Current.MainPage.Navigation.NavigationStack;
            var index = navigationStack.Count - 1;
            return navigationStack[index];
        }

        public void mostrarProgreso(long bytes, long total)
        {
            // The recolored page is whatever getLastPage returns, so a modal page on top is not
            // affected.
            getLastPage().BackgroundColor = Color.Red;

        }
    }
}
