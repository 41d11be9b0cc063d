/*
 * Drives a manager's booking page built from five panels: loader, summary, request detail, booking
 * detail and slot form, with one visible at a time through ShowOnly. Init wires the handlers and
 * then loads data. Each action first shows the loader. Accepting or refusing a request, cancelling
 * a booking, and creating or deleting a slot each do their database work off the UI thread with
 * Task.Run, report through an alert, then call UpdateDataAsync and return to the summary. The
 * three lists filled by UpdateDataAsync are the shared state: the selection handlers look up the
 * tapped row in them and keep it in CurrentRichiesta or CurrentPrenotazione, which the later
 * actions read. In the admin build the menu button is hidden, and back from the summary closes the
 * modal page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using Xamarin.Forms;
using DorteTec.Database.Model;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Controller.Interfaces;
using DorteTec.Views.Prenotazioni;

namespace DorteTec.Controller.Prenotazioni
{
    public class RistoratoreGestionePrenotazioniController : IRistoratoreGestionePrenotazioniController
    {
        /// <summary>
        /// The picker's labels are built from this array in the same order, so CreaSlotPrenotazione
        /// turns the picker's SelectedIndex back into a GIORNO with Giorni[index].
        /// </summary>
        private static readonly GIORNO[] Giorni = { GIORNO.Lun, GIORNO.Mar, GIORNO.Mer, GIORNO.Gio, GIORNO.Ven, GIORNO.Sab, GIORNO.Dom };

        private RistoratoreGestionePrenotazioniPage _view;
        /// <summary>
        /// These are cached copies filled by UpdateDataAsync, which replaces whole list objects
        /// rather than editing them; the selection handlers search them for the tapped row.
        /// </summary>
        private List<RichiestaPrenotazione> RichiestePrenotazione = new List<RichiestaPrenotazione>();
        private List<Prenotazione> PrenotazioniAttive = new List<Prenotazione>();
        private List<InfoSlotPrenotazione> InfoSlotPrenotazioni = new List<InfoSlotPrenotazione>();
        /// <summary>
        /// These are set by the selection handlers and read later by the accept, refuse and cancel
        /// actions; they keep the last selection across refreshes.
        /// </summary>
        private RichiestaPrenotazione CurrentRichiesta;
        private Prenotazione CurrentPrenotazione;

        public RistoratoreGestionePrenotazioniController(RistoratoreGestionePrenotazioniPage view)
        {
            _view = view;
        }

        /// <summary>
        /// The venue is read from the model on every access, so it can be null; UpdateDataAsync
        /// checks for that before loading.
        /// </summary>
        private Locale CurrentLocale => DorteTecModel.Instance.DBLocali.CurrentLocale;

        public async void Init()
        {
            // The loader goes up first, and the summary appears only after the awaited refresh at
            // the end of Init.
            Load();
            _view.TopToolbar.indietroButton.Clicked += Back;
            // In the admin build the menu button is hidden instead of wired, and OnBackPressed
            // then closes the page from the summary.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
                _view.TopToolbar.menu.IsVisible = false;
            else
                _view.TopToolbar.menu.Clicked += ToMenu;

            _view.richiestePrenotazioneListView.ItemSelected += RichiestaPrenotazioneSelected;
            _view.prenotazioniAttiveListView.ItemSelected += PrenotazioneAttivaSelected;
            _view.slotPrenotazioneListView.ItemSelected += SlotPrenotazioneSelected;
            _view.aggiornaButton.Clicked += Aggiorna;
            _view.accettaRichiestaPrenotazioneButton.Clicked += AccettaRichiestaPrenotazione;
            _view.rifiutaRichiestaPrenotazioneButton.Clicked += RifiutaRichiestaPrenotazione;
            _view.annullaPrenotazioneButton.Clicked += AnnullaPrenotazioneAttiva;
            _view.toCreaSlotPrenotazioneButton.Clicked += ToCreaSlotPrenotazione;
            _view.creaSlotPrenotazioneButton.Clicked += CreaSlotPrenotazione;

            // Labels keep Giorni's order, so picker indices stay aligned with the array.
            _view.giornoPicker.ItemsSource = Giorni.Select(x => x.Stringify()).ToList();

            // The summary is shown even if loading failed, because UpdateDataAsync catches its own
            // errors.
            await UpdateDataAsync();
            ToRiepilogoPrenotazioniAttive();
        }

        // ------------------------------  RICHIESTE  ---------------------------------------- //
        private void RichiestaPrenotazioneSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises ItemSelected again with null, and this
            // guard ends that second call.
            if (((ListView)sender).SelectedItem == null)
                return;

            var richiestaViewModel = (RichiestaPrenotazioneViewModel)((ListView)sender).SelectedItem;
            ((ListView)sender).SelectedItem = null;

            // A row matches only when both the user id and the request id agree. If the request is
            // no longer in the cached list, the page falls back to the summary.
            CurrentRichiesta = RichiestePrenotazione.Find(x => x.IdUtente == richiestaViewModel.IdUtente && x.IdRichiestaPrenotazione == richiestaViewModel.IdRichiestaPrenotazione);
            if (CurrentRichiesta == null)
            {
                ToRiepilogoPrenotazioniAttive();
                return;
            }

            // The detail labels are copied from the tapped row's view model, so they show the same
            // text as the list.
            _view.iconaNomeUtenteRichiestaPrenotazioneLabel.Text = richiestaViewModel.NomeUtenteIcon;
            _view.nomeUtenteRichiestaPrenotazioneLabel.Text = richiestaViewModel.NomeUtente;
            _view.telefonoRichiestaPrenotazioneLabel.Text = richiestaViewModel.Telefono;
            _view.iconaDataRichiestaPrenotazioneLabel.Text = richiestaViewModel.DataIcon;
            _view.dataRichiestaPrenotazioneLabel.Text = richiestaViewModel.Data;
            _view.orarioRichiestaPrenotazioneLabel.Text = richiestaViewModel.Orario;
            _view.iconaPostiRichiestaPrenotazioneLabel.Text = richiestaViewModel.PostiIcon;
            _view.postiRichiestaPrenotazioneLabel.Text = richiestaViewModel.Posti.ToString();

            ToDettaglioRichiestaPrenotazione();
        }

        private async void AccettaRichiestaPrenotazione(object sender, EventArgs e)
        {
            if (!await _view.DisplayAlert(Lang.AcceptReservation, Lang.AcceptReservationAlert, "Si", "No"))
                return;

            // Accepting creates the booking in the AttesaCliente state. Refusing, below, uses
            // Rifiutata, which UpdateDataAsync leaves out of the active list.
            await RispondiRichiestaPrenotazione(STATO_PRENOTAZIONE.AttesaCliente, "Prenotazione accettata");
        }

        private async void RifiutaRichiestaPrenotazione(object sender, EventArgs e)
        {
            if (!await _view.DisplayAlert(Lang.RefuseReservation, Lang.RefuseReservationAlert, "Si", "No"))
                return;

            await RispondiRichiestaPrenotazione(STATO_PRENOTAZIONE.Rifiutata, "Prenotazione rifiutata");
        }

        // The answer is a Prenotazione in the given state; the request is then removed
        private async Task RispondiRichiestaPrenotazione(STATO_PRENOTAZIONE stato, string messaggio)
        {
            // The loader stays up for the whole write, and both success and error end with a
            // refresh and the summary.
            Load();
            try
            {
                // Local copies make the background lambda use the values read here, even if a
                // field changes later.
                RichiestaPrenotazione richiesta = CurrentRichiesta;
                Locale locale = CurrentLocale;
                // The slot definition supplies the end time of day. If the slot is gone, the
                // booking ends at its own start time.
                InfoSlotPrenotazione infoSlot = InfoSlotPrenotazioni.Find(x => x.IdInfoSlotPrenotazione == richiesta.IdInfoSlotPrenotazione);

                // The request's TimestampOrario is replaced by the slot's end offset. For example,
                // start T with TimestampOrario 72,000,000 (20:00) and slot end 82,800,000 (23:00)
                // gives T + 10,800,000, three hours later.
                long timestampFine = richiesta.TimestampData;
                if (infoSlot != null)
                {
                    timestampFine = richiesta.TimestampData - (long)richiesta.TimestampOrario + (long)infoSlot.TimestampFine;
                    // An end before the start means the end falls after midnight, so one day
                    // (86,400,000 ms) is added. With slot end 3,600,000 (01:00) and a 20:00 start,
                    // the sum is T − 68,400,000, which becomes T + 18,000,000.
                    if (timestampFine < richiesta.TimestampData)
                        timestampFine += (long)TimeSpan.FromDays(1).TotalMilliseconds;
                }

                // IdPrenotazione is the current UTC timestamp as text. NomeLocale falls back to
                // the venue's own name when the request's name is blank.
                var prenotazione = new Prenotazione()
                {
                    IdInfoSlotPrenotazione = richiesta.IdInfoSlotPrenotazione,
                    IdSlotPrenotazione = richiesta.IdSlotPrenotazione,
                    IdRichiestaPrenotazione = richiesta.IdRichiestaPrenotazione,
                    IdPrenotazione = DateTime.UtcNow.GetTimestamp().ToString(),
                    IdUtente = richiesta.IdUtente,
                    NomeUtente = richiesta.NomeUtente,
                    NomeLocale = string.IsNullOrWhiteSpace(richiesta.NomeLocale) ? locale.NomeAttività : richiesta.NomeLocale,
                    Telefono = richiesta.Telefono,
                    IdLocale = richiesta.IdLocale,
                    NazioneLocale = locale.Nazione,
                    LocalitaLocale = locale.Localita,
                    TimestampInizio = richiesta.TimestampData,
                    TimestampFine = timestampFine,
                    Posti = richiesta.Posti,
                    Stato = stato,
                };

                // The booking is written first, then the request is deleted by venue, user and
                // slot ids. An exception from either call lands in the catch below.
                await Task.Run(() =>
                {
                    DorteTecModel.Instance.DBPrenotazioni.CreatePrenotazione(prenotazione);
                    DorteTecModel.Instance.DBPrenotazioni.DeleteRichiestaPrenotazione(richiesta.IdLocale, richiesta.IdUtente, richiesta.IdSlotPrenotazione);
                });
                await _view.DisplayAlert(Lang.Reservations, messaggio, "Ok");
            }
            catch (Exception)
            {
                await _view.DisplayAlert(Lang.Error, Lang.TryAgain, "Ok");
            }
            // The refresh runs after success and after the error alert alike.
            await UpdateDataAsync();
            ToRiepilogoPrenotazioniAttive();
        }

        // ------------------------------  PRENOTAZIONI  ---------------------------------------- //
        private void PrenotazioneAttivaSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // This is the same null guard as for requests, because resetting SelectedItem raises
            // the event again.
            if (((ListView)sender).SelectedItem == null)
                return;

            var prenotazioneViewModel = (PrenotazioneViewModel)((ListView)sender).SelectedItem;
            ((ListView)sender).SelectedItem = null;

            // The match is by booking id only. A row missing from the cache sends the page back to
            // the summary.
            CurrentPrenotazione = PrenotazioniAttive.Find(x => x.IdPrenotazione == prenotazioneViewModel.IdPrenotazione);
            if (CurrentPrenotazione == null)
            {
                ToRiepilogoPrenotazioniAttive();
                return;
            }

            _view.iconaNomeUtentePrenotazioneLabel.Text = prenotazioneViewModel.NomeUtenteIcon;
            _view.nomeUtentePrenotazioneLabel.Text = prenotazioneViewModel.NomeUtente;
            // The phone number comes from the stored booking, not from the view model.
            _view.telefonoPrenotazioneLabel.Text = CurrentPrenotazione.Telefono;
            _view.iconaDataPrenotazioneLabel.Text = prenotazioneViewModel.DataIcon;
            _view.dataPrenotazioneLabel.Text = prenotazioneViewModel.Data;
            _view.orarioPrenotazioneLabel.Text = prenotazioneViewModel.OrarioInizio;
            _view.iconaPostiPrenotazioneLabel.Text = prenotazioneViewModel.PostiIcon;
            _view.postiPrenotazioneLabel.Text = prenotazioneViewModel.Posti.ToString();
            _view.statoPrenotazioneLabel.Text = prenotazioneViewModel.StatoLabel;
            // Cancelling is offered only while the booking is still in AttesaCliente.
            _view.annullaPrenotazioneLayout.IsVisible = CurrentPrenotazione.Stato == STATO_PRENOTAZIONE.AttesaCliente;

            ToDettaglioPrenotazione();
        }

        private async void AnnullaPrenotazioneAttiva(object sender, EventArgs e)
        {
            if (!await _view.DisplayAlert(Lang.UndoReservation, "Sei sicuro di voler annullare questa prenotazione?", "Si", "No"))
                return;

            Load();
            try
            {
                // This is captured so the background write uses the booking selected when the user
                // confirmed.
                Prenotazione prenotazione = CurrentPrenotazione;
                await Task.Run(() =>
                {
                    // Cancelling writes a separate AnnullaPrenotazione record that carries all the
                    // booking's ids and is flagged as coming from the manager; the booking itself
                    // is not deleted here.
                    DorteTecModel.Instance.DBPrenotazioni.CreateAnnullaPrenotazione(new AnnullaPrenotazione()
                    {
                        IdInfoSlotPrenotazione = prenotazione.IdInfoSlotPrenotazione,
                        IdSlotPrenotazione = prenotazione.IdSlotPrenotazione,
                        IdPrenotazione = prenotazione.IdPrenotazione,
                        IdRichiestaPrenotazione = prenotazione.IdRichiestaPrenotazione,
                        IdLocale = prenotazione.IdLocale,
                        IdUtente = prenotazione.IdUtente,
                        IsRistoratore = true,
                    });
                });
                await _view.DisplayAlert(Lang.UndoReservation, "Prenotazione annullata", "Ok");
            }
            catch (Exception)
            {
                await _view.DisplayAlert(Lang.Error, Lang.TryAgain, "Ok");
            }
            await UpdateDataAsync();
            ToRiepilogoPrenotazioniAttive();
        }

        // ------------------------------  FASCE PRENOTABILI  ---------------------------------------- //
        private void ToCreaSlotPrenotazione(object sender, EventArgs e)
        {
            // Resets the form. No day is chosen (index -1, which creation rejects), the times
            // default to 12:00–15:00, seats are empty, and expiry is three months ahead and never
            // before today.
            _view.giornoPicker.SelectedIndex = -1;
            _view.orarioInizioPicker.Time = new TimeSpan(12, 0, 0);
            _view.orarioFinePicker.Time = new TimeSpan(15, 0, 0);
            _view.postiSlotEntry.Text = "";
            _view.scadenzaSlotDatePicker.MinimumDate = DateTime.Now.Date;
            _view.scadenzaSlotDatePicker.Date = DateTime.Now.Date.AddMonths(3);

            ToCreaSlotPrenotazioneView();
        }

        private async void CreaSlotPrenotazione(object sender, EventArgs e)
        {
            TimeSpan inizio = _view.orarioInizioPicker.Time;
            TimeSpan fine = _view.orarioFinePicker.Time;
            // A missing day, or a seat count that is not a positive integer such as "0", "-3" or
            // "abc", gives the missing-info alert.
            if (_view.giornoPicker.SelectedIndex < 0 || !int.TryParse(_view.postiSlotEntry.Text, out int posti) || posti <= 0)
            {
                await _view.DisplayAlert(Lang.Error, Lang.MissingInfoError, "Ok");
                return;
            }
            // Equal times are rejected as well, so a slot created here never crosses midnight.
            if (fine <= inizio)
            {
                await _view.DisplayAlert(Lang.Error, "L'orario di fine deve essere successivo all'orario di inizio", "Ok");
                return;
            }

            // Finds the first date from today on that falls on the chosen day and whose slot end
            // has not passed. For example, choosing Monday on a Monday at 16:00 with a 12:00–15:00
            // slot skips today and lands on the next Monday.
            GIORNO giorno = Giorni[_view.giornoPicker.SelectedIndex];
            DateTime primoGiorno = DateTime.Now.Date;
            while (primoGiorno.GetGiorno() != giorno || primoGiorno.Add(fine) < DateTime.Now)
                primoGiorno = primoGiorno.AddDays(1);

            Locale locale = CurrentLocale;
            // Times of day are stored as millisecond offsets, so 12:00 is 43,200,000. The first
            // occurrence gets absolute timestamps, and expiry is the midnight after the chosen
            // date, so that date is still included.
            var infoSlot = new InfoSlotPrenotazione()
            {
                IdInfoSlotPrenotazione = DateTime.UtcNow.GetTimestamp().ToString(),
                IdLocale = locale.IdLocale,
                NazioneLocale = locale.Nazione,
                LocalitaLocale = locale.Localita,
                TimestampInizio = inizio.TotalMilliseconds,
                TimestampFine = fine.TotalMilliseconds,
                FirstSlotTimestampInizio = primoGiorno.Add(inizio).GetTimestamp(),
                FirstSlotTimestampFine = primoGiorno.Add(fine).GetTimestamp(),
                ExpirationTimestamp = _view.scadenzaSlotDatePicker.Date.Date.AddDays(1).GetTimestamp(),
                Giorno = giorno,
                PostiTotali = posti,
            };

            // The loader comes only after validation, so a rejected form stays on screen.
            Load();
            try
            {
                await Task.Run(() => DorteTecModel.Instance.DBPrenotazioni.CreateInfoSlotPrenotazione(infoSlot));
                await _view.DisplayAlert(Lang.ReservationSlots, "Fascia prenotabile creata", "Ok");
            }
            catch (Exception)
            {
                await _view.DisplayAlert(Lang.Error, Lang.TryAgain, "Ok");
            }
            await UpdateDataAsync();
            ToRiepilogoPrenotazioniAttive();
        }

        private async void SlotPrenotazioneSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // This is the same re-entry guard as the other lists.
            if (((ListView)sender).SelectedItem == null)
                return;

            var slotViewModel = (InfoSlotPrenotazioneViewModel)((ListView)sender).SelectedItem;
            ((ListView)sender).SelectedItem = null;

            // Deleting asks for confirmation that quotes the row's day and times, and it uses the
            // row's own ids rather than the cached list.
            if (!await _view.DisplayAlert(Lang.ReservationSlots, $"Eliminare la fascia prenotabile di {slotViewModel.Giorno} {slotViewModel.OrarioInizio}-{slotViewModel.OrarioFine}?", "Si", "No"))
                return;

            Load();
            try
            {
                await Task.Run(() => DorteTecModel.Instance.DBPrenotazioni.DeleteInfoSlotPrenotazione(slotViewModel.IdLocale, slotViewModel.IdInfoSlotPrenotazione));
            }
            catch (Exception)
            {
                await _view.DisplayAlert(Lang.Error, Lang.TryAgain, "Ok");
            }
            await UpdateDataAsync();
            ToRiepilogoPrenotazioniAttive();
        }

        // ------------------------------  DATI  ---------------------------------------- //
        private async void Aggiorna(object sender, EventArgs e)
        {
            // Manual refresh: loader, reload, then the summary.
            Load();
            await UpdateDataAsync();
            ToRiepilogoPrenotazioniAttive();
        }

        /// <summary>
        /// Wrapper for outside callers. It only refreshes and does not switch panels.
        /// </summary>
        public async void UpdateData()
        {
            await UpdateDataAsync();
        }

        private async Task UpdateDataAsync()
        {
            // With no venue id nothing is refreshed, so the lists and their empty-state labels
            // keep their previous content.
            string idLocale = CurrentLocale?.IdLocale;
            if (string.IsNullOrEmpty(idLocale))
                return;

            try
            {
                await Task.Run(() =>
                {
                    // One cutoff serves all the queries. Requests whose date has passed are
                    // dropped, and so are bookings that have ended or are Rifiutata.
                    long now = DateTime.Now.GetTimestamp();
                    RichiestePrenotazione = DorteTecModel.Instance.DBPrenotazioni.GetAllRichiestePrenotazione(idLocale)
                        .Where(x => x.TimestampData > now).OrderBy(x => x.TimestampData).ToList();
                    PrenotazioniAttive = DorteTecModel.Instance.DBPrenotazioni.GetAllPrenotazioni(idLocale)
                        .Where(x => x.TimestampFine > now && x.Stato != STATO_PRENOTAZIONE.Rifiutata).OrderBy(x => x.TimestampInizio).ToList();
                    // Slots are not filtered by time. They are ordered by the GIORNO value, then
                    // by start offset.
                    InfoSlotPrenotazioni = DorteTecModel.Instance.DBPrenotazioni.GetAllInfoSlotPrenotazione(idLocale)
                        .OrderBy(x => x.Giorno).ThenBy(x => x.TimestampInizio).ToList();
                });
            }
            catch (Exception)
            {
                // After a failure, any list already reassigned keeps its new content and the rest
                // keep their old content, and all of them are rebound below.
                await _view.DisplayAlert(Lang.Error, Lang.TryAgain, "Ok");
            }

            // The lists are rebound on every path, so the empty-state labels always match what is
            // shown.
            _view.richiestePrenotazioneListView.ItemsSource = RichiestePrenotazione.ToViewModels();
            _view.prenotazioniAttiveListView.ItemsSource = PrenotazioniAttive.ToViewModels();
            _view.slotPrenotazioneListView.ItemsSource = InfoSlotPrenotazioni.ToViewModels();
            _view.nessunaRichiestaPrenotazioneLabel.IsVisible = RichiestePrenotazione.Count == 0;
            _view.nessunaPrenotazioneLabel.IsVisible = PrenotazioniAttive.Count == 0;
            _view.nessunoSlotPrenotazioneLabel.IsVisible = InfoSlotPrenotazioni.Count == 0;
        }

        // ------------------------------  NAVIGAZIONE  ---------------------------------------- //
        private async void ToMenu(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(true)));
        }

        /// <summary>
        /// Back is visible on the summary only in the admin build, where it closes the page.
        /// </summary>
        public void ToRiepilogoPrenotazioniAttive()
        {
            ShowOnly(_view.riepilogoPrenotazioniView);
            _view.TopToolbar.title.Text = Lang.Reservations;
            _view.TopToolbar.indietroButton.IsVisible = DorteTecModel.Instance.AppVersion == AppVersion.Admin;
        }

        private void ToDettaglioRichiestaPrenotazione()
        {
            ShowOnly(_view.dettaglioRichiestaPrenotazioneView);
            _view.TopToolbar.title.Text = Lang.ReservationRequests;
            // Back is always visible on the detail and form panels, and it returns to the summary.
            _view.TopToolbar.indietroButton.IsVisible = true;
        }

        private void ToDettaglioPrenotazione()
        {
            ShowOnly(_view.dettaglioPrenotazioneView);
            _view.TopToolbar.title.Text = Lang.ReservationDetails;
            _view.TopToolbar.indietroButton.IsVisible = true;
        }

        private void ToCreaSlotPrenotazioneView()
        {
            ShowOnly(_view.creaSlotPrenotazioneView);
            _view.TopToolbar.title.Text = Lang.CreateReservationSlot;
            _view.TopToolbar.indietroButton.IsVisible = true;
        }

        /// <summary>
        /// Public so that outside callers can put the page into its waiting state.
        /// </summary>
        public void Load()
        {
            ShowOnly(_view.loginLoader);
        }

        /// <summary>
        /// Exactly one of the five panels is visible afterwards. Passing any other view hides all
        /// five.
        /// </summary>
        private void ShowOnly(View visible)
        {
            _view.loginLoader.IsVisible = visible == _view.loginLoader;
            _view.riepilogoPrenotazioniView.IsVisible = visible == _view.riepilogoPrenotazioniView;
            _view.dettaglioRichiestaPrenotazioneView.IsVisible = visible == _view.dettaglioRichiestaPrenotazioneView;
            _view.dettaglioPrenotazioneView.IsVisible = visible == _view.dettaglioPrenotazioneView;
            _view.creaSlotPrenotazioneView.IsVisible = visible == _view.creaSlotPrenotazioneView;
        }

        private void Back(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        public async void OnBackPressed()
        {
            // Away from the summary, back returns to it, but it does nothing while the loader
            // shows, because the running action switches to the summary itself.
            if (!_view.riepilogoPrenotazioniView.IsVisible)
            {
                if (!_view.loginLoader.IsVisible)
                    ToRiepilogoPrenotazioniAttive();
            }
            else if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                // Only the admin build leaves the page from the summary; otherwise back there does
                // nothing.
                await _view.Navigation.PopModalAsync();
            }
        }
    }
}
