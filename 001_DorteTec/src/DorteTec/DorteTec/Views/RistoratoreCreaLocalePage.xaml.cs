/*
 * Page that hands all its logic to a controller from ControllerFactory, built with this view and
 * an optional details page. The constructor picks the create or modify setup. The toolbar back
 * button and the hardware back button both go to the controller.
 */
using System;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreCreaLocalePage : ContentPage, IRistoratoreCreaLocalePageView, IInvokable
    {
        private IRistoratoreCreaLocaleController _controller;

        public bool IsOnMainThread { get { return Xamarin.Essentials.MainThread.IsMainThread; } }

        public RistoratoreCreaLocalePage(bool isModifying, DettaglioLocalePage dettaglioLocalePage = null)
        {
            InitializeComponent();

            // dettaglioLocalePage may be null when the caller omits it.
            _controller = ControllerFactory.Instance.GetController(this, dettaglioLocalePage);

            TopToolbar.indietroButton.Clicked += Back;
            TopToolbar.title.Text = "Il tuo locale";

            if(isModifying)
                _controller.InitToModify();
            else
                _controller.InitToCreate();
        }

        /// <summary>
        /// Sends the toolbar button through the hardware back path, so both act the same way.
        /// </summary>
        private void Back(object sender, EventArgs e) { OnBackButtonPressed(); }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true marks the press as handled, so Xamarin.Forms does not pop the page
            // itself.
            return true;
        }
    }
}
