/*
 * Builds a Xamarin.Forms page from its compiled XAML. It also supplies a factory for a list row
 * template that shows one slot on a single horizontal line: day, start time and end time.
 */
using DorteTec.DAO;
using DorteTec.Enum;
using DorteTec.Model;
using DorteTec.Services;
using DorteTec.Services.Caches;
using DorteTec.Utils;
using DorteTec.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Prenotazioni
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreGestionePrenotazioniPage : ContentPage
    {
        public RistoratoreGestionePrenotazioniPage()
        {
            InitializeComponent();
        }

        private static DataTemplate CreaSlotPrenotazioneItemTemplate()
        {
            // The lambda runs for each cell the list creates, so every row gets its own new
            // labels, and their bindings resolve against that row's item.
            return new DataTemplate(() =>
            {
                var giornoLabel = new Label();
                // Binding paths are plain strings, so renaming the item's property leaves this
                // label blank rather than failing to compile.
                giornoLabel.SetBinding(Label.TextProperty, "Giorno");

                var separatoreLabel = new Label { Text = " • " };

                var orarioInizioLabel = new Label();
                orarioInizioLabel.SetBinding(Label.TextProperty, "OrarioInizio");

                var trattinoLabel = new Label { Text = "-" };

                var orarioFineLabel = new Label();
                orarioFineLabel.SetBinding(Label.TextProperty, "OrarioFine");

                var slotLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(5, 5, 5, 5),
                    Orientation = StackOrientation.Horizontal
                };
                // The order of adding sets the left-to-right order: day, bullet, start, dash, end.
                slotLayout.Children.Add(giornoLabel);
                slotLayout.Children.Add(separatoreLabel);
                slotLayout.Children.Add(orarioInizioLabel);
                slotLayout.Children.Add(trattinoLabel);
                slotLayout.Children.Add(orarioFineLabel);

                // List templates must yield cells, so the layout is wrapped in a ViewCell.
                return new ViewCell { View = slotLayout };
            });
        }
    }
}
