/*
 * A master–detail page for news. Its menu is a page supplied by PagesController and may be moved
 * over from an earlier instance. The detail starts at the news home page. Picking a company item
 * shows that company's page, while an item without a company closes the modal and refocuses the
 * last page. Setting requiresRefresh makes the next appearance reset the detail to the home page.
 */
using System;
using Xamarin.Forms;

namespace JalriRio
{

    public partial class novedadesPage : MasterDetailPage
    {
        /// <summary>
        /// The menu page from PagesController, which may be the same object an earlier instance
        /// used.
        /// </summary>
        public novedadesMenuPage menuPage;

        public bool requiresRefresh = false;

        public novedadesPage()
        {
            InitializeComponent();
            MasterBehavior = MasterBehavior.Popover;

            // If any step fails, the exception is swallowed and the page is left without part or
            // all of its master and detail.
            try
            {
                menuPage = PagesController.getPController().getNovMenuPage();
                this.Title = "Novedades";
                menuPage.Menu.SelectedItem = null;
                // A reused menu still holds the handler of the earlier instance it belongs to; that
                // one is taken off, so a selection only navigates this page.
                var anterior = menuPage.Parent as novedadesPage;
                if (anterior != null)
                    menuPage.Menu.ItemSelected -= anterior.menuItemSelected;
                menuPage.Menu.ItemSelected += menuItemSelected;
                // The menu is detached from its earlier page before it becomes this page's master.
                menuPage.Parent = null;
                this.Master = menuPage;
                NavigationPage navPage = new NavigationPage(new novedadesInicioPage());
                // Hides the inner navigation bar of the detail stack.
                NavigationPage.SetHasNavigationBar(navPage, false);

                this.Detail = navPage;
                navPage.Focus();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (requiresRefresh)
            {
                this.refresh();

            }
        }

        private void menuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            NavigateTo(e.SelectedItem as MenuItemEmpresa, sender);
        }

        /// <summary>
        /// Clears the highlight on every menu item, then highlights and records the chosen one. A
        /// null selection only clears highlights.
        /// </summary>
        private void NavigateTo(MenuItemEmpresa menu, object sender)
        {
            foreach (MenuItemEmpresa item in this.menuPage.Menu.ItemsSource)
            {
                item.backgroundColor = Color.Transparent;
            }

            if (menu != null)
            {
                ((MenuListView)this.menuPage.Menu).lastItemSelected = menu;
                menu.backgroundColor = Color.FromHex("#94c042");

                // An item with no company closes this modal and gives focus back to the last page.
                if (menu.Empresa == null)
                {
                    Application.Current.MainPage.Navigation.PopModalAsync();
                    PagesController.getPController().getLastPage().Focus();
                    return;
                }


                // The item template is reassigned after the background colors change.
                this.menuPage.Menu.ItemTemplate = new DataTemplate(typeof(MenuEmpresaCell));
                novedadesEmpresaPage pag = new novedadesEmpresaPage(menu.Empresa);
                this.Detail = new NavigationPage(pag);
                // Closes the popover menu once the company page is shown.
                this.IsPresented = false;
            }
        }

        /// <summary>
        /// Clears the flag and replaces the whole detail stack with a new home page, dropping any
        /// company page that was open.
        /// </summary>
        public void refresh()
        {
            this.requiresRefresh = false;
            this.Detail = new NavigationPage(new novedadesInicioPage());
        }


    }
}
