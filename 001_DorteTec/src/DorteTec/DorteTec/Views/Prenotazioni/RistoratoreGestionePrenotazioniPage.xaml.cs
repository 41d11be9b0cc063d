/*
 * Builds a Xamarin.Forms page that lists reservations, with each row drawn by a template built in
 * code rather than in XAML. The constructor loads the XAML, gives one stack a PrenotatiViewModel
 * as its binding context, and then sets the item template of the list. Each row is a 2x2 grid of
 * horizontal stacks, and the labels in those stacks bind to properties of that row's item.
 * CreaLabel makes each bound label, and TrovaStile finds the icon style, looking first in the
 * page's resources and then in the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Newtonsoft.Json;
using DorteTec.ViewModels.Prenotazioni;
using DorteTec.Views.Prenotazioni;
using DorteTec.Views.Utils;

namespace DorteTec.Views.Prenotazioni
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreGestionePrenotazioniPage : ContentPage
    {
		public RistoratoreGestionePrenotazioniPage ()
		{
			InitializeComponent ();

            // Only stackPrenatoti gets the view model, so only bindings inside that stack resolve
            // against it. The page's own BindingContext is not set here.
            stackPrenatoti.BindingContext = new PrenotatiViewModel();

            // The factory runs for every cell the list creates, so each row gets its own grid. Its
            // label bindings resolve against that row's item.
            uiListNome.ItemTemplate = new DataTemplate(() =>
            {
                // The style is looked up once per cell and shared by every icon label in that
                // cell.
                Style stileIcona = TrovaStile("iconLabel");

                // Two equal star-width columns and two auto-height rows give name and date on the
                // first row, and seats and state on the second.
                Grid grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10, 5, 10, 5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                    },
                    RowDefinitions =
                    {
                        new RowDefinition() {Height = new GridLength(1, GridUnitType.Auto)},
                        new RowDefinition() {Height = new GridLength(1, GridUnitType.Auto)},
                    }
                };


                StackLayout nomeUtenteStacklayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                            {
                                CreaLabel("NomeUtenteIcon", stileIcona),
                                CreaLabel("NomeUtente"),
                            },
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };

                StackLayout dataStacklayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                            {
                                CreaLabel("dataIcon", stileIcona),
                                CreaLabel("Data"),
                                CreaLabel("OrarioInizio"),
                            },
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };

                StackLayout postiStacklayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                            {
                                CreaLabel("PostiIcon", stileIcona),
                                CreaLabel("Posti"),
                            },
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    
                };

                // The state stack holds only the bound StatoIcon label, with no text label beside
                // it.
                StackLayout statoStacklayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                            {
                                CreaLabel("StatoIcon", stileIcona),
                            },
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };

                // The arguments after the view are column and then row, so this cell goes at
                // column 0, row 0, and the date stack goes at column 1, row 0.
                grid.Children.Add(nomeUtenteStacklayout, 0, 0);
                grid.Children.Add(dataStacklayout, 1, 0);
                grid.Children.Add(postiStacklayout, 0, 1);
                grid.Children.Add(statoStacklayout, 1, 1);
                

                ViewCell viewCell = new ViewCell
                {
                    View = grid
                };

                return viewCell;
            });
        }

        /// <summary>
        /// percorso is a binding path on the cell's item, and the label's text follows it. If no
        /// style is passed, the label keeps its default look, as the text labels do.
        /// </summary>
        private static Label CreaLabel(string percorso, Style stile = null)
        {
            Label label = new Label { HorizontalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, percorso);
            if (stile != null)
                label.Style = stile;
            return label;
        }

        /// <summary>
        /// A page resource overrides an application resource with the same key. If neither
        /// dictionary has the key, the application dictionary's indexer throws instead of returning
        /// null, and a non-Style value fails the cast.
        /// </summary>
        private Style TrovaStile(string chiave)
        {
            if (Resources.TryGetValue(chiave, out object stile))
                return (Style)stile;
            return (Style)Application.Current.Resources[chiave];
        }
	}
}
