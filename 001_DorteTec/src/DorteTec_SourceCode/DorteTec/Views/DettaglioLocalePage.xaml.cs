/*
 * Builds a detail page whose behaviour lives in a controller that ControllerFactory returns for
 * this page. The constructor initialises that controller in one of two modes and then binds the
 * page to the controller's Current object. Every UI event handler, and the hardware back button,
 * forwards to one controller method.
 */
using FFImageLoading.Forms;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Utils;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioLocalePage : ContentPage
    {
        public IDettaglioLocaleController _controller;
        public DettaglioLocalePage(string idLocale, string localita, string nazione, bool isRistoratore)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            // When isRistoratore is true, idLocale, localita and nazione are ignored.
            if(isRistoratore)
            {
                _controller.InitByRistoratore();
            }
            else
            {
                _controller.InitByCliente(idLocale, localita, nazione);
            }            
            // Binding comes after initialisation so the XAML bindings read Current once the chosen
            // Init call has run.
            BindingContext = _controller.Current;
        }

        public void CopiaDeepLink(object sender, EventArgs e)
        {
            _controller.CopiaDeepLink();
        }

        public void Preferito(object sender, EventArgs e)
        {
            _controller.Preferito();
        }

        public void InstagramLocale(object sender, EventArgs e)
        {
            _controller.ToInstagramLocale();
        }

        public void Scatta(object sender, EventArgs e)
        {
            _controller.ToScatta();
        }

        public void Chiama(object sender, EventArgs e)
        {
            _controller.ToChiama();
        }

        public void Prenota(object sender, EventArgs e)
        {
            _controller.ToPrenota();
        }

        public void Trova(object sender, EventArgs e)
        {
            _controller.ToMappa();
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true tells Xamarin.Forms the press was handled, which suppresses the
            // default back navigation and leaves any navigation to OnBackPressed.
            return true;
        }
    }
}
