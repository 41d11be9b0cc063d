/*
 * Acts as the hub where a restaurateur manages a locale. Each navigation method checks the
 * connection, refreshes the current locale through UpdateCurrentLocale, and opens the matching
 * editor as a modal NavigationPage. Init must run first, because it stores the detail page that
 * each editor receives; the photo page, for one, calls HandleUpdatedLocale on it when leaving
 * modify mode.
 */
using Plugin.Connectivity;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views;
using System;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class RistoratoreLocaleManagementController : Interfaces.IRistoratoreLocaleManagementController
    {
        RistoratoreLocaleManagementPage _view;
        DettaglioLocalePage _dettaglioLocaleView;

        public RistoratoreLocaleManagementController(RistoratoreLocaleManagementPage view)
        {
            _view = view;
        }

        public void Init(DettaglioLocalePage dettaglioLocaleView)
        {
            _dettaglioLocaleView = dettaglioLocaleView;
            _view.TopToolbar.indietroButton.Clicked += Back;
            _view.TopToolbar.menu.IsVisible = false;

            // The glyph code depends on the platform: Android gets one code and every other
            // platform another.
            _view.modificaLocaleIcon.Text = Device.RuntimePlatform == "Android" ? "\uF015" : "\uE88A";
            _view.gestisciScontiIcon.Text = Device.RuntimePlatform == "Android" ? "\uF06B" : "\uE8B1";
            _view.gestisciFotoLocaleIcon.Text = Device.RuntimePlatform == "Android" ? "\uF302" : "\uE413";
        }

        public async void ToModificaLocale()
        {
            // Controllo connettività
            if (!CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }
            DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();
            // Passes true together with the detail page, whereas the registration flow in
            // RistoratoreValidationController opens the same page with false and null.
            await _view.Navigation.PushModalAsync(new NavigationPage(
                new RistoratoreCreaLocalePage(true, _dettaglioLocaleView)
            ));
        }

        public async void ToGestisciSconti()
        {
            // Controllo connettività
            if (!CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }
            DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();
            // Same flow as ToModificaLocale, but it opens RistoratoreCreaPastoPage instead.
            await _view.Navigation.PushModalAsync(new NavigationPage(
                new RistoratoreCreaPastoPage(true, _dettaglioLocaleView)
            ));
        }

        public async void ToGestisciFotoLocale()
        {
            // Controllo connettività
            if (!CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }
            DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();
            // Opens the page handled by RistoratoreGestisciFotoLocaleController, whose Back
            // notifies the detail page when in modify mode.
            await _view.Navigation.PushModalAsync(new NavigationPage(
                new RistoratoreGestisciFotoLocalePage(true, _dettaglioLocaleView)
            ));
        }

        public async void ToGestisciPrenotazioni()
        {
            // Controllo connettività
            if (!CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }
            DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();
        }

        public void ToAnalytics()
        {
        }

        public async void Back(object sender, EventArgs e)
        {
            await _view.Navigation.PopModalAsync();
        }
    }
}
