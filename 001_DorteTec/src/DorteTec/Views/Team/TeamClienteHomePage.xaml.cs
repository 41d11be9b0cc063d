/*
 * Builds a data template for a list of images, showing each item aspect-fit inside a transparent,
 * shadowless frame whose side padding depends on the platform.
 */
using Xamarin.Forms;
using DorteTec.Views.Interfaces;

namespace DorteTec.Views.Team
{
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        DataTemplate CreateImageItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Side padding is 10 on iOS, 5 on Android and zero on other platforms; top and
                // bottom padding stay zero.
                Frame frame = new Frame
                {
                    HasShadow = false,
                    Padding = (Device.RuntimePlatform == Device.iOS) ? new Thickness(10, 0, 10, 0)
                        : (Device.RuntimePlatform == Device.Android) ? new Thickness(5, 0, 5, 0)
                        : default(Thickness),
                    BackgroundColor = Color.Transparent
                };
                Image image = new Image
                {
                    Aspect = Aspect.AspectFit
                };
                // The path "." binds the whole list item rather than a property of it, so each
                // item must itself work as an image source.
                image.SetBinding(Image.SourceProperty, ".");
                frame.Content = image;
                return frame;
            });
        }
    }
}
