/*
 * Lists the downloaded articles and deletes the ones the user picks. The list is fetched off the
 * UI thread while a loading indicator shows, then bound and shown, or replaced by the no-results
 * panel when it is empty. In selection mode each article's descargado flag works as the inverse of
 * its selection. Entering or leaving the mode sets every flag to true. A tap flips one flag and
 * moves the count in the title, and deleting removes every article whose flag is false from both
 * the list and the stored downloads.
 */
using System;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalriRio
{
    /// <summary>
    /// Downloaded articles, following favoritosPage: in selection mode a row is selected while its
    /// descargado is false, and deleting removes every selected download.
    /// </summary>
    public partial class descargasPage : ContentPage
    {
        ObservableCollection<Articulo> descargas;
        bool modoSel;
        int selec;

        public descargasPage()
        {
            InitializeComponent();
            startLoading();
            cargarDescargas();
            // The list fills the whole layout, while the no-results panel and the loading
            // indicator sit centred over it at their own size.
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0.0, 0.0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(panelNoResultados, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(panelNoResultados, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(stackCargando, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stackCargando, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        }

        private void startLoading()
        {
            stack.IsVisible = false;
            stackCargando.IsVisible = true;
            loadIndicator.IsRunning = true;
        }

        private void stopLoading()
        {
            setToolBar();
            stack.IsVisible = descargas.Count > 0;
            panelNoResultados.IsVisible = descargas.Count == 0;
            loadIndicator.IsRunning = false;
            stackCargando.IsVisible = false;
        }

        private async void cargarDescargas()
        {
            try
            {
                // The lambda sets the field on a worker thread; the await resumes on the UI
                // thread, so the binding context and template are set only once the list exists.
                await Task.Factory.StartNew(() => { return descargas = DataParserController.getDataParserController().obtenerDescargas(); });
                BindingContext = descargas;
                listViewDescargas.ItemTemplate = new DataTemplate(typeof(ViewDescargaCell));
                stopLoading();
            }
            catch (Exception)
            {
                await DisplayAlert("ERROR", "Ocurrió un error al cargar la lista de descargas.", "Ok");
            }
        }

        public void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e == null) return;
            Articulo item = (Articulo)((ListView)sender).SelectedItem;
            if (modoSel)
            {
                // The count moves before the flag flips: a row still true is about to become
                // selected, so with 2 selected, tapping it gives 3, and tapping a false row gives
                // 1.
                changeTitleSeleccion(item.descargado ? selec + 1 : selec - 1);
                item.descargado = !item.descargado;
            }
            ((ListView)sender).SelectedItem = null;
        }

        public void modoSelClick()
        {
            modoSel = !modoSel;
            // Entering and leaving the mode both start with no row selected.
            foreach (Articulo art in descargas)
            {
                art.descargado = true;
            }
            // In selection mode setToolBar also resets the title count to 0, which matches the
            // flags just reset.
            setToolBar();
            listViewDescargas.ItemTemplate = new DataTemplate(modoSel ? typeof(ViewDescargaModoSelCell) : typeof(ViewDescargaCell));
        }

        private void setToolBar()
        {
            ToolbarItems.Clear();
            ToolbarItems.Add(new ToolbarItem
            {
                Icon = modoSel ? "iconSelectionOn.png" : "iconSelectionOff.png",
                Text = modoSel ? "Desactivar Modo Selección" : "Activar Modo Selección",
                Command = new Command(modoSelClick)
            });
            if (modoSel)
            {
                ToolbarItems.Add(new ToolbarItem { Icon = "iconBorrar.png", Text = "Eliminar Selección", Command = new Command(borrarClick) });
                changeTitleSeleccion(0);
            }
            else
            {
                Title = "Descargas";
            }
        }

        private void changeTitleSeleccion(int _selec)
        {
            selec = _selec;
            Title = selec.ToString() + " Seleccionados";
        }

        public void borrarClick()
        {
            try
            {
                // Matches are gathered first because removing from descargas while the foreach
                // runs over it would throw.
                List<Articulo> eliminar = new List<Articulo>();
                foreach (Articulo art in descargas)
                {
                    if (!art.descargado)
                    {
                        eliminar.Add(art);
                    }
                }
                foreach (Articulo art in eliminar)
                {
                    descargas.Remove(art);
                    // If one deletion throws, the articles before it stay removed and the rest are
                    // skipped, which the alert's wording allows for.
                    DataParserController.getDataParserController().eliminarDescarga(art);
                }
                panelNoResultados.IsVisible = descargas.Count == 0;
                changeTitleSeleccion(0);
            }
            catch
            {
                DisplayAlert("ERROR", "Ocurrió un error al eliminar las descargas. Puede que alguna no se haya eliminado correctamente.", "OK");
            }
        }
    }
}
