/*
 * Sends a problem report typed by either a client or a restaurateur. InitByCliente or
 * InitByRistoratore records which one it is before Init wires the back and send buttons. Completa
 * then builds a Segnalazione from that user's id and name, the flag and the text, stores it, and
 * shows either a thank-you alert or the exception message.
 */
using Plugin.Connectivity;
using DorteTec.Database.Model;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views;
using System;

namespace DorteTec.Controller
{
    public class SegnalazioniController : Interfaces.ISegnalazioniController
    {
        SegnalazioniPage _view;
        /// <summary>
        /// Chooses whose id and name go into the report, and the flag passed to Segnalazione.
        /// </summary>
        bool _isRistoratore;

        public SegnalazioniController(SegnalazioniPage view)
        {
            _view = view;
        }

        public void InitByCliente()
        {
            _isRistoratore = false;
            Init();
        }

        public void InitByRistoratore()
        {
            _isRistoratore = true;
            Init();
        }

        public void Init()
        {
            _view.TopToolbar.indietroButton.Clicked += ButtonBack;
            _view.TopToolbar.menu.IsVisible = false;

            _view.TopToolbar.menu.Text = " ";
            _view.completaButton.Clicked += Completa;
            ToForm();
        }

        private void ButtonBack(object sender, EventArgs e)
        {
            Back();
        }

        private async void Completa(object sender, EventArgs e)
        {
            
            try
            {
                // Blank text is ignored silently, with no alert and no loader.
                if (string.IsNullOrWhiteSpace(_view.testoSegnalazioneEntry.Text))
                {
                    return;
                }

                Load();
                Segnalazione segnalazione;


                // COSTRUZIONE SEGNALAZIONE
                if (_isRistoratore)
                {
                    // For a restaurateur, the name is the current locale's NomeAttività rather
                    // than a user name.
                    segnalazione = new Segnalazione(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id,
                        DorteTecModel.Instance.DBLocali.CurrentLocale.NomeAttività, true, _view.testoSegnalazioneEntry.Text);
                        
                }
                else
                {
                    segnalazione = new Segnalazione(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id,
                        DorteTecModel.Instance.DBUtenti.CurrentCliente.NomeUtente, false, _view.testoSegnalazioneEntry.Text);
                        
                }

                // Create runs on the calling thread, not inside Task.Run, so the loader stays
                // visible until it returns.
                DorteTecModel.Instance.DBSegnalazioni.Create(segnalazione);

                // The form is restored before the alert, and the entered text is kept.
                ToForm();
                await _view.DisplayAlert("Segnalazione inviata:", "Ti ringraziamo per il supporto! Il nostro team analizzerà la tua segnalazione e farà il possibile per risolvere il problema.", "Ok");

            }
            catch (Exception ex)
            {
                ToForm();
                // The exception's own message is shown to the user.
                await _view.DisplayAlert("Errore:", ex.Message, "Ok");
            }
        }

        private void ToForm()
        {
            _view.loginLoader.IsVisible = false;
            _view.formStack.IsVisible = true;
        }

        private void Load()
        {
            _view.formStack.IsVisible = false;
            _view.loginLoader.IsVisible = true;
        }

        public async void Back()
        {
            await _view.Navigation.PopModalAsync();
        }
    }
}
