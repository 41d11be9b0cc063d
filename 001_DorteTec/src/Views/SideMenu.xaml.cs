/*
 * Side menu page that passes each button tap to a controller that ControllerFactory provides for
 * this page. The constructor sets the controller up for either a restaurateur or a customer, and
 * the back actions close the page as a modal.
 */
using System;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenu : ContentPage
    {
        private ISideMenuController _controller;

        ///bool isRistoratore è un booleano true ==ristoratore false==cliente
        public SideMenu(bool isRistoratore)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            if (isRistoratore)
                _controller.InitByRistoratore();
            else
                _controller.InitByCliente();
        }

        /// <summary>
        /// Each tap handler only forwards the event to the matching controller method.
        /// </summary>
        public async void Coupon(object sender, EventArgs e)
        {
            _controller.Coupon();
        }

        public async void Tutorial(object sender, EventArgs e)
        {
            _controller.Tutorial();
        }

        public async void Profilo(object sender, EventArgs e)
        {
            _controller.Profile();
        }

        public async void Segnalazione(object sender, EventArgs e)
        {
            _controller.Segnalazione();
        }

        protected override bool OnBackButtonPressed() {
            // The pop is not awaited. Returning true marks the hardware back press as handled, so
            // the default back navigation does not also run.
            Navigation.PopModalAsync();
            return true;
        }

        public void Back(object sender, EventArgs e)
        {
            // The on-screen back button reuses the hardware back path, so both close the modal the
            // same way.
            OnBackButtonPressed();
        }
    }
}
