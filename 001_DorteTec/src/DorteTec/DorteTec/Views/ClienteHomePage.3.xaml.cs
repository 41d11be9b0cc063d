using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.BusinessLogic.ClienteHomePage;
using System.Runtime.CompilerServices;
using DorteTec.Services;
using FFImageLoading.Forms;
using Xamarin.CommunityToolkit.Helpers;
using DorteTec.Views.Interfaces;
using Xamarin.Essentials;
using DorteTec.BusinessLogic.Rules;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
    }
}
