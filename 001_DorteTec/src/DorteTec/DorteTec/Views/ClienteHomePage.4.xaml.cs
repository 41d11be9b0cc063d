/*
 * Builds, in code, the item template for a list of activities on the client home page. Each item
 * is a tappable frame holding a cached image and labels bound to the item's name, neighbourhood,
 * best discount and distance. Styles are looked up by key, first in the page's resources and then
 * in the application's, so an unknown key gives a null style instead of an exception. The tap
 * command is taken from the page itself, while every other binding resolves against the item.
 */
using FFImageLoading.Forms;
using DorteTec.Models;
using DorteTec.ViewModels;
using DorteTec.ViewModels.ClienteDataModels;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        private DataTemplate CreateAttivitaItemTemplate()
        {
            // The factory delegate runs for each item view that gets created, so each item gets
            // its own layout, gesture recognizer and bindings rather than sharing them.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout();

                var tapGesture = new TapGestureRecognizer();
                // Giving the page as the binding source makes the command come from the page's
                // ItemTapped property instead of the item's binding context, while the "."
                // parameter binding passes the whole bound item to that command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);

                var frame = new Frame
                {
                    Style = FindStyle("carouselViewFrameStyle")
                };

                var contentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                // On platforms other than iOS and Android the placeholder stays null, so no
                // loading image is shown while the picture downloads.
                ImageSource loadingPlaceholder = null;
                if (Device.RuntimePlatform == Device.iOS)
                    loadingPlaceholder = "Loading_icon.gif";
                else if (Device.RuntimePlatform == Device.Android)
                    loadingPlaceholder = "loadingPlaceholder.png";

                var immagine = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = loadingPlaceholder,
                    HeightRequest = 120d
                };
                immagine.SetBinding(CachedImage.SourceProperty, new Binding("Immagine"));
                contentLayout.Children.Add(immagine);

                var testoLayout = new StackLayout
                {
                    Style = FindStyle("carouselViewStackTestoStyle")
                };

                var nomeAttivitaLabel = new Label
                {
                    Style = FindStyle("NomeAttivitàStyle")
                };
                nomeAttivitaLabel.SetBinding(Label.TextProperty, new Binding("NomeAttività"));
                testoLayout.Children.Add(nomeAttivitaLabel);

                var quartiereLabel = new Label
                {
                    Style = FindStyle("QuartiereStyle")
                };
                quartiereLabel.SetBinding(Label.TextProperty, new Binding("Quartiere"));
                testoLayout.Children.Add(quartiereLabel);

                // The meal label and the discount label sit side by side in this horizontal row,
                // which has its own margin inside the text block.
                var scontoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(14d, 2d, 12d, 2d)
                };

                var pastoLabel = new Label
                {
                    Style = FindStyle("PastoValueStyle")
                };
                pastoLabel.SetBinding(Label.TextProperty, new Binding("PastoMaxSconto"));
                scontoLayout.Children.Add(pastoLabel);

                var scontoLabel = new Label
                {
                    Style = FindStyle("SecondaryScontoValueStyle")
                };
                scontoLabel.SetBinding(Label.TextProperty, new Binding("MaxSconto"));
                scontoLayout.Children.Add(scontoLabel);

                testoLayout.Children.Add(scontoLayout);

                var distanzaLabel = new Label
                {
                    Style = FindStyle("DistanzaStyle")
                };
                distanzaLabel.SetBinding(Label.TextProperty, new Binding("DistanzaView"));
                testoLayout.Children.Add(distanzaLabel);

                contentLayout.Children.Add(testoLayout);
                // The final nesting is: outer StackLayout carrying the tap gesture, then the
                // Frame, then the vertical layout with the image above the text block.
                frame.Content = contentLayout;
                itemLayout.Children.Add(frame);

                return itemLayout;
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources take priority; if the key exists there but holds something other than
            // a Style, the cast gives null and the application resources are not consulted.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            // The null-conditional check allows for there being no current Application, in which
            // case the method falls through and returns null.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
