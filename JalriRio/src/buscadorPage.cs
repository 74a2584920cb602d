/*
 * Runs a search with the search-bar text and the MoN value fixed at construction by calling
 * DataParserController's search on a background task, then makes the returned Articulo collection
 * the page's binding context and shows it through ViewBuscadorCell rows. While the query runs the
 * load indicator spins; afterwards an empty result raises a red panel at the bottom. Tapping a row
 * passes NodoItem or NovedadHistorial results to PagesController.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalriRio
{
	public partial class buscadorPage : ContentPage
	{
		private StackLayout stackNoResultados;
		private Grid gridNoResultados;
		/// <summary>
		/// Stays -1 unless the constructor sets it; the constructor searches only when this is 0 or
		/// more, but the search button passes whatever value is stored.
		/// </summary>
		private int MoN = -1;

		public buscadorPage (string textABuscar, int _MoN)
		{
			InitializeComponent ();
			// Must follow InitializeComponent, because the panel is added to the layout that the
			// XAML creates.
			crearPanelNoResultados ();

			lblDesc.FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label));
			lblDesc.TextColor = Color.Black;
			// The results list stays hidden until a search runs; search shows it and hides
			// scrollDesc.
			this.listViewBuscador.IsVisible = false;

			MoN = _MoN;

			if (textABuscar != null && MoN >= 0) {
				this.SBarBuscador.Text = textABuscar;
				this.search (textABuscar, MoN);
			}

			this.SBarBuscador.SearchButtonPressed += SBarBuscador_SearchButtonPressed;
			this.SBarBuscador.TextColor = Color.Black;
			SBarBuscador.BackgroundColor = Color.White;

			if (Device.OS != TargetPlatform.iOS) {
				this.SBarBuscador.HorizontalTextAlignment = TextAlignment.Start;
				this.SBarBuscador.HeightRequest = 50;
			}

			this.listViewBuscador.SeparatorColor = Xamarin.Forms.Color.Gray;

			AbsoluteLayout.SetLayoutFlags (this.stack, AbsoluteLayoutFlags.All);
			AbsoluteLayout.SetLayoutBounds (this.stack,
				new Rectangle (0f, 0f, 1f, 1f));

			AbsoluteLayout.SetLayoutFlags (this.loadIndicator,
				AbsoluteLayoutFlags.PositionProportional);

			// Only the position is proportional, so 0.5, 0.5 centres the indicator at its natural
			// size.
			AbsoluteLayout.SetLayoutBounds (this.loadIndicator,
				new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
		}

		void SBarBuscador_SearchButtonPressed (object sender, EventArgs e)
		{
			this.search (this.SBarBuscador.Text, MoN);
		}

		private ObservableCollection<Articulo> resultados = new ObservableCollection<Articulo> ();

		private async void search (string text, int MoN)
		{
			// Empties the collection still bound from any previous search, so old rows disappear
			// while the new query runs.
			this.resultados.Clear ();			
			this.scrollDesc.IsVisible = false;
			this.listViewBuscador.IsVisible = true;

			this.loadIndicator.IsRunning = true;
			this.loadIndicator.IsEnabled = true;
			this.loadIndicator.IsVisible = true;

			try {
				// The query runs off the UI thread and replaces the resultados field with the
				// collection it returns; execution continues below only after that finishes.
				await Task.Factory.StartNew (() => {
					return this.resultados = DataParserController.getDataParserController ().search (text, MoN);
				});
			} catch (Exception e) {
				// Any exception from the query shows an alert, stops the indicator and returns,
				// leaving the list visible but empty.
				await DisplayAlert ("ERROR", "Ocurrió un error al conectarse con el sistema de búsqueda.", "Ok");
				this.loadIndicator.IsRunning = false;
				this.loadIndicator.IsEnabled = false;
				this.loadIndicator.IsVisible = false;
				return;
			}

			// Binding happens only after the task completes, so the page gets the new collection
			// rather than the one cleared above.
			this.BindingContext = resultados;
			this.listViewBuscador.ItemTemplate = new DataTemplate (typeof(ViewBuscadorCell));

			this.loadIndicator.IsRunning = false;
			this.loadIndicator.IsEnabled = false;
			this.loadIndicator.IsVisible = false;

			// An empty result raises the red panel, and any result hides it again.
			if (this.resultados.Count == 0) {
				this.gridNoResultados.IsVisible = true;
			} else {
				this.gridNoResultados.IsVisible = false;
			}
		}

		private void crearPanelNoResultados ()
		{
			Label label = new Label {
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof(Label)),
				Margin = new Thickness (15,0,0,0),
				TextColor = Color.White,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "No se encontraron documentos que concidan con el criterio especificado."
			};

			Image closeButton = new Image {
				Aspect = Aspect.AspectFit,
				HeightRequest = 15,
				WidthRequest = 15,
				HorizontalOptions = LayoutOptions.EndAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Source = "closeBlanco.png"			
			};

			var tapGestureRecognizer = new TapGestureRecognizer ();
			tapGestureRecognizer.Tapped += (s, e) => {
				this.gridNoResultados.IsVisible = false;
			};

			closeButton.GestureRecognizers.Add (tapGestureRecognizer);

			this.gridNoResultados = new Grid {
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness (10, 10, 10, 3),
				IsVisible = false,
				BackgroundColor = Color.FromHex ("#CC0000")
			};

			this.gridNoResultados.ColumnDefinitions.Add (new ColumnDefinition {
				Width = new GridLength (1, GridUnitType.Star)
			});

			this.gridNoResultados.ColumnDefinitions.Add (new ColumnDefinition {
				Width = GridLength.Auto
			});

			ScrollView scroll = new ScrollView {
				Content = label,
				Orientation = ScrollOrientation.Vertical
			};

			this.gridNoResultados.Children.Add (scroll);
			this.gridNoResultados.Children.Add (closeButton, 1, 0);

			// With every flag proportional, this spans the full width and the bottom 20% of the
			// height; y = 1 pins it to the bottom edge.
			AbsoluteLayout.SetLayoutBounds (this.gridNoResultados,
				new Rectangle (0.5, 1, 1, 0.2));

			AbsoluteLayout.SetLayoutFlags (this.gridNoResultados,
				AbsoluteLayoutFlags.All);


			this.layout.Children.Add (this.gridNoResultados);
			this.gridNoResultados.IsVisible = false;
		}

		public void OnItemTapped (object sender, ItemTappedEventArgs e)
		{
			try {
				if (e == null)
					return;

				// The item comes from SelectedItem, not from the event arguments, and the
				// exact-type checks below skip any subclass of NodoItem or NovedadHistorial.
				Articulo item = (Articulo)((ListView)sender).SelectedItem;

				if (item.GetType () == typeof(NodoItem)) {
					NodoItem nodoItem = (NodoItem)item;

					PagesController.getPController ().onManualItemClick (nodoItem);	
				} else if (item.GetType () == typeof(NovedadHistorial)) {
					NovedadHistorial nov = (NovedadHistorial)((ListView)sender).SelectedItem;

					PagesController.getPController ().onNovedadItemClick (nov, MoN);
				}

				((ListView)sender).SelectedItem = null;
			} catch (ObjectDisposedException) {
				DisplayAlert ("Problema", "No se pudo procesar su selección", "Ok");
				((ListView)sender).SelectedItem = null;
			}
		}
	}
}
