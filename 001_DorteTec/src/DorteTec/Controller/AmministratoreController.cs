/*
 * Runs the administrator page: Init wires the buttons and lists of AmministratorePage to handlers.
 * The handlers read and write the database services of the shared model singleton, mostly inside
 * Task.Run, then switch which layout is visible. Load shows the loader and hides the layouts, and
 * a To* method or inline visibility code then reveals the target layout. Picking a search result
 * or a validation request stores the model's CurrentLocale and CurrentRistoratore, which the
 * action buttons read and ToRiepilogo clears. ShowAnalytics fills AllStories, AllAccessesCli,
 * TotaleClienti and the two StoriaFinta lists, which the popular ranking, the concentration view
 * and the Excel export reuse.
 */
using DorteTec.Database.Model;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Database.Models;
using DorteTec.Database.Firebase;
using DorteTec.Models;
using DorteTec.Models.Excel;
using DorteTec.Services;
using DorteTec.Services.Interfaces;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using Plugin.Connectivity;
using Plugin.Clipboard;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DorteTec.Controller
{
    /// <summary>
    /// Every handler is async void, so the event wiring never awaits it, and two handlers can
    /// interleave at their awaits while sharing the model's current values.
    /// </summary>
    public class AmministratoreController : Interfaces.IAmministratoreController
    {
        /// <summary>
        /// The page whose named controls every handler reads and writes directly; the controller
        /// reaches the UI only through it.
        /// </summary>
        private AmministratorePage _view;
        /// <summary>
        /// Bound as ItemsSource of LocaliDaVerificare and refilled in place by LoadRichiesteLocali
        /// with Clear then Add, so the same instance stays bound across refreshes.
        /// </summary>
        private ObservableCollection<ToValidateLocaleViewModel> AllToValidate;
        /// <summary>
        /// Number of client access counters seen by the last ShowAnalytics run;
        /// ShowAnalyticsConcentrazione subtracts the number of users who have stories to get those
        /// with none.
        /// </summary>
        private int TotaleClienti;
        /// <summary>
        /// Every story from every località, rebuilt by ShowAnalytics. ManagePopolari,
        /// ShowAnalyticsConcentrazione and ExportToExcel read it as that run left it. It is empty
        /// until then, because the constructor only creates an empty list.
        /// </summary>
        private List<StoriaCounter> AllStories;
        /// <summary>
        /// Both StoriaFinta lists are assigned by ShowAnalytics, which turns a null result from the
        /// service into an empty list, and ExportToExcel reads them. Until ShowAnalytics has run
        /// they are null.
        /// </summary>
        private List<StoriaFinta> StorieNonVelvaTix;
        private List<StoriaFinta> StorieSociopatici;
        /// <summary>
        /// Client access counters from the last ShowAnalytics run, kept for the age and sex
        /// breakdown in ShowAnalyticsConcentrazione; null before that run.
        /// </summary>
        private List<ClienteAccessCounter> AllAccessesCli;
        /// <summary>
        /// Locali near the city chosen in cittaEntry. Only UpdateCurrentResult replaces it, and
        /// SearchByNomeAttività filters this cached list by name.
        /// </summary>
        private List<Locale> CurrentResult { get; set; }
        /// <summary>
        /// Coordinates of the chosen city, passed when building the result view models; null until
        /// a city has been loaded.
        /// </summary>
        private Location CurrentLocation { get; set; }
        /// <summary>
        /// Set when a city is picked and cleared by UpdateCurrentResult, so nearby locali are
        /// fetched once per new city rather than on every search.
        /// </summary>
        private bool hasChangedLocalita;
        /// <summary>
        /// Sorted view models of the weights last read by ShowPesi; the list that is edited and
        /// saved is the model's Pesi.
        /// </summary>
        private ObservableCollection<FirebaseEnumViewModel> CurrentPesi;
        /// <summary>
        /// A single ExcelService kept for the controller's lifetime; ExportToExcel uses it to
        /// create the workbook and then fill it.
        /// </summary>
        private ExcelService excelService;

        /// <summary>
        /// Creates only the collections the handlers fill in place. AllAccessesCli and the two
        /// StoriaFinta lists stay null until ShowAnalytics first assigns them.
        /// </summary>
        public AmministratoreController(AmministratorePage view)
        {
            _view = view;
            AllToValidate = new ObservableCollection<ToValidateLocaleViewModel>();
            AllStories = new List<StoriaCounter>();
            CurrentResult = new List<Locale>();
            CurrentPesi = new ObservableCollection<FirebaseEnumViewModel>();
            excelService = new ExcelService();
        }

        /// <summary>
        /// Wires every handler, loads località synchronously and ends on the summary.
        /// LoadRichiesteLocali and LoadRichiestePrenotazione are async void and not awaited, so
        /// ToRiepilogo runs before they finish, and their lists fill in when the background reads
        /// complete.
        /// </summary>
        public async void Init()
        {
            // The loader is visible while handlers are wired and the località list is read on the
            // calling thread.
            Load();
            _view.TopToolbar.indietroButton.Clicked += Indietro;

            //per il momento dissabilitato
            _view.TopToolbar.menu.IsVisible = false;

            // AllLocalita feeds ShowAnalytics, which loads stories per località, and the nearby
            // search in UpdateCurrentResult, so it is read before any handler can use it.
            DorteTecModel.Instance.AllLocalita = DorteTecModel.Instance.DBLocalita.GetAll();

            LoadRichiesteLocali();
            LoadRichiestePrenotazione();

            _view.LocaliDaVerificare.ItemsSource = AllToValidate;
            _view.LocaliDaVerificare.ItemSelected += ShowDetailDaValidare;
            _view.aggiornaButton.Clicked += AggiornaRichiesteLocali;

            _view.vediButton.Clicked += VediLocale;
            _view.accettaButton.Clicked += Accetta;
            _view.rifiutaButton.Clicked += Rifiuta;

            _view.analyticsButton.Clicked += ShowAnalytics;
            _view.analyticsConcentrazioneButton.Clicked += ShowAnalyticsConcentrazione;
            _view.aggiornaAnalyticsButton.Clicked += ShowAnalytics;

            _view.aggiornaPopolariButton.Clicked += ManagePopolari;

            _view.toExcelButton.Clicked += ExportToExcel;

            _view.cittaEntry.ItemsSource = DorteTecModel.Instance.AllCitta;
            // SelectedIndexChanged is a plain EventHandler, so overload resolution picks
            // SelectedLocalita(object, EventArgs), which only marks the city as changed.
            _view.cittaEntry.SelectedIndexChanged += SelectedLocalita;
            _view.trovaLocaliButton.Clicked += ToTrovaLocali;
            _view.risultato.ItemSelected += SelectedLocaleFromResult;
            _view.vediLocaleButton.Clicked += VediLocale;
            _view.gestisciPrenotazioniLocaleButton.Clicked += GestisciPrenotazioni;
            _view.gestisciStorieLocaleButton.Clicked += GestisciStorie;
            _view.gestisciImmaginiSecondarieLocaleButton.Clicked += GestisciImmaginiSecondarie;
            _view.inEvidenzaButton.Clicked += SetInEvidenza;
            _view.attivaDisattivaLocaleButton.Clicked += AttivaDisattivaLocale;
            _view.ripristinaLocaleButton.Clicked += RipristinaLocale;
            _view.eliminaLocaleButton.Clicked += EliminaLocale;
            _view.toModificaRistoratoreButton.Clicked += ToModificaRistoratore;

            // attivadisattivaLocaleButton, with a lowercase d, is a different member from
            // attivaDisattivaLocaleButton wired above; only this one is hidden.
            _view.attivadisattivaLocaleButton.IsVisible = false;

            _view.aggiungiStoriaDoppiaButton.Clicked += AggiungiStoriaDoppia;
            _view.aggiungiStoriaNonVelvaTixButton.Clicked += AggiungiStoriaNonVelvaTix;

            _view.toAggiungiLocalitaButton.Clicked += ShowLocalita;
            _view.aggiungiLocalitaButton.Clicked += AggiungiLocalita;
            // ItemSelected passes SelectedItemChangedEventArgs, so the more specific
            // SelectedLocalita overload is chosen here: the one offering to delete the località or
            // make it a capoluogo, not the city-picker handler.
            _view.localita.ItemSelected += SelectedLocalita;
            _view.capoluoghi.ItemSelected += SelectedCapoluogo;

            _view.pesi.ItemSelected += RemovePeso;
            _view.toPesiButton.Clicked += ShowPesi;
            _view.addPesoButton.Clicked += AddPeso;

            // The versions button is hidden, but its handler stays attached, so making the button
            // visible is enough to reach that screen.
            _view.toVersioniButton.IsVisible = false;
            _view.toVersioniButton.Clicked += ShowVersioni;
            _view.completaVersioniButton.Clicked += CompletaVersioni;

            _view.toSegnalazioniButton.Clicked += ShowSegnalazioni;
            _view.segnalazioni.ItemSelected += SelectedSegnalazione;

            ToRiepilogo();
        }

        /// <summary>
        /// Rebuilds the popular ranking off the UI thread when online. Offline it skips the work
        /// without a message. In both cases it ends on the analytics layout.
        /// </summary>
        private async void ManagePopolari(object sender, EventArgs args)
        {
            Load();
            if (CrossConnectivity.Current.IsConnected)
            {
                await Task.Run(() => ManagePopolari());
            }

            ToAnalytics();
        }

        /// <summary>
        /// Background worker for the handler above; it reads and writes the database directly and
        /// touches no UI.
        /// </summary>
        private void ManagePopolari()
        {
            // The work runs only when the stored timer is older than now minus 24 hours. Otherwise
            // nothing is read or written, though the handler still shows the loader and returns to
            // analytics.
            if (DorteTecModel.Instance.DBLocali.GetTimerPopolari() < DateTime.UtcNow.Subtract(new TimeSpan(24, 0, 0)).GetTimestamp())
            {
                // Taken before the counting, so the saved timer marks when this run began.
                long timestamp = DateTime.UtcNow.GetTimestamp();
                Dictionary<string, Dictionary<string, int>> dictionary = new Dictionary<string, Dictionary<string, int>>();
                // Only stories from the last 30 days enter the ranking. They come from AllStories
                // as the last ShowAnalytics run left it.
                long oneMonthAgo = DateTime.UtcNow.Subtract(new TimeSpan(30, 0, 0, 0)).GetTimestamp();
                
                //scorrere tutte le storie singole, leggere area e localeId dalla localitaId
                List<Locale> allLocale = DorteTecModel.Instance.DBLocali.GetAll();
                foreach (StoriaCounter storia in AllStories.Where(x => x.Timestamp > oneMonthAgo))
                {
                    // Stories whose locale is missing from the full list are skipped. The nested
                    // dictionary maps area to locale id to story count. For example, three stories
                    // at L1 and one at L2, both in area A, give {A: {L1: 3, L2: 1}}.
                    var locale = allLocale.Find(x => x.IdLocale == storia.IDLocale);
                    if(locale != null)
                        if (dictionary.ContainsKey(locale.Area))
                        {
                            var localiArea = dictionary[locale.Area];
                            if (localiArea.ContainsKey(locale.IdLocale))
                            {
                                localiArea[locale.IdLocale]++;
                            }
                            else
                            {
                                localiArea.Add(locale.IdLocale, 1);
                            }
                        }
                        else
                        {
                            Dictionary<string, int> localiArea = new Dictionary<string, int>();
                            localiArea.Add(locale.IdLocale, 1);
                            dictionary.Add(locale.Area, localiArea);
                        }
                }

                //un messaggio per ogni area
                foreach (KeyValuePair<string, Dictionary<string, int>> areaPair in dictionary)
                {
                    // Only areas that have at least one counted story are reset and rewritten;
                    // areas without stories in the window keep their earlier popolari entries.
                    DorteTecModel.Instance.DBLocali.ResetPopolari("Italia", areaPair.Key);
                    //prendi i 15 migliori
                    foreach (KeyValuePair<string, int> idLocale in areaPair.Value.OrderByDescending(x => x.Value).Take(15))
                    {
                        // Each locale is written with its count, highest first, at most 15 per
                        // area. From the example, L1 is written with 3, then L2 with 1.
                        DorteTecModel.Instance.DBLocali.AddPopolare("Italia", areaPair.Key, idLocale.Key, idLocale.Value);
                    }
                }

                //aggiorna la data dell'ultimo controllo
                DorteTecModel.Instance.DBLocali.SetTimerPopolari(timestamp);
            }
        }

        /// <summary>
        /// Copies the second space-separated token, so a string shaped like the idLocaleLabel text
        /// "ID abc" copies abc. A string without a space throws IndexOutOfRangeException at the
        /// index. On iOS the user sees a modal alert; other platforms call LongAlert on the
        /// IMessage implementation from DependencyService.
        /// </summary>
        public async void CopiaIDLocale(string id)//riceve id locale
        {
            CrossClipboard.Current.SetText(id.Split(' ')[1]);

            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                await _view.DisplayAlert("Copia ID", "ID del locale copiato negli appunti", "Ok");
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("ID del locale copiato negli appunti");
            }
        }

        /// <summary>
        /// Needs a CurrentLocale, which is set by picking a search result; without one the tap does
        /// nothing, not even show the loader. The prompt lists name, località, street and id, so
        /// the admin can check which locale will be deleted.
        /// </summary>
        private async void EliminaLocale(object sender, EventArgs e)
        {
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null)
            {
                Load();
                if (await _view.DisplayAlert("Eliminazione", "Eliminare questo locale e relative storie? " + DorteTecModel.Instance.DBLocali.CurrentLocale.NomeAttività + ", " + DorteTecModel.Instance.DBLocali.CurrentLocale.Localita + ", " + DorteTecModel.Instance.DBLocali.CurrentLocale.Via + ", " + DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, "Si", "No"))
                {
                    // DeleteLocale runs in the background and its exceptions are caught and
                    // dropped. The summary is shown afterwards whether the admin answered yes or
                    // no, which also clears the current locale and ristoratore.
                    await Task.Run(() => {
                        try
                        {
                            DorteTecModel.Instance.DBLocali.DeleteLocale(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, true, true, false);
                        }
                        catch (Exception)
                        { }
                    });

                }
                ToRiepilogo();
            }
        }

        /// <summary>
        /// Same flow as EliminaLocale. The DeleteLocale call differs only in its first boolean,
        /// false here and true there, and the prompt says the saved stories are kept.
        /// </summary>
        private async void RipristinaLocale(object sender, EventArgs e)
        {
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null)
            {
                Load();
                if (await _view.DisplayAlert("Ripristino", "Ripristinare la configurazione di questo locale mantenendo le storie salvate? " + DorteTecModel.Instance.DBLocali.CurrentLocale.NomeAttività + ", " + DorteTecModel.Instance.DBLocali.CurrentLocale.Localita + ", " + DorteTecModel.Instance.DBLocali.CurrentLocale.Via + ", " + DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, "Si", "No"))
                {
                    await Task.Run(() =>
                    {
                        try
                        {
                            DorteTecModel.Instance.DBLocali.DeleteLocale(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, false, true, false);
                        }
                        catch (Exception)
                        { }
                    });

                }
                ToRiepilogo();
            }
        }

        /// <summary>
        /// Loads the chosen result into the model's current locale and ristoratore, then sets the
        /// detail labels and the two toggle buttons.
        /// </summary>
        private async void SelectedLocaleFromResult(object sender, SelectedItemChangedEventArgs e)
        {
            // ToRiepilogo sets risultato.SelectedItem to null, which raises ItemSelected with no
            // item; this return ignores that event.
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            Load();

            try
            {
                ListView lv = (ListView)sender;
                LocaleViewModel aux = (LocaleViewModel)lv.SelectedItem;

                bool isInEvidenza = false;
                // The ristoratore and the locale are both read with the result's id, so this code
                // uses one id for a locale and its ristoratore. K is assigned from PrendiMarco
                // before these reads, as elsewhere in this class before GetRistoratore and
                // GetCliente.
                await Task.Run(() =>
                {
                    DorteTecModel.Instance.K = DorteTecModel.Instance.DBUtenti.PrendiMarco(aux.Id);
                    DorteTecModel.Instance.DBUtenti.CurrentRistoratore = DorteTecModel.Instance.DBUtenti.GetRistoratore(aux.Id);
                    DorteTecModel.Instance.DBLocali.CurrentLocale = DorteTecModel.Instance.DBLocali.Get(aux.Id, aux.Nazione, aux.Localita);
                    // A locale counts as in evidenza when GetInEvidenza returns non-blank text;
                    // SetInEvidenza toggles on the same test.
                    if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.DBLocali.GetInEvidenza(DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale)))
                    {
                        isInEvidenza = false;
                    }
                    else
                    {
                        isInEvidenza = true;
                    }

                });

                _view.nomeLocaleLabel.Text = "Nome locale " + DorteTecModel.Instance.DBLocali.CurrentLocale.NomeAttività;
                _view.idLocaleLabel.Text = "ID " + DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale;
                _view.statoLocaleLabel.Text = $"Attivo {DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid}";
                _view.mailLocaleLabel.Text = "Mail " + DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Email;
                _view.telefonoLocaleLabel.Text = "Telefono " + DorteTecModel.Instance.DBLocali.CurrentLocale.Telefono;

                if (isInEvidenza)
                {
                    _view.inEvidenzaButton.Text = "Rimuovi in evidenza";
                }
                else
                {
                    _view.inEvidenzaButton.Text = "Metti in evidenza";
                }

                // The button names the action, which is the opposite of the current state: a valid
                // locale offers Disattiva.
                if (DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid)
                {
                    _view.attivaDisattivaLocaleButton.Text = "Disattiva";
                }
                else
                {
                    _view.attivaDisattivaLocaleButton.Text = "Attiva";
                }
            }
            catch (Exception x)
            {
                // Any failure, including a null locale or ristoratore read above, clears both
                // current values. The action buttons check these for null, so they do nothing
                // until a selection loads cleanly.
                _ = x;
                //eccezione probabilmente causata dall'uso della connessione locale su un locale scaricato dal server
                DorteTecModel.Instance.DBUtenti.CurrentRistoratore = null;
                DorteTecModel.Instance.DBLocali.CurrentLocale = null;
                await _view.DisplayAlert("Errore", "Non è stato possibile caricare il locale o il ristoratore. Riselezionalo per riprovare il caricamento", "Ok");
            }

            // Returns to the search layout in both outcomes, because Load hid it at the start.
            ToTrovaLocali(null, null);
        }

        /// <summary>
        /// Public entry for the text search. When online, it refreshes CurrentResult only if the
        /// city changed, then filters the cached list by name and rebinds risultato. Exceptions
        /// from either step are shown as an alert with their message.
        /// </summary>
        public async void SearchByNomeAttività(string text)
        {
            try
            {

                if (CrossConnectivity.Current.IsConnected)
                {
                    // When no new city was picked, this does no read, so repeated searches reuse
                    // the same CurrentResult.
                    await UpdateCurrentResult();
                    // CurrentLocation stays null here if no city has been loaded yet.
                    _view.risultato.ItemsSource = CurrentResult.FilterByNomeLocale(text).ToViewModels(CurrentLocation);
                }
                else
                {
                    await _view.DisplayAlert("Errore:", "Connessione a internet assente.", "Ok");
                }

            }
            catch (Exception x)
            {
                await _view.DisplayAlert("Errore: ", x.Message, "Ok");
            }
        }

        /// <summary>
        /// The flag is cleared before loading, so a failed or empty lookup is not retried until a
        /// city is picked again. A name that GetLocalita does not resolve leaves CurrentResult and
        /// CurrentLocation unchanged. It returns true whenever it completes.
        /// </summary>
        private async Task<bool> UpdateCurrentResult()
        {
            if (hasChangedLocalita)
            {
                hasChangedLocalita = false;
                Load();

                await Task.Run(() =>
                {
                    // The picker's SelectedItem is read inside Task.Run and mapped from a city
                    // name to a Localita, which is checked for null.
                    Localita item = ((string)_view.cittaEntry.SelectedItem).GetLocalita();
                    if (item != null)
                    {
                        CurrentLocation = new Location(item.Latitudine, item.Longitudine);
                        // Locali are fetched only for the località near the city's coordinates,
                        // with the country fixed to "Italia".
                        var localitaVicine = DorteTecModel.Instance.AllLocalita.GetCurrentLocalitaVicine(CurrentLocation);
                        CurrentResult = DorteTecModel.Instance.DBLocali.GetAll("Italia", localitaVicine);
                    }
                });

                // Shows the search layout again, since Load hid it at the start of the refresh.
                ToTrovaLocali(null, null);
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Only records that the city changed; the next search loads the nearby locali through
        /// UpdateCurrentResult.
        /// </summary>
        private async void SelectedLocalita(object sender, EventArgs e)
        {
            try
            {
                if (_view.cittaEntry.SelectedItem != null)
                {
                    hasChangedLocalita = true;
                }
            }
            catch (Exception x)
            {
                await _view.DisplayAlert("Errore: ", x.Message, "Ok");
            }
        }

        /// <summary>
        /// This handler and the next two open their page modally only when both a locale and its
        /// ristoratore are selected; otherwise the tap is ignored silently. No locale id is passed,
        /// and the current values stay set in the shared model while the page is open.
        /// </summary>
        private async void GestisciStorie(object sender, EventArgs e)
        {
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreClientiPage()));
            }
        }

        private async void GestisciImmaginiSecondarie(object sender, EventArgs e)
        {
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreGestisciFotoLocalePage(true, null)));
            }
        }

        private async void GestisciPrenotazioni(object sender, EventArgs e)
        {
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                await _view.Navigation.PushModalAsync(new NavigationPage(new Views.Prenotazioni.RistoratoreGestionePrenotazioniPage()));
            }
        }

        /// <summary>
        /// Toggles the in evidenza mark: a blank GetInEvidenza result adds the mark, a non-blank
        /// one deletes it. The button text then offers the reverse action. With no selection, only
        /// the loader appears before the search layout returns.
        /// </summary>
        private async void SetInEvidenza(object sender, EventArgs e)
        {
            Load();
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                bool isInEvidenza = false;
                await Task.Run(() =>
                {
                    if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.DBLocali.GetInEvidenza(DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale)))
                    {
                        DorteTecModel.Instance.DBLocali.AddInEvidenza(DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale);
                        isInEvidenza = true;
                    }
                    else
                    {
                        DorteTecModel.Instance.DBLocali.DeleteInEvidenza(DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale);
                        isInEvidenza = false;
                    }

                });

                if (isInEvidenza)
                {
                    _view.inEvidenzaButton.Text = "Rimuovi in evidenza";
                }
                else
                {
                    _view.inEvidenzaButton.Text = "Metti in evidenza";
                }
            }

            ToTrovaLocali(null, null);
        }

        /// <summary>
        /// The toggle follows the stored GetDisattivo value, not IsValid. Blank means active, so
        /// the locale is disabled; non-blank means disabled, so it is enabled. IsValid is set to
        /// match, and the whole locale is written back with Update.
        /// </summary>
        private async void AttivaDisattivaLocale(object sender, EventArgs e)
        {
            Load();
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                await Task.Run(() =>
                {
                    if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.DBLocali.GetDisattivo(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale)))
                    {
                        DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid = false;
                        DorteTecModel.Instance.DBLocali.DisattivaLocale(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale);
                    }
                    else
                    {
                        DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid = true;
                        DorteTecModel.Instance.DBLocali.AttivaLocale(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale);
                    }

                    DorteTecModel.Instance.DBLocali.Update(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale);

                });

                // After the await the code is back on the UI context, so the labels are refreshed
                // from the IsValid value set inside the task.
                if (DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid)
                {
                    _view.attivaDisattivaLocaleButton.Text = "Disattiva";
                }
                else
                {
                    _view.attivaDisattivaLocaleButton.Text = "Attiva";
                }
                _view.statoLocaleLabel.Text = $"Attivo {DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid}";
            }

            ToTrovaLocali(null, null);
        }

        /// <summary>
        /// Appends one StoriaFinta stamped with the current time to the locale's single-story list
        /// and writes the whole list back; a missing list starts empty. ShowAnalytics counts these
        /// through GetStorieSingole.
        /// </summary>
        private async void AggiungiStoriaDoppia(object sender, EventArgs e)
        {
            Load();
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                await Task.Run(() =>
                {
                    List<StoriaFinta> storieSingole = DorteTecModel.Instance.DBAnalytics.GetStorieSingole(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale);
                    if (storieSingole == null)
                    {
                        storieSingole = new List<StoriaFinta>();
                    }
                    storieSingole.Add(new StoriaFinta(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DateTime.UtcNow.GetTimestamp()));
                    DorteTecModel.Instance.DBAnalytics.UpdateStorieSingole(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, storieSingole);
                });
            }
            ToTrovaLocali(null, null);

        }

        /// <summary>
        /// Same read, append and write as AggiungiStoriaDoppia, on the other StoriaFinta list,
        /// which ShowAnalytics reports as a separate total.
        /// </summary>
        private async void AggiungiStoriaNonVelvaTix(object sender, EventArgs e)
        {
            Load();
            if (DorteTecModel.Instance.DBLocali.CurrentLocale != null && DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                await Task.Run(() =>
                {
                    List<StoriaFinta> storieNonVelvatix = DorteTecModel.Instance.DBAnalytics.GetStorieNonVelvaTix(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale);
                    if (storieNonVelvatix == null)
                    {
                        storieNonVelvatix = new List<StoriaFinta>();
                    }
                    storieNonVelvatix.Add(new StoriaFinta(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DateTime.UtcNow.GetTimestamp()));
                    DorteTecModel.Instance.DBAnalytics.UpdateStorieNonVelvaTix(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, storieNonVelvatix);
                });
            }
            ToTrovaLocali(null, null);
        }

        /// <summary>
        /// Opens the validation page for the selected ristoratore's id. Unlike the other page
        /// buttons, it shows an error when nothing is selected.
        /// </summary>
        private async void ToModificaRistoratore(object sender, EventArgs e)
        {
            if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null && DorteTecModel.Instance.DBLocali.CurrentLocale != null)
            {
                await _view.Navigation.PushModalAsync(new NavigationPage(new RistoratoreValidationPage(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id)));
            }
            else
            {
                await _view.DisplayAlert("Errore", "Non sono stati trovati abbastanza dati sul ristoratore o sul locale per poter visualizzare il locale", "Ok");
            }
        }

        /// <summary>
        /// Reloads località and capoluoghi into the shared model, binds them as view models and
        /// shows the località layout. It is also the refresh step after a località is changed.
        /// </summary>
        public async void ShowLocalita(object sender, EventArgs e)
        {
            Load();
            await Task.Run(() =>
            {
                DorteTecModel.Instance.AllLocalita = DorteTecModel.Instance.DBLocalita.GetAll();
                DorteTecModel.Instance.AllCapoluoghi = DorteTecModel.Instance.DBLocalita.GetAllCapoluoghi();
            });
            _view.localita.ItemsSource = DorteTecModel.Instance.AllLocalita.ToViewModels();
            _view.capoluoghi.ItemsSource = DorteTecModel.Instance.AllCapoluoghi.ToViewModels();
            ToLocalita();
        }

        private async void SelectedCapoluogo(object sender, SelectedItemChangedEventArgs e)
        {
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            CapoluogoViewModel item = (CapoluogoViewModel)((ListView)sender).SelectedItem;
        }

        /// <summary>
        /// The first alert's accept button is ELIMINA and its cancel button is RENDI CAPOLUOGO. Any
        /// answer other than ELIMINA therefore leads to the capoluogo prompt, and each branch asks
        /// once more before writing.
        /// </summary>
        private async void SelectedLocalita(object sender, SelectedItemChangedEventArgs e)
        {
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            Load();
            ListView lv = (ListView)sender;
            LocalitaViewModel item = (LocalitaViewModel)lv.SelectedItem;
            try
            {
                if (await _view.DisplayAlert("Localita " + item.Nome + " " + item.Area, "Vuoi eliminare o rendere capoluogo questa località?", "ELIMINA", "RENDI CAPOLUOGO"))
                {
                    if (await _view.DisplayAlert("ELIMINA " + item.Nome + " " + item.Area, "Vuoi davvero eliminare questa località?", "Elimina", "Annulla"))
                    {
                        await Task.Run(() =>
                        {
                            // Deletion is keyed by the località name alone; the area shown in the
                            // prompt plays no part.
                            DorteTecModel.Instance.DBLocalita.DeleteLocalita(item.Nome);
                        });
                    }
                }
                else
                {
                    if (await _view.DisplayAlert("RENDI CAPOLUOGO " + item.Nome + " " + item.Area, "Vuoi davvero rendere " + item.Nome + " capoluogo di " + item.Area + "?", "Rendi capoluogo", "Annulla"))
                    {
                        await Task.Run(() =>
                        {
                            // The capoluogo is built from the chosen località's name and area.
                            DorteTecModel.Instance.DBLocalita.CreateCapoluogo(new Capoluogo(item.Nome, item.Area));
                        });
                    }
                }
            }
            catch(Exception)
            { }
            // Errors from either write are dropped, and the lists are reloaded from the database
            // in every case, so they show what was actually stored.
            ShowLocalita(null, null);
        }

        /// <summary>
        /// Geocodes the typed name with " Italia" appended, then asks for confirmation showing the
        /// derived name, area and coordinates before creating the località. A blank entry returns
        /// before the loader appears.
        /// </summary>
        private async void AggiungiLocalita(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_view.nuovaLocalitaEntry.Text))
            {
                return;
            }

            Load();
            Location location = null;
            string nomeLocalita = "";
            string nomeArea = "";

            await Task.Run(async () => {
                location = await Localization.LocalizeAddress(_view.nuovaLocalitaEntry.Text + " Italia");
                if (location == null)
                {
                    // This return leaves only the lambda; the null check after the await is what
                    // stops the method.
                    return;
                }

                // Name and area come from a reverse lookup of the found coordinates, not from the
                // typed text, so the saved name can differ from what was typed.
                nomeLocalita = await Localization.GetLocalitaName(location);
                nomeArea = await Localization.GetSubAdminAreaName(location);
            });

            if (location == null)
            {
                await _view.DisplayAlert("Errore:", "La localizzazione del nuovo comune è fallita. Controlla la connessione a internet, o di aver inserito un nome corretto.", "Ok");
                ToRiepilogo();
                return;
            }

            if (await _view.DisplayAlert("Verifica che le informazioni ricavate siano corrette prima di confermare: ", "Nome: " + nomeLocalita + " - Area: " + nomeArea + " - Latitudine: " + location.Latitude + " - Longitudine: " + location.Longitude, "Conferma", "Rifiuta"))
            {
                await Task.Run(() => {
                    // The country is fixed to "Italia", and AllLocalita is reloaded so the search
                    // and analytics see the new entry.
                    DorteTecModel.Instance.DBLocalita.Create(new Localita(nomeLocalita, "Italia", nomeArea, location.Latitude, location.Longitude));
                    DorteTecModel.Instance.AllLocalita = DorteTecModel.Instance.DBLocalita.GetAll();
                });
            }

            ToRiepilogo();
        }

        /// <summary>
        /// Clears the list binding first so old weights disappear while loading. The fetched list
        /// becomes the model's Pesi, which AddPeso and RemovePeso later change and save. Only the
        /// displayed copy is sorted by Valore, ascending.
        /// </summary>
        private async void ShowPesi(object sender, EventArgs e)
        {
            Load();
            _view.pesi.ItemsSource = null;
            await Task.Run(() =>
            {
                var result = DorteTecModel.Instance.DBLocali.GetPesi();
                DorteTecModel.Instance.Pesi = result;
                CurrentPesi = result.OrderBy(x => x.Valore).ToList().ToViewModels();
            });

            _view.pesi.ItemsSource = CurrentPesi;

            ToPesi();
        }

        /// <summary>
        /// Validates before showing the loader: the weight must parse as an int, and the name must
        /// not match any entry in Pesi (ordinal, case-sensitive ==). The new FirebaseEnum is
        /// appended, the whole list is saved with UpdatePesi, and ShowPesi reloads it. Pesi is
        /// filled by ShowPesi, so this relies on that screen having been opened.
        /// </summary>
        private async void AddPeso(object sender, EventArgs e)
        {
            int peso = 0;
            if (!int.TryParse(_view.pesoScontoEntry.Text, out peso))
            {
                await _view.DisplayAlert("Errore", "Insermiento peso non valido", "Ok");
                return;
            }
            if (DorteTecModel.Instance.Pesi.Any(x => x.Nome == _view.nomeScontoEntry.Text))
            {
                await _view.DisplayAlert("Errore", "Insermiento nome sconto già esistente", "Ok");
                return;
            }

            Load();
            await Task.Run(() => {
                DorteTecModel.Instance.Pesi.Add(new FirebaseEnum(peso, _view.nomeScontoEntry.Text));
                DorteTecModel.Instance.DBLocali.UpdatePesi(DorteTecModel.Instance.Pesi);
            });
            ShowPesi(null, null);
        }

        /// <summary>
        /// Matches by name and removes the first matching entry from Pesi before saving the whole
        /// list. When no entry has that name nothing is written, but the list is still reloaded.
        /// </summary>
        private async void RemovePeso(object sender, SelectedItemChangedEventArgs e)
        {
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }
            ListView lv = (ListView)sender;
            FirebaseEnumViewModel item = (FirebaseEnumViewModel)lv.SelectedItem;
            if (await _view.DisplayAlert("Elimina peso", item.Nome + " " + item.Valore, "Conferma", "Annulla"))
            {
                Load();
                await Task.Run(() =>
                {
                    var peso = DorteTecModel.Instance.Pesi.Where(x => x.Nome == item.Nome).FirstOrDefault();
                    if (peso != null)
                    {
                        DorteTecModel.Instance.Pesi.Remove(peso);
                        DorteTecModel.Instance.DBLocali.UpdatePesi(DorteTecModel.Instance.Pesi);
                    }
                });
                ShowPesi(null, null);
            }
        }

        /// <summary>
        /// All four entries are parsed before any write, so one invalid number aborts every update
        /// and shows an alert with an empty message. ShowVersioni then reloads the stored values,
        /// replacing whatever was typed.
        /// </summary>
        private async void CompletaVersioni(object sender, EventArgs e)
        {
            Load();
            try
            {
                long clienteAndroid = long.Parse(_view.versioneClienteAndroidEntry.Text);
                long clienteIos = long.Parse(_view.versioneClienteIosEntry.Text);
                long ristoratoreAndroid = long.Parse(_view.versioneRistoratoreAndroidEntry.Text);
                long ristoratoreIos = long.Parse(_view.versioneRistoratoreIosEntry.Text);

                await Task.Run(() =>
                { 
                    DorteTecModel.Instance.DBVersione.UpdateVersione(clienteAndroid, DBVersione.CLIENTEANDROID);
                    DorteTecModel.Instance.DBVersione.UpdateVersione(clienteIos, DBVersione.CLIENTEIOS);
                    DorteTecModel.Instance.DBVersione.UpdateVersione(ristoratoreAndroid, DBVersione.RISTORATOREANDROID);
                    DorteTecModel.Instance.DBVersione.UpdateVersione(ristoratoreIos, DBVersione.RISTORATOREIOS);
                });
            }
            catch(Exception x)
            {
                _ = x;
                await _view.DisplayAlert("Errore", "", "Ok");
            }
            ShowVersioni(null, null);
        }

        /// <summary>
        /// Reads the four version numbers keyed by the DBVersione constants. A missing key throws
        /// KeyNotFoundException, which leads to an alert and a return to the summary. Visibility is
        /// set inline rather than through a To* method, and the layouts it leaves alone were
        /// already hidden by Load.
        /// </summary>
        private async void ShowVersioni(object sender, EventArgs e)
        {
            Load();
            try
            {
                Dictionary<string, long> result = new Dictionary<string, long>();
                await Task.Run(() =>
                {
                    result = DorteTecModel.Instance.DBVersione.GetVersioni();
                });

                _view.versioneClienteAndroidEntry.Text = result[DBVersione.CLIENTEANDROID].ToString();
                _view.versioneClienteIosEntry.Text = result[DBVersione.CLIENTEIOS].ToString();
                _view.versioneRistoratoreAndroidEntry.Text = result[DBVersione.RISTORATOREANDROID].ToString();
                _view.versioneRistoratoreIosEntry.Text = result[DBVersione.RISTORATOREIOS].ToString();

                _view.loader.IsVisible = false;
                _view.analyticsLayout.IsVisible = false;
                _view.PesiLayout.IsVisible = false;
                _view.dettaglioRistoratoreLayout.IsVisible = false;
                _view.riepilogoRistoratoriLayout.IsVisible = false;
                _view.aggiungilocalitaLayout.IsVisible = false;
                _view.trovaLocaliLayout.IsVisible = false;
                _view.versioniLayout.IsVisible = true;
            }
            catch(Exception x)
            {
                _ = x;
                await _view.DisplayAlert("Errore", "", "Ok");
                ToRiepilogo();
            }
        }

        /// <summary>
        /// Loads every report, binds its view models and shows the reports layout.
        /// </summary>
        private async void ShowSegnalazioni(object sender, EventArgs e)
        {
            Load();
            ObservableCollection<SegnalazioneViewModel> result = new ObservableCollection<SegnalazioneViewModel>();
            await Task.Run(() =>
            {
                List<Segnalazione> segnalazioni = DorteTecModel.Instance.DBSegnalazioni.GetAll();
                result = segnalazioni.ToViewModels();
            });

            _view.segnalazioni.ItemsSource = result;

            ToSegnalazioni();
        }

        /// <summary>
        /// For a client report, K is assigned from PrendiMarco with the reporter id before
        /// GetCliente and set to an empty string afterwards; an unknown client shows an empty mail.
        /// For a ristoratore report, only NomeUtente is shown, with no database read. The selection
        /// is left in place.
        /// </summary>
        private async void SelectedSegnalazione(object sender, EventArgs e)
        {
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }
            Load();
            SegnalazioneViewModel selectedItem = (SegnalazioneViewModel)_view.segnalazioni.SelectedItem;
            if (!selectedItem.IsRistoratore)
            {
                string mail = "";
                await Task.Run(() =>
                {
                    DorteTecModel.Instance.K = DorteTecModel.Instance.DBUtenti.PrendiMarco(selectedItem.Id);
                    Cliente segnalatore = DorteTecModel.Instance.DBUtenti.GetCliente(selectedItem.Id);
                    mail = segnalatore?.Email ?? "";
                    DorteTecModel.Instance.K = "";
                });

                await _view.DisplayAlert("Mail utente",mail,"Ok");
            }
            else
            {
                await _view.DisplayAlert("Attività ristoratore", selectedItem.NomeUtente, "Ok");
            }
            ToSegnalazioni();
        }

        /// <summary>
        /// carica i locali da validare da validazioneLocali con il nome del locale
        /// </summary>
        private async void LoadRichiesteLocali()
        {
            // Each request is a FirebaseString whose Nome holds a locale id. It is matched against
            // all locali to show a name, and falls back to "Nome locale non fornito" when no
            // locale has that id.
            List<FirebaseString> toValidate = new List<FirebaseString>();
            List<Locale> allLocale = new List<Locale>();

            await Task.Run(() => {
                toValidate = DorteTecModel.Instance.DBValidazioneLocali.GetAllToValidate();
                allLocale = DorteTecModel.Instance.DBLocali.GetAll();
            });

            // The bound collection is cleared and refilled after the await, so it changes on the
            // UI context.
            AllToValidate.Clear();

            foreach (FirebaseString item in toValidate)
            {
                var locale = allLocale.Find(x => { return x.IdLocale == item.Nome; });
                if(locale != null)
                {
                    AllToValidate.Add(new ToValidateLocaleViewModel()
                    {
                        IdLocale = item.Nome,
                        NomeLocale = locale.NomeAttività,
                    });
                }
                else
                {
                    AllToValidate.Add(new ToValidateLocaleViewModel()
                    {
                        IdLocale = item.Nome,
                        NomeLocale = "Nome locale non fornito",
                    });
                }
            }

            _view.LocaliDaVerificare.ItemsSource = AllToValidate;
        }

        /// <summary>
        /// Turns each pending booking request into one line of text. For example, a locale named
        /// "bar x" with slot 20:00 and 4 seats gives "BAR X - &lt;data&gt; h20:00, per 4 persone".
        /// Each line becomes a Label in the analytics layout.
        /// </summary>
        private async void LoadRichiestePrenotazione()
        {
            List<string> richiesteInAttesa = new List<string>();
            await Task.Run(() => {
                List<RichiestaPrenotazione> allRichieste = DorteTecModel.Instance.DBPrenotazioni.GetAllRichiestePrenotazione();
                foreach(RichiestaPrenotazione  richiesta in allRichieste)
                {
                    RichiestaPrenotazioneViewModel richiestaView = richiesta.ToViewModel();
                    richiesteInAttesa.Add($"{richiestaView.NomeLocale.ToUpper()} - {richiestaView.Data} h{richiestaView.Orario}, per {richiestaView.Posti} persone");
                }
            });

            // The labels are cleared after the read, so repeated refreshes replace the lines
            // instead of stacking duplicates.
            _view.analyticsRichiestePrenotazioneAttiveLayout.Children.Clear();

            foreach(string richiesta in richiesteInAttesa)
            {
                _view.analyticsRichiestePrenotazioneAttiveLayout.Children.Add(new Label() { Text = richiesta });
            }
        }

        /// <summary>
        /// Wired both to vediButton on the validation detail and to vediLocaleButton on the search.
        /// It opens the locale page with the ristoratore's id, località and nation, which this code
        /// also uses as the locale's key.
        /// </summary>
        private async void VediLocale(object sender, EventArgs e)
        {
            if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null && DorteTecModel.Instance.DBLocali.CurrentLocale != null)
            {
                await _view.Navigation.PushModalAsync(new NavigationPage(new DettaglioLocalePage(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione, true)));
            }
            else
            {
                await _view.DisplayAlert("Errore", "Non sono stati trovati abbastanza dati sul ristoratore o sul locale per poter visualizzare il locale. Il ristoratore potrebbe dover ancora completare la registrazione", "Ok");
            }
        }

        /// <summary>
        /// Loads a validation request into the model's current values and shows its detail. Setting
        /// SelectedItem to null after the task lets the same row be chosen again; that reset raises
        /// ItemSelected with null, which the early return ignores.
        /// </summary>
        private async void ShowDetailDaValidare(object sender, SelectedItemChangedEventArgs e)
        {
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            ListView lv = (ListView)sender;
            ToValidateLocaleViewModel currentToValidate = (ToValidateLocaleViewModel)lv.SelectedItem;

            Load();

            await Task.Run(() =>
            {
                // A blank result from PrendiMarco, or no ristoratore for the id, deletes the
                // validation request and ends the task, so stale requests are removed as soon as
                // they are opened.
                DorteTecModel.Instance.K = DorteTecModel.Instance.DBUtenti.PrendiMarco(currentToValidate.IdLocale);
                if (string.IsNullOrWhiteSpace(DorteTecModel.Instance.K))
                {
                    //delete from db
                    DorteTecModel.Instance.DBValidazioneLocali.DeleteToValidate(currentToValidate.IdLocale);
                    return;
                }

                DorteTecModel.Instance.DBUtenti.CurrentRistoratore = DorteTecModel.Instance.DBUtenti.GetRistoratore(currentToValidate.IdLocale);
                if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore == null)
                {
                    //delete from db
                    DorteTecModel.Instance.DBValidazioneLocali.DeleteToValidate(currentToValidate.IdLocale);
                    return;
                }

                // The locale is read with the ristoratore's own id. It may still be null; Accetta
                // reads it again and reports when it is missing.
                DorteTecModel.Instance.DBLocali.CurrentLocale = DorteTecModel.Instance.DBLocali.Get(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita);

            });

            ((ListView)sender).SelectedItem = null;

            // When the task found no ristoratore, the summary is shown instead of the detail.
            if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
            {
                _view.mailLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Email;
                _view.nomeLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.NomeLocale;
                _view.nazioneLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione;
                _view.areaLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Area;
                _view.comuneLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita;
                _view.indirizzoLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Indirizzo;
                _view.partitaIVALabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.PartitaIVA;
                _view.telefonoLabel.Text = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Telefono;

                ToDettaglio();
            }
            else
            {
                ToRiepilogo();
            }

        }


        /// <summary>
        /// Runs DeleteLocale with all three flags true, then records a ValidazioneLocale with
        /// Verified false and the current timestamp. Both calls run on the UI thread and their
        /// errors are dropped. The request list is refreshed whatever the answer.
        /// </summary>
        private async void Rifiuta(object sender, EventArgs e)
        {
            if (await _view.DisplayAlert("RIFIUTA", "RIFIUTARE questo locale?", "Si", "No"))
            {
                Load();
                if (DorteTecModel.Instance.DBUtenti.CurrentRistoratore != null)
                {
                    try
                    {
                        DorteTecModel.Instance.DBLocali.DeleteLocale(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita, true, true, true);
                        DorteTecModel.Instance.DBValidazioneLocali.CreateValidazione(new ValidazioneLocale() { IdRistoratore = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, LastPaymentTimestamp = DateTime.UtcNow.GetTimestamp(), Verified = false });
                    }
                    catch (Exception)
                    { }
                }
                else
                {
                    await _view.DisplayAlert("Errore", "Non sono state trovate le informazioni necessarie per l'eliminazione dei dati", "Ok");
                }
            }
            AggiornaRichiesteLocali(null, null);
        }

        /// <summary>
        /// Geocodes the ristoratore's street, località and nation. On failure it returns to the
        /// detail layout that Load hid, without refreshing the requests.
        /// </summary>
        private async void Accetta(object sender, EventArgs e)
        {
            if (await _view.DisplayAlert("ACCETTA", "ACCETTARE questo locale?", "Si", "No"))
            {
                Load();

                Location location = await Services.Localization.LocalizeAddress(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Indirizzo + " " + DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita + " " + DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione);
                if (location == null)
                {
                    await _view.DisplayAlert("Errore:", "La localizzazione del locale è fallita. Controlla la connessione a internet, o di aver inserito un indirizzo corretto.", "Ok");
                    ToDettaglio();
                    return;
                }

                // The coordinates are placed on the ristoratore object here but saved only in the
                // branch below, together with the locale.
                DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Latitudine = location.Latitude;
                DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Longitudine = location.Longitude;

                // The locale is read again by the ristoratore's id. When it is missing, a message
                // is shown and nothing is saved.
                DorteTecModel.Instance.DBLocali.CurrentLocale = DorteTecModel.Instance.DBLocali.Get(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Nazione, DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Localita);
                if(DorteTecModel.Instance.DBLocali.CurrentLocale != null)
                {
                    // Order in this branch: IsValid and the coordinates are set on the locale, a
                    // Verified validation record is created, the request leaves the queue, then
                    // the ristoratore and the locale are saved. All of these run on the UI thread.
                    DorteTecModel.Instance.DBLocali.CurrentLocale.IsValid = true;
                    DorteTecModel.Instance.DBLocali.CurrentLocale.Latitudine = location.Latitude;
                    DorteTecModel.Instance.DBLocali.CurrentLocale.Longitudine = location.Longitude;
                    //updatevalidazione
                    DorteTecModel.Instance.DBValidazioneLocali.CreateValidazione(new ValidazioneLocale() { IdRistoratore = DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id, LastPaymentTimestamp = DateTime.UtcNow.GetTimestamp(), Verified = true });
                    DorteTecModel.Instance.DBValidazioneLocali.DeleteToValidate(DorteTecModel.Instance.DBUtenti.CurrentRistoratore.Id);
                    DorteTecModel.Instance.DBUtenti.UpdateRistoratore(DorteTecModel.Instance.DBUtenti.CurrentRistoratore);
                    DorteTecModel.Instance.DBLocali.Update(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale);
                }
                else
                {
                    await _view.DisplayAlert("Errore:", "Il locale non è ancora stato creato completamente, potrai validarlo solo alla fine del processo di creazione", "Ok");
                }
            }
            // Refreshes requests and bookings and shows the summary after every path except a
            // failed geocode.
            AggiornaRichiesteLocali(null, null);
        }

        /// <summary>
        /// Both loaders are async void and not awaited, so the summary appears at once and its
        /// lists update when each read finishes.
        /// </summary>
        private void AggiornaRichiesteLocali(object sender, EventArgs e)
        {
            Load();
            LoadRichiesteLocali();
            LoadRichiestePrenotazione();
            ToRiepilogo();
        }

        /// <summary>
        /// Recomputes every analytics figure in sequence: access counters, stories, bookings, views
        /// and favourites. Each group is read in a background task and written to its labels
        /// afterwards. It also refreshes the shared fields that other analytics handlers reuse.
        /// </summary>
        private async void ShowAnalytics(object sender, EventArgs e)
        {
            Load();
            // The toolbar back button is hidden during loading and shown again at the end, once
            // the last section is drawn.
            _view.TopToolbar.indietroButton.IsVisible = false;

            TotaleClienti = 0;
            long accessiClienti = 0;
            long accessiClientiOggi = 0;
            long accessiClientiSettimana = 0;
            long accessiClientiMese = 0;
            long accessiClientiOltreMese = 0;
            long accessiClientiUnaVolta = 0;
            long accessiClientiDueVolte = 0;
            long accessiClientiTreVolte = 0;
            long accessiClientiQuattroVolte = 0;
            long accessiClientiCinqueVoltePiu = 0;
            long accessiClientiDieciVoltePiu = 0;
            long accessiClientiVentiVoltePiu = 0;
            long accessiClientiTrentaVoltePiu = 0;
            long accessiClientiCinquantaVoltePiu = 0;

            long totaleRistoratori = 0;
            long accessiRistoratori = 0;
            long accessiRistoratoriOggi = 0;
            long accessiRistoratoriSettimana = 0;
            long accessiRistoratoriMese = 0;
            long accessiRistoratoriOltreMese = 0;

            // The windows reach back 24 hours, 7 days and 30 days from the current UTC time. They
            // are computed once here and shared by both counter loops.
            long oneMonthAgo = DateTime.UtcNow.Subtract(new TimeSpan(30, 0, 0, 0)).GetTimestamp();
            long oneWeekAgo = DateTime.UtcNow.Subtract(new TimeSpan(7, 0, 0, 0)).GetTimestamp();
            long yesterday = DateTime.UtcNow.Subtract(new TimeSpan(1, 0, 0, 0)).GetTimestamp();

            await Task.Run(() =>
            {
                //---------------------------------------------------ACCESSIRISTORATORI
                foreach (RistoratoreAccessCounter counter in DorteTecModel.Instance.DBAnalytics.GetAllAccessiRistoratore())
                {
                    // The buckets overlap: a ristoratore active an hour ago counts in the 24-hour,
                    // 7-day and 30-day buckets. A timestamp exactly equal to oneMonthAgo falls in
                    // neither the 30-day nor the over-a-month bucket.
                    totaleRistoratori++;
                    accessiRistoratori += counter.Count;

                    if (counter.LastAccessTimestamp > yesterday)
                    {
                        accessiRistoratoriOggi++;
                    }
                    if (counter.LastAccessTimestamp > oneWeekAgo)
                    {
                        accessiRistoratoriSettimana++;
                    }
                    if (counter.LastAccessTimestamp > oneMonthAgo)
                    {
                        accessiRistoratoriMese++;
                    }
                    if (counter.LastAccessTimestamp < oneMonthAgo)
                    {
                        accessiRistoratoriOltreMese++;
                    }
                }

                //---------------------------------------------------ACCESSICLIENTI
                //salvarsi la lista e usarla in altre analytics
                AllAccessesCli = DorteTecModel.Instance.DBAnalytics.GetAllAccessiCliente();
                // AllAccessesCli is kept in its field, so ShowAnalyticsConcentrazione can reuse it
                // without another read.
                foreach (ClienteAccessCounter counter in AllAccessesCli)
                {
                    TotaleClienti++;
                    accessiClienti += counter.Count;

                    if (counter.LastAccessTimestamp > yesterday)
                    {
                        accessiClientiOggi++;
                    }
                    if (counter.LastAccessTimestamp > oneWeekAgo)
                    {
                        accessiClientiSettimana++;
                    }
                    if (counter.LastAccessTimestamp > oneMonthAgo)
                    {
                        accessiClientiMese++;
                    }
                    if (counter.LastAccessTimestamp < oneMonthAgo)
                    {
                        accessiClientiOltreMese++;
                    }
                    // A count below 2 includes zero, so the one-time bucket also holds clients
                    // with no recorded access. The 5, 10, 20, 30 and 50 buckets are cumulative: a
                    // count of 12 adds to 5+ and 10+ only.
                    if (counter.Count < 2)
                    {
                        accessiClientiUnaVolta++;
                    }
                    if (counter.Count == 2)
                    {
                        accessiClientiDueVolte++;
                    }
                    if (counter.Count == 3)
                    {
                        accessiClientiTreVolte++;
                    }
                    if (counter.Count == 4)
                    {
                        accessiClientiQuattroVolte++;
                    }
                    if (counter.Count >= 5)
                    {
                        accessiClientiCinqueVoltePiu++;
                    }
                    if (counter.Count >= 10)
                    {
                        accessiClientiDieciVoltePiu++;
                    }
                    if (counter.Count >= 20)
                    {
                        accessiClientiVentiVoltePiu++;
                    }
                    if (counter.Count >= 30)
                    {
                        accessiClientiTrentaVoltePiu++;
                    }
                    if (counter.Count >= 50)
                    {
                        accessiClientiCinquantaVoltePiu++;
                    }
                }
            });

            //UI

            _view.totaleClienti.Text = "Totale " + TotaleClienti;
            _view.accessiClienti.Text = "Accessi cumulativi " + accessiClienti;
            _view.accessiClientiOggi.Text = "Attivi ultime 24 ore " + accessiClientiOggi;
            _view.accessiClientiSettimana.Text = "Attivi ultimi 7 giorni " + accessiClientiSettimana;
            _view.accessiClientiMese.Text = "Attivi ultimi 30 giorni " + accessiClientiMese;
            _view.accessiClientiOltreMese.Text = "Non accedono da oltre un mese " + accessiClientiOltreMese;
            _view.accessiClientiUnaVolta.Text = "1 volta " + accessiClientiUnaVolta;
            _view.accessiClientiDueVolte.Text = "2 volte " + accessiClientiDueVolte;
            _view.accessiClientiTreVolte.Text = "3 volte " + accessiClientiTreVolte;
            _view.accessiClientiQuattroVolte.Text = "4 volte " + accessiClientiQuattroVolte;
            _view.accessiClientiCinqueVoltePiu.Text = "5 o più volte " + accessiClientiCinqueVoltePiu;
            _view.accessiClientiDieciVoltePiu.Text = "10 o più volte " + accessiClientiDieciVoltePiu;
            _view.accessiClientiVentiVoltePiu.Text = "20 o più volte " + accessiClientiVentiVoltePiu;
            _view.accessiClientiTrentaVoltePiu.Text = "30 o più volte " + accessiClientiTrentaVoltePiu;
            _view.accessiClientiCinquantaVoltePiu.Text = "50 o più volte " + accessiClientiCinquantaVoltePiu;

            _view.totaleRistoratori.Text = "Totale " + totaleRistoratori;
            _view.accessiRistoratori.Text = "Accessi cumulativi " + accessiRistoratori;
            _view.accessiRistoratoriOggi.Text = "Attivi ultime 24 ore " + accessiRistoratoriOggi;
            _view.accessiRistoratoriSettimana.Text = "Attivi ultimi 7 giorni " + accessiRistoratoriSettimana;
            _view.accessiRistoratoriMese.Text = "Attivi ultimi 30 giorni " + accessiRistoratoriMese;
            _view.accessiRistoratoriOltreMese.Text = "Non accedono da oltre un mese " + accessiRistoratoriOltreMese;

            long totaleStorie = 0;
            long storieSociopatici = 0;
            long storieNonVelvaTix = 0;
            long storieOggi = 0;
            long storieSettimana = 0;
            long storieMese = 0;
            long storieColazione = 0;
            long storiePranzo = 0;
            long storieAperitivo = 0;
            long storieCena = 0;
            long storieScontiPercentuali = 0;
            long storieScontiAlternativi = 0;
            long storieScontiTestuali = 0;

            //dizionario locali che hanno storie oggi
            Dictionary<string, List<StoriaCounter>> DictionaryStorieOggi = new Dictionary<string, List<StoriaCounter>>();

            //lista di dettaglio storie oggi (stringa trasformata pronta all'uso)
            List<string> DettaglioStorieOggi = new List<string>();
            // Holds the id of the last locale whose ristoratore could not be resolved. Earlier
            // failures are overwritten, so the one alert shows at most one id.
            string dirty = "";

            await Task.Run(() =>
            {

                //AllStory is a list of all stories
                AllStories = new List<StoriaCounter>();

                // AllStories is rebuilt from scratch, one località at a time, so a località
                // missing from AllLocalita contributes no stories.
                foreach (Localita localita in DorteTecModel.Instance.AllLocalita)
                {
                    AllStories.AddRange(DorteTecModel.Instance.DBAnalytics.GetAllStorieFromLocalita(localita.Nazione, localita.Nome));
                }

                foreach (StoriaCounter storia in AllStories)
                {
                    // The three discount counters are independent: a story with both a percentage
                    // and a text discount adds to both.
                    if (storia.ScontoAlternativo != SCONTO_ALTERNATIVO.Undefined)
                    {
                        storieScontiAlternativi++;
                    }
                    if (!string.IsNullOrWhiteSpace(storia.ScontoTestuale))
                    {
                        storieScontiTestuali++;
                    }
                    if (storia.ScontoPercentuale != 0)
                    {
                        storieScontiPercentuali++;
                    }

                    // Stories from the last 24 hours are grouped by locale id for the detail list;
                    // two such stories at L1 give DictionaryStorieOggi[L1] holding both.
                    if (storia.Timestamp > DateTime.UtcNow.Subtract(new TimeSpan(1, 0, 0, 0)).GetTimestamp())
                    {
                        storieOggi++;

                        //se non c'è un'entry con quella key nel dizionario delle story, aggiungila
                        if (!DictionaryStorieOggi.ContainsKey(storia.IDLocale))
                        {
                            DictionaryStorieOggi.Add(storia.IDLocale, new List<StoriaCounter>() { storia });
                        }
                        else
                        {
                            DictionaryStorieOggi[storia.IDLocale].Add(storia);
                        }
                    }
                    if (storia.Timestamp > DateTime.UtcNow.Subtract(new TimeSpan(7, 0, 0, 0)).GetTimestamp())
                    {
                        storieSettimana++;
                    }
                    if (storia.Timestamp > DateTime.UtcNow.Subtract(new TimeSpan(30, 0, 0, 0)).GetTimestamp())
                    {
                        storieMese++;
                    }
                    // TipoPasto values other than these four still count in the total but in no
                    // meal bucket.
                    switch (storia.TipoPasto)
                    {
                        case TIPO_PASTO.Colazione:
                            storieColazione++;
                            break;
                        case TIPO_PASTO.Pranzo:
                            storiePranzo++;
                            break;
                        case TIPO_PASTO.Cena:
                            storieCena++;
                            break;
                        case TIPO_PASTO.Aperitivo:
                            storieAperitivo++;
                            break;
                    }

                    totaleStorie++;
                }

                // Fetched without an id, unlike the per-locale call in AggiungiStoriaDoppia. A
                // null result becomes an empty list, so the per-locale queries further down can
                // run on it.
                StorieSociopatici = DorteTecModel.Instance.DBAnalytics.GetStorieSingole();
                if (StorieSociopatici != null)
                {
                    foreach (StoriaFinta storiaSingola in StorieSociopatici)
                    {
                        storieSociopatici++;

                        // A recent StoriaFinta adds its locale with an empty list, so a locale
                        // that has only such entries still gets a group below, made of its extra
                        // lines and the separator.
                        if (storiaSingola.Timestamp > DateTime.UtcNow.Subtract(new TimeSpan(1, 0, 0, 0)).GetTimestamp())
                        {
                            //se non c'è un'entry con quella key nel dizionario delle story, aggiungila
                            if (!DictionaryStorieOggi.ContainsKey(storiaSingola.IDLocale))
                            {
                                DictionaryStorieOggi.Add(storiaSingola.IDLocale, new List<StoriaCounter>());
                            }
                        }
                    }
                }
                else
                {
                    StorieSociopatici = new List<StoriaFinta>();
                }

                // The other StoriaFinta list gets the same handling: it is counted, recent entries
                // register their locale, and null becomes an empty list.
                StorieNonVelvaTix = DorteTecModel.Instance.DBAnalytics.GetStorieNonVelvaTix();
                if (StorieNonVelvaTix != null)
                {
                    foreach (StoriaFinta storiaNonSE in StorieNonVelvaTix)
                    {
                        storieNonVelvaTix++;

                        if (storiaNonSE.Timestamp > DateTime.UtcNow.Subtract(new TimeSpan(1, 0, 0, 0)).GetTimestamp())
                        {
                            //se non c'è un'entry con quella key nel dizionario delle story, aggiungila
                            if (!DictionaryStorieOggi.ContainsKey(storiaNonSE.IDLocale))
                            {
                                DictionaryStorieOggi.Add(storiaNonSE.IDLocale, new List<StoriaCounter>());
                            }
                        }
                    }
                }
                else
                {
                    StorieNonVelvaTix = new List<StoriaFinta>();
                }

                //una volta fatto prendere tutti i valori per id e stampare il giusto messaggio composit
                foreach (KeyValuePair<string, List<StoriaCounter>> item in DictionaryStorieOggi)
                {
                    // For each locale with recent activity, K is assigned from PrendiMarco with
                    // the locale id before GetRistoratore. A blank K, or a ristoratore without
                    // NomeLocale, records the id in dirty and skips that locale's lines.
                    DorteTecModel.Instance.K = "";
                    DorteTecModel.Instance.K = DorteTecModel.Instance.DBUtenti.PrendiMarco(item.Key);
                    if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.K))
                    {
                        Ristoratore ristoratore = DorteTecModel.Instance.DBUtenti.GetRistoratore(item.Key);
                        if (ristoratore != null && !string.IsNullOrWhiteSpace(ristoratore.NomeLocale))
                        {
                            foreach (StoriaCounter storiaOdierna in item.Value)
                            {
                                string NomeUtente = "";
                                string EmailUtente = "";
                                // K is assigned again for each story, this time with the user id,
                                // before GetCliente. An unknown client leaves name and mail blank,
                                // but the line is still added.
                                DorteTecModel.Instance.K = DorteTecModel.Instance.DBUtenti.PrendiMarco(storiaOdierna.IDUtente);
                                if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.K))
                                {
                                    Cliente cliente = DorteTecModel.Instance.DBUtenti.GetCliente(storiaOdierna.IDUtente);
                                    if (cliente != null)
                                    {
                                        NomeUtente = cliente.NomeUtente;
                                        EmailUtente = cliente.Email;
                                    }
                                }
                                // Line format: the locale name in upper case, the meal type, the
                                // localized time, then the user's name and mail.
                                DettaglioStorieOggi.Add(ristoratore.NomeLocale.ToUpper() + " - " + storiaOdierna.TipoPasto + " (" + storiaOdierna.Timestamp.GetDateTime().Localize() + ") - " + NomeUtente + " - " + EmailUtente);
                            }

                            //dizionario storie sociopatici
                            //item.value = storie di quel locale
                            //cerca tutte le storie del locale e per ognuna di esse stampa " insieme a uno che ha scattato ("+ time +")"
                            if (StorieSociopatici.Any(x => x.IDLocale == ristoratore.Id))
                            {
                                // The extra lines are matched by ristoratore.Id, the same value as
                                // the dictionary key. They are filtered to the last 24 hours again
                                // because the lists hold every entry.
                                foreach (StoriaFinta storiaSV in StorieSociopatici.Where(x => x.IDLocale == ristoratore.Id))
                                {
                                    if (storiaSV.Timestamp > DateTime.UtcNow.Subtract(new TimeSpan(1, 0, 0, 0)).GetTimestamp())
                                    {
                                        string aggiuntaSociopatico = ristoratore.NomeLocale.ToUpper() + ", Insieme a uno che ha scattato (" + storiaSV.Timestamp.GetDateTime().Localize() + ")";
                                        DettaglioStorieOggi.Add(aggiuntaSociopatico);
                                    }
                                }
                            }

                            if (StorieNonVelvaTix.Any(x => x.IDLocale == ristoratore.Id))
                            {
                                foreach (StoriaFinta storiaNSE in StorieNonVelvaTix.Where(x => x.IDLocale == ristoratore.Id))
                                {
                                    if (storiaNSE.Timestamp > DateTime.UtcNow.Subtract(new TimeSpan(1, 0, 0, 0)).GetTimestamp())
                                    {
                                        string aggiuntaNonSE = ristoratore.NomeLocale.ToUpper() + ", Non è passato per VelvaTix (" + storiaNSE.Timestamp.GetDateTime().Localize() + ")";
                                        DettaglioStorieOggi.Add(aggiuntaNonSE);
                                    }
                                }
                            }

                            // A separator line closes the group of each locale whose ristoratore
                            // was resolved.
                            DettaglioStorieOggi.Add("____________________________");
                        }
                        else
                        {
                            dirty = item.Key;
                        }
                    }
                    else
                    {
                        dirty = item.Key;
                    }
                }
            });

            if (!string.IsNullOrWhiteSpace(dirty))
            {
                await _view.DisplayAlert("Problema con ID", dirty, "Ok");
            }

            _view.totaleStorie.Text = "Totale " + totaleStorie;
            _view.storieDoppie.Text = "Sociopatici " + storieSociopatici + " (sommario)";
            _view.storieNonVelvaTix.Text = "Non passati da VelvaTix " + storieNonVelvaTix + " (sommario)";
            _view.storieScontoAlternativo.Text = "Su sconti standard " + storieScontiAlternativi;
            _view.storieScontoTestuale.Text = "Su sconti personalizzati " + storieScontiTestuali;
            _view.storieScontoPercentuale.Text = "Su sconti percentuali " + storieScontiPercentuali;

            _view.storieOggi.Text = "Ultime 24 ore " + storieOggi;
            _view.storieSettimana.Text = "Ultimi 7 giorni " + storieSettimana;
            _view.storieMese.Text = "Ultimi 30 giorni " + storieMese;

            _view.storieColazione.Text = "Colazione " + storieColazione;
            _view.storiePranzo.Text = "Pranzo " + storiePranzo;
            _view.storieAperitivo.Text = "Aperitivo " + storieAperitivo;
            _view.storieCena.Text = "Cena " + storieCena;

            // The recent-story labels are rebuilt from scratch on every run.
            _view.analyticsStorieRecentiLayout.Children.Clear();
            foreach (string item in DettaglioStorieOggi)
            {
                _view.analyticsStorieRecentiLayout.Children.Add(new Label() { Text = item + "   " });
            }


            int prenotazioniAccettate = 0;
            int prenotazioniAnnullate = 0;
            int prenotazioniRifiutate = 0;
            await Task.Run(() =>
            {

                List<Prenotazione> allPrenotazioni = DorteTecModel.Instance.DBPrenotazioni.GetAllPrenotazioni();

                foreach (Prenotazione prenotazione in allPrenotazioni)
                {
                    // AttesaCliente and ClienteArrivato both count as accepted; any other state
                    // adds to none of the three counters.
                    if (prenotazione.Stato == STATO_PRENOTAZIONE.AttesaCliente || prenotazione.Stato == STATO_PRENOTAZIONE.ClienteArrivato)
                        prenotazioniAccettate++;
                    if (prenotazione.Stato == STATO_PRENOTAZIONE.Annullata)
                        prenotazioniAnnullate++;
                    if (prenotazione.Stato == STATO_PRENOTAZIONE.Rifiutata)
                        prenotazioniRifiutate++;
                }

            });

            _view.prenotazioniAccettate.Text = "Accettate " + prenotazioniAccettate;
            _view.prenotazioniAnnullate.Text = "Annullate " + prenotazioniAnnullate;
            _view.prenotazioniRifiutate.Text = "Rifiutate " + prenotazioniRifiutate;

            int views = 0;
            Dictionary<string, int> viewsPerUser = new Dictionary<string, int>();
            List<string> localiConViews = new List<string>();
            await Task.Run(() =>
            {
                List<VisualizzazioneLocale> allViews = DorteTecModel.Instance.DBAnalytics.GetAllViews();
                foreach (VisualizzazioneLocale view in allViews)
                {
                    // views sums each record's Count, while viewsPerUser and localiConViews
                    // collect distinct user and locale ids. The labels therefore show one total
                    // and two distinct counts.
                    views += view.Count;
                    if (viewsPerUser.ContainsKey(view.IdUtente))
                    {
                        viewsPerUser[view.IdUtente] += view.Count;
                    }
                    else
                    {
                        viewsPerUser.Add(view.IdUtente, view.Count);
                    }

                    if (!localiConViews.Contains(view.IdLocale))
                    {
                        localiConViews.Add(view.IdLocale);
                    }
                }
            });
            _view.visualizzazioniTotali.Text = "Totale " + views;
            _view.utentiConView.Text = "Utenti con views " + viewsPerUser.Count;
            _view.localiConView.Text = "Locali con views " + localiConViews.Count;

            int preferiti = 0;
            Dictionary<string, int> localiPreferiti = new Dictionary<string, int>();
            await Task.Run(() =>
            {
                List<string> allPreferiti = DorteTecModel.Instance.DBLocali.GetAllPreferiti();
                // Each entry in the list is one favourite, and localiPreferiti counts distinct
                // locale ids among them; [L1, L1, L2] gives a total of 3 and 2 locali.
                preferiti = allPreferiti.Count();

                foreach (string preferito in allPreferiti)
                {
                    if (localiPreferiti.ContainsKey(preferito))
                    {
                        localiPreferiti[preferito] += 1;
                    }
                    else
                    {
                        localiPreferiti.Add(preferito, 1);
                    }
                }

            });
            _view.preferitiTotali.Text = "Totale " + preferiti;
            _view.localiPreferiti.Text = "Locali preferiti " + localiPreferiti.Count;

            _view.TopToolbar.indietroButton.IsVisible = true;
            ToAnalytics();
        }

        /// <summary>
        /// Uses only data left by ShowAnalytics: AllStories, TotaleClienti and AllAccessesCli, the
        /// last of which is null until that method has run. Nothing is read from the database here,
        /// and all the work runs on the UI thread.
        /// </summary>
        private void ShowAnalyticsConcentrazione(object sender, EventArgs e)
        {
            Load();

            Dictionary<string, long> dictionaryClienti = new Dictionary<string, long>();
            List<string> locali = new List<string>();


            foreach (StoriaCounter storia in AllStories)
            {
                // dictionaryClienti counts stories per user; a user U with stories at L1, L1 and
                // L2 gets 3.
                if (dictionaryClienti.ContainsKey(storia.IDUtente))
                {
                    dictionaryClienti[storia.IDUtente] += 1;
                }
                else
                {
                    dictionaryClienti.Add(storia.IDUtente, 1);
                }
                //controllare in una lista le coppie di idLocale-idUtente trovate
                if (!locali.Contains(storia.IDUtente))
                {
                    //se l'utente corrente non delle coppie di idLocale-idUtente già trovate
                    //controllare se ha visitato più volte lo stesso locale
                    if (AllStories.Where(x => x.IDLocale == storia.IDLocale).Where(x => x.IDUtente == storia.IDUtente).Count() > 1)
                    {
                        // The list named locali collects user ids. U from the example is added
                        // once, at the first story that finds two stories by U at the same locale,
                        // and Contains stops later stories from adding U again.
                        locali.Add(storia.IDUtente);
                    }
                }

            }

            // Buckets are exact from one to five stories, then cumulative from 6, 10, 15 and 20; a
            // user with 12 stories counts in 6+ and 10+.
            int unUtilizzo = dictionaryClienti.Where(x => x.Value == 1).Count();
            int dueUtilizzi = dictionaryClienti.Where(x => x.Value == 2).Count();
            int treUtilizzi = dictionaryClienti.Where(x => x.Value == 3).Count();
            int quattroUtilizzi = dictionaryClienti.Where(x => x.Value == 4).Count();
            int cinqueUtilizzi = dictionaryClienti.Where(x => x.Value == 5).Count();
            int seiPiuUtilizzi = dictionaryClienti.Where(x => x.Value >= 6).Count();
            int dieciPiuUtilizzi = dictionaryClienti.Where(x => x.Value >= 10).Count();
            int quindiciPiuUtilizzi = dictionaryClienti.Where(x => x.Value >= 15).Count();
            int ventiPiuUtilizzi = dictionaryClienti.Where(x => x.Value >= 20).Count();
            // Clients with no story are TotaleClienti minus the users found in stories; 100
            // clients with 40 story users gives 60.
            int zeroStorie = TotaleClienti - dictionaryClienti.Count();
            int stessoMerchant = locali.Count();

            _view.unUtilizzo.Text = "Uno " + unUtilizzo;
            _view.dueUtilizzi.Text = "Due " + dueUtilizzi;
            _view.treUtilizzi.Text = "Tre " + treUtilizzi;
            _view.quattroUtilizzi.Text = "Quattro " + quattroUtilizzi;
            _view.cinqueUtilizzi.Text = "Cinque " + cinqueUtilizzi;
            _view.seiPiuUtilizzi.Text = "Sei o più " + seiPiuUtilizzi;
            _view.dieciPiuUtilizzi.Text = "Dieci o più " + dieciPiuUtilizzi;
            _view.quindiciPiuUtilizzi.Text = "Quindici o più " + quindiciPiuUtilizzi;
            _view.ventiPiuUtilizzi.Text = "Venti o più " + ventiPiuUtilizzi;

            _view.maiUtilizzato.Text = TotaleClienti + " clienti - " + dictionaryClienti.Count() + " clienti con almeno un utilizzo = " + zeroStorie + " non hanno mai utilizzato";
            _view.fedeli.Text = "Hanno visitato lo stesso locale più volte " + stessoMerchant;



            int under25 = 0;
            int between25and37 = 0;
            int over37 = 0;
            int noEta = 0;

            int Maschi = 0;
            int Femmine = 0;
            int noSesso = 0;

            foreach (ClienteAccessCounter cliente in AllAccessesCli)
            {
                try
                {
                    // DataNascita "-" means the date was not declared. Any other value is split on
                    // '/' into three parts. A parse failure or fewer parts throws and is
                    // swallowed, so that client joins no age bucket but still a sex bucket, which
                    // is worked out outside the try.
                    if (cliente.DataNascita != "-")
                    {
                        string[] date = cliente.DataNascita.Split('/');

                        //nel caso la persona sia nata nel 2020 non sappiamo come calcolare la data
                        DateTime date1 = DateTimeExtensions.Parse(date[0], date[1], date[2], true);

                        // A birth year of 2020 puts the client in no age bucket, not even the
                        // undeclared one.
                        if (date1.Year != 2020)
                        {

                            DateTime dateMe = DateTime.Today;

                            int ageMe = dateMe.Year - date1.Year;

                            // Age in whole years: the year difference drops by one when the
                            // birthday has not yet come this year. Someone born 30 calendar years
                            // ago whose birthday is still ahead this year is 29.
                            if (date1.Date > dateMe.AddYears(-ageMe)) ageMe--;

                            // Buckets are below 25, 25 to 36, and 37 or over.
                            if (ageMe < 25)
                                under25++;
                            if (ageMe >= 25 && ageMe < 37)
                                between25and37++;
                            if (ageMe >= 37)
                                over37++;
                        }
                    }
                    else
                    {
                        noEta++;
                    }
                }
                catch (Exception)
                { }

                // Only the exact strings "Maschio" and "Femmina" match; anything else, null
                // included, counts as undeclared.
                if (cliente.Sesso == "Maschio")
                {
                    Maschi++;
                }
                else if (cliente.Sesso == "Femmina")
                {
                    Femmine++;
                }
                else
                {
                    noSesso++;
                }
            }

            _view.underVenticinque.Text = "Under 25 " + under25;
            _view.overVenticinque.Text = "Over 25 - Under 37 " + between25and37;
            _view.overTrentasette.Text = "Over 37 " + over37;
            _view.nonDichiaratiEta.Text = "Non dichiarati (Età) " + noEta;

            _view.maschi.Text = "Maschi " + Maschi;
            _view.femmine.Text = "Femmine " + Femmine;
            _view.nonDichiaratiSesso.Text = "Non dichiarati (Sesso) " + noSesso;

            ToAnalyticsConcentrazione();
        }

        /// <summary>
        /// Builds a sheet of per-locale story counts for the last 30 days from AllStories and both
        /// StoriaFinta lists, as ShowAnalytics left them, and then opens the file. The workbook is
        /// created before any data is computed, and the rows are inserted afterwards into the sheet
        /// "Utilizzi".
        /// </summary>
        private async void ExportToExcel(object sender, EventArgs e)
        {
            Load();

            // The name carries the current timestamp, so exports made at different times get
            // different file names.
            string fileName = $"VelvaTix-Analytics-Utilizzi-{DateTime.UtcNow.GetTimestamp()}.xlsx";
            var filepath = excelService.GenerateExcel(fileName);

            await Task.Run(() =>
            {
                #region PER_LOCALE
                List<Locale> locali = DorteTecModel.Instance.DBLocali.GetAll();
                Dictionary<string, Dictionary<string, int>> dictionaryPerGiornoPerLocale = new Dictionary<string, Dictionary<string, int>>(); //KEY = locale id, values = dictionary(KEY = giorno value = numero)
                Dictionary<string, int> dictionaryPerLocaleTotale = new Dictionary<string, int>();
                long trentaGiorniFa = DateTime.UtcNow.Subtract(new TimeSpan(30, 0, 0, 0, 0)).GetTimestamp();

                // The three sources are filtered to the last 30 days. These queries are deferred,
                // so they are evaluated again at each use below.
                IEnumerable<StoriaCounter> tutteStorieOrdinate = AllStories.OrderBy(x => x.Timestamp).Where(x => {
                    return x.Timestamp > trentaGiorniFa;
                });

                IEnumerable<StoriaFinta> tutteStoriePerMerchant = StorieNonVelvaTix.OrderBy(x => x.Timestamp).Where(x =>
                {
                    return x.Timestamp > trentaGiorniFa;
                });

                IEnumerable<StoriaFinta> tutteStorieDoppie = StorieSociopatici.OrderBy(x => x.Timestamp).Where(x =>
                {
                    return x.Timestamp > trentaGiorniFa;
                });

                List<string> giorni = new List<string>();

                // Day labels run from 30 days ago up to yesterday: i = 30 gives the oldest and i =
                // 1 gives yesterday, so today has no column.
                for(int i = 30; i > 0; i--)
                {
                    giorni.Add(DateTime.UtcNow.Subtract(new TimeSpan(i, 0, 0, 0, 0)).LocalizeAndBeautify(false));
                }

                foreach (string giorno in giorni)
                {
                    //prendiamo tutte le storie che sono state fatte in quel giorno
                    IEnumerable<StoriaCounter> storieDelGiorno = tutteStorieOrdinate.Where(x => x.Timestamp.GetDateTime().LocalizeAndBeautify(false) == giorno);
                    // Entries are matched to a day by comparing their formatted date with the
                    // label, so both sides must use the same LocalizeAndBeautify(false) format.
                    IEnumerable<StoriaFinta> storiePerMerchantDelGiorno = tutteStoriePerMerchant.Where(x => x.Timestamp.GetDateTime().LocalizeAndBeautify(false) == giorno);
                    IEnumerable<StoriaFinta> storieDoppieDelGiorno = tutteStorieDoppie.Where(x => x.Timestamp.GetDateTime().LocalizeAndBeautify(false) == giorno);
                    //loopiamo ogni locale
                    foreach (Locale locale in locali)
                    {
                        //prendiamo solo le storie fatte in quel locale
                        List<StoriaCounter> storieDiQuelGiornoPerLocale = storieDelGiorno.Where(x => x.IDLocale == locale.IdLocale).ToList();
                        List<StoriaFinta> storiePerMerchantDiQuelGiornoPerLocale = storiePerMerchantDelGiorno.Where(x => x.IDLocale == locale.IdLocale).ToList();
                        List<StoriaFinta> storieDoppieDiQuelGiornoPerLocale = storieDoppieDelGiorno.Where(x => x.IDLocale == locale.IdLocale).ToList();

                        //se il dictionary conteneva già questo locale
                        if (dictionaryPerGiornoPerLocale.ContainsKey(locale.IdLocale))
                        {
                            //se il dictionary del locale non conteneva già quella data
                            if (!dictionaryPerGiornoPerLocale[locale.IdLocale].ContainsKey(giorno))
                            {
                                //aggiungiamo la voce (giorno, numero storie)
                                dictionaryPerGiornoPerLocale[locale.IdLocale].Add(giorno, storieDiQuelGiornoPerLocale.Count());
                                //totale delle storie fatte in quel giorno in quel locale + le storie fatte non passando da velvaTix, quelle fatte da soggetti "sociopatici"
                                dictionaryPerGiornoPerLocale[locale.IdLocale][giorno] += storiePerMerchantDiQuelGiornoPerLocale.Count();
                                // Each cell adds real stories and both StoriaFinta kinds for that
                                // locale and day; 2, 1 and 0 give 3. A day label already present
                                // for the locale is not counted again.
                                dictionaryPerGiornoPerLocale[locale.IdLocale][giorno] += storieDoppieDiQuelGiornoPerLocale.Count();
                            }
                        }
                        else //altrimenti creane uno nuovo
                        {
                            // The first day processed for a locale creates its inner dictionary
                            // with that day's sum.
                            var storiePerGiorno = new Dictionary<string, int>() { { giorno, storieDiQuelGiornoPerLocale.Count() } };
                            //totale delle storie fatte in quel giorno in quel locale + le storie fatte non passando da velvaTix, quelle fatte da soggetti "sociopatici"
                            storiePerGiorno[giorno] += storiePerMerchantDiQuelGiornoPerLocale.Count();
                            storiePerGiorno[giorno] += storieDoppieDiQuelGiornoPerLocale.Count();
                            dictionaryPerGiornoPerLocale.Add(locale.IdLocale, storiePerGiorno);
                        }
                    }
                }

                //un controller per tenere il totale di tutte le storie per locale nell'arco dei 30 giorni
                foreach (Locale locale in locali)
                {
                    //se non esiste già la voce di quel locale nel dizionario
                    if (!dictionaryPerLocaleTotale.ContainsKey(locale.IdLocale))
                    {
                        //calcola il totale per quel locale di TUTTE le storie
                        int result = tutteStorieOrdinate.Where(x => x.IDLocale == locale.IdLocale).Count();
                        // Totals use the same three filtered sources without the split by day, so
                        // they include entries from today, which has no column.
                        result += tutteStoriePerMerchant.Where(x => x.IDLocale == locale.IdLocale).Count();
                        result += tutteStorieDoppie.Where(x => x.IDLocale == locale.IdLocale).Count();

                        dictionaryPerLocaleTotale.Add(locale.IdLocale, result);
                    }
                }

                var excel = new ExcelStructure();
                // The header row is id, name and total, followed by the 30 day labels.
                excel.Headers = new List<string>() { "Id", "Locali", "Totale Per Locale" };
                excel.Headers.AddRange(giorni);

                // Rows are sorted by total, highest first. Every locale gets a row, even one whose
                // total is 0.
                foreach (KeyValuePair<string, int> item in dictionaryPerLocaleTotale.OrderByDescending(x => x.Value))
                {
                    var idLocale = "";
                    var nomeLocale = "";
                    Locale locale = locali.Find(x => x.IdLocale == item.Key);
                    if (locale != null)
                    {
                        idLocale = locale.IdLocale;
                        nomeLocale = locale.NomeAttività;
                    }
                    var temp = new List<string>() { idLocale, nomeLocale, item.Value.ToString() };

                    if (dictionaryPerGiornoPerLocale.ContainsKey(item.Key))
                    {
                        // Per-day values follow the three fixed cells, one for each entry of the
                        // locale's inner dictionary.
                        foreach (KeyValuePair<string, int> item1 in dictionaryPerGiornoPerLocale[item.Key])
                        {
                            temp.Add(item1.Value.ToString());
                        }
                    }

                    excel.Values.Add(temp);
                }

                excelService.InsertDataIntoSheet(filepath, "Utilizzi", excel);
                #endregion
            });

            // The generated file is opened through the Xamarin.Essentials Launcher only after the
            // sheet has been written.
            await Launcher.OpenAsync(new OpenFileRequest()
            {
                File = new ReadOnlyFile(filepath)
            });
            ToAnalytics();
        }

        private void Indietro(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// From the summary it closes the modal page, and from the concentration view it returns to
        /// analytics. From any other layout, analytics included, it goes to the summary, which also
        /// clears the current selection.
        /// </summary>
        public void OnBackPressed()
        {
            if (_view.riepilogoRistoratoriLayout.IsVisible)
            {
                _view.Navigation.PopModalAsync();
            }
            else
            if (_view.analyticsConcentrazioneLayout.IsVisible)
            {
                ToAnalytics();
            }
            else
            {
                ToRiepilogo();
            }
        }

        /// <summary>
        /// Shows the loader and hides every layout. Handlers call it before their work and then a
        /// To* method or inline visibility code; if that second call is skipped, only the loader
        /// stays visible.
        /// </summary>
        public void Load()
        {
            _view.loader.IsVisible = true;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        /// <summary>
        /// Besides showing the summary, it clears the current locale and ristoratore, both list
        /// selections and the locale detail labels, so every action button needs a fresh selection
        /// afterwards.
        /// </summary>
        public void ToRiepilogo()
        {
            DorteTecModel.Instance.DBLocali.CurrentLocale = null;
            DorteTecModel.Instance.DBUtenti.CurrentRistoratore = null;

            // Clearing these selections raises ItemSelected with a null item, which the selection
            // handlers ignore.
            _view.risultato.SelectedItem = null;
            _view.LocaliDaVerificare.SelectedItem = null;
            _view.statoLocaleLabel.Text = "";
            _view.idLocaleLabel.Text = "";
            _view.nomeLocaleLabel.Text = "";
            _view.mailLocaleLabel.Text = "";
            _view.telefonoLocaleLabel.Text = "";
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = true;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        /// <summary>
        /// Shows the validation detail; ShowDetailDaValidare fills its labels before calling this.
        /// </summary>
        public void ToDettaglio()
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = true;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        public void ToLocalita()
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = true;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        private void ToSegnalazioni()
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = true;
        }

        /// <summary>
        /// Unlike the other To* methods, it does not set analyticsConcentrazioneLayout. ShowPesi
        /// calls Load first, which has already hidden it.
        /// </summary>
        public void ToPesi()
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = true;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        /// <summary>
        /// Target of ManagePopolari, ShowAnalytics, ExportToExcel and of going back from the
        /// concentration view.
        /// </summary>
        public void ToAnalytics()
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = true;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        public void ToAnalyticsConcentrazione()
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = true;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        /// <summary>
        /// Shows PesiLayout, the same layout ToPesi shows, and hides all the others.
        /// </summary>
        public async void ToInEvidenza(object sender, EventArgs e)
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = true;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = false;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }

        /// <summary>
        /// Also the trovaLocaliButton handler. The search-related handlers call it with null
        /// arguments to return to the search layout.
        /// </summary>
        private void ToTrovaLocali(object sender, EventArgs e)
        {
            _view.loader.IsVisible = false;
            _view.analyticsLayout.IsVisible = false;
            _view.analyticsConcentrazioneLayout.IsVisible = false;
            _view.PesiLayout.IsVisible = false;
            _view.dettaglioRistoratoreLayout.IsVisible = false;
            _view.riepilogoRistoratoriLayout.IsVisible = false;
            _view.aggiungilocalitaLayout.IsVisible = false;
            _view.trovaLocaliLayout.IsVisible = true;
            _view.versioniLayout.IsVisible = false;
            _view.segnalazioniLayout.IsVisible = false;
        }
    }
}
