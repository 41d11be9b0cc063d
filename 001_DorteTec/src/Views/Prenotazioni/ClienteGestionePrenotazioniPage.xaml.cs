/*
 * Builds, in code, the cell template for a reservation list. Each cell is a two-by-two grid whose
 * sections are horizontal rows of labels bound to properties of the list item. Icon labels also
 * take a style found in resources. CreatePrenotazioneItemTemplate puts the section and label
 * helpers together, and FindStyle checks the page's resources before the application's. The cell
 * at row 1, column 1 is left empty.
 */
using DorteTec.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.Resources;
using DorteTec.Services.RestDorteTec;
using System.Net.Http;

namespace DorteTec.Views.Prenotazioni
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteGestionePrenotazioniPage : ContentPage
    {
        private DataTemplate CreatePrenotazioneItemTemplate()
        {
            // The factory runs once for each cell it creates, so every cell gets its own grid and
            // labels, bound to that cell's item.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10, 5, 10, 5)
                };
                // Two star columns share the width equally, and the auto rows take the height of
                // their content.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var localeLayout = CreateSectionLayout(0, 0);
                localeLayout.Children.Add(CreateIconLabel("NomeLocaleIcon"));
                localeLayout.Children.Add(CreateBoundLabel("NomeLocale"));
                grid.Children.Add(localeLayout);

                var dataLayout = CreateSectionLayout(0, 1);
                dataLayout.Children.Add(CreateIconLabel("dataIcon"));
                dataLayout.Children.Add(CreateBoundLabel("Giorno"));
                // Giorno, Data and Orario sit side by side in this order.
                dataLayout.Children.Add(CreateBoundLabel("Data"));
                dataLayout.Children.Add(CreateBoundLabel("Orario"));
                grid.Children.Add(dataLayout);

                var postiLayout = CreateSectionLayout(1, 0);
                postiLayout.Children.Add(CreateIconLabel("PostiIcon"));
                postiLayout.Children.Add(CreateBoundLabel("Posti"));
                grid.Children.Add(postiLayout);

                return new ViewCell { View = grid };
            });
        }

        private static StackLayout CreateSectionLayout(int row, int column)
        {
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            // These attached values take effect once the layout is added to the grid's children.
            Grid.SetRow(layout, row);
            Grid.SetColumn(layout, column);
            return layout;
        }

        private static Label CreateBoundLabel(string path)
        {
            var label = new Label { HorizontalOptions = LayoutOptions.Center };
            // The path is resolved against the cell's BindingContext, so the item needs a property
            // with this name.
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        private Label CreateIconLabel(string path)
        {
            var label = CreateBoundLabel(path);
            // If no style is found, null is assigned and the label keeps its default look.
            label.Style = FindStyle("iconLabel");
            return label;
        }

        private Style FindStyle(string key)
        {
            // A page key hides an application key. If the key holds something other than a Style,
            // the method returns null and does not check the application's resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
