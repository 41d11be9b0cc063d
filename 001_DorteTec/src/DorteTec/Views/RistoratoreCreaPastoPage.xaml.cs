/*
 * Hands page logic to a controller obtained from ControllerFactory, which receives this page and
 * the optional detail page. The constructor runs exactly one initialization, chosen by
 * isModifying, and back-button presses go to the controller.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Resources;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreCreaPastoPage : ContentPage
    {
        private IRistoratoreCreaPastoController _controller;

        public RistoratoreCreaPastoPage(bool isModifying, DettaglioLocalePage dettaglioLocalePage = null)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this,dettaglioLocalePage);
            if (isModifying){
                _controller.InitToModify();
            }
            else{
                _controller.InitToCreate();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true marks the press as handled, so Xamarin.Forms skips its default back
            // navigation and leaves that to the controller.
            return true;
        }

    }
}
