/*
 * Defines a XAML-compiled content page implementing two interfaces, whose constructor builds the
 * page from its XAML markup.
 */
using DorteTec.ListViewTemplates;
using DorteTec.Models;
using DorteTec.Tools;
using DorteTec.Tools.Enums;
using DorteTec.Views.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        public ClienteHomePage()
        {
            // Named XAML elements stay null until this call creates them, so any constructor code
            // using them must follow it.
            this.InitializeComponent();
        }
    }
}
