/*
 * Manager-side page with customers' stories. The constructor gets the page's controller and calls
 * init. The back button delegates to the controller and returns true so the page is not popped by
 * default.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreClientiPage : ContentPage
    {
        private IRistoratoreClientiController _controller;

        public RistoratoreClientiPage()
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.init();
        }

        protected override bool OnBackButtonPressed()
        {
            // Null sender and arguments are passed because no UI event triggered this call.
            _controller.OnBackPressed(null, null);
            return true;
        }
    }
}
