/*
 * Page whose behaviour is handled by a controller from ControllerFactory: it is initialised in the
 * constructor, then called again on back presses and on Update.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Prenotazioni
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RistoratoreGestionePrenotazioniPage : ContentPage
	{
        IRistoratoreGestionePrenotazioniController _controller;
        public RistoratoreGestionePrenotazioniPage ()
		{
            InitializeComponent();
            // This runs after InitializeComponent, so the page's XAML content already exists when
            // the controller is created and Init runs.
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.Init();
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true marks the back press as handled, so Xamarin.Forms skips its default
            // navigation and leaves the response to the controller.
            return true;
        }

        public void Update()
        {
            _controller.Load();
            _controller.UpdateData();
            _controller.ToRiepilogoPrenotazioniAttive();
        }
    }
}
