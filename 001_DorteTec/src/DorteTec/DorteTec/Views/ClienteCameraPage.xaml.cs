/*
 * A page whose button handlers forward to a controller obtained from a factory, which owns the
 * camera, gallery, video, sharing and navigation logic. Each constructor picks the controller's
 * starting path: the camera path, or the detail path that receives a locale's id, country and
 * place. When proceeding to share, the controller's flag picks the next step. The on-screen back
 * button and the hardware back button both go through the controller.
 */
using System;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms.Xaml;
using DorteTec.Resources;
using Xamarin.Essentials;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteCameraPage : ContentPage
    {
        private IClienteCameraController _controller;

        public ClienteCameraPage()
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            // The parameterless constructor starts the controller on the camera path.
            _controller.InitFromCamera();
        }

        public ClienteCameraPage(string idLocale, string nazione, string localita)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.InitFromDettaglio(idLocale, nazione, localita);
        }

        public void TakePic(object sender, EventArgs e)
        {
            _controller.TakePic();
        }

        public void TakeFromGallery(object sender, EventArgs e)
        {
            _controller.TakeFromGallery();
        }

        private void TakeVideo(object sender, EventArgs e)
        {
            _controller.TakeVideo();
        }

        public void ChangeMediaFile(object sender, EventArgs e)
        {
            _controller.TakeNewMediaFile();
        }
        
        public void ProceedToShare(object sender, EventArgs e)
        {
            // The detail path goes straight to pasto selection with null arguments; the camera
            // path goes to locale selection instead.
            if (_controller.IsFromDettaglio())
            {
                _controller.ToPastoSelection(null, null);
            }
            else
            {
                _controller.ToLocaleSelection();
            }
        }

        public void Share(object sender, EventArgs e)
        {
            _controller.Share();
        }

        private void Search(object sender, EventArgs e)
        {
            // Nulls are passed because the controller's text-changed handler is reused as the
            // search action.
            _controller.OnTextChanged(null , null);
        }

        private async void LineeGuida(object sender, EventArgs e)
        {
            // Any failure to open the external page is swallowed, so this async void handler never
            // throws.
            try
            {
                await Launcher.OpenAsync("https://about.instagram.com/it-it/safety");
            }
            catch (Exception ex) { }
        }

        private async void Norme(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync("https://www.iap.it/codice-e-altre-fonti/il-codice/#:~:text=Il%20Codice%20di%20Autodisciplina%20ha,alla%20sua%20influenza%20sul%20consumatore");
            }
            catch (Exception ex) { }
        }


        private void Back(object sender , EventArgs e)
        {

            OnBackButtonPressed();
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true marks the press as handled, so Xamarin.Forms skips its default pop
            // and the controller decides the navigation.
            return true;
        }

    }
}
