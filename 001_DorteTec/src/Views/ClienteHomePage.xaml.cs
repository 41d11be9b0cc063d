/*
 * Xamarin.Forms page for the client home screen that passes its event handlers straight to a
 * ClienteHomeController and keeps no state of its own besides that controller. The constructor
 * builds the XAML view, then asks ControllerFactory for this page's controller and calls Init on
 * it. The lunch, aperitif and dinner buttons, the localize action and both back paths each call
 * controller methods.
 */
using System;
using System.Windows.Input;
using Newtonsoft.Json.Bson;
using Plugin.FirebasePushNotification;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Utils;
using DorteTec.Views.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PointMKT = Xamarin.Forms.Maps.Position;
using Application = Xamarin.Forms.Application;
using Color = Xamarin.Forms.Color;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, Interfaces.IClienteHomePage, Interfaces.IInvokable
    {
        private ClienteHomeController _controller;

        

        public ClienteHomePage(ClienteNavigationPage view)
        {
        
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML controls already exist when the
            // controller is created and initialized.
            _controller = (ClienteHomeController)ControllerFactory.Instance.GetController(this);
            _controller.Init();
        }
        /// <summary>
        /// The steps run in this order: load, localize, update, then return home; ToHome gets null
        /// sender and arguments.
        /// </summary>
        public void Localize(object sender, EventArgs e) {
            _controller.ToLoad();
            _controller.Localize();
            _controller.Update();
            _controller.ToHome(null,null);
        }
        public ICommand ItemTapped { get; set; }
        public ICommand CucinaTapped { get; set; } 
        public bool IsOnMainThread => MainThread.IsMainThread;

        private void AltriPranzo(object sender, EventArgs e)
        {
            _controller.AltriPranzo();
        }
        private void OrderPranzo(object sender, EventArgs e)
        {
            _controller.OrderPranzo();
        }
        private void AltriAperitivo(object sender, EventArgs e)
        {
            _controller.AltriAperitivo();
        }
        private void OrderAperitivo(object sender, EventArgs e)
        {
            _controller.OrderAperitivo();
        }
        private void AltriCena(object sender, EventArgs e)
        {
            _controller.AltriCena();
        }
        private void OrderCena(object sender, EventArgs e)
        {
            _controller.OrderCena();
        }
        /// <summary>
        /// Returning true tells Xamarin.Forms the back press is handled, so the page is not popped
        /// automatically.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            return true;
        }


        /// <summary>
        /// The on-screen back button goes through the same path as the hardware back button.
        /// </summary>
        private void Back(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }
    }
}
