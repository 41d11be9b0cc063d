/*
 * Code-behind for the client home page that turns button clicks into view-model commands. Both
 * click handlers cast the page's BindingContext to ClienteHomePageViewModel and choose one of its
 * three commands from the clicked button's ClassId. They differ only in which ClassId strings they
 * recognise.
 */
using DorteTec.Resources;
using DorteTec.ViewModels;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Model;
using DorteTec.Views.Model.Cliente;
using System;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        public ClienteHomePage()
        {
            InitializeComponent();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Senders that are not a Button are ignored.
            var btn = sender as Button;
            if (btn != null)
            {
                var vm = this.BindingContext as ClienteHomePageViewModel;
                // For example, ClassId "Preferiti" runs PreferitiCommand with a null parameter.
                // Unmatched ids reach default and do nothing.
                switch (btn.ClassId)
                {
                    case "Informazioni":
                        vm.InformazioniCommand.Execute(null);
                        break;
                    case "Preferiti":
                        vm.PreferitiCommand.Execute(null);
                        break;
                    case "Prenotazioni":
                        vm.PrenotazioniCommand.Execute(null);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Handles a second set of buttons whose ids carry a "Popular" suffix. An id from the first
        /// set, such as "Informazioni", falls to default here.
        /// </summary>
        private void Button_Clicked_1(object sender, EventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                var vm = this.BindingContext as ClienteHomePageViewModel;
                switch (btn.ClassId)
                {
                    case "InformazioniPopular":
                        vm.InformazioniCommand.Execute(null);
                        break;
                    case "PreferitoPopular":
                        vm.PreferitiCommand.Execute(null);
                        break;
                    case "PrenotazionePopular":
                        vm.PrenotazioniCommand.Execute(null);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
