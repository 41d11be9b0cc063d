/*
 * Builds in code the item template for a list of cucina entries, each shown as a tappable frame
 * with a cached image above a name label. Colours, text decoration and font are bound per item,
 * and frame and label styles come from GetStaticStyle, which checks the page's resources before
 * the application's.
 */
using FFImageLoading.Forms;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.ViewModels;
using DorteTec.Views.Interfaces;
using DorteTec.Views.PopupPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        private DataTemplate CreateCucinaItemTemplate()
        {
            // The factory runs once per rendered item, so each item gets its own gesture
            // recognizer and views.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };

                var tapGesture = new TapGestureRecognizer();
                // The source is the page, not the item, so the command comes from the page; the
                // "." path below passes the item itself as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CucinaTapped", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                itemLayout.GestureRecognizers.Add(tapGesture);

                var frame = new Frame();
                frame.Margin = new Thickness(14, 0, 0, 0);
                frame.Style = GetStaticStyle("iconsListFrameStyle");
                frame.Padding = new Thickness(10);
                frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor"));

                var contentLayout = new StackLayout();

                var image = new CachedImage();
                image.SetBinding(CachedImage.SourceProperty, new Binding("Immagine"));
                // AspectFill crops the image to fill the fixed 71-unit height.
                image.Aspect = Aspect.AspectFill;
                image.HeightRequest = 71;
                contentLayout.Children.Add(image);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding("Nome"));
                nameLabel.Style = GetStaticStyle("iconsListLabelStyle");
                nameLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor"));
                nameLabel.SetBinding(Label.TextDecorationsProperty, new Binding("TextDecoration"));
                nameLabel.SetBinding(Label.FontFamilyProperty, new Binding("TextFontFamily"));
                contentLayout.Children.Add(nameLabel);

                frame.Content = contentLayout;
                itemLayout.Children.Add(frame);

                return itemLayout;
            });
        }

        private Style GetStaticStyle(string key)
        {
            // Page resources take precedence, and a key absent there falls back to the application
            // dictionary; the cast assumes the entry is a Style.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
