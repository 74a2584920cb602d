/*
 * Shows the articles the user has viewed, newest first, and lets the user clear that history. The
 * constructor shows a loading indicator and starts an asynchronous load. When the load succeeds,
 * the list is bound, the empty-results panel is shown if needed, and stopLoading adds a delete
 * toolbar item and reveals the list. Tapping an item passes it to PagesController and records its
 * index, so that OnAppearing can move it to the top when the page returns. The articulos field is
 * shared by all of these and stays null until the load finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
    public partial class historialPage : ContentPage
    {
        private ObservableCollection<Articulo> articulos;
        /// <summary>
        /// A value of -1 means no tap is pending; any non-negative value is the index of the last
        /// tapped article, which OnAppearing consumes once.
        /// </summary>
        private int indexClick = -1; 

        public historialPage()
        {
            InitializeComponent();
            startLoading();
			// cargarArticulosVistos is async void, so the constructor goes on past its first await
			// and the layout calls below run before the data arrives.
			cargarArticulosVistos ();
            AbsoluteLayout.SetLayoutFlags(this.stack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(this.stack, new Rectangle(0, 0, 1, 1));

            AbsoluteLayout.SetLayoutFlags(this.panelNoResultados, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(this.panelNoResultados, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(this.stackCargando, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(this.stackCargando, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
		}

        private void startLoading()
        {
            this.stack.IsVisible = false;
            this.stackCargando.IsVisible = true;

            this.loadIndicator.IsEnabled = true;
            this.loadIndicator.IsVisible = true;
            this.loadIndicator.IsRunning = true;
        }

        private void stopLoading()
        {
            // This is reached only after a successful load, and it adds one delete item; the
            // command passes placeholder sender and args to borrarClick.
            ToolbarItem delete = new ToolbarItem
            {
                Icon = "iconBorrar.png",
                Priority = 0,
                Order = ToolbarItemOrder.Secondary,
                Text = "Eliminar Historial",
                Command = new Command(() => { borrarClick(new object(), new EventArgs()); })
            };

            this.ToolbarItems.Add(delete);
            // With an empty history the list stays hidden, leaving visible the panelNoResultados
            // that the loader already showed.
            if (articulos.Count > 0)
            {
                this.stack.IsVisible = true;
            }
            

            this.loadIndicator.IsEnabled = false;
            this.loadIndicator.IsVisible = false;
            this.loadIndicator.IsRunning = false;

            this.stackCargando.IsVisible = false;
        }

		protected override void OnAppearing()
		{
			base.OnAppearing ();

			this.listViewHistorial.ItemTemplate = new DataTemplate (typeof(ViewHistorialCell));
			// For example, tapping the article at index 3 sets indexClick to 3; on return, Move(3,
			// 0) puts it first without reloading, and the reset keeps later appearances from
			// moving anything.
			if(indexClick >= 0)
			{
				articulos.Move(indexClick, 0);
				indexClick = -1;
			}

		}

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;
            var selectedArticulo = (Articulo)((ListView)sender).SelectedItem;
            // The type must match exactly; every other Articulo is cast to Novedad.
            if (selectedArticulo.GetType() == typeof(NodoItem))
            {
                PagesController.getPController().onManualItemClick((NodoItem)selectedArticulo);
            }
            else
            {
                PagesController.getPController().onNovedadItemClick((Novedad)selectedArticulo,0);
            }

            // The index is read before the selection is cleared below.
            indexClick = articulos.IndexOf(selectedArticulo);

            ((ListView)sender).SelectedItem = null;
        }

        private async void cargarArticulosVistos()
        {
            try
            {
                // The data access runs on a background task, which assigns the field; the code
                // after the await then continues on the captured context.
                await Task.Factory.StartNew(() =>
                {
                    return articulos = JalriRio.DataParserController.getDataParserController().obtenerArticulosVistos();
                });

                //Se ordenan los artículos por fecha de visto
                articulos = new ObservableCollection<Articulo>(articulos.OrderByDescending(art => art.fechaVisto));

                // The sorted copy replaces the fetched collection, so later Move and Remove calls
                // act on the bound one.
                this.BindingContext = articulos;

                if (articulos.Count == 0)
                {
                    this.panelNoResultados.IsVisible = true;
                    this.stack.IsVisible = false;
                }

				this.listViewHistorial.ItemTemplate = new DataTemplate(typeof(ViewHistorialCell));
                this.listViewHistorial.SeparatorColor = Color.Gray;

                stopLoading();
            }
            catch (Exception ex)
            {
                // If anything fails, stopLoading is skipped and the loading indicator keeps
                // running.
                await DisplayAlert("ERROR", ex.Message, "Ok");
            }
        }

        public async void borrarClick(Object sender, EventArgs args)
        {
            var resp = await DisplayAlert("ELIMINAR", "¿Está seguro que desea eliminar el Historial? No se podrán recuperar los datos posteriormente.", "SI", "NO");
            if (resp)
            {
                try
                {
                    //Hay que hacer una copia ya que después se eliminan elementos de la lista articulos con lo que la lista de articulos queda inválida para iterar
                    Articulo[] copiaArticulos = new Articulo[articulos.Count];
                    articulos.CopyTo(copiaArticulos, 0);
                    foreach (Articulo art in copiaArticulos)
                    {
                        articulos.Remove(art);
                        // Each article leaves the visible list before its stored entry is deleted;
                        // if a deletion throws, the entries already handled stay deleted and the
                        // rest remain.
                        JalriRio.DataParserController.getDataParserController().eliminarVisto(art);
                    }
                    this.listViewHistorial.ItemTemplate = new DataTemplate(typeof(ViewFavoritoCell));
                    this.panelNoResultados.IsVisible = true;
                }
                catch
                {
                    // The alert is not awaited.
                    this.DisplayAlert("ERROR", "Ocurrió un error al eliminar el historial. Puede que algunas de las entradas no se hayan eliminado correctamente.", "OK");
                }
            }
        }

	}
}
