/*
 * Builds the row template for a list of bookings, as part of the page class. LoadDataTemplate
 * returns a factory that, for each cell the list creates, makes fresh labels bound by property
 * name to that cell's item. The labels are grouped in horizontal stacks and placed in a two-by-two
 * grid inside a ViewCell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.Views.Utils;
using DorteTec.Resources;

namespace DorteTec.Views.Prenotazioni
{
    public partial class ClienteGestionePrenotazioniPage : ContentPage
    {
        /// <summary>
        /// The template holds a factory rather than finished views, so no labels exist until a list
        /// asks for a cell.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            // The lambda runs once per created cell, so views are never shared between rows, and
            // each binding resolves against that cell's own BindingContext.
            return new DataTemplate
            (() =>
            {
                // The "iconLabel" key must exist in the application resources when the first cell
                // is built, because the style is looked up and cast on each factory call.
                var nomeLocaleIconLabel = new Label { Style = (Style)App.Current.Resources["iconLabel"], HorizontalOptions = LayoutOptions.Center };
                nomeLocaleIconLabel.SetBinding(Label.TextProperty, "NomeLocaleIcon");
                var nomeLocaleLabel = new Label { HorizontalOptions = LayoutOptions.Center };
                nomeLocaleLabel.SetBinding(Label.TextProperty, "NomeLocale");

                var dataIconLabel = new Label { Style = (Style)App.Current.Resources["iconLabel"], HorizontalOptions = LayoutOptions.Center };
                // Binding paths are matched by name against the bound item, so this one needs a
                // property spelled exactly "dataIcon".
                dataIconLabel.SetBinding(Label.TextProperty, "dataIcon");
                var dataLabel = new Label { HorizontalOptions = LayoutOptions.Center };
                dataLabel.SetBinding(Label.TextProperty, "Data");
                // The start time sits in the same stack as the date, so both read on one line,
                // with the date first.
                var orarioInizioLabel = new Label { HorizontalOptions = LayoutOptions.Center };
                orarioInizioLabel.SetBinding(Label.TextProperty, "OrarioInizio");

                var postiIconLabel = new Label { Style = (Style)App.Current.Resources["iconLabel"], HorizontalOptions = LayoutOptions.Center };
                postiIconLabel.SetBinding(Label.TextProperty, "PostiIcon");
                var postiLabel = new Label { HorizontalOptions = LayoutOptions.Center };
                postiLabel.SetBinding(Label.TextProperty, "Posti");

                var statoIconLabel = new Label { Style = (Style)App.Current.Resources["iconLabel"], HorizontalOptions = LayoutOptions.Center };
                statoIconLabel.SetBinding(Label.TextProperty, "StatoIcon");

                // The two star columns split the width equally, and the two Auto rows take the
                // height of their tallest stack.
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10, 5, 10, 5), //L,T,R,B
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                };

                // Children.Add takes the column before the row, so (0, 0) is top left and (1, 0)
                // is top right.
                grid.Children.Add(new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        nomeLocaleIconLabel,
                        nomeLocaleLabel,
                    },
                }, 0, 0);
                // The date, time and icon go into one stack that is centred as a group in its
                // column.
                grid.Children.Add(new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        dataIconLabel,
                        dataLabel,
                        orarioInizioLabel,
                    },
                }, 1, 0);
                grid.Children.Add(new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        postiIconLabel,
                        postiLabel,
                    },
                }, 0, 1);
                // The bottom-right cell holds only the status icon, with no text beside it.
                grid.Children.Add(new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Children =
                    {
                        statoIconLabel,
                    },
                }, 1, 1);

                // Wrapping the grid in a ViewCell is what lets a ListView use it as a row.
                return new ViewCell
                {
                    View = grid
                };
            });
        }
    }
}
