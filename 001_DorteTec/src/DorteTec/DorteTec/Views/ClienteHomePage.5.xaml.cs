using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorteTec.Controllers;
using DorteTec.Views.Interfaces;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
    }
}
