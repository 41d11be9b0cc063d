/*
 * A page that hands every action to a controller obtained from ControllerFactory for this page,
 * with each event handler forwarding to one controller method. One constructor starts from the
 * camera; the other starts from a given locale id, nation and locality.
 */
using System;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteCameraPage : ContentPage
    {
        private IClienteCameraController _controller;

        public TeamClienteCameraPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the page's XAML elements exist by the time
            // the controller receives the page.
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.InitFromCamera();
        }

        public TeamClienteCameraPage(string idLocale, string nazione, string localita)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.InitFromDettaglio(idLocale, nazione, localita);
        }

        public void ProceedToShare(object sender, EventArgs e)
        {
            _controller.ToLocaleSelection();
        }

        public void Share(object sender, EventArgs e)
        {
            _controller.Share();
        }

        public void Fine(object sender, EventArgs e)
        {
            _controller.SetFotoLayout();
        }

        private void Search(object sender, EventArgs e)
        {
            // The search handler reuses the text-changed path, passing null for both sender and
            // arguments.
            _controller.OnTextChanged(null, null);
        }

        private void Back(object sender, EventArgs e)
        {
            // The on-screen back button takes the same route as the hardware back button.
            OnBackButtonPressed();
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true marks the back press as handled, so Xamarin.Forms skips its default
            // pop and the controller decides navigation.
            return true;
        }
    }
}
