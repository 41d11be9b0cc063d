/*
 * Screen whose user actions are all forwarded to a controller that receives the page itself, so
 * the controller can read and update it; the page only reads control values and relays events.
 */
using Newtonsoft.Json;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Models;
using DorteTec.Services;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using System;
using Plugin.Clipboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmministratorePage : ContentPage
    {
        private IAmministratoreController _controller;

        public AmministratorePage()
        {
            InitializeComponent();
            _controller = new AmministratoreController(this);
            // Runs after InitializeComponent, so the controller can use the named controls once it
            // starts.
            _controller.Init();
        }


        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true suppresses the default back navigation, leaving back handling to the
            // controller.
            return true;
        }

        /// <summary>
        /// Copia il testo dall'apposita label e lo copia negli appunti.
        /// </summary>
        private void CopiaIDLocale(object sender, EventArgs e)
        {
            _controller.CopiaIDLocale(idLocaleLabel.Text);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if this handler is attached to anything but a
            // SearchBar.
            var c = (SearchBar)sender;
            _controller.SearchByNomeAttività(c.Text);
        }
    }
}
