/*
 * Customer booking page for a venue: it builds the XAML, gets a controller bound to itself and
 * hands it the venue id, name and slots, then forwards button clicks and the back button to it.
 */
using System;
using System.Collections.Generic;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientePrenotaPage : ContentPage
    {
        private IClientePrenotaController _controller;
        
        public ClientePrenotaPage(string idLocale, string nomeLocale, List<InfoSlotPrenotazione> allInfoSlotPrenotazione)
        {
            InitializeComponent ();

            // The page passes itself to the factory, so the controller is tied to this view before
            // Init runs.
            this._controller = ControllerFactory.Instance.GetController(this);

            // Imposto i labels
            this.TopToolbar.title.Text = Lang.Reserve;
            this.TopToolbar.title.HorizontalOptions = LayoutOptions.StartAndExpand;
            
            // Richiamo il controller
            this._controller.Init(idLocale, nomeLocale, allInfoSlotPrenotazione);
        }

        public void PrenotaClicked(object sender, EventArgs e)
        {
            try
            {
                // The sender is cast to Button, so this handler only works when attached to a
                // Button.
                this._controller.SelectedSlotPrenotazione((Button)sender);
            }
            catch (Exception)
            {
            }
        }

        protected override bool OnBackButtonPressed()
        {
            this._controller.Back(null, null);
            
            // Returning true stops Xamarin.Forms' default back navigation, leaving navigation to
            // the controller.
            return true;
        }
    }
}
