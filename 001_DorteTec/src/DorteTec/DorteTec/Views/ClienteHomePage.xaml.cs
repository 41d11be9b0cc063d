/*
 * Builds a list item template that shows each bound item as an aspect-fit image inside a
 * transparent, shadowless frame with platform-dependent side padding.
 */
using DorteTec.Views.Interfaces;
using Xamarin.Forms;

namespace DorteTec.Views
{
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        private DataTemplate CreateImageItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var image = new Image { Aspect = Aspect.AspectFit };
                // The path "." binds the whole item, not one of its properties, as the image
                // source.
                image.SetBinding(Image.SourceProperty, ".");

                Thickness padding = default(Thickness);
                // Platforms other than iOS and Android keep the default Thickness, which is zero
                // on every side.
                if (Device.RuntimePlatform == Device.iOS)
                    padding = new Thickness(10, 0, 10, 0);
                else if (Device.RuntimePlatform == Device.Android)
                    padding = new Thickness(5, 0, 5, 0);

                return new Frame
                {
                    HasShadow = false,
                    Padding = padding,
                    BackgroundColor = Color.Transparent,
                    Content = image
                };
            });
        }
    }
}
