/*
 * Modal page that shows one story. The constructor titles the toolbar with the author's name,
 * hides its menu and wires its back button to close the modal. It then starts the controller in
 * manager mode or customer mode according to the running app variant.
 */
using System;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Views.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoriaPage : ContentPage
    {
        private IStoriaController _controller;

        public StoriaPage(StoriaViewModel storia)
        {
            InitializeComponent();
            TopToolbar.title.Text = storia.NomeUtente;
            TopToolbar.menu.IsVisible = false;
            // Closing uses PopModalAsync, so this page must be opened as a modal.
            TopToolbar.indietroButton.Clicked += Chiudi;

            _controller = ControllerFactory.Instance.GetController(this);

            // Manager and Admin both get the manager mode. Cliente and PE_COMMERCIALE fall to the
            // customer branch.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Manager || DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                _controller.InitByRistoratore(storia);
            }
            else
            {
                _controller.InitByCliente(storia);
            }
        }

        async void Chiudi(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
