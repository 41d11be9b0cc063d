/*
 * Builds the page's XAML, then gets a controller from the shared factory using this page and the
 * uid and initialises it. Back actions from the on-screen button and the hardware key both go to
 * that controller, and two handlers open legal pages in an external browser.
 */
namespace DorteTec.Views
{
    using DorteTec.Controller.Interfaces;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreValidationPage : ContentPage
    {
        IRistoratoreValidationController _controller;
        public RistoratoreValidationPage(string uid)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML elements already exist when the
            // controller receives the page.
            _controller = DorteTec.Controller.ControllerFactory.Instance.GetController(this, uid);
            _controller.Init();
        }

        async void Privacy(object sender, System.EventArgs e)
        {
            // Any failure to launch is swallowed, so the exception never escapes this async void
            // handler.
            try
            {
                await Launcher.OpenAsync("https://www.iubenda.com/privacy-policy/YOUR_POLICY_ID/full-legal");
            }
            catch (System.Exception)
            {
                return;
            }
        }
        async void TerminiECondizioni(object sender, System.EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("https://www.iubenda.com/termini-e-condizioni/YOUR_POLICY_ID");
            }
            catch (System.Exception)
            {
                return;
            }
        }

        void Back(object sender, System.EventArgs e)
        {
            // Reuses the override so both back paths behave identically.
            OnBackButtonPressed();
        }
        protected override bool OnBackButtonPressed()
        {
            _controller.Back();
            // Returning true marks the press as handled, skipping default navigation and leaving
            // it to the controller.
            return true;
        }
    }
}
