/*
 * Page that takes its controller from ControllerFactory, passing itself, then starts it with
 * InitByRistoratore or InitByCliente according to the constructor flag, and hands Android back
 * presses to that controller.
 */
using DorteTec.Models;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Database;
using DorteTec.Views.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SegnalazioniPage : ContentPage
    {
        
        private ISegnalazioniController _controller;

        public SegnalazioniPage(bool isRistoratore) 
        {
            InitializeComponent();
            TopToolbar.title.Text = "Segnalazioni";
            this._controller = ControllerFactory.Instance.GetController(this);

            // Exactly one of the two init calls runs.
            if (isRistoratore)
            {
                _controller.InitByRistoratore();
            }
            else
            {
                _controller.InitByCliente();
            }
        }
        
        protected override bool OnBackButtonPressed()
        {
            _controller.Back();
            
            // Returning true marks the press handled, so Xamarin.Forms does not pop the page
            // itself.
            return true;
        }
    }
}
