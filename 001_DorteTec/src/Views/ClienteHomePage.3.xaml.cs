using Newtonsoft.Json.Linq;
using DorteTec.ClasesAux;
using DorteTec.Modules.Clients.HomePage;
using DorteTec.Modules.Clients.HomePage.ViewModels;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
    }
}
