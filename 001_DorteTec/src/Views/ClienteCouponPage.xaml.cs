/*
 * Page whose back button and startup work go to a controller from the shared factory; the page
 * sets the toolbar title itself and calls Init last.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Resources;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteCouponPage : ContentPage
    {
        private IClienteCouponController _controller;
        public ClienteCouponPage()
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);

            TopToolbar.title.Text = Lang.YourPhotos;
            TopToolbar.title.HorizontalOptions = LayoutOptions.StartAndExpand;
            _controller.Init();
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.Back(null, null);
            // Returning true cancels the platform's default back navigation, so the controller's
            // Back call is the only back handling.
            return true;
        }
    }
}
