/*
 * Admin login page that hands setup and back-button handling to its own controller.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmministratoreLoginPage : ContentPage
    {
        private IAmministratoreLoginController _controller;
        public AmministratoreLoginPage()
        {
            InitializeComponent();
            _controller = new AmministratoreLoginController(this);
            _controller.Init();
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true marks the press as handled, which blocks the default back navigation;
            // the controller decides what happens instead.
            return true;
        }
    }
}
