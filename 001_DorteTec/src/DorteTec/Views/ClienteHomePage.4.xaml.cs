/*
 * Code-behind for the client home page, which keeps the bound view model and shows the combined
 * count of restaurants and companies whenever the page appears. As a notification callback, it
 * hands the latest active push to the notification handler. The binding context must be set before
 * the page appears or is invoked, because both steps read the cached view model.
 */
using DorteTec.Controllers;
using DorteTec.DAO;
using DorteTec.Helpers;
using DorteTec.Models;
using DorteTec.Push_Notification;
using DorteTec.Push_Notification.Models;
using DorteTec.ViewModels;
using DorteTec.Views.Interfaces;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        #region Campi
        /// <summary>
        /// Set on each binding context change, so it refers to the last page that was bound.
        /// </summary>
        private static ClienteHomePage _this;
        private ClienteHomePageViewModel _vm;
        #endregion
        #region Costruttori
        public ClienteHomePage() => InitializeComponent();
        #endregion
        #region Metodi
        #region BindingContext2
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _this = this;
            // The cast throws if the binding context is of another type.
            _vm = (ClienteHomePageViewModel)BindingContext;
        }
        #endregion
        #region OnAppearing
        protected override void OnAppearing()
        {
            // For example, 3 restaurants and 2 companies show "5".
            txtRisultatiRicerca.Text = (_vm.Ristoranti.Count + _vm.Aziende.Count).ToString();
            base.OnAppearing();
        }
        #endregion
        #region Difetto1
        public void DisableBlur() => imgSfocata.IsVisible = false;
        #endregion
        #endregion
        #region Invoke della callaback per le notifiche
        public void Invoke()
        {
            // Does nothing when there is no last push or it is inactive.
            if (ClienteController.GetUltimoPush() != null && ClienteController.GetUltimoPush().Attivo)
            {
                // The close command runs first, then the handler receives the push.
                _vm.OnCloseCommand.Execute(null);
                FirebaseNotificationHandler.Handler(ClienteController.GetUltimoPush());
            }
        }
        #endregion
    }
}
