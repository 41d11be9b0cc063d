/*
 * Builds, in code, the visual layout for one item of the customer home page: a tappable card with
 * a cached image and styled labels, each bound by name to a property of the item's binding
 * context. Taps are routed to a command on clienteHomePage, which receives the tapped item itself.
 */
using FFImageLoading.Forms;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;

namespace DorteTec.Views.Team
{
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        /// <summary>
        /// Returns object rather than a view type, which is the shape a DataTemplate factory
        /// function takes; each call creates a fresh, independent view tree.
        /// </summary>
        object LoadDataTemplate()
        {
            var all = new StackLayout();

            // The recognizer sits on the outer stack, so a tap anywhere on the card fires it.
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The command comes from clienteHomePage, not from the item, so every card shares the
            // one ItemTapped command.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: clienteHomePage));
            // The path "." binds the whole binding context, so the command gets the tapped item
            // object.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            all.GestureRecognizers.Add(tapGestureRecognizer);

            // iOS gets a GIF and Android a PNG placeholder; on any other platform the placeholder
            // is null, so nothing shows while the image loads.
            var immagine = new CachedImage {
                Aspect = Xamarin.Forms.Aspect.AspectFill,
                LoadingPlaceholder = Device.RuntimePlatform == Device.iOS
                    ? "Loading_icon.gif"
                    : Device.RuntimePlatform == Device.Android ? "loadingPlaceholder.png" : null,
                HeightRequest = 120,
            };
            immagine.SetBinding(CachedImage.SourceProperty, "Immagine");

            // Every style is looked up by key in the application resources when the template is
            // built, so each key must already be registered by then.
            var nomeAttivitaLabel = new Label {
                Style = (Style)Application.Current.Resources["NomeAttivitàStyle"]
            };
            nomeAttivitaLabel.SetBinding(Label.TextProperty, "NomeAttività");

            var quartiereLabel = new Label {
                Style = (Style)Application.Current.Resources["QuartiereStyle"]
            };
            quartiereLabel.SetBinding(Label.TextProperty, "Quartiere");

            var pastoMaxScontoLabel = new Label {
                Style = (Style)Application.Current.Resources["PastoValueStyle"]
            };
            pastoMaxScontoLabel.SetBinding(Label.TextProperty, "PastoMaxSconto");

            var maxScontoLabel = new Label {
                Style = (Style)Application.Current.Resources["SecondaryScontoValueStyle"]
            };
            maxScontoLabel.SetBinding(Label.TextProperty, "MaxSconto");

            var distanzaLabel = new Label {
                Style = (Style)Application.Current.Resources["DistanzaStyle"]
            };
            distanzaLabel.SetBinding(Label.TextProperty, "DistanzaView");

            all.Children.Add(
                new Frame {
                    Style = (Style)Application.Current.Resources["carouselViewFrameStyle"],
                    Content = new StackLayout {
                        Orientation = StackOrientation.Vertical,
                        Children = {
                            immagine,
                            new StackLayout {
                                Style = (Style)Application.Current.Resources["carouselViewStackTestoStyle"],
                                Children = {
                                    nomeAttivitaLabel,
                                    quartiereLabel,
                                    new StackLayout {
                                        Orientation = StackOrientation.Horizontal,
                                        Margin = new Thickness(14, 2, 12, 2),
                                        Children = {
                                            pastoMaxScontoLabel,
                                            maxScontoLabel
                                        }
                                    },
                                    distanzaLabel
                                }
                            }
                        }
                    }
                });
            // Binding paths are plain strings resolved at runtime; a misspelled property leaves
            // its label empty rather than failing.
            return all;
        }
    }
}
