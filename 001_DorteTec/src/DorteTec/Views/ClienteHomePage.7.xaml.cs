/*
 * Builds the item template for a carousel of businesses on the customer home page. Each item is a
 * cached image over four styled labels, all bound to the item's data, wrapped in a framed layout.
 * A tap on an item runs the page's ItemTapped command, with that item as the parameter. The labels
 * and frame take their styles from the application's shared resource dictionary.
 */
using FFImageLoading.Forms;
using DorteTec.Models.BaseModel;
using DorteTec.Models.DBModel;
using DorteTec.Resources;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Item;
using DorteTec.Views.Utils;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DorteTec.Resources.DorteTecEnums;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {

        /// <summary>
        /// Returns a new template on each call, and its factory lambda builds a fresh view tree for
        /// every item the consuming view creates, so controls are never shared between items.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
                {
                    CachedImage immagine = new CachedImage()
                    {
                        Aspect = Aspect.AspectFill,
                        LoadingPlaceholder = Device.RuntimePlatform == Device.iOS
                            ? ImageSource.FromFile("Loading_icon.gif")
                            : Device.RuntimePlatform == Device.Android
                                ? ImageSource.FromFile("loadingPlaceholder.png")
                                : null,
                        HeightRequest = 120,
                    };
                    // This and the label bindings below are resolved against each item's
                    // BindingContext, so the item type must expose these property names.
                    immagine.SetBinding(CachedImage.SourceProperty, "Immagine");

                    Label nomeAttività = new Label
                    {
                        Style = (Style)Application.Current.Resources["NomeAttivitàStyle"],
                    };
                    nomeAttività.SetBinding(Label.TextProperty, "NomeAttività");

                    Label quartiere = new Label
                    {
                        Style = (Style)Application.Current.Resources["QuartiereStyle"],
                    };
                    quartiere.SetBinding(Label.TextProperty, "Quartiere");

                    Label sconto = new Label
                    {
                        Style = (Style)Application.Current.Resources["ScontoValueStyle"],
                    };
                    sconto.SetBinding(Label.TextProperty, "MaxScontoCena");

                    Label distanza = new Label
                    {
                        Style = (Style)Application.Current.Resources["DistanzaStyle"],
                    };
                    distanza.SetBinding(Label.TextProperty, "DistanzaView");

                    Frame aux = new Frame
                    {
                        Style = (Style)Application.Current.Resources["carouselViewFrameStyle"],
                        Content = new StackLayout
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
                                        nomeAttività,
                                        quartiere,
                                        sconto,
                                        distanza
                                    }
                                }
                            }
                        }
                    };

                    StackLayout contenitore = new StackLayout
                    {
                        Children = { aux }
                    };

                    // The tap is attached to the outer StackLayout, so a touch anywhere on the
                    // framed card triggers the command.
                    TapGestureRecognizer tap = new TapGestureRecognizer();
                    // The source is the page itself, not the item, because the item's
                    // BindingContext is the data object, which has no ItemTapped command.
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                    // The path "." binds the parameter to the item's whole BindingContext, so the
                    // command receives the tapped data object.
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                    contenitore.GestureRecognizers.Add(tap);

                    return contenitore;
                });
        }
    }
}
