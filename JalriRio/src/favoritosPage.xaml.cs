/*
 * Lists the user's favourite articles and lets the user delete several at once. The list is loaded
 * on a worker task from DataParserController, bound to the page and shown once loading ends, or
 * replaced by a no-results panel when it is empty. A toolbar toggle switches to selection mode,
 * which swaps the cell template and reuses each article's fav flag as the selection mark: while
 * selecting, fav false means selected, and selec counts these for the title. Deleting removes the
 * selected articles from both the list and the stored favourites.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace JalriRio
{
	public partial class favoritosPage : ContentPage
	{
        /// <summary>
        /// Null until the background load finishes; stopLoading and the selection methods read it.
        /// </summary>
        ObservableCollection<Articulo> favoritos;
        bool modoSel;
        /// <summary>
        /// Number of selected items shown in the title; only changeTitleSeleccion assigns it.
        /// </summary>
        int selec;

        public favoritosPage()
		{
			InitializeComponent ();

            // cargarArticulosFavoritos returns at its first await, so the layout setup below runs
            // while the list is still loading.
            startLoading();

            cargarArticulosFavoritos();
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(stack, Xamarin.Forms.AbsoluteLayoutFlags.All);
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(stack, new Xamarin.Forms.Rectangle(0.0, 0.0, 1.0, 1.0));

            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(panelNoResultados, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(panelNoResultados, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            //Settear el indicador de carga
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(stackCargando, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(stackCargando, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        }

        private void startLoading()
        {
            stack.IsVisible = false;
            stackCargando.IsVisible = true;
            loadIndicator.IsEnabled = true;
            loadIndicator.IsVisible = true;
            loadIndicator.IsRunning = true;
        }

        private void stopLoading()
        {
            setToolBarNoSeleccion();
            // With no favourites the list stays hidden, leaving visible the no-results panel set
            // during loading.
            if(favoritos.Count > 0)
            {
                stack.IsVisible = true;
            }
            loadIndicator.IsEnabled = false;
            loadIndicator.IsVisible = false;
            loadIndicator.IsRunning = false;
            stackCargando.IsVisible = false;
        }


        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return; // has been set to null, do not 'process' tapped event
            Articulo itemSeleccionado = (Articulo)((ListView)sender).SelectedItem;

            if(!modoSel){
                // Outside selection mode the exact runtime type picks the target: a NodoItem opens
                // as a manual item, and anything else is cast to Novedad.
                if (itemSeleccionado.GetType() == typeof(NodoItem))
                    PagesController.getPController().onManualItemClick((NodoItem)itemSeleccionado);
                else
                    PagesController.getPController().onNovedadItemClick((Novedad)itemSeleccionado, 0);
            }else{
                // A tapped item still marked fav becomes selected and the count goes up; an item
                // already unmarked is deselected and the count goes down.
                if (itemSeleccionado.fav)
                {
                    changeTitleSeleccion(selec + 1);
                    itemSeleccionado.fav = false;
                }
                else
                {
                    changeTitleSeleccion(selec - 1);
                    itemSeleccionado.fav = true;
                }
            }

            ((ListView)sender).SelectedItem = null;
        }


        private async void cargarArticulosFavoritos()
        {
            try{
                //cargar articulos
                await Task.Factory.StartNew(() => { return favoritos = DataParserController.getDataParserController().obtenerFavoritos(); });
                this.BindingContext = favoritos;
                if(favoritos.Count == 0)
                {
                    panelNoResultados.IsVisible = true;
                    stack.IsVisible = false;
                }
                // The normal cell template is set after binding; stopLoading must come after the
                // load because it reads favoritos.Count.
                listViewFavoritos.ItemTemplate = new DataTemplate(typeof(ViewFavoritoCell)); 
                listViewFavoritos.SeparatorColor = Color.Gray;

                stopLoading();

            }
            catch (Exception ex)
            {
                await DisplayAlert("ERROR", "Ocurrió un error al cargar la lista de favoritos.", "Ok");
            }
        }

        public void modoSelClick(){
            modoSel = true;
            setToolBarModoSeleccion();
            listViewFavoritos.ItemTemplate = new DataTemplate(typeof(ViewFavoritoModoSelCell));
        }

        private void setToolBarModoSeleccion()
        {
            // The title resets to 0 Seleccionados before the toolbar is rebuilt.
            changeTitleSeleccion(0);
            //quitar todo de la toolbar
            this.ToolbarItems.Clear();

            ToolbarItem itemDesactivarSeleccion = new ToolbarItem
            {
                Icon = "iconSelectionOn.png",
                Priority = 2,
                Order = ToolbarItemOrder.Primary,
                Text = "Desactivar Modo Selección",
                Command = new Command(() =>
                {
                    salirModoSeleccion();
                })
            };
            this.ToolbarItems.Add(itemDesactivarSeleccion);

            ToolbarItem itemEliminar = new ToolbarItem
            {
                Icon = "iconBorrar.png",
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
                Text = "Eliminar Selección",
                Command = new Command(() =>
                {
                    borrarClick();
                })
            };
            this.ToolbarItems.Add(itemEliminar);

            ToolbarItem itemTodos = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Todos",
                Command = new Command(() =>
                {
                    seleccionarTodos();
                })
            };

            ToolbarItem itemNinguno = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Ninguno",
                Command = new Command(() =>
                {
                    cancelarSeleccion();
                })
            };

            ToolbarItem itemCancelar = new ToolbarItem
            {
                Order = ToolbarItemOrder.Secondary,
                Text = "Cancelar",
                Command = new Command(() =>
                {
                    salirModoSeleccion();
                })
            };

            // Secondary items are ordered by Priority per platform: Cancelar comes first on iOS
            // and last elsewhere.
            if (Device.OS == TargetPlatform.iOS)
            {
                itemCancelar.Priority = 1;
                itemTodos.Priority = 2;
                itemNinguno.Priority = 3;
            }
            else
            {
                itemTodos.Priority = 1;
                itemNinguno.Priority = 2;
                itemCancelar.Priority = 3;

            }

            this.ToolbarItems.Add(itemTodos);
            this.ToolbarItems.Add(itemNinguno);
            this.ToolbarItems.Add(itemCancelar);

            if(Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasNavigationBar(this, true);
            }
        }

        private void setToolBarNoSeleccion()
        {
            this.ToolbarItems.Clear();

            ToolbarItem itemActivarSeleccion = new ToolbarItem
            {
                Icon = "iconSelectionOff.png",
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
                Text = "Activar Modo Selección",
                Command = new Command(() =>
                {
                    modoSelClick();
                })
            };
            this.ToolbarItems.Add(itemActivarSeleccion);

            this.Title = "Favoritos";
            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasNavigationBar(this, true);
            }
        }

        private void cancelarSeleccion()
        {
            // Deselects everything by setting every fav flag back to true, the unselected state.
            foreach(Articulo al in favoritos)
            {
                al.fav = true; 
            }
            changeTitleSeleccion(0);
        }

        private void seleccionarTodos()
        {
            foreach(Articulo al in favoritos)
            {
                // Marks every item as selected (fav false), so the count is the full list size;
                // for example, 5 favourites give 5 Seleccionados.
                al.fav = false;
            }
            changeTitleSeleccion(favoritos.Count);
        }

        private void changeTitleSeleccion(int _selec){
            selec = _selec;
            this.Title = selec.ToString() + " Seleccionados";
        }

        private void salirModoSeleccion(){
            // Clears the marks first so that no item leaves selection mode with fav false, then
            // restores the normal toolbar, flag and template.
            cancelarSeleccion();
            setToolBarNoSeleccion();
            modoSel = false;
            listViewFavoritos.ItemTemplate = new DataTemplate(typeof(ViewFavoritoCell));
        }

        public void borrarClick()
        {
            try
            {
                // Selected items are gathered first because removing from favoritos while
                // enumerating it would throw.
                List<Articulo> eliminar = new List<Articulo>();
                foreach(Articulo al in favoritos)
                {
                    if (!al.fav)
                    {
                        eliminar.Add(al);
                    }
                }
                foreach(Articulo al in eliminar)
                {
                    favoritos.Remove(al);
                    // Each article leaves the bound ObservableCollection, which updates the list
                    // view, and also leaves storage; a failure partway through keeps the earlier
                    // deletions, as the alert says.
                    DataParserController.getDataParserController().eliminarFavorito(al);
                }
                if (eliminar.Count > 0)
                    listViewFavoritos.ItemTemplate = new DataTemplate(typeof(ViewFavoritoModoSelCell));
                if (favoritos.Count == 0)
                {
                    // The list stays visible but empty; only the no-results panel is switched on.
                    panelNoResultados.IsVisible = true;
                }
                // The deleted items were the selected ones, so the count restarts at 0.
                changeTitleSeleccion(0);
            }
            catch
            {
                DisplayAlert("ERROR", "Ocurrió un error al eliminar los favoritos. Puede que alguno de los favoritos no se haya eliminado correctamente.", "OK");
            }
        }

    }
}
