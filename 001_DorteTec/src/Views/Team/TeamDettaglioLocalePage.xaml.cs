/*
 * A Xamarin.Forms page gets its controller from a factory, sets it up either for the restaurateur
 * or for the customer's chosen venue, and binds to the controller's current data. Every button
 * handler and the back button hand their work to that controller.
 */
using System;
using Plugin.Clipboard;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Models;
using DorteTec.Utils;
using DorteTec.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamDettaglioLocalePage : ContentPage
    {
        public IDettaglioLocaleController _controller;

        public TeamDettaglioLocalePage(string idLocale, string localita,string nazione, bool isRistoratore)
        {
            InitializeComponent();

            _controller = ControllerFactory.Instance.GetController(this);
            // When isRistoratore is true, idLocale, localita and nazione are ignored.
            if (isRistoratore)
            {
                _controller.InitByRistoratore();
            }
            else
            {
                _controller.InitByCliente(idLocale, localita, nazione);
            }
            // Current is read only after initialisation, so the bindings see the object that the
            // Init call produced.
            BindingContext = _controller.Current;
        }

        public void CopiaDeepLink(object sender, EventArgs e)
        {
            _controller.CopiaDeepLink();
        }

        public void InstagramLocale(object sender, EventArgs e)
        {
            _controller.ToInstagramLocale();
        }

        public void Scatta(object sender, System.EventArgs e)
        {
            _controller.ToScatta();
        }

        public void Chiama(object sender, System.EventArgs e)
        {
            _controller.ToChiama();
        }

        public void Trova(object sender, System.EventArgs e)
        {
            _controller.ToMappa();
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true stops the platform's default back navigation, so only the controller
            // decides what happens.
            return true;
        }
    }
}
