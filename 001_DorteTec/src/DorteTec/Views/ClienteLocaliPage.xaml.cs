/*
 * Code-behind for a XAML page whose constructor only builds the controls declared in its markup.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteLocaliPage : ContentPage, Interfaces.IClienteLocaliPageView, Interfaces.IInvokable
    {
        public ClienteLocaliPage()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
