/*
 * Builds the client home page from its compiled XAML, and each time the page appears it runs a
 * setup chain: the Appearing handler calls InvokeClienteHomePage, which calls DefaultSetUp, whose
 * body is empty.
 */
using System;
using DorteTec.Helpers;
using DorteTec.Models;
using DorteTec.ViewModels;
using DorteTec.Views.Clientes;
using DorteTec.Views.Interfaces;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using static DorteTec.Constants.GlobalConstants;
using static System.IO.Path;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        public ClienteHomePage()
        {
            InitializeComponent();
            // On Android, the window pans instead of resizing when the soft keyboard opens.
            this.On<Android>().SetWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);

            // Because this hooks Appearing, setup runs again each time the page is shown, not just
            // once after construction.
            this.Appearing += this.ClienteHomePage_Appearing;
        }

        private void ClienteHomePage_Appearing(object sender, EventArgs e)
        {
            this.InvokeClienteHomePage();
        }

        public void InvokeClienteHomePage()
        {
            // Vše, co se má zavolat před zobrazením View.
            this.DefaultSetUp();
        }

        /// <summary>
        /// Vše, co se má zavolat před zobrazením View. Vše pro inicializaci.
        /// </summary>
        private void DefaultSetUp()
        {
        }
    }
}
