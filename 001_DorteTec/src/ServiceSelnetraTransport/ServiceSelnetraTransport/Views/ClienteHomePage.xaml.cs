/*
 * Builds in code the template for one offer card on the client home page: a tappable frame holding
 * a cached image over four labels bound to the item's fields. Styles are read by key from the
 * page's resources, so those keys must exist when a card is built. A tap runs the page's
 * ItemTapped command with the bound item as its parameter.
 */
using FFImageLoading.Forms;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        #region Templates

        private DataTemplate CreateOfferteItemTemplate()
        {
            // The factory lambda runs once for each card the host view creates, so every card gets
            // its own recognizer, image and labels.
            return new DataTemplate(() =>
            {
                var itemTapped = new TapGestureRecognizer();
                // The source is the page, not the card's BindingContext, so ItemTapped is resolved
                // on the page, while the "." binding below passes the whole bound item.
                itemTapped.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                itemTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // Only iOS (a GIF) and Android (a PNG) get a loading placeholder; any other
                // platform gets null.
                var immagine = new CachedImage()
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = (Device.RuntimePlatform == Device.iOS)
                        ? ImageSource.FromFile("Loading_icon.gif")
                        : (Device.RuntimePlatform == Device.Android) ? ImageSource.FromFile("loadingPlaceholder.png") : null,
                    HeightRequest = 120
                };
                immagine.SetBinding(CachedImage.SourceProperty, "Immagine");

                // Resources is the page's dictionary, read inside the lambda, so a missing key
                // fails when a card is built, not when the template is created.
                var nomeAttività = new Label()
                {
                    Style = (Style)Resources["NomeAttivitàStyle"]
                };
                nomeAttività.SetBinding(Label.TextProperty, "NomeAttività");

                var quartiere = new Label()
                {
                    Style = (Style)Resources["QuartiereStyle"]
                };
                quartiere.SetBinding(Label.TextProperty, "Quartiere");

                var sconto = new Label()
                {
                    Style = (Style)Resources["ScontoValueStyle"]
                };
                sconto.SetBinding(Label.TextProperty, "MaxScontoPranzo");

                var distanza = new Label()
                {
                    Style = (Style)Resources["DistanzaStyle"]
                };
                distanza.SetBinding(Label.TextProperty, "DistanzaView");

                var item = new StackLayout()
                {
                    Children =
                    {
                        new Frame()
                        {
                            Style = (Style)Resources["carouselViewFrameStyle"],
                            Content = new StackLayout()
                            {
                                Orientation = StackOrientation.Vertical,
                                Children =
                                {
                                    immagine,
                                    new StackLayout()
                                    {
                                        Style = (Style)Resources["carouselViewStackTestoStyle"],
                                        Children =
                                        {
                                            nomeAttività,
                                            quartiere,
                                            sconto,
                                            distanza
                                        }
                                    }
                                }
                            }
                        }
                    }
                };
                // The recognizer sits on the outer StackLayout, so a tap anywhere on the card,
                // frame included, reaches the command.
                item.GestureRecognizers.Add(itemTapped);

                return item;
            });
        }

        #endregion
    }
}
