/*
 * A Xamarin.Forms page that hands its behaviour to a controller, which ControllerFactory creates
 * for this page and which is initialised in the constructor. Localize asks the controller to load,
 * localise, update and go home, in that order. The hardware back button and the in-app back
 * control both go to the controller.
 */
using System;
using System.Windows.Input;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        private IClienteHomeController _controller;

        public ICommand ItemTapped { get; set; }
        public ICommand CucinaTapped { get; set; }
        public bool IsOnMainThread => MainThread.IsMainThread;

        public TeamClienteHomePage(TeamClienteNavigationPage view)
        {
            // Builds the XAML controls before the controller gets this page.
            InitializeComponent();

            _controller = ControllerFactory.Instance.GetController(this);
            _controller.Init();
        }

        public void Localize(object sender, EventArgs e)
        {
            _controller.ToLoad();
            _controller.Localize();
            _controller.Update();
            _controller.ToHome(null, null);
        }

        // (Hardware) Sovrascrizione back button
        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true marks the press as handled, so the platform does not pop the page
            // itself.
            return true;
        }

        // Sovrascrizione back button (app UI)
        private void Back(object sender, EventArgs e)
        {
            // Per invocare back button hardware
            OnBackButtonPressed();
        }
    }
}
