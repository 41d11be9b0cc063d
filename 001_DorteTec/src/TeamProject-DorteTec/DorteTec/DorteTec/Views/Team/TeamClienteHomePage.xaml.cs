/*
 * Builds the card template for a client home page list in code. Each card is a tappable container
 * with a framed cached image and labels bound to the item's properties, styled by resource key.
 * Styles are looked up in the page's resources first, then the application's, and the loading
 * placeholder depends on the platform.
 */
using FFImageLoading.Forms;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;

namespace DorteTec.Views.Team
{
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage
    {
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each realized item, so each card gets its own recognizer
            // and views; bindings without a source resolve against the item as binding context.
            return new DataTemplate(() =>
            {
                var contenitore = new StackLayout();

                var tap = new TapGestureRecognizer();
                // Because the source is this, the command is read from the page's ItemTapped
                // property, not the item's; the "." parameter binding passes the tapped item
                // itself.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                contenitore.GestureRecognizers.Add(tap);

                var immagine = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = GetLoadingPlaceholder(),
                    HeightRequest = 120d
                };
                immagine.SetBinding(CachedImage.SourceProperty, "Immagine");

                var nomeAttività = new Label { Style = GetStyle("NomeAttivitàStyle") };
                nomeAttività.SetBinding(Label.TextProperty, "NomeAttività");

                var quartiere = new Label { Style = GetStyle("QuartiereStyle") };
                quartiere.SetBinding(Label.TextProperty, "Quartiere");

                var pasto = new Label { Style = GetStyle("PastoValueStyle") };
                pasto.SetBinding(Label.TextProperty, "PastoMaxSconto");

                var sconto = new Label { Style = GetStyle("SecondaryScontoValueStyle") };
                sconto.SetBinding(Label.TextProperty, "MaxSconto");

                // The meal and discount labels sit side by side in one horizontal row inside the
                // vertical text stack.
                var valori = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(14d, 2d, 12d, 2d)
                };
                valori.Children.Add(pasto);
                valori.Children.Add(sconto);

                var distanza = new Label { Style = GetStyle("DistanzaStyle") };
                distanza.SetBinding(Label.TextProperty, "DistanzaView");

                var testo = new StackLayout { Style = GetStyle("carouselViewStackTestoStyle") };
                testo.Children.Add(nomeAttività);
                testo.Children.Add(quartiere);
                testo.Children.Add(valori);
                testo.Children.Add(distanza);

                var scheda = new StackLayout { Orientation = StackOrientation.Vertical };
                scheda.Children.Add(immagine);
                scheda.Children.Add(testo);

                var frame = new Frame
                {
                    Style = GetStyle("carouselViewFrameStyle"),
                    Content = scheda
                };
                contenitore.Children.Add(frame);

                return contenitore;
            });
        }

        private Style GetStyle(string key)
        {
            // A page-level style overrides an application style with the same key; a key found in
            // neither dictionary makes the application indexer throw, and a non-Style value fails
            // the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }

        private static ImageSource GetLoadingPlaceholder()
        {
            // The returned strings become file image sources by implicit conversion; platforms
            // other than iOS and Android get a null placeholder.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return "Loading_icon.gif";
                case Device.Android:
                    return "loadingPlaceholder.png";
                default:
                    return null;
            }
        }
    }
}
