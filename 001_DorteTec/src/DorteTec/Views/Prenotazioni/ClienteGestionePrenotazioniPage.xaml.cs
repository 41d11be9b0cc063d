/*
 * A page builds its XAML, gets its controller from a factory and starts it, then sends hardware
 * back presses to the controller's Back handler instead of the default navigation.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Prenotazioni
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteGestionePrenotazioniPage : ContentPage
    {

        IClienteGestionePrenotazioniController _controller;
        /// <summary>
        /// Returning true marks the back press as handled, so the platform does not pop the page
        /// itself and the controller's Back decides navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _controller.Back(null, null);
            return true;
        }

        public ClienteGestionePrenotazioniPage()
        {
            InitializeComponent();
            // The factory receives the page itself, and Init runs only after InitializeComponent
            // has built the XAML elements.
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.Init();
        }

    }
}
