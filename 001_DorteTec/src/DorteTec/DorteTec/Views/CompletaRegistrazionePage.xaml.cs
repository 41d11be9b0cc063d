/*
 * Builds a registration-completion page whose logic lives in a controller from ControllerFactory,
 * which receives this page and the mail address. The constructor initializes the controller for
 * either editing or creating, and the hardware back button is routed to the controller.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Utils;
using DorteTec.Views.Interfaces;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletaRegistrazionePage : ContentPage, IClienteCompletaRegistrazionePageView, IInvokable
    {
        private ICompletaRegistrazioneController _controller;

        /// <summary>
        /// True when the caller runs on the UI thread.
        /// </summary>
        public bool IsOnMainThread { get => MainThread.IsMainThread; }

        public CompletaRegistrazionePage(string mail, bool isModifying)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this, mail);
            if (isModifying)
            {
                _controller.InitToModify();
            } else
            {
                _controller.InitToCreate();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed(null, null);
            // Returning true marks the back press as handled, so Xamarin.Forms does not pop the
            // page itself.
            return true;
        }
    }
}
