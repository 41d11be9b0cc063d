/*
 * Builds in code the item template for a carousel-style list on a client home page. Each item
 * becomes a framed card with a cached image and labels for name, district, best meal discount and
 * distance, all bound to properties of the item. LoadDataTemplate returns a DataTemplate whose
 * factory creates a fresh view tree each time an item is rendered, and it resolves every Style in
 * that tree through FindStyle at that moment. A tap on a card runs a command bound from the page
 * itself, with the tapped item passed as its parameter.
 */
using FFImageLoading.Forms;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;

namespace DorteTec.Views
{
    public partial class ClienteHomePage : ContentPage, IInvokable, IClienteHomePage
    {
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The binding source is the page, not the item's binding context, so the command
                // is read from the page's ItemTapped property while the item stays the binding
                // context for everything else.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                // "." binds to the current binding context, so the command receives the whole
                // tapped item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var rootLayout = new StackLayout();
                // The recognizer sits on the outer layout, so a tap anywhere on the card triggers
                // it.
                rootLayout.GestureRecognizers.Add(tapGestureRecognizer);

                var frame = new Frame
                {
                    Style = FindStyle("carouselViewFrameStyle")
                };

                var frameLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = Device.RuntimePlatform == Device.iOS
                        ? "Loading_icon.gif"
                        : Device.RuntimePlatform == Device.Android ? "loadingPlaceholder.png" : (string)null,
                    HeightRequest = 120d
                };
                image.SetBinding(CachedImage.SourceProperty, "Immagine");
                frameLayout.Children.Add(image);

                var textLayout = new StackLayout
                {
                    Style = FindStyle("carouselViewStackTestoStyle")
                };

                var nameLabel = new Label
                {
                    Style = FindStyle("NomeAttivitàStyle")
                };
                nameLabel.SetBinding(Label.TextProperty, "NomeAttività");
                textLayout.Children.Add(nameLabel);

                var districtLabel = new Label
                {
                    Style = FindStyle("QuartiereStyle")
                };
                districtLabel.SetBinding(Label.TextProperty, "Quartiere");
                textLayout.Children.Add(districtLabel);

                var discountLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(14d, 2d, 12d, 2d)
                };

                var mealLabel = new Label
                {
                    Style = FindStyle("PastoValueStyle")
                };
                mealLabel.SetBinding(Label.TextProperty, "PastoMaxSconto");
                discountLayout.Children.Add(mealLabel);

                var discountLabel = new Label
                {
                    Style = FindStyle("SecondaryScontoValueStyle")
                };
                discountLabel.SetBinding(Label.TextProperty, "MaxSconto");
                discountLayout.Children.Add(discountLabel);

                textLayout.Children.Add(discountLayout);

                var distanceLabel = new Label
                {
                    Style = FindStyle("DistanzaStyle")
                };
                distanceLabel.SetBinding(Label.TextProperty, "DistanzaView");
                textLayout.Children.Add(distanceLabel);

                frameLayout.Children.Add(textLayout);
                frame.Content = frameLayout;
                rootLayout.Children.Add(frame);

                return rootLayout;
            });
        }

        private Style FindStyle(string key)
        {
            object value;
            // Page resources are checked first, so a page-level key hides an application-level one
            // with the same name.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            // A key found nowhere gives the caller a null Style to assign.
            return null;
        }
    }
}
