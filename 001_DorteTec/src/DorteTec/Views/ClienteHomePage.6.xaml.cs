using DorteTec.DAL;
using DorteTec.DAL.Firebase;
using DorteTec.DomainModel;
using DorteTec.DomainModel.Type;
using DorteTec.Helpers;
using DorteTec.Models;
using DorteTec.Models.Types;
using DorteTec.ViewModels;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
    }
}
