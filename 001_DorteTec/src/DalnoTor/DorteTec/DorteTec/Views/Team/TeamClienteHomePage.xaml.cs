/*
 * Builds in code the item template for a collection of client businesses, drawing each item as a
 * tappable card with a cached image, business name, neighbourhood and a meal/discount row. Each
 * element binds to a property of the item, while the tap command binds to ItemTapped on the object
 * held in clienteHomePage. Card styles are fetched from Application.Current.Resources by key, so a
 * missing key makes item creation fail.
 */
using FFImageLoading.Forms;
using DorteTec.Views.Interfaces;
using DorteTec.Views.SearchResult;
using DorteTec.Views.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        /// <summary>
        /// Returns the template for a collection view to use; the controls are built later, when
        /// items are realised.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            //Create a DataTemplate containing the stack layout and return it through the code behind
            DataTemplate data = new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The command comes from clienteHomePage rather than from the item, so one handler
                // serves every card.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: clienteHomePage));
                // Binding to "." passes the whole bound item as the command parameter, so the
                // handler knows which card was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // The loading placeholder depends on the platform: a GIF on iOS, a PNG on Android,
                // and none elsewhere.
                var image = new CachedImage()
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = Device.RuntimePlatform == Device.iOS
                        ? ImageSource.FromFile("Loading_icon.gif")
                        : Device.RuntimePlatform == Device.Android
                            ? ImageSource.FromFile("loadingPlaceholder.png")
                            : null,
                    HeightRequest = 170d
                };
                // The bound Immagine value is loaded and cached by FFImageLoading, and the
                // placeholder shows until it arrives.
                image.SetBinding(CachedImage.SourceProperty, "Immagine");

                var nomeAttivitaLabel = new Label()
                {
                    Style = (Style)Application.Current.Resources["NomeAttivitàStyle"]
                };
                nomeAttivitaLabel.SetBinding(Label.TextProperty, "NomeAttività");

                var quartiereLabel = new Label()
                {
                    Style = (Style)Application.Current.Resources["QuartiereStyle"]
                };
                quartiereLabel.SetBinding(Label.TextProperty, "Quartiere");

                var pastoLabel = new Label()
                {
                    Style = (Style)Application.Current.Resources["PastoValueStyle"]
                };
                pastoLabel.SetBinding(Label.TextProperty, "PastoMaxSconto");

                var scontoLabel = new Label()
                {
                    Style = (Style)Application.Current.Resources["SecondaryScontoValueStyle"]
                };
                scontoLabel.SetBinding(Label.TextProperty, "MaxSconto");

                // The recognizer sits on the outermost layout, so a tap anywhere on the card
                // triggers the command.
                var layout = new StackLayout()
                {
                    GestureRecognizers =
                    {
                        tapGesture
                    },
                    Children =
                    {
                        new Frame()
                        {
                            Style = (Style)Application.Current.Resources["carouselViewInEvidenzaFrameStyle"],
                            Content = new StackLayout()
                            {
                                Children =
                                {
                                    image,

                                    new StackLayout()
                                    {
                                        Style = (Style)Application.Current.Resources["carouselViewStackTestoStyle"],
                                        Children =
                                        {
                                            nomeAttivitaLabel,

                                            quartiereLabel,

                                            new StackLayout()
                                            {
                                                Orientation = StackOrientation.Horizontal,
                                                Margin = new Thickness(14,2,12,2),
                                                Children =
                                                {
                                                    pastoLabel,

                                                    scontoLabel
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                };

                // The factory lambda runs once per realised item, so each card gets its own
                // controls and recognizer.
                return layout;
            });
            return data;
        }
    }
}
