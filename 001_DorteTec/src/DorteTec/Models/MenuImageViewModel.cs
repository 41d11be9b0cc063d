/*
 * Internal view model that pairs an image string with a Plugin.Media MediaFile and a Xamarin.Forms
 * ImageSource. The three are separate bindable properties, and none is computed from another.
 */
using Xamarin.Forms;
using Plugin.Media.Abstractions;

namespace DorteTec.Views.Models
{
    class MenuImageViewModel : BaseViewModel
    {
        string _immagine;
        public string Immagine
        {
            get => _immagine;
            set => SetProperty(ref _immagine, value);
        }

        MediaFile _file;
        public MediaFile File
        {
            get => _file;
            set => SetProperty(ref _file, value);
        }

        ImageSource _imageSource;
        public ImageSource ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value);
        }
    }
}
