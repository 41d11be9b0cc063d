/*
 * Builds, in code, the item template for the clienteHomePage control. Each item is a tappable
 * stack wrapping a styled frame that holds a cached image and a column of labels bound to the
 * item's properties. Styles are looked up by key, first in the page's resources and then in the
 * application's, so a key found in neither leaves that control unstyled. Tapping an item runs the
 * ItemTapped command read from clienteHomePage and passes it the tapped item.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using DorteTec.Models;
using DorteTec.Services.FirebaseHelper;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using DorteTec.Services.Navigation;
using DorteTec.ViewModels.Locations;
using Xamarin.Forms.Xaml;
using DorteTec.Views.Navigation;
using DorteTec.Services;
using DorteTec.ViewModels.Restaurants;

namespace DorteTec.Views.Team
{
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        /// <summary>
        /// Returns null when the key is in neither dictionary; a value found under the key that is
        /// not a Style makes the cast throw InvalidCastException.
        /// </summary>
        Style GetTemplateStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            // Reached only when the page lookup fails, so a page-level key overrides an
            // application-level key of the same name.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return (Style)value;
            return null;
        }

        void SetCarouselItems()
        {
            // The factory runs for each item the control realizes, so every card gets its own new
            // controls whose bindings resolve against that item.
            clienteHomePage.ItemTemplate = new DataTemplate(() =>
            {
                var dettaglioViewFrame = new Frame { Style = GetTemplateStyle("carouselViewFrameStyle") };

                var cardTestoViewStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                // iOS shows a GIF placeholder, Android a PNG, and any other platform no
                // placeholder while the image loads.
                var cardImageView = new CachedImage
                {
                    HeightRequest = 120,
                    LoadingPlaceholder = Device.RuntimePlatform == Device.iOS
                        ? ImageSource.FromFile("Loading_icon.gif")
                        : Device.RuntimePlatform == Device.Android
                            ? ImageSource.FromFile("loadingPlaceholder.png")
                            : null,
                    Aspect = Aspect.AspectFill
                };
                cardImageView.SetBinding(CachedImage.SourceProperty, "Immagine");
                cardTestoViewStack.Children.Add(cardImageView);

                var textoViewStack = new StackLayout { Style = GetTemplateStyle("carouselViewStackTestoStyle") };

                var nomeViewLabel = new Label { Style = GetTemplateStyle("NomeAttivitàStyle") };
                nomeViewLabel.SetBinding(Label.TextProperty, "NomeAttività");
                textoViewStack.Children.Add(nomeViewLabel);

                var quartiereViewLabel = new Label { Style = GetTemplateStyle("QuartiereStyle") };
                quartiereViewLabel.SetBinding(Label.TextProperty, "Quartiere");
                textoViewStack.Children.Add(quartiereViewLabel);

                // Horizontal row that places PastoMaxSconto and MaxSconto side by side.
                var stackInterno = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(14, 2, 12, 2)
                };

                var pastoView = new Label { Style = GetTemplateStyle("PastoValueStyle") };
                pastoView.SetBinding(Label.TextProperty, "PastoMaxSconto");
                stackInterno.Children.Add(pastoView);
                
                var maxScontoValueView = new Label { Style = GetTemplateStyle("SecondaryScontoValueStyle") };
                maxScontoValueView.SetBinding(Label.TextProperty, "MaxSconto");
                stackInterno.Children.Add(maxScontoValueView);
                
                textoViewStack.Children.Add(stackInterno);

                var distanzaView = new Label { Style = GetTemplateStyle("DistanzaStyle") };
                distanzaView.SetBinding(Label.TextProperty, "DistanzaView");
                textoViewStack.Children.Add(distanzaView);

                cardTestoViewStack.Children.Add(textoViewStack);

                dettaglioViewFrame.Content = cardTestoViewStack;

                var dettaglioViewStack = new StackLayout();

                var tapGesture = new TapGestureRecognizer();
                // With clienteHomePage as the source, ItemTapped is read from that control rather
                // than from the item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: clienteHomePage));
                // The "." path makes the command parameter the whole item in the binding context.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // The gesture sits on the outer stack, so a tap anywhere on the card fires it.
                dettaglioViewStack.GestureRecognizers.Add(tapGesture);

                dettaglioViewStack.Children.Add(dettaglioViewFrame);

                return dettaglioViewStack;
            });
        }
    }
}
