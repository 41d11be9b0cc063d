/*
 * Builds the page that shows a list of businesses as cards, each with an image, name,
 * neighbourhood, meal and discount figures and distance. The constructor only inflates the XAML
 * layout. LoadDataTemplate builds each card in code and binds every view to a property of the item
 * it shows. A tap on a card runs the ItemTapped command found on clienteHomePage and passes the
 * whole item to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorteTec.Utils;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Standard;
using DorteTec.Controls;
using DorteTec.Views.LoginSignIn;
using DorteTec.Models;
using Plugin.Connectivity;
using DorteTec.ViewModels;
using DorteTec.Services;
using DorteTec.Resources;
using DorteTec.Views.CallToActions;
using FFImageLoading.Forms;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined tree, and the constructor does not call
        /// LoadDataTemplate.
        /// </summary>
        public TeamClienteHomePage ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// The factory lambda runs once for each item the list shows. Each card therefore gets its
        /// own views and tap recognizer, and its relative bindings resolve against that item's
        /// BindingContext.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                TapGestureRecognizer itemTapped = new TapGestureRecognizer();
                // An explicit source is needed because the command lives on clienteHomePage, not
                // on the item that each card is bound to.
                itemTapped.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: clienteHomePage));
                // The "." path passes the bound item itself as the command parameter.
                itemTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                // The resource indexer throws if the style key is absent from the application's
                // resources, and this holds for every style lookup in the card.
                var frame = new Frame
                {
                    Style = (Style)Application.Current.Resources["carouselViewFrameStyle"]
                };

                // Device.OnPlatform picks the iOS or Android placeholder file. On any other
                // platform it yields the default value, so no placeholder is shown.
                var immagine = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = Device.OnPlatform<ImageSource>(iOS: "Loading_icon.gif", Android: "loadingPlaceholder.png"),
                    HeightRequest = 120
                };
                immagine.SetBinding(CachedImage.SourceProperty, new Binding("Immagine"));

                var nomeAttivitaLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["NomeAttivitàStyle"]
                };
                nomeAttivitaLabel.SetBinding(Label.TextProperty, new Binding("NomeAttività"));

                var quartiereLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["QuartiereStyle"]
                };
                quartiereLabel.SetBinding(Label.TextProperty, new Binding("Quartiere"));

                var pastoLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["PastoValueStyle"]
                };
                // The meal label and the discount label sit side by side in the horizontal row
                // built below.
                pastoLabel.SetBinding(Label.TextProperty, new Binding("PastoMaxSconto"));

                var scontoLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["SecondaryScontoValueStyle"]
                };
                scontoLabel.SetBinding(Label.TextProperty, new Binding("MaxSconto"));

                var distanzaLabel = new Label
                {
                    Style = (Style)Application.Current.Resources["DistanzaStyle"]
                };
                distanzaLabel.SetBinding(Label.TextProperty, new Binding("DistanzaView"));

                var outerStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                        {
                            immagine,
                            new StackLayout
                            {
                                Style = (Style)Application.Current.Resources["carouselViewStackTestoStyle"],
                                Children =
                                {
                                    nomeAttivitaLabel,
                                    quartiereLabel,
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Margin = new Thickness(14, 2, 12, 2),
                                        Children =
                                        {
                                            pastoLabel,
                                            scontoLabel
                                        }
                                    },
                                    distanzaLabel
                                }
                            }
                        }
                };

                frame.Content = outerStack;

                // The tap recognizer goes on this wrapper, which holds only the frame, so a tap
                // anywhere on the card fires the command.
                var container = new StackLayout();
                container.GestureRecognizers.Add(itemTapped);
                container.Children.Add(frame);

                return container;
            });

        }
    }
}
