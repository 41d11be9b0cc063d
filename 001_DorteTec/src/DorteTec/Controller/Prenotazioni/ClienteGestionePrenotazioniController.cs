/*
 * Drives the customer's reservations page. It loads the current customer's upcoming bookings and
 * pending booking requests off the UI thread, binds them to two list views, and switches among a
 * loader, a summary and two detail panels. Picking a row stores the matching model in
 * CurrentRichiesta or CurrentPrenotazione and fills that detail panel. The cancel buttons then act
 * on the stored item after a confirmation dialog and reload the lists. Each data operation shows
 * the loader first and finishes on the summary, and Back either closes the modal page or returns
 * to the summary.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorteTec.Utils.Extensions;
using DorteTec.Views.Models;
using Xamarin.Forms;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Models;
using DorteTec.Controller.Interfaces;
using DorteTec.Views.Prenotazioni;

namespace DorteTec.Controller.Prenotazioni
{
    public class ClienteGestionePrenotazioniController : IClienteGestionePrenotazioniController
    {
        private ClienteGestionePrenotazioniPage _view;
        /// <summary>
        /// Bookings from UpdateData whose end time is still in the future;
        /// PrenotazioneAttivaSelected searches it to map a tapped view model back to its model.
        /// </summary>
        private List<Prenotazione> PrenotazioniAttive;
        /// <summary>
        /// Requests from UpdateData whose TimestampData is in the future;
        /// RichiestaPrenotazioneSelected searches it the same way.
        /// </summary>
        private List<RichiestaPrenotazione> RichiestePrenotazione;
        /// <summary>
        /// Request last opened in the detail panel, which AnnullaRichiestaPrenotazione deletes; it
        /// stays set after the summary is shown again.
        /// </summary>
        private RichiestaPrenotazione CurrentRichiesta;
        private Prenotazione CurrentPrenotazione;
        public ClienteGestionePrenotazioniController(ClienteGestionePrenotazioniPage view)
        {
            _view = view;
        }
        /// <summary>
        /// Must run once per page, since each call attaches the toolbar, list and button handlers
        /// again and a second call would make every handler run twice.
        /// </summary>
        public void Init()
        {
            Load();
            _view.TopToolbar.title.Text = Resources.Lang.Reservations;
            _view.TopToolbar.indietroButton.Clicked += Back;
            _view.TopToolbar.menu.IsVisible = false;
            // Each icon label gets one glyph on Android and another on every other platform; the
            // same four pairs repeat for the request panel and the booking panel.
            _view.iconaNomeLocaleRichiestaPrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF015" : "\uE88A";
            _view.iconaNomeUtenteRichiestaPrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF007" : "\uE7FD";
            _view.iconaDataRichiestaPrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF784" : "\uE916";
            _view.iconaPostiRichiestaPrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF0C0" : "\uE7EF";
            _view.iconaNomeLocalePrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF015" : "\uE88A";
            _view.iconaNomeUtentePrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF007" : "\uE7FD";
            _view.iconaDataPrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF784" : "\uE916";
            _view.iconaPostiPrenotazioneLabel.Text = (Device.RuntimePlatform == "Android") ? "\uF0C0" : "\uE7EF";
            _view.richiestePrenotazioneListView.ItemSelected += RichiestaPrenotazioneSelected;
            _view.prenotazioniAttiveListView.ItemSelected += PrenotazioneAttivaSelected;
            _view.annullaPrenotazioneButton.Clicked += AnnullaPrenotazioneAttiva;
            _view.annullaRichiestaPrenotazioneButton.Clicked += AnnullaRichiestaPrenotazione;
            // UpdateData is async void and returns at its first await, so the summary appears at
            // once and the lists are bound when the background query completes.
            UpdateData();
            ToRiepilogoPrenotazioni();
        }

        /// <summary>
        /// Deletes the selected request, identified by its locale, user and slot ids. Declining the
        /// dialog leaves the view unchanged. A failed delete shows an error and returns to the
        /// summary without reloading, while success reloads both lists.
        /// </summary>
        private async void AnnullaRichiestaPrenotazione(object sender, EventArgs e)
        {
            if(!await _view.DisplayAlert(Resources.Lang.UndoReservation, "Sei sicuro di voler annullare questa richiesta di prenotazione?", "Si", "No"))
            {
                return;
            }
            Load();
            try
            {
                await Task.Run(() =>
                {
                    // When CurrentRichiesta is null no delete is made, and the flow continues to
                    // the success message.
                    if(CurrentRichiesta != null)
                    {
                        DorteTecModel.Instance.DBPrenotazioni.DeleteRichiestaPrenotazione(CurrentRichiesta.IdLocale, CurrentRichiesta.IdUtente, CurrentRichiesta.IdSlotPrenotazione);
                    }
                });

            }
            catch (Exception)
            {
                await _view.DisplayAlert(Resources.Lang.UndoReservation, "Impossibile annullare la richiesta di prenotazione", "Ok");
                ToRiepilogoPrenotazioni();
                return;
            }
            await _view.DisplayAlert(Resources.Lang.UndoReservation, "Richiesta di prenotazione annullata", "Ok");
            UpdateData(); 
            ToRiepilogoPrenotazioni();
        }

        /// <summary>
        /// Cancels a booking by writing an AnnullaPrenotazione record that copies the booking's six
        /// ids, with IsRistoratore set to false; the booking is not deleted here. The outcome
        /// handling matches AnnullaRichiestaPrenotazione.
        /// </summary>
        private async void AnnullaPrenotazioneAttiva(object sender, EventArgs e)
        {
            if (!await _view.DisplayAlert(Resources.Lang.UndoReservation, "Sei sicuro di voler annullare questa prenotazione?", "Si", "No"))
            {
                return;
            }
            Load();
            try
            {
                await Task.Run(() =>
                {
                    if (CurrentPrenotazione != null)
                    {
                        DorteTecModel.Instance.DBPrenotazioni.CreateAnnullaPrenotazione(new AnnullaPrenotazione()
                        {
                            IdInfoSlotPrenotazione = CurrentPrenotazione.IdInfoSlotPrenotazione,
                            IdSlotPrenotazione = CurrentPrenotazione.IdSlotPrenotazione,
                            IdPrenotazione = CurrentPrenotazione.IdPrenotazione,
                            IdRichiestaPrenotazione = CurrentPrenotazione.IdRichiestaPrenotazione,
                            IdLocale = CurrentPrenotazione.IdLocale,
                            IdUtente = CurrentPrenotazione.IdUtente,
                            IsRistoratore = false,
                        });
                        
                    }
                });
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Resources.Lang.UndoReservation, "Impossibile annullare la prenotazione", "Ok");
                ToRiepilogoPrenotazioni();
                return;
            }
            await _view.DisplayAlert(Resources.Lang.UndoReservation, "Prenotazione annullata", "Ok");
            UpdateData();
            ToRiepilogoPrenotazioni();
        }
        /// <summary>
        /// Setting SelectedItem to null below raises ItemSelected again, and this null check ends
        /// that second call. Clearing the selection also lets the same row be tapped again.
        /// </summary>
        private void RichiestaPrenotazioneSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (((ListView)sender).SelectedItem == null)
                {
                    return;
                }
                Load();
                ListView clickedCell = (ListView)sender;
                RichiestaPrenotazioneViewModel richiestaViewModel = (RichiestaPrenotazioneViewModel)clickedCell.SelectedItem;
                ((ListView)sender).SelectedItem = null;
                // Requests are matched on user id and request id; when none matches, the summary
                // is shown instead of a detail panel.
                CurrentRichiesta = RichiestePrenotazione.Find((x) => x.IdUtente == richiestaViewModel.IdUtente && x.IdRichiestaPrenotazione == richiestaViewModel.IdRichiestaPrenotazione);
                if(CurrentRichiesta != null)
                {
                    _view.nomeLocaleRichiestaPrenotazioneLabel.Text = CurrentRichiesta.NomeLocale;
                    _view.nomeUtenteRichiestaPrenotazioneLabel.Text = CurrentRichiesta.NomeUtente;
                    // Date and time text come from the view model as ready strings, while the
                    // names and the seat count come from the model.
                    _view.dataRichiestaPrenotazioneLabel.Text = richiestaViewModel.Data;
                    _view.orarioRichiestaPrenotazioneLabel.Text = richiestaViewModel.Orario;
                    _view.postiRichiestaPrenotazioneLabel.Text = CurrentRichiesta.Posti.ToString();

                    ToDettaglioRichiestaPrenotazione();
                }
                else
                {
                    ToRiepilogoPrenotazioni();
                }
                
            }
            catch (Exception ex)
            {
                // Any failure, such as a row of another type or a list that was never loaded,
                // falls back to the summary.
                ToRiepilogoPrenotazioni();
            }

        }

        private void PrenotazioneAttivaSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (((ListView)sender).SelectedItem == null)
                {
                    return;
                }
                Load();
                ListView clickedCell = (ListView)sender;
                PrenotazioneViewModel prenotazioneViewModel = (PrenotazioneViewModel)clickedCell.SelectedItem;
                ((ListView)sender).SelectedItem = null;
                // Bookings are matched on locale id and booking id, not on user id as requests
                // are.
                CurrentPrenotazione = PrenotazioniAttive.Find((x) => x.IdLocale == prenotazioneViewModel.IdLocale && x.IdPrenotazione == prenotazioneViewModel.IdPrenotazione);
                if (CurrentPrenotazione != null)
                {
                    _view.nomeLocalePrenotazioneLabel.Text = CurrentPrenotazione.NomeLocale;
                    _view.nomeUtentePrenotazioneLabel.Text = CurrentPrenotazione.NomeUtente;
                    _view.dataPrenotazioneLabel.Text = prenotazioneViewModel.Data;
                    _view.orarioPrenotazioneLabel.Text = prenotazioneViewModel.OrarioInizio;
                    _view.postiPrenotazioneLabel.Text = CurrentPrenotazione.Posti.ToString();
                    _view.statoPrenotazioneLabel.Text = prenotazioneViewModel.StatoLabel;
                    // The cancel section is shown only while the booking is in the AttesaCliente
                    // state; any other state hides it.
                    if(CurrentPrenotazione.Stato == STATO_PRENOTAZIONE.AttesaCliente)
                    {
                        _view.annullaPrenotazioneLayout.IsVisible = true;
                    }
                    else
                    {
                        _view.annullaPrenotazioneLayout.IsVisible = false;

                    }
                    ToDettaglioPrenotazione();
                }
                else
                {
                    ToRiepilogoPrenotazioni();
                }

            }
            catch (Exception ex)
            {
                ToRiepilogoPrenotazioni();
            }
        }

        /// <summary>
        /// Loads both lists on a worker thread for the current customer's id, keeping only future
        /// items: bookings whose TimestampFine is after now and requests whose TimestampData is
        /// after now. The item sources are set after the await, back on the calling context. Any
        /// exception is swallowed, so the lists and views keep their previous contents.
        /// </summary>
        public async void UpdateData()
        {
            try
            {
            await Task.Run(() =>
            {
                long now = DateTime.Now.GetTimestamp();
                PrenotazioniAttive = DorteTecModel.Instance.DBPrenotazioni.GetAllRispostePrenotazioni(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id).Where(x => x.TimestampFine > now).ToList();
                RichiestePrenotazione = DorteTecModel.Instance.DBPrenotazioni.GetAllReminderRichiestaPrenotazione(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id).Where(x => x.TimestampData > now).ToList();
            });
            _view.prenotazioniAttiveListView.ItemsSource = PrenotazioniAttive.ToViewModels();
            _view.richiestePrenotazioneListView.ItemsSource = RichiestePrenotazione.ToViewModels();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each of the four view-switching methods shows exactly one of the loader, the summary,
        /// the request detail and the booking detail, and hides the other three.
        /// </summary>
        public void ToRiepilogoPrenotazioni()
        {
            _view.loginLoader.IsVisible = false;
            _view.riepilogoPrenotazioniView.IsVisible = true;
            _view.dettaglioRichiestaPrenotazioneView.IsVisible = false;
            _view.dettaglioPrenotazioneView.IsVisible = false;
        }

        public void ToDettaglioRichiestaPrenotazione()
        {
            _view.loginLoader.IsVisible = false;
            _view.riepilogoPrenotazioniView.IsVisible = false;
            _view.dettaglioRichiestaPrenotazioneView.IsVisible = true;
            _view.dettaglioPrenotazioneView.IsVisible = false;
        }

        public void ToDettaglioPrenotazione()
        {
            _view.loginLoader.IsVisible = false;
            _view.riepilogoPrenotazioniView.IsVisible = false;
            _view.dettaglioRichiestaPrenotazioneView.IsVisible = false;
            _view.dettaglioPrenotazioneView.IsVisible = true;
        }

        /// <summary>
        /// Shows only the loader; each caller switches away from it once its work finishes.
        /// </summary>
        public void Load()
        {
            _view.loginLoader.IsVisible = true;
            _view.riepilogoPrenotazioniView.IsVisible = false;
            _view.dettaglioRichiestaPrenotazioneView.IsVisible = false;
            _view.dettaglioPrenotazioneView.IsVisible = false;
        }


        /// <summary>
        /// From the summary, Back closes this modal page; from a detail panel or the loader, it
        /// returns to the summary.
        /// </summary>
        public async void Back(object sender, EventArgs e)
        {
            if (_view.riepilogoPrenotazioniView.IsVisible)
            {
                await _view.Navigation.PopModalAsync();
            }
            else
            {
                ToRiepilogoPrenotazioni();
            }
        }
    }
}
