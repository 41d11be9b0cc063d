/*
 * Page that forwards each button event and the hardware back button to a controller taken from
 * ControllerFactory, so it holds no navigation logic itself. The constructor loads the XAML, gets
 * the controller and initialises it with the detail page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.Controller.Interfaces;
using DorteTec.Controller;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreLocaleManagementPage : ContentPage
    {
        private IRistoratoreLocaleManagementController _controller;

        public RistoratoreLocaleManagementPage(DettaglioLocalePage dettaglioView)
        {
            InitializeComponent();
            // The controller is looked up from the shared factory instance using this page.
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.Init(dettaglioView);
        }

        public void ModificaLocale(object sender, EventArgs e)
        {
            _controller.ToModificaLocale();
        }

        public void GestisciSconti(object sender, EventArgs e)
        {
            _controller.ToGestisciSconti();
        }

        public void GestisciFotoLocale(object sender, EventArgs e)
        {
            _controller.ToGestisciFotoLocale();
        }

        public void GestisciPrenotazioni(object sender, EventArgs e)
        {
            _controller.ToGestisciPrenotazioni();
        }

        public void VediAnalytics(object sender, EventArgs e)
        {
            _controller.ToAnalytics();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back is called with null sender and args, so it must not rely on them.
            _controller.Back(null, null);
            // Returning true marks the press as handled, so Xamarin.Forms skips its default pop
            // and the controller alone decides what happens.
            return true;
        }
    }
}
