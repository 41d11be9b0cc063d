/*
 * Page that builds its XAML, then hands setup, Avanti taps and hardware back presses to a
 * controller that ControllerFactory supplies for this page, passing whether this is the first
 * access.
 */
using System;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteTutorialPage : ContentPage
    {
        IClienteTutorialController _controller;
        public ClienteTutorialPage(bool firstAccess)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            _controller.Init(firstAccess);
        }

        public void Avanti(object sender, EventArgs e)
        {
            _controller.Avanti();
        }
        protected override bool OnBackButtonPressed()
        {
            _controller.Back();
            // Returning true marks the back press as handled, so Xamarin.Forms skips its default
            // pop and only the controller's Back runs.
            return true;
        }

    }
}
