using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable

namespace DorteTec.Views.Team {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\Team\\TeamClienteHomePage.xaml")]
    public partial class TeamClienteHomePage : ContentPage, DorteTec.Views.Interfaces.IClienteHomePage, DorteTec.Views.Interfaces.IInvokable {
    }
}
