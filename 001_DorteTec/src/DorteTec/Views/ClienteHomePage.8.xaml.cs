/*
 * Builds the item template for a scrolling list of businesses on the client home page. Each item
 * is a card with a cached image on the left and a text column on the right, bound to the item's
 * name, neighbourhood, meal, discount and distance properties. The card sits in a styled Frame,
 * which sits in an outer stack that carries a tap gesture. A tap sends the bound item to the
 * ItemTapped command found on clienteHomePage.
 */
using DorteTec.Models;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        DataTemplate LoadDataTemplate()
        {
            // The factory lambda runs each time the control makes a new item view, so every item
            // gets its own views and bindings.
            var itemTemplate =
            new DataTemplate(() =>
            {
                var resultImage = new FFImageLoading.Forms.CachedImage();
                resultImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("Immagine"));
                resultImage.Aspect = Aspect.AspectFill;

                // iOS shows a GIF placeholder and Android a PNG while the image loads. Other
                // platforms get no placeholder.
                resultImage.LoadingPlaceholder = Device.RuntimePlatform == Device.iOS ? ImageSource.FromFile("Loading_icon.gif") : Device.RuntimePlatform == Device.Android ? ImageSource.FromFile("loadingPlaceholder.png") : null;
                resultImage.HeightRequest = 120;

                var containerStackLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
                containerStackLayout.Children.Add(resultImage);

                // The style keys used here must exist in the application resources when an item is
                // built, or the lookup fails.
                var carouselViewInternalStackContenitore = new StackLayout { Style = (Style)Application.Current.Resources["carouselViewStackTestoStyle"] };

                var tMainTextCarouselView = new Label
                {
                    Style = (Style)Application.Current.Resources["NomeAttivitàStyle"]
                };
                tMainTextCarouselView.SetBinding(Label.TextProperty, new Binding("NomeAttività"));
                carouselViewInternalStackContenitore.Children.Add(tMainTextCarouselView);

                var tSubTextCarouselView = new Label
                {
                    Style = (Style)Application.Current.Resources["QuartiereStyle"]
                };
                tSubTextCarouselView.SetBinding(Label.TextProperty, new Binding("Quartiere"));
                carouselViewInternalStackContenitore.Children.Add(tSubTextCarouselView);

                // The meal and discount labels sit in their own vertical stack so they share one
                // margin inside the text column.
                var labelContainerStackLayout = new StackLayout { Orientation = StackOrientation.Vertical, Margin = new Thickness(14, 2, 12, 2) };

                var tPastoLabelCarouselView = new Label
                {
                    Style = (Style)Application.Current.Resources["PastoValueStyle"]
                };
                tPastoLabelCarouselView.SetBinding(Label.TextProperty, new Binding("PastoMaxSconto"));
                labelContainerStackLayout.Children.Add(tPastoLabelCarouselView);

                var tScontoLabelCarouselView = new Label
                {
                    Style = (Style)Application.Current.Resources["SecondaryScontoValueStyle"]

                };
                tScontoLabelCarouselView.SetBinding(Label.TextProperty, new Binding("MaxSconto"));
                labelContainerStackLayout.Children.Add(tScontoLabelCarouselView);
                carouselViewInternalStackContenitore.Children.Add(labelContainerStackLayout);

                var tDistanzaLabelCarouselView = new Label
                {
                    Style = (Style)Application.Current.Resources["DistanzaStyle"]
                };
                tDistanzaLabelCarouselView.SetBinding(Label.TextProperty, new Binding("DistanzaView"));

                carouselViewInternalStackContenitore.Children.Add(tDistanzaLabelCarouselView);

                containerStackLayout.Children.Add(carouselViewInternalStackContenitore);

                var carouselViewContenitore = new Frame { Style = (Style)Application.Current.Resources["carouselViewFrameStyle"] };

                var carouselViewStackContenitore = new StackLayout { Orientation = StackOrientation.Vertical };

                var cg = new TapGestureRecognizer();
                // This binding's source is clienteHomePage rather than the item, because the
                // command lives on the page while the item is the binding context.
                cg.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: clienteHomePage));
                // The "." path passes the whole bound item as the command parameter.
                cg.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // The gesture is put on the outer stack, so a tap anywhere on the card, frame
                // included, fires the command.
                carouselViewStackContenitore.GestureRecognizers.Add(cg);

                carouselViewContenitore.Content = containerStackLayout;
                carouselViewStackContenitore.Children.Add(carouselViewContenitore);

                return carouselViewStackContenitore;
            });

            // This method only builds the template. The caller must attach it to a control.
            return itemTemplate;
        }
    }
}
