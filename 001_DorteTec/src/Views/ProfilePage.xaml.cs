/*
 * Code-behind for the profile page. The constructor builds the XAML, gets the page's controller
 * from ControllerFactory and starts it in manager or customer mode according to the flag. Each
 * XAML event handler forwards its sender and arguments to the matching controller method. The
 * privacy and terms handlers instead open external pages through the platform Launcher.
 */
using System;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        private IProfileController _controller;

        public ProfilePage(bool isRistoratore)
        {
            InitializeComponent();
            // Started right away in the constructor, so the controller is initialized before the
            // page is displayed.
            _controller = ControllerFactory.Instance.GetController(this);

            if (isRistoratore)
            {
                _controller.InitByRistoratore();
            }
            else
            {
                _controller.InitByCliente();
            }
        }

        /// <summary>
        /// Returning true stops the system back button from popping the page itself and leaves the
        /// navigation to the controller's Back.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _controller.Back();
            return true;
        }

        void Tutorial(object sender, EventArgs e)
        {
            _controller.Tutorial(sender, e);
        }

        void Regolamento(object sender, EventArgs e)
        {
            _controller.ToRegolamento(sender, e);
        }

        void Coupon(object sender, EventArgs e)
        {
            _controller.Coupon(sender, e);
        }

        void Prenotazioni(object sender, EventArgs e)
        {
            _controller.Prenotazioni(sender, e);
        }

        void Segnalazioni(object sender, EventArgs e)
        {
            _controller.Segnalazioni(sender, e);
        }

        void ModificaAccount(object sender, EventArgs e)
        {
            _controller.ModificaAccount(sender, e);
        }

        void ModificaPassword(object sender, EventArgs e)
        {
            _controller.ModificaPassword(sender, e);
        }

        void Esci(object sender, EventArgs e)
        {
            _controller.Esci(sender, e);
        }

        /// <summary>
        /// This XAML handler maps to the controller's ToDeleteAccount.
        /// </summary>
        void EliminaAccount(object sender, EventArgs e)
        {
            _controller.ToDeleteAccount(sender, e);
        }

        /// <summary>
        /// An async void event handler. The empty catch keeps a failure to open the page from
        /// escaping the handler, and the user gets no feedback.
        /// </summary>
        async void Privacy(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("https://www.iubenda.com/privacy-policy/12345678/full-legal");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works the same way as Privacy, for the terms and conditions page.
        /// </summary>
        async void TerminiECondizioni(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("https://www.iubenda.com/termini-e-condizioni/12345678");
            }
            catch (Exception)
            {
            }
        }
    }
}
