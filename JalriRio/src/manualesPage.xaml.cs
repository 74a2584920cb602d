/*
 * Shows the manual's index as a tree flattened into one observable list. Tapping an expandable
 * node inserts its direct children right after it, or removes all of its visible descendants.
 * Tapping an article opens it through PagesController. If loading the index fails with an
 * IOException, a retry button appears. The search bar and menu buttons forward to PagesController.
 * Setting requiresRefresh makes the next OnAppearing reload the index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Xamarin.Forms;
namespace JalriRio
{
    public partial class manualesPage : ContentPage
    {
        /// <summary>
        /// Flat list bound to the ListView; the rows of an expanded node's descendants always
        /// follow it directly, which the insert and remove logic depends on.
        /// </summary>
        ObservableCollection<Nodo> nodos;
        /// <summary>
        /// Public flag; OnAppearing reloads when it is set, and refreshList clears it only when
        /// reloading succeeds.
        /// </summary>
        public bool requiresRefresh = false;

        public manualesPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            BindManual();
            this.listViewManual.ItemTemplate = new DataTemplate(typeof(ViewManualCell));
            SBarManual.SearchButtonPressed += SBarManual_SearchButtonPressed;

            SBarManual.TextColor = Color.Black;
            SBarManual.BackgroundColor = Color.White;


            // Outside iOS the search text is left-aligned.
            if (Device.OS != TargetPlatform.iOS)
            {
                SBarManual.HorizontalTextAlignment = TextAlignment.Start;                
            }
        }


        /// <summary>
        /// Loads the index and binds it. A null index hides the list. An IOException shows the
        /// retry button and keeps the old list. Any other exception only shows a platform-specific
        /// message.
        /// </summary>
        private void BindManual()
        {
            try
            {
                this.nodos = DataParserController.getDataParserController().obtenerIndiceManual();
                // BindingContext is assigned before the null check, so a null result also clears
                // the binding.
                this.BindingContext = this.nodos;

                if (nodos == null)
                {
                    this.listViewManual.IsVisible = false;
                    this.DisplayAlert("Error", "Ocurrió un problema al obtener el índice del manual. Verifique su conexión a Internet y reinicie la aplicación para actualizar. En caso de persistir: Cierre la APP, dirijase a Configuración > Aplicaciones > Fentevex Manual de Calidad y borre los datos de la APP.", "Ok");
                }
                else
                {
                    this.listViewManual.IsVisible = true;
                }
            }
            catch (IOException)
            {
                this.RefreshManual.IsVisible = true;
                this.DisplayAlert("Error", "Ocurrió un problema al obtener el índice del manual. Es probable que el índice aún este en período de descarga. Por favor, vuelva a intentarlo en unos segundos. De persistir, revise su conexión a internet.", "Ok");
            }
            catch (Exception)
            {

                if (Device.OS == TargetPlatform.Android)
                {
                    this.DisplayAlert("Error", "Ocurrió un problema al obtener el índice del manual. Verifique su conexión a Internet y reinicie la aplicación para actualizar. En caso de persistir: Cierre la APP, dirijase a Configuración > Aplicaciones > Fentevex Manual de Calidad y borre los datos de la APP.", "Ok");
                }
                else
                {
                    this.DisplayAlert("Error", "Ocurrió un problema al obtener el índice del manual que puede deberse a que aún no se descargó el archivo. No podrá visualizar el manual.", "Ok");
                }



            }
            
            

        }

        void SBarManual_SearchButtonPressed(object sender, EventArgs e)
        {
            PagesController.getPController().onBuscarClick(sender, e, SBarManual.Text, 0);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (requiresRefresh)
            {
                this.refreshList();
                
            }
            
            // The item template is recreated on every appearance, refreshed or not.
            this.listViewManual.ItemTemplate = new DataTemplate(typeof(ViewManualCell));
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if(e == null)
                {
                    return; //No debería pasar nunca.
                }

                // Reads the ListView's SelectedItem rather than the event's item; the selection is
                // cleared at the end so the same row can be tapped again.
                Nodo nodo = (Nodo)((ListView)sender).SelectedItem;

                // Exact type comparison, so a subclass of NodoDesplegable or NodoItem matches
                // neither branch.
                if (nodo.GetType() == typeof(NodoDesplegable))
                {
                    // Children go in after the parent in order: a parent at index 3 with three
                    // children puts them at 4, 5 and 6.
                    int index = this.nodos.IndexOf(nodo);
                    NodoDesplegable nodoD = (NodoDesplegable)nodo;

                    List<Nodo> children = DataParserController.getDataParserController().obtenerHijosPorId(nodoD);

                    if (!nodoD.expandido)
                    {
                        // Only direct children are inserted; collapsing resets each descendant's
                        // expandido, so re-expanding shows the children collapsed.
                        nodoD.expandido = true;
                        int posHijo = 1;
                        foreach (Nodo h in children)
                        {
                            this.nodos.Insert(index + posHijo, h);
                            posHijo++;
                        }
                    }
                    else
                    {

                        // Each child is removed together with any descendants it has expanded.
                        foreach (Nodo h in children)
                        {
                            removeSubNodos(h);
                        }
                        nodoD.expandido = false;
                    }

                    // On iOS the template is recreated after the list changes.
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        this.listViewManual.ItemTemplate = new DataTemplate(typeof(ViewManualCell));
                    }
                }

                if (nodo.GetType() == typeof(NodoItem))
                {
                    NodoItem nodoItem = (NodoItem)nodo;
                    PagesController.getPController().onManualItemClick(nodoItem);
                }

                ((ListView)sender).SelectedItem = null;
            }
            catch (ObjectDisposedException)
            {
                this.DisplayAlert("ERROR", "No se pudo procesar su selección", "Ok");
                ((ListView)sender).SelectedItem = null;
            }

        }

        /// <summary>
        /// Recursively removes a node and its visible descendants. It first removes the
        /// descendants, which sit after the node, so the index it took earlier still points to the
        /// node. For example, with the node at 5 and two visible children at 6 and 7, both children
        /// go first and then index 5 is removed.
        /// </summary>
        private void removeSubNodos(Nodo nodo)
        {
            int index = this.nodos.IndexOf(nodo);

            if (nodo.GetType() == typeof(NodoItem))
            {
                this.nodos.RemoveAt(index);

            }
            else
            {
                NodoDesplegable nodoD = (NodoDesplegable)nodo;
                // Only an expanded node has rows below it to remove.
                if (nodoD.expandido)
                {
                    foreach (Nodo n in nodoD.children)
                    {

                        removeSubNodos(n);
                    }
                }

                // Reset so the node shows collapsed if it is inserted again.
                nodoD.expandido = false;
                nodo = null;
                this.nodos.RemoveAt(index);
            }
        }

        /// <summary>
        /// Reloads the index without the error handling of BindManual; any exception shows an alert
        /// and leaves requiresRefresh set, so the next appearance tries again.
        /// </summary>
        public void refreshList()
        {

            try
            {
                this.nodos = DataParserController.getDataParserController().obtenerIndiceManual();
                this.BindingContext = this.nodos;
                this.listViewManual.ItemTemplate = new DataTemplate(typeof(ViewManualCell));

                requiresRefresh = false;
            }
            catch
            {
                this.DisplayAlert("ERROR", "Ocurrió un error al actualizar la lista del manual.", "OK");
            }

        }

        public void onHistorialClick(object sender, EventArgs args)
        {
            PagesController.getPController().onHistorialClick(sender, args);
        }

        public void onAjustesClick(object sender, EventArgs args)
        {
            PagesController.getPController().onAjustesClick(sender, args);
        }

		public void onFavoritosClick(object sender, EventArgs args)
		{
			PagesController.getPController().onFavoritosClick(sender, args);
		}

        public void buscarClick(object sender, EventArgs args)
        {

            // Entering search mode hides the navigation bar and gives the search bar its height;
            // -1 clears btnVolver's height request so it takes its natural size.
            NavigationPage.SetHasNavigationBar(this, false);

            SBarManual.HeightRequest = 50;
            btnVolver.HeightRequest = -1;
        }

        public void btnVolverClick(object sender, EventArgs args)
        {
            // A height of 0 hides both controls again; the title is set back and the navigation
            // bar restored.
            SBarManual.HeightRequest = 0;
            btnVolver.HeightRequest = 0;
            this.Title = "Manual";
            NavigationPage.SetHasNavigationBar(this, true);
        }

        /// <summary>
        /// Shown only after an IOException; the button hides and the index is loaded again.
        /// </summary>
        void RefreshManual_Clicked(object sender, EventArgs e)
        {
            RefreshManual.IsVisible = false;
            BindManual();
            
        }
    }

}
