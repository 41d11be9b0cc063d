/*
 * Drives the page that shows one venue's details, either to a customer (InitByCliente) or to the
 * venue's owner (InitByRistoratore). Both entry points call Load to hide the content behind a
 * loader, then Init. Init builds the view model, wires the toolbar, gesture and switch handlers,
 * starts the image timer, and calls ToSconti. ToSconti, ToStorie and HandleUpdatedLocale each run
 * Update on a worker task to refetch the venue, its images, Instagram link, per-day pasti and
 * stories, then call UpdateView on the UI thread to push the result onto the page. The fields
 * _idLocale, _isRistoratore, _allStorie and the timer state are shared across these calls, and
 * OnBackPressed tears the timer down when the page closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorteTec.Controller.Interfaces;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using Xamarin.Forms;
using DorteTec.Views.Models;
using DorteTec.Database.Model;
using DorteTec.Models;
using DorteTec.Database.Models;
using DorteTec.Utils;
using System.Threading;
using Xamarin.Essentials;
using DorteTec.Resources;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Enums;
using Locale = DorteTec.Database.Model.Locale;

namespace DorteTec.Controller
{
    /// <summary>
    /// Holds the page reference and the view model for one venue; one of the two Init entry points
    /// must run before any other method, because they all read Current or _idLocale.
    /// </summary>
    public class DettaglioLocaleController : IDettaglioLocaleController
    {
        /// <summary>
        /// Key of the shown venue, set by either entry point and used for Preferiti, database
        /// lookups, the deep link, and the booking and camera pages.
        /// </summary>
        private string _idLocale;
        /// <summary>
        /// _isRistoratore picks the owner path in Update, UpdateView, ToMenu and OnBackPressed;
        /// _seenTutorialScorrimento turns true on the first left swipe over the stories carousel;
        /// _hasModifiedPreferito turns true only after a favourite toggle that threw no exception.
        /// </summary>
        private bool _isRistoratore, _seenTutorialScorrimento, _hasModifiedPreferito;
        /// <summary>
        /// Full story list from the last GetStorie call; ManageStorieVisibility filters it into
        /// Current.Storie.
        /// </summary>
        List<Storia> _allStorie;
        /// <summary>
        /// Assigned only when Init receives a non-empty list, which is also the only case in which
        /// the booking button is shown.
        /// </summary>
        List<InfoSlotPrenotazione> _allInfoSlotPrenotazione;
        /// <summary>
        /// Created in Init with a 1600 ms interval and disposed in OnBackPressed.
        /// </summary>
        private System.Timers.Timer immaginiTimer;
        /// <summary>
        /// Together these make the carousel advance only on every second tick once the first tick
        /// has passed; AutoScrollImmagini has the trace.
        /// </summary>
        bool firstImmagine;
        int timerPostition;

        public DettaglioLocaleViewModel Current { get; set; }

        public DettaglioLocalePage View { get; set; }

        public Views.Team.TeamDettaglioLocalePage TeamView { get; set; }

        /// <summary>
        /// Only stores the page; nothing else is set up until InitByCliente or InitByRistoratore
        /// runs.
        /// </summary>
        public DettaglioLocaleController(DettaglioLocalePage view)
        {
            View = view;
        }

        /// <summary>
        /// Customer entry point: shows the loader and closes the modal if there is no connection.
        /// The venue and its booking slots are read on a worker thread. Views are counted only for
        /// a logged-in customer. If the venue is null or any exception is thrown, it shows an error
        /// and pops the modal.
        /// </summary>
        public async void InitByCliente(string idLocale, string localita, string nazione)
        {
            try
            {
                Load();
                _idLocale = idLocale;
                _isRistoratore = false;
                View.clienteButtonsLayout.IsVisible = true;
                // With SelectionMode set to None, tapping a story row in the customer view selects
                // nothing.
                View.stackStorieDettaglio.storieListView.SelectionMode = ListViewSelectionMode.None;
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    await View.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    await View.Navigation.PopModalAsync();
                    return;
                }
                Locale locale = null;
                List<InfoSlotPrenotazione> infoSlotPrenotazioni = new List<InfoSlotPrenotazione>();
                // Both reads run off the UI thread; the results reach the method through the
                // captured locals once the task is awaited.
                await Task.Run(() => {
                    locale = DorteTecModel.Instance.DBLocali.Get(idLocale, nazione, localita);
                    infoSlotPrenotazioni = DorteTecModel.Instance.DBPrenotazioni.GetAllInfoSlotPrenotazione(idLocale);
                });
                if (DorteTecModel.Instance.DBUtenti.CurrentCliente != null)
                {
                    DorteTecModel.Instance.DBAnalytics.UpdateViews(idLocale, DorteTecModel.Instance.DBUtenti.CurrentCliente.Id);
                }
                // The favourite icon is drawn from DorteTecModel.Instance.Preferiti before Init
                // runs, so it is correct even while the rest of the page is still loading.
                UpdatePreferitoView();
                ShowPreferito();
                if (locale != null)
                {
                    Init(locale, infoSlotPrenotazioni);
                } else
                {
                    await View.DisplayAlert(Lang.Error, "", "Ok");
                    await View.Navigation.PopModalAsync();
                }
            }
            catch (System.Exception e)
            {
                _ = e;
                await View.DisplayAlert(Lang.Error, "", "Ok");
                await View.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// Owner entry point: reuses the CurrentLocale already held by the model and makes no
        /// connectivity check. It hides the favourite and back controls and shows the switch
        /// buttons. It passes null slots, so the booking button stays hidden. On error it only
        /// alerts and does not pop the page.
        /// </summary>
        public async void InitByRistoratore()
        {
            try
            {
                Load();
                _idLocale = DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale;
                _isRistoratore = true;
                View.preferitoIcona.IsVisible = false;
                View.preferitoLoader.IsVisible = false;
                View.clienteButtonsLayout.IsVisible = false;
                View.switchButtonsStackLayout.IsVisible = true;
                View.TopToolbar.indietroButton.IsVisible = false;
                // Glyph codes differ per platform because Android uses a FontAwesome face and the
                // other platforms a Material face.
                View.TopToolbar.menu.Text = Device.RuntimePlatform == Device.Android ? "\uF013" : "\uE8B8";
                View.TopToolbar.title.Text = "Il tuo locale";
                Init(DorteTecModel.Instance.DBLocali.CurrentLocale, null);
            }
            catch (System.Exception e)
            {
                _ = e;
                await View.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Resets the per-page flags and sets the platform glyphs. It then builds the view model
        /// with empty collections that Update fills later, wires the handlers, starts the image
        /// timer, and ends with ToSconti, which performs the first full load.
        /// </summary>
        public async void Init(Locale locale, List<InfoSlotPrenotazione> infoSlotPrenotazioni)
        {

            // Default

            _seenTutorialScorrimento = false;
            _hasModifiedPreferito = false;
            View.moreStorieLoader.IsVisible = false;
            View.toPrenotaButtonLayout.IsVisible = false;

            // Icone

            View.condividiIcona.Text = Device.RuntimePlatform == Device.Android ? "\uF1E0" : "\uE6B8";
            View.preferitoIcona.Text = Device.RuntimePlatform == Device.Android ? "\uF005" : "\uE838";
            View.dettaglioIconaFasciaPrezzo.Text = Device.RuntimePlatform == Device.Android ? "\uF4C0" : "\uEF63";
            View.dettaglioIconaCategoria.Text = Device.RuntimePlatform == Device.Android ? "\uF015" : "\uE88A";
            View.dettaglioIconaTipoCucina.Text = Device.RuntimePlatform == Device.Android ? "\uF2E7" : "\uE561";
            View.dettaglioIconaIndirizzo.Text = Device.RuntimePlatform == Device.Android ? "\uF3C5" : "\uE0C8";
            View.scattaIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF030" : "\uE412";
            View.chiamaIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF879" : "\uE61D";
            View.trovaIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF277" : "\uE55B";
            View.prenotaIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF0C0" : "\uE7EF";

            // ViewModel

            Current = new DettaglioLocaleViewModel()
            {
                Immagine = "",
                Instagram = "",
                Nome = locale.NomeAttività,
                CategorieAttivita = locale.GetCategorieAttivitaView(),
                TipiCucina = locale.GetTipiCucinaView(),
                FasciaPrezzo = locale.FasciaPrezzo.GetFasciaAsString(),
                Via = locale.Via.GetIndirizzoForView(),
                Indirizzo = locale.Via.GetIndirizzoForLocation(),
                Localita = locale.Localita,
                Area = locale.Area,
                Quartiere = locale.Quartiere,
                Nazione = locale.Nazione,
                Telefono = locale.Telefono,
                PastiLunedi = new ObservableCollection<PastoViewModel>(),
                PastiMartedi = new ObservableCollection<PastoViewModel>(),
                PastiMercoledi = new ObservableCollection<PastoViewModel>(),
                PastiGiovedi = new ObservableCollection<PastoViewModel>(),
                PastiVenerdi = new ObservableCollection<PastoViewModel>(),
                PastiSabato = new ObservableCollection<PastoViewModel>(),
                PastiDomenica = new ObservableCollection<PastoViewModel>(),
                Menu = new ObservableCollection<string>(),
                Storie = new ObservableCollection<StoriaViewModel>(),
                StorieSet = new ObservableCollection<StorieSetViewModel>(),
                Immagini = new ObservableCollection<FirebaseImageViewModel>()
            };

            // Puts the name, price band, categories and address on screen right away, making
            // stackInfoDettaglio visible again after Load hid it, while the network refresh is
            // still to come.
            UpdateViewStackInfoDettaglio();

            // Storie

            View.stackStorieDettaglio.storieListView.IsVisible = false;
            // Because the carousel is bound to the ObservableCollection itself, the Add and Remove
            // calls in ManageStorieVisibility show up without rebinding.
            View.stackStorieDettaglio.storieCarousel.ItemsSource = Current.Storie;
            // A left swipe marks the scrolling hint as seen and blanks its label; ToStorie and
            // UpdateView read the flag so they stop showing the hint.
            var swipe = new SwipeGestureRecognizer();
            swipe.Swiped += (s, e) =>
            {
                View.moreStorieLoaderLabel.Text = " ";
                _seenTutorialScorrimento = true;
            };
            swipe.Direction = SwipeDirection.Left;
            View.stackStorieDettaglio.storieCarousel.GestureRecognizers.Add(swipe);

            // Toolbar

            View.TopToolbar.menu.Clicked += ToMenu;
            // Tapping the toolbar title scrolls the page back to the top with animation.
            var tapTitle = new TapGestureRecognizer();
            tapTitle.Tapped += (s, e) =>
            {
                View.baseLayout.ScrollToAsync(0, 0, true);
                return;
            };
            View.TopToolbar.title.GestureRecognizers.Add(tapTitle);
            View.TopToolbar.indietroButton.Clicked += Back;

            // Switch buttons

            View.switchToScontiButton.Text = Device.RuntimePlatform == Device.Android ? "\uF06B" : "\uE8B1";
            View.switchToStorieButton.Text = Device.RuntimePlatform == Device.Android ? "\uF302" : "\uE413";
            View.switchToScontiButton.Clicked += ToSconti;
            View.switchToStorieButton.Clicked += ToStorie;

            // In the admin app version the customer buttons and back button are shown even on the
            // owner path.
            if (DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                View.clienteButtonsLayout.IsVisible = true;
                View.TopToolbar.indietroButton.IsVisible = true;
            }

            // Prenotazioni

            if (infoSlotPrenotazioni != null && infoSlotPrenotazioni.Count > 0)
            {
                _allInfoSlotPrenotazione = infoSlotPrenotazioni;
                View.toPrenotaButtonLayout.IsVisible = true;
            }
            else
            {
                View.toPrenotaButtonLayout.IsVisible = false;
            }

            // Immagini

            immaginiTimer = new System.Timers.Timer(1600);
            immaginiTimer.Elapsed += AutoScrollImmagini;
            immaginiTimer.AutoReset = true;
            immaginiTimer.Enabled = true;

            // Update

            ToSconti(null, null);
        }

        /// <summary>
        /// Returns false when offline or when anything throws, and true otherwise; callers await it
        /// but do not read the result. The owner path reloads CurrentLocale. The customer path
        /// refetches by id plus the Nazione and Localita that Init stored in Current, so Init must
        /// have run first. Each view-model field is assigned only when its value differs.
        /// </summary>
        private async Task<bool> Update()
        {
            try
            {
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    return false;
                Locale locale;
                if (_isRistoratore)
                {
                    DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();
                    locale = DorteTecModel.Instance.DBLocali.CurrentLocale;
                }
                else
                {
                    locale = DorteTecModel.Instance.DBLocali.Get(_idLocale, Current.Nazione, Current.Localita);
                }

                string immagine = DorteTecModel.Instance.DBLocali.GetImmagine(locale.IdLocale);
                var lstImmagini = DorteTecModel.Instance.DBLocali.GetImmaginiSecondarie(locale.IdLocale).ToViewModels();
                // The main image goes in at index 0, so a venue with no secondary images has a
                // count of 1, and UpdateView then shows the single image instead of the carousel.
                lstImmagini.Insert(0, new FirebaseImageViewModel() { Immagine = immagine });
                string instagram = DorteTecModel.Instance.DBLocali.GetInstagramLocale(locale.IdLocale);
                #region viewLocale
                if (Current.Immagine != immagine)
                {
                    Current.Immagine = immagine;
                }
                if (Current.Immagini != lstImmagini)
                {
                    Current.Immagini = lstImmagini;
                }
                if (Current.Instagram != instagram)
                {
                    Current.Instagram = instagram;
                }
                if (Current.Nome != locale.NomeAttività)
                {
                    Current.Nome = locale.NomeAttività;
                }
                if (Current.CategorieAttivita != locale.GetCategorieAttivitaView())
                {
                    Current.CategorieAttivita = locale.GetCategorieAttivitaView();
                }
                if (Current.TipiCucina != locale.GetTipiCucinaView())
                {
                    Current.TipiCucina = locale.GetTipiCucinaView();
                }
                if (Current.FasciaPrezzo != locale.FasciaPrezzo.GetFasciaAsString())
                {
                    Current.FasciaPrezzo = locale.FasciaPrezzo.GetFasciaAsString();
                }
                if (Current.Via != locale.Via.GetIndirizzoForView())
                {
                    Current.Via = locale.Via.GetIndirizzoForView();
                }
                if (Current.Indirizzo != locale.Via.GetIndirizzoForLocation())
                {
                    Current.Indirizzo = locale.Via.GetIndirizzoForLocation();
                }
                if (Current.Localita != locale.Localita)
                {
                    Current.Localita = locale.Localita;
                }
                if (Current.Area != locale.Area)
                {
                    Current.Area = locale.Area;
                }
                if (Current.Quartiere != locale.Quartiere)
                {
                    Current.Quartiere = locale.Quartiere;
                }
                // Each call writes that day's entries into the existing per-day collection, which
                // PopulateSconti and ToScatta later read.
                locale.Pasti.ToViewModels(GIORNO.Lun, Current.PastiLunedi);
                locale.Pasti.ToViewModels(GIORNO.Mar, Current.PastiMartedi);
                locale.Pasti.ToViewModels(GIORNO.Mer, Current.PastiMercoledi);
                locale.Pasti.ToViewModels(GIORNO.Gio, Current.PastiGiovedi);
                locale.Pasti.ToViewModels(GIORNO.Ven, Current.PastiVenerdi);
                locale.Pasti.ToViewModels(GIORNO.Sab, Current.PastiSabato);
                locale.Pasti.ToViewModels(GIORNO.Dom, Current.PastiDomenica);
                // Only _allStorie is refreshed here; Current.Storie is brought in line later, when
                // UpdateView calls ManageStorieVisibility.
                GetStorie(locale);
                #endregion
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void GetStorie(Locale locale)
        {
            // ToList materialises the result so that the repeated Any scans in
            // ManageStorieVisibility run over a list.
            _allStorie = DorteTecModel.Instance.DBStorie.GetAllOnProfile(locale.IdLocale).ToList();
        }

        /// <summary>
        /// Builds the link from the view model's Nazione and Localita plus _idLocale and copies it
        /// to the clipboard. It confirms with an alert on iOS and with a long message through the
        /// IMessage dependency elsewhere.
        /// </summary>
        public async void CopiaDeepLink()
        {
            var deepLink = StringExtensions.GetDynamicLink(Current.Nazione, Current.Localita, _idLocale);
            Plugin.Clipboard.CrossClipboard.Current.SetText(deepLink);
            if (Device.RuntimePlatform == Device.iOS)
                await View.DisplayAlert(Lang.Share, Lang.PastedLink, "Ok");
            else
                DependencyService.Get<Services.Interfaces.IMessage>().LongAlert(Lang.PastedLink);
        }

        /// <summary>
        /// Shows the loader, then toggles the venue in both the in-memory Preferiti collection and
        /// the database on a worker thread. Any exception only sets error, and
        /// _hasModifiedPreferito stays false in that case.
        /// </summary>
        public async void Preferito()
        {
            LoadPreferito();
            bool added = false;
            bool error = false;
            await Task.Run(() => {
                try
                {
                    if (DorteTecModel.Instance.Preferiti.Contains(_idLocale))
                    {
                        DorteTecModel.Instance.Preferiti.Remove(_idLocale);
                        DorteTecModel.Instance.DBLocali.RemovePreferito(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id, _idLocale);
                        added = false;
                    }
                    else
                    {
                        DorteTecModel.Instance.Preferiti.Add(_idLocale);
                        DorteTecModel.Instance.DBLocali.AddPreferito(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id, _idLocale);
                        added = true;
                    }
                    _hasModifiedPreferito = true;
                }
                catch (Exception)
                {
                    error = true;
                }
            });
            // The icon is redrawn from Preferiti whatever the outcome, then one of three alerts
            // reports error, added or removed.
            UpdatePreferitoView();
            ShowPreferito();
            if (error)
                await View.DisplayAlert(Lang.Error, "Si e' verificato un errore, per favore riprova", "Ok");
            else
            {
                if (added)
                    await View.DisplayAlert(Lang.Favourites, "Locale aggiunto ai preferiti. Puoi trovare i tuoi locali preferiti nella apposita sezione in Home", "Ok");
                else
                    await View.DisplayAlert(Lang.Favourites, "Locale rimosso dai preferiti", "Ok");
            }
        }

        /// <summary>
        /// Runs on the UI thread after Update. It reapplies the header, rebuilds the discount
        /// stacks and syncs the stories. It chooses between the single image and the carousel. It
        /// shows the switch buttons to customers only when stories exist, shows the hint loader
        /// when there are two or more stories and no swipe yet, and hides the price and Instagram
        /// elements when they are blank.
        /// </summary>
        private void UpdateView()
        {
            UpdateViewStackInfoDettaglio();
            PopulateSconti();
            ManageStorieVisibility(true, false);
            if (Current.Immagini.Count > 1)
            {
                View.dettaglioImmagine.IsVisible = false;
                View.dettaglioImmaginiCarousel.IsVisible = true;
            }
            else
            {
                View.dettaglioImmagine.IsVisible = true;
                View.dettaglioImmaginiCarousel.IsVisible = false;
            }
            if (!_isRistoratore && Current.Storie != null && Current.Storie.Count > 0)
                View.switchButtonsStackLayout.IsVisible = true;
            if (! _seenTutorialScorrimento && Current.Storie.Count() > 1)
            {
                View.moreStorieLoader.IsVisible = true;
            }
            if (string.IsNullOrWhiteSpace(Current.FasciaPrezzo))
            {
                View.dettaglioFasciaPrezzoLayout.IsVisible = false;
            }
            if (string.IsNullOrWhiteSpace(Current.Instagram))
            {
                View.instagramIcona.IsVisible = false;
            }
        }

        /// <summary>
        /// The address line joins the two fields with a comma: Localita "A" and Via "B" give "A,
        /// B".
        /// </summary>
        private void UpdateViewStackInfoDettaglio()
        {
            View.dettaglioImmagine.Source = Current.Immagine;
            View.dettaglioImmaginiCarousel.ItemsSource = Current.Immagini;
            View.dettaglioNomeAttività.Text = Current.Nome;
            View.dettaglioFasciaPrezzo.Text = Current.FasciaPrezzo;
            View.dettaglioCategoria.Text = Current.CategorieAttivita;
            View.dettaglioTipoCucina.Text = Current.TipiCucina;
            View.dettaglioIndirizzo.Text = Current.Localita + ", " + Current.Via;
            View.stackInfoDettaglio.IsVisible = true;
        }

        /// <summary>
        /// Runs on a timer thread, so the change of carousel position is posted to the main thread.
        /// Android trace: tick 1 at 1.6 s sets firstImmagine, tick 2 at 3.2 s sets timerPostition
        /// to 1, tick 3 at 4.8 s advances, and every second tick after that advances again.
        /// </summary>
        private void AutoScrollImmagini(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (Current.Immagini.Count > 1)
            {
                if (firstImmagine)
                {
                    if (timerPostition == 0)
                    {
                        timerPostition = 1;
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Wraps around: with 3 images, position 2 goes back to 0; otherwise it
                        // moves forward by one.
                        if (View.dettaglioImmaginiCarousel.Position == Current.Immagini.Count - 1)
                            View.dettaglioImmaginiCarousel.Position = 0;
                        else
                            View.dettaglioImmaginiCarousel.Position++;
                    });
                    timerPostition = 0;
                }
                else
                {
                    // On iOS the recursive call runs with firstImmagine already true and sets
                    // timerPostition to 1, so the first advance comes on tick 2 at 3.2 s instead
                    // of tick 3.
                    firstImmagine = true;
                    // Workaround per bug Xamarin per cui ios non scorre la prima volta
                    if (Device.RuntimePlatform == Device.iOS)
                        AutoScrollImmagini(null, null);
                }
            }
        }

        /// <summary>
        /// Sets the tab underline and colours from whichever stack is currently visible, so callers
        /// must set the visibility first. If both are visible, the stories styling wins because its
        /// block runs last. It always hides the loader at the end.
        /// </summary>
        public void DettaglioChangedView()
        {
            if (View.stackScontiDettaglio.IsVisible)
            {
                View.switchToScontiLine.IsVisible = true;
                View.switchToStorieLine.IsVisible = false;
                View.switchToScontiButton.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                View.switchToStorieButton.TextColor = (Color)Application.Current.Resources["SecondaryTextColor"];
            }
            if (View.stackStorieDettaglio.IsVisible)
            {
                View.switchToScontiLine.IsVisible = false;
                View.switchToStorieLine.IsVisible = true;
                View.switchToStorieButton.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                View.switchToScontiButton.TextColor = (Color)Application.Current.Resources["SecondaryTextColor"];
            }
            View.stackLoader.IsVisible = false;
        }

        /// <summary>
        /// Adds up to 15 accepted, on-profile stories that are not yet shown (matched by Immagine)
        /// after passing them through Shuffle, then removes shown stories that no longer qualify.
        /// The cap applies per call: with 20 eligible stories and none shown, 15 are added; on the
        /// next call the other 5 are added, for 20 in total.
        /// </summary>
        private void ManageStorieVisibility(bool bottom, bool refresh)
        {
            // Aggiungo gli elementi mancanti
            var notInCurrent = new List<Storia>();
            foreach (var storia in _allStorie)
            {
                if (storia.Stato == STATO_STORIA.Accettata && storia.OnProfile && !Current.Storie.Any(x => x.Immagine == storia.Immagine))
                    notInCurrent.Add(storia);
            }
            notInCurrent.Shuffle();
            foreach (var storia in notInCurrent.Take(15))
            {
                Current.Storie.Add(storia.ToViewModel());
            }
            // Rimuovo gli elementi in più
            foreach (var storia in Current.Storie.ToArray())
            {
                if (!_allStorie.Any(x => x.Immagine == storia.Immagine && x.Stato == STATO_STORIA.Accettata && x.OnProfile))
                {
                    Current.Storie.Remove(storia);
                }
            }
        }

        /// <summary>
        /// On Android the solid versus regular FontAwesome face marks the favourite state; on iOS
        /// the family stays Material and only the colour changes.
        /// </summary>
        public void UpdatePreferitoView()
        {
            if (DorteTecModel.Instance.Preferiti.Contains(_idLocale))
            {
                View.preferitoIcona.FontFamily = Device.RuntimePlatform == Device.Android ? "FontAwesome5FreeSolid900.otf#Solid" : "Material";
                View.preferitoIcona.TextColor = (Color) Application.Current.Resources["DarkYellow"];
            }
            else
            {
                View.preferitoIcona.FontFamily = Device.RuntimePlatform == Device.Android ? "FontAwesome5FreeSolid900.otf#Regular" : "Material";
                View.preferitoIcona.TextColor = (Color) Application.Current.Resources["TertiaryTextColor"];
            }
        }

        /// <summary>
        /// Swaps the icon for the loader while the favourite toggle is in progress; ShowPreferito
        /// reverses it.
        /// </summary>
        public void LoadPreferito()
        {
            View.preferitoIcona.IsVisible = false;
            View.preferitoLoader.IsVisible = true;
        }

        public void ShowPreferito()
        {
            View.preferitoIcona.IsVisible = true;
            View.preferitoLoader.IsVisible = false;
        }

        /// <summary>
        /// Shows the loader, refreshes and redraws, then calls ToSconti, which runs Update and
        /// UpdateView a second time and leaves the discount tab selected. Any exception shows an
        /// error alert.
        /// </summary>
        public async void HandleUpdatedLocale()
        {
            try
            {
                Load();
                // Task.Run keeps the database and network work of Update off the UI thread; its
                // bool result is discarded.
                await Task.Run(async () => { return await Update(); });
                UpdateView();
                ToSconti(null, null);
            }
            catch (System.Exception e)
            {
                _ = e;
                await View.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Each day's stack is cleared before it is refilled, so repeated refreshes add no
        /// duplicate rows; each PastoViewModel becomes one row.
        /// </summary>
        private void PopulateSconti()
        {
            View.stackLunedi.Children.Clear();
            foreach (var pasto in Current.PastiLunedi)
                View.stackLunedi.Children.Add(GetPastoLine(pasto));
            View.stackMartedi.Children.Clear();
            foreach (var pasto in Current.PastiMartedi)
                View.stackMartedi.Children.Add(GetPastoLine(pasto));
            View.stackMercoledi.Children.Clear();
            foreach (var pasto in Current.PastiMercoledi)
                View.stackMercoledi.Children.Add(GetPastoLine(pasto));
            View.stackGiovedi.Children.Clear();
            foreach (var pasto in Current.PastiGiovedi)
                View.stackGiovedi.Children.Add(GetPastoLine(pasto));
            View.stackVenerdi.Children.Clear();
            foreach (var pasto in Current.PastiVenerdi)
                View.stackVenerdi.Children.Add(GetPastoLine(pasto));
            View.stackSabato.Children.Clear();
            foreach (var pasto in Current.PastiSabato)
                View.stackSabato.Children.Add(GetPastoLine(pasto));
            View.stackDomenica.Children.Clear();
            foreach (var pasto in Current.PastiDomenica)
                View.stackDomenica.Children.Add(GetPastoLine(pasto));
        }

        /// <summary>
        /// A TipoPasto of "Nessuno" marks a day with no discount and gives a single centred
        /// NoDiscount label. Any other value gives an icon, the meal type and the discount aligned
        /// right.
        /// </summary>
        private StackLayout GetPastoLine(PastoViewModel pasto)
        {
            var stack = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (pasto.TipoPasto == "Nessuno")
            {
                stack.Children.Add(new Label { Text = Lang.NoDiscount, HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = (Color)Application.Current.Resources["TertiaryTextColor"] });
            }
            else
            {
                stack.Children.Add(new Label { Text = pasto.Icon, Style = (Style)Application.Current.Resources["tertiaryIconLabel"] });
                stack.Children.Add(new Label { Text = pasto.TipoPasto, TextColor = (Color)Application.Current.Resources["SecondaryTextColor"] });
                stack.Children.Add(new Label { Text = pasto.Sconto, HorizontalOptions = LayoutOptions.EndAndExpand, TextColor = (Color)Application.Current.Resources["PrimaryColor"] });
            }
            return stack;
        }

        /// <summary>
        /// Opens the Instagram value as a URI; any failure is swallowed without a message.
        /// </summary>
        public async void ToInstagramLocale()
        {
            try
            {
                await Launcher.OpenAsync(Current.Instagram);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// When the device cannot place calls, the number is shown in an alert instead, with an
        /// empty string if Telefono is null; exceptions show a call-error alert.
        /// </summary>
        public async void ToChiama()
        {
            try
            {
                var dialer = Plugin.Messaging.CrossMessaging.Current.PhoneDialer;
                if (dialer.CanMakePhoneCall)
                    dialer.MakePhoneCall(Current.Telefono, Current.Nome);
                else
                    await View.DisplayAlert(Lang.Error, Current.Telefono ?? "", "Ok");
            }
            catch (System.Exception e)
            {
                _ = e;
                await View.DisplayAlert(Lang.PhoneCallError, "", "Ok");
            }
        }

        /// <summary>
        /// Hands the stored slots to the booking page; the button that reaches this method is
        /// visible only when Init received a non-empty slot list.
        /// </summary>
        public async void ToPrenota()
        {
            await View.Navigation.PushModalAsync(new NavigationPage(new ClientePrenotaPage(_idLocale, Current.Nome, _allInfoSlotPrenotazione)));
        }

        /// <summary>
        /// Opens the platform map on a placemark built from the country, street and locality,
        /// labelled with the street; errors show an alert.
        /// </summary>
        public async void ToMappa()
        {
            try
            {
                Placemark placemark = new Placemark
                {
                    CountryName = Current.Nazione,
                    AdminArea = null,
                    Thoroughfare = Current.Indirizzo,
                    Locality = Current.Localita
                };
                var localeOptions = new MapLaunchOptions
                {
                    Name = Current.Indirizzo
                };

                await Xamarin.Essentials.Map.OpenAsync(placemark, localeOptions);
            }
            catch (System.Exception e)
            {
                _ = e;
                await View.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Opens the camera page only when today's list is non-empty and contains no "Nessuno"
        /// entry. For example, a Monday list with two entries, one of which has TipoPasto
        /// "Nessuno", gives false and the NoDiscountToday alert, and so does an empty list.
        /// </summary>
        public async void ToScatta()
        {
            // If GetGiorno returns a value not matched by the seven cases, hasCurrentDayDiscount
            // stays false and the alert is shown.
            var giorno = DateTime.Now.GetGiorno();
            bool hasCurrentDayDiscount = false;

            switch (giorno)
            {
                case GIORNO.Lun:
                    hasCurrentDayDiscount = Current.PastiLunedi != null && Current.PastiLunedi.Count > 0 && !Current.PastiLunedi.Any(x => x.TipoPasto == "Nessuno");
                    break;
                case GIORNO.Mar:
                    hasCurrentDayDiscount = Current.PastiMartedi != null && Current.PastiMartedi.Count > 0 && !Current.PastiMartedi.Any(x => x.TipoPasto == "Nessuno");
                    break;
                case GIORNO.Mer:
                    hasCurrentDayDiscount = Current.PastiMercoledi != null && Current.PastiMercoledi.Count > 0 && !Current.PastiMercoledi.Any(x => x.TipoPasto == "Nessuno");
                    break;
                case GIORNO.Gio:
                    hasCurrentDayDiscount = Current.PastiGiovedi != null && Current.PastiGiovedi.Count > 0 && !Current.PastiGiovedi.Any(x => x.TipoPasto == "Nessuno");
                    break;
                case GIORNO.Ven:
                    hasCurrentDayDiscount = Current.PastiVenerdi != null && Current.PastiVenerdi.Count > 0 && !Current.PastiVenerdi.Any(x => x.TipoPasto == "Nessuno");
                    break;
                case GIORNO.Sab:
                    hasCurrentDayDiscount = Current.PastiSabato != null && Current.PastiSabato.Count > 0 && !Current.PastiSabato.Any(x => x.TipoPasto == "Nessuno");
                    break;
                case GIORNO.Dom:
                    hasCurrentDayDiscount = Current.PastiDomenica != null && Current.PastiDomenica.Count > 0 && !Current.PastiDomenica.Any(x => x.TipoPasto == "Nessuno");
                    break;
            }
            if (hasCurrentDayDiscount)
            {
                await View.Navigation.PushModalAsync(new NavigationPage(new ClienteCameraPage(_idLocale, Current.Nazione, Current.Localita)));
            }
            else
            {
                await View.DisplayAlert("Ops!", Lang.NoDiscountToday, "Ok");
            }
        }

        // Event handlers

        private async void ToMenu(object sender, EventArgs e)
        {
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await View.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }

            try{
                if (!_isRistoratore)
                    await View.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(_isRistoratore)));
                else
                    await View.Navigation.PushModalAsync(new NavigationPage(new RistoratoreLocaleManagementPage(View)));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Hides every content section behind the loader. The sections come back through
        /// UpdateViewStackInfoDettaglio, ToSconti or ToStorie, and UpdateView.
        /// </summary>
        public void Load()
        {
            View.stackLoader.IsVisible = true;
            View.dettaglioImmagine.IsVisible = false;
            View.stackInfoDettaglio.IsVisible = false;
            View.stackScontiDettaglio.IsVisible = false;
            View.stackStorieDettaglio.IsVisible = false;
        }

        /// <summary>
        /// Makes the discount stack visible first so DettaglioChangedView highlights that tab. It
        /// then hides the stack behind the loader while Update runs and shows it again after
        /// UpdateView. The stories hint label is hidden on this tab.
        /// </summary>
        public async void ToSconti(object sender, EventArgs e)
        {
            try
            {
                View.moreStorieLoaderLabel.IsVisible = false;
                View.stackScontiDettaglio.IsVisible = true;
                View.stackStorieDettaglio.IsVisible = false;
                DettaglioChangedView();
                View.stackLoader.IsVisible = true;
                View.stackScontiDettaglio.IsVisible = false;
                await Task.Run(async () => { return await Update(); });
                UpdateView();
                View.stackLoader.IsVisible = false;
                View.stackScontiDettaglio.IsVisible = true;
            }
            catch (System.Exception ee)
            {
                _ = ee;
                await View.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Mirrors ToSconti for the stories tab, and afterwards shows the scrolling hint label only
        /// while no left swipe has been seen.
        /// </summary>
        public async void ToStorie(object sender, EventArgs e)
        {
            try
            {
                View.stackScontiDettaglio.IsVisible = false;
                View.stackStorieDettaglio.IsVisible = true;
                DettaglioChangedView();
                View.stackLoader.IsVisible = true;
                View.stackStorieDettaglio.IsVisible = false;
                await Task.Run(async () => { return await Update(); });
                UpdateView();
                View.stackLoader.IsVisible = false;
                View.stackStorieDettaglio.IsVisible = true;
                if (!_seenTutorialScorrimento)
                    View.moreStorieLoaderLabel.IsVisible = true;
            }
            catch (System.Exception ee)
            {
                _ = ee;
                await View.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// For an owner in a non-admin app version nothing happens, so the page stays open.
        /// Otherwise it pops the modal, then stops, unsubscribes and disposes the timer so it no
        /// longer posts carousel moves for the closed page. In the customer app, when a favourite
        /// was changed, it calls Localize on the home page.
        /// </summary>
        public async void OnBackPressed()
        {
            if (!_isRistoratore || DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                await View.Navigation.PopModalAsync();
                if (immaginiTimer != null)
                {
                    immaginiTimer.Stop();
                    immaginiTimer.Elapsed -= AutoScrollImmagini;
                    immaginiTimer.Dispose();
                    immaginiTimer = null;
                }
                if (DorteTecModel.Instance.AppVersion == AppVersion.Cliente && _hasModifiedPreferito)
                    DorteTecModel.Instance.HomePage.Localize(null, null);
            }
        }
        /// <summary>
        /// Toolbar back handler; it delegates to OnBackPressed so the same rules apply as for the
        /// hardware back action.
        /// </summary>
        public void Back(object sender, EventArgs e)
        {
            OnBackPressed();
        }
    }
}
