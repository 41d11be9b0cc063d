using DorteTec.Converters;
using DorteTec.Firebase;
using DorteTec.Images;
using DorteTec.Models;
using DorteTec.Utilities;
using DorteTec.Validations;
using DorteTec.Views.Interfaces;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;
using Plugin.Clipboard;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using static Xamarin.Essentials.Permissions;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Internals;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        
    }
}
