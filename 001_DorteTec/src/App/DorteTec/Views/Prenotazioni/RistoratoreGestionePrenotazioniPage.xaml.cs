/*
 * Builds the item template that lays out one reservation as a two-by-two grid, with the user, the
 * date and time, and the seat count each in their own horizontal row of labels. The helper methods
 * create those rows and labels. Every label gets its text from a binding path rather than a fixed
 * value, so the content comes from each item's binding context. Icon labels take a shared style
 * from the page's resources, or from the application's resources if the page has none.
 */
using System.Net.Http;
using System.Security.Cryptography;

using Plugin.FirebasePushNotification;

using FFImageLoading.Forms;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

using DorteTec.Resources;
using DorteTec.Models.Ristorante;
using DorteTec.ViewModels.Prenotazioni;

using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;

namespace DorteTec.Views.Prenotazioni
{
    public partial class RistoratoreGestionePrenotazioniPage : ContentPage
    {
        //********************************//
        //**       Metodi generali      **//
        //********************************//
        #region Metodi generali
        private DataTemplate CreaTemplatePrenotazione()
        {
            // The factory lambda runs for each cell the list creates, so every item gets its own
            // grid and labels rather than sharing view instances.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10, 5, 10, 5)
                };
                // Two star columns split the width evenly, and two auto rows size to their
                // content; row 1, column 1 is left empty.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Utente
                var stackUtente = CreaStackRiga(0, 0);
                stackUtente.Children.Add(CreaLabelIcona("NomeUtenteIcon"));
                stackUtente.Children.Add(CreaLabelTesto("NomeUtente"));
                grid.Children.Add(stackUtente);

                // Data e orario
                var stackData = CreaStackRiga(0, 1);
                stackData.Children.Add(CreaLabelIcona("dataIcon"));
                stackData.Children.Add(CreaLabelTesto("Giorno"));
                stackData.Children.Add(CreaLabelTesto("Data"));
                stackData.Children.Add(CreaLabelTesto("Orario"));
                grid.Children.Add(stackData);

                // Posti
                var stackPosti = CreaStackRiga(1, 0);
                stackPosti.Children.Add(CreaLabelIcona("PostiIcon"));
                stackPosti.Children.Add(CreaLabelTesto("Posti"));
                grid.Children.Add(stackPosti);

                // The grid is wrapped in a ViewCell so the template produces a Cell, as cell-based
                // item templates require.
                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// The row and column attached properties are set here, before the stack is added, so
        /// adding it to grid.Children places it in the right cell.
        /// </summary>
        private static StackLayout CreaStackRiga(int riga, int colonna)
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(stack, riga);
            Grid.SetColumn(stack, colonna);
            return stack;
        }

        private Label CreaLabelIcona(string percorso)
        {
            var label = new Label
            {
                Style = StileIcona(),
                HorizontalOptions = LayoutOptions.Center
            };
            // The path is resolved against the item's binding context, so "dataIcon" shows that
            // item's dataIcon value styled as an icon.
            label.SetBinding(Label.TextProperty, percorso);
            return label;
        }

        private static Label CreaLabelTesto(string percorso)
        {
            var label = new Label { HorizontalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, percorso);
            return label;
        }

        /// <summary>
        /// The "iconLabel" key must exist in either the page or the application resources, because
        /// the application lookup uses the indexer without checking first.
        /// </summary>
        private Style StileIcona()
        {
            if (Resources.TryGetValue("iconLabel", out object stile))
                return (Style)stile;
            return (Style)Application.Current.Resources["iconLabel"];
        }
        #endregion
    }
}
