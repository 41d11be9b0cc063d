/*
 * Runs the form where a restaurateur enters the locale's name, area, comune, street, CAP and
 * phone, then saves them. Init fills the pickers, restores values from an earlier interrupted run,
 * and hides the area, comune and phone fields in the Admin version. Completa validates the input
 * and joins street and CAP into one address string. It writes the result to CurrentRistoratore;
 * for Admin it also geocodes the address and copies it to CurrentLocale. It then saves on a
 * background thread and either closes the page (Admin) or opens RistoratoreCreaLocalePage. Load
 * and ToForm swap the form and the loader while saving.
 */
using Plugin.Connectivity;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class RistoratoreValidationController : Interfaces.IRistoratoreValidationController
    {
        RistoratoreValidationPage _view;
        /// <summary>
        /// Id used to look up the restaurateur record whose earlier values may be restored.
        /// </summary>
        string _uid;

        public RistoratoreValidationController(RistoratoreValidationPage view, string uid)
        {
            _view = view;
            _uid = uid;
        }

        public void Init()
        {
            _view.TopToolbar.title.Text = Lang.YourLocale;
            _view.TopToolbar.indietroButton.IsVisible = false;
            _view.TopToolbar.menu.Text = Lang.Next;
            _view.TopToolbar.menu.FontFamily = "Bold";
            _view.TopToolbar.menu.FontSize = 17;
            // The toolbar's menu button acts as the Next button that submits the form.
            _view.TopToolbar.menu.Clicked += Completa;

            // Area picker
            _view.areaPicker.SelectedIndexChanged += SelectedArea;
            // The comune picker starts with every city and is narrowed by SelectedArea once an
            // area is picked.
            _view.areaPicker.ItemsSource = DorteTecModel.Instance.AllLocalita.GetAllProvinceNames();
            _view.comunePicker.ItemsSource = DorteTecModel.Instance.AllLocalita.GetAllCityNames();

            // Controllo se uscendo dalla fase di completamento della registrazione
            // è stata salvata la partita iva
            var ristoratore = DorteTecModel.Instance.DBUtenti.GetRistoratore(_uid);
            // GetRistoratore can return null when there is no record. Values are restored only
            // when PartitaIVA is not blank, and the non-Admin branch of Completa stores "-" there,
            // so a record saved by it is restored on the next run.
            if (ristoratore != null)
            {
                if (!string.IsNullOrWhiteSpace(ristoratore.PartitaIVA))
                {
                    // viene qui ripristinata la configurazione precedentemente effettuata e interrotta
                    RestoreFromPreviousExecution(ristoratore);
                }
            }

            // Modifiche a seconda del tipo di utenza
            if (DorteTecModel.Instance.AppVersion==AppVersion.Admin)
            {
                _view.areaLabel.IsVisible = false;
                _view.areaPicker.IsVisible = false;
                _view.comuneLabel.IsVisible = false;
                _view.comunePicker.IsVisible = false;

                _view.numeroLabel.IsVisible = false;
                _view.numeroEntry.IsVisible = false;
            }
            else _view.avvisoAdminLabel.IsVisible = false;

            ToForm();
        }

        private void SelectedArea(object sender, EventArgs e)
        {
            // Any error while reading the selection or loading cities is ignored, and the previous
            // comune list stays.
            try
            {
                string s = (string)_view.areaPicker.SelectedItem;
                _view.comunePicker.ItemsSource = DorteTecModel.Instance.AllLocalita.GetCityNamesByArea(s);
            }
            catch (Exception) { }
        }

        private void RestoreFromPreviousExecution(Database.Models.Ristoratore currentConfiguration)
        {
            _view.nomeLocaleEntry.Text = currentConfiguration.NomeLocale;
            // Area is set before comune because the change fires SelectedArea, which replaces the
            // comune list; the comune is then chosen from that narrowed list.
            _view.areaPicker.SelectedItem = currentConfiguration.Area;
            _view.comunePicker.SelectedItem = currentConfiguration.Localita;
            // Indirizzo holds the combined "street --- CAP" string built in Completa, and these
            // two extensions feed it back into the separate entries.
            _view.indirizzoEntry.Text = currentConfiguration.Indirizzo.GetIndirizzoForView();
            _view.capEntry.Text = currentConfiguration.Indirizzo.GetCAP();
            _view.numeroEntry.Text = currentConfiguration.Telefono;
        }

        public async void Completa(object sender, EventArgs e)
        {
            try
            {
                // Controllo connettività
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }

                // Controllo completezza informazioni compilate dall'utente
                if (string.IsNullOrWhiteSpace(_view.nomeLocaleEntry.Text)
                    || string.IsNullOrWhiteSpace(_view.indirizzoEntry.Text)
                    || string.IsNullOrWhiteSpace(_view.capEntry.Text)
                    || _view.comunePicker.SelectedItem == null
                    || _view.areaPicker.SelectedItem == null
                    || string.IsNullOrWhiteSpace(_view.numeroEntry.Text))
                {
                    await _view.DisplayAlert(Lang.Error, Lang.MissingInfoError, "Ok");
                    return;
                }

                // Controllo struttura indirizzo
                if (_view.indirizzoEntry.Text.Contains(" --- ") || _view.capEntry.Text.Contains(" --- "))
                {
                    await _view.DisplayAlert(Lang.Error, Lang.AddressError, "Ok");
                    return;
                }

                // Load hides the Next button, so Completa cannot be triggered again while saving.
                Load();
                try
                {
                    // For example, street "via roma 1" and CAP "00100" become the title-cased
                    // street followed by " --- 00100".
                    string indirizzo = _view.indirizzoEntry.Text.ToTitleCase() + " --- " + _view.capEntry.Text;

                    if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                    {
                        // Si localizza l'indirizzo del locale
                        var posizione = await Localization.LocalizeAddress(indirizzo.GetIndirizzoForLocation() + " " + DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita
                            + " " + DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione);
                        if (posizione == null)
                        {
                            await _view.DisplayAlert(Lang.Error, Lang.AddressError, "Ok");
                            ToForm();
                            return;
                        }

                        // In caso di indirizzo localizzatao correttamente si aggiornano le informazioni principali del locale
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.NomeLocale = _view.nomeLocaleEntry.Text;
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Indirizzo = indirizzo;
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Latitudine = posizione.Latitude;
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Longitudine = posizione.Longitude;

                        // The locale record mirrors the restaurateur's new name, address and
                        // coordinates, so both can be saved below.
                        DorteTecModel.Instance.DBLocali.CurrentLocale.NomeAttività = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.NomeLocale;
                        DorteTecModel.Instance.DBLocali.CurrentLocale.Via = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Indirizzo;
                        DorteTecModel.Instance.DBLocali.CurrentLocale.Latitudine = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Latitudine;
                        DorteTecModel.Instance.DBLocali.CurrentLocale.Longitudine = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Longitudine;
                    }
                    else
                    {
                        // Aggiornamento di informazioni locale
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.NomeLocale = _view.nomeLocaleEntry.Text;
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Indirizzo = indirizzo;
                        // This "-" is what makes Init restore the form on a later run.
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.PartitaIVA = "-";
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Area = (string)_view.areaPicker.SelectedItem;
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione = "Italia";
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita = (string)_view.comunePicker.SelectedItem;
                        DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Telefono = _view.numeroEntry.Text;
                    }
                    
                    // Applico le modifiche al database
                    await Task.Run(() =>
                    {
                        // Both writes run off the UI thread. The locale record is written only for
                        // Admin, since only that branch changed it.
                        DorteTecModel.Instance.DBUtenti.UpdateRistoratore(DorteTecModel.Instance.DBUtenti.CurrentRistoratore);

                        if (DorteTecModel.Instance.AppVersion==AppVersion.Admin)
                            DorteTecModel.Instance.DBLocali.Update(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale);
                    });
                }
                catch (Exception ex)
                {
                    // A failed save shows an alert with an empty message and returns to the form
                    // without navigating.
                    await _view.DisplayAlert(Lang.Error, "", "Ok");
                    ToForm();
                    return;
                }

                // In caso di admin si ritorna indietro, in caso di ristoratore si procede con la fase successiva
                if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                {
                    await _view.Navigation.PopModalAsync();
                }
                else
                    await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreCreaLocalePage(false, null)));
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }

            // Also reached after navigation and after the outer catch, so the form and the Next
            // button become visible again.
            ToForm();
        }

        private void Load()
        {
            _view.TopToolbar.menu.IsVisible = false;
            _view.formStack.IsVisible = false;
            _view.loginLoader.IsVisible = true;
        }

        private void ToForm()
        {
            _view.TopToolbar.menu.IsVisible = true;
            _view.formStack.IsVisible = true;
            _view.loginLoader.IsVisible = false;
        }
        public async void Back() 
        {
            // Only the Admin version leaves the page here; for every other version the call does
            // nothing.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                await _view.Navigation.PopModalAsync();
            }
        }
    }
}
