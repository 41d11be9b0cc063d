/*
 * Runs a multi-step page in which a team user picks a venue (Locale), the app finds the meal
 * (Pasto) that matches the current date and time, shows its discount, and then records a story
 * entry for it. Each step is shown by toggling visibility on the view's layouts (FotoLayout,
 * CondivisioneLayout, LocaleLayout, ConfermaLayout) and a loader, and OnBackPressed reads which
 * layout is visible to choose where to go back. There are two entry points, and both set
 * _isFromDettaglio before calling Init. From a detail page the venue key is already known and
 * venue selection is skipped; otherwise the user searches and taps a list item. ToPastoSelection
 * fills SelectedLocale and SelectedPasto, ToConferma displays them, and Share writes them into a
 * StoriaLoader.
 */
using Newtonsoft.Json;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Utils;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using DorteTec.Views.Team;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Linq;
using Plugin.Clipboard;
using System.Xml.Serialization;
using Plugin.Media.Abstractions;

namespace DorteTec.Controller.Team
{
    public class TeamClienteCameraController : IClienteCameraController
    {

        private TeamClienteCameraPage _view;
        public StackLayout DialogStack;
        /// <summary>
        /// True when the page was opened from a venue detail page. It decides whether back and
        /// error paths pop the modal page or return to venue selection.
        /// </summary>
        private bool _isFromDettaglio = false;
        /// <summary>
        /// These three fields hold the venue key given to InitFromDettaglio and are passed as-is to
        /// DBLocali.Get.
        /// </summary>
        private string _idLocale;
        private string _nazione;
        private string _localita;

        /// <summary>
        /// ToPastoSelection sets these two fields. ToConferma and Share read them without null
        /// checks, so those steps rely on ToPastoSelection having succeeded first.
        /// </summary>
        private Locale SelectedLocale;
        private Pasto SelectedPasto;

        public TeamClienteCameraController(TeamClienteCameraPage view)
        {
            _view = view;
        }

        /// <summary>
        /// Used instead of InitFromCamera when the venue is already known. It hides the menu, wires
        /// the back button to Chiudi, and then runs Init, which goes straight to meal lookup.
        /// </summary>
        public void InitFromDettaglio(string idLocale, string nazione, string localita)
        {
            _isFromDettaglio = true;
            _idLocale = idLocale;
            _nazione = nazione;
            _localita = localita;
            _view.TopToolbar.menu.IsVisible = false;
            _view.TopToolbar.indietroButton.IsVisible = true;
            _view.TopToolbar.indietroButton.Clicked += Chiudi;
            this.Init();
        }

        /// <summary>
        /// Does nothing unless the page was opened from a detail page, because only then is it a
        /// modal that can be popped.
        /// </summary>
        private async void Chiudi(object sender, EventArgs e)
        {
            if (_isFromDettaglio)
            {
                await _view.Navigation.PopModalAsync();
            }
        }

        public void InitFromCamera()
        {
            _isFromDettaglio = false;
            _view.TopToolbar.indietroButton.IsVisible = false;
            Init();
        }

        /// <summary>
        /// Each call adds another subscription to the same view events, so it is reached once,
        /// through one of the two entry points.
        /// </summary>
        public void Init()
        {
            _view.TopToolbar.menu.Clicked += ToMenu;

            // Picks a different character code per platform for the same label.
            _view.LocaleSearchLabel.Text = Device.RuntimePlatform == "Android" ? "\uF002" : "\uE8B6";

            // One recognizer is shared by both back labels. Its handler passes nulls because
            // Indietro never reads its arguments.
            var indietroGesture = new TapGestureRecognizer();
            indietroGesture.Tapped += (s, e) => Indietro(null, null);

            _view.indietroLocaleLabel.Text = Device.RuntimePlatform == "Android" ? "\uF053" : "\uE5E0";
            _view.indietroLocaleLabel.GestureRecognizers.Add(indietroGesture);
            _view.indietroConfermaLabel.Text = Device.RuntimePlatform == "Android" ? "\uF053" : "\uE5E0";
            _view.indietroConfermaLabel.GestureRecognizers.Add(indietroGesture);

            _view.GeneraCouponButton.Clicked += GeneraCouponButton_Clicked;

            _view.LocaleSearchBar.TextChanged += OnTextChanged;
            _view.LocaleListView.ItemSelected += ToPastoSelection;

            // From a detail page, meal lookup runs immediately with null sender and args, which
            // ToPastoSelection accepts in that mode.
            if (_isFromDettaglio)
            {
                ToPastoSelection(null, null);
            }
            else
            {
                SetFotoLayout();
            }
        }

        private void GeneraCouponButton_Clicked(object sender, EventArgs e)
        {
            ToLocaleSelection();
        }

        /// <summary>
        /// Reads the search bar directly, so it can also be called with nulls to refresh the list.
        /// It shows at most 15 venues, ordered by distance from CurrentLocation. Example: with
        /// blank text and 40 venues, the 15 nearest appear; with text matching 20 names, the 15
        /// nearest of those 20 appear.
        /// </summary>
        public void OnTextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_view.LocaleSearchBar.Text))
            {
                _view.LocaleListView.ItemsSource = DorteTecModel.Instance.AllLocale.ToViewModels(DorteTecModel.Instance.CurrentLocation, GIORNO.Undefined, null).OrderBy(x => x.Distanza).Take(15);
            }
            else
            {
                _view.LocaleListView.ItemsSource = DorteTecModel.Instance.AllLocale
                    .FilterByNomeLocale(_view.LocaleSearchBar.Text)
                    .ToViewModels(DorteTecModel.Instance.CurrentLocation, GIORNO.Undefined, null)
                    .OrderBy(x => x.Distanza).Take(15);
            }
        }

        public void SetFotoLayout()
        {
            _view.CondivisioneLayout.IsVisible = false;
            _view.FotoLayout.IsVisible = true;
            _view.LocaleLayout.IsVisible = false;
            _view.ConfermaLayout.IsVisible = false;
            _view.loginLoader.IsVisible = false;
        }

        /// <summary>
        /// Toggles only these two layouts; each caller sets LocaleLayout, ConfermaLayout and the
        /// loader itself.
        /// </summary>
        private void SetCondivisioneLayout()
        {
            _view.CondivisioneLayout.IsVisible = true;
            _view.FotoLayout.IsVisible = false;
        }

        private void ToAcceptPic(object sender, EventArgs e)
        {
            SetCondivisioneLayout();
            _view.LocaleLayout.IsVisible = false;
            _view.ConfermaLayout.IsVisible = false;
            _view.loginLoader.IsVisible = false;
        }

        public void ToLocaleSelection()
        {
            SetCondivisioneLayout();
            _view.LocaleLayout.IsVisible = true;
            _view.ConfermaLayout.IsVisible = false;
            _view.loginLoader.IsVisible = false;

            // Fills the venue list with the current search text as soon as the list becomes
            // visible.
            this.OnTextChanged(null, null);
        }

        /// <summary>
        /// Also serves as the list's ItemSelected handler. Clearing SelectedItem afterwards raises
        /// ItemSelected again with a null item, and the null check returns early on that second
        /// call.
        /// </summary>
        public async void ToPastoSelection(object sender, EventArgs e)
        {
            try
            {
                _view.LocaleLayout.IsVisible = false;
                _view.ConfermaLayout.IsVisible = false;
                _view.loginLoader.IsVisible = true;

                if (_isFromDettaglio)
                {
                    // The database lookup runs off the UI thread, and the lambda assigns
                    // SelectedLocale before the await resumes.
                    await Task.Run(() => SelectedLocale = DorteTecModel.Instance.DBLocali.Get(_idLocale, _nazione, _localita));
                }
                else
                {
                    // In this mode the sender is always the ListView, since the only caller here
                    // is the ItemSelected event.
                    if (((ListView)sender).SelectedItem == null)
                        return;

                    var localeViewModel = (LocaleViewModel)((ListView)sender).SelectedItem;
                    await Task.Run(() => SelectedLocale = DorteTecModel.Instance.DBLocali.Get(localeViewModel.Id, localeViewModel.Nazione, localeViewModel.Localita));
                    ((ListView)sender).SelectedItem = null;
                }

                SetCondivisioneLayout();
                _view.loginLoader.IsVisible = false;
                _view.LocaleLayout.IsVisible = false;
                _view.ConfermaLayout.IsVisible = false;

                // First narrows the venue's meals to those valid for the current date and time,
                // then takes the one that exactly matches now. If none matches, an error is shown
                // and the user goes back: the modal is popped from a detail page, otherwise the
                // venue list returns.
                var pastiDataOrario = SelectedLocale.Pasti.GetPastiByDateTime(DateTime.Now);
                pastiDataOrario.ToViewModels();
                var selectedPasto = pastiDataOrario.GetExactPastoByDateTime(DateTime.Now);

                if (selectedPasto != null)
                {
                    SelectedPasto = selectedPasto;

                    this.ToConferma(null, null);
                }
                else
                {
                    await _view.DisplayAlert(Lang.Error, "", "Ok");
                    if (_isFromDettaglio)
                    {
                        await _view.Navigation.PopModalAsync();
                    }
                    else
                    {
                        this.ToLocaleSelection();
                    }
                }
            }
            catch (Exception exc)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
                this.ToAcceptPic(null, null);
            }
        }

        public async void ToConferma(object sender, EventArgs e)
        {
            try
            {
                _view.selectedLocaleConfermaIcon.Text = Device.RuntimePlatform == "Android" ? "\uF015" : "\uE88A";
                _view.SelectedLocaleConferma.Text = SelectedLocale.NomeAttività;
                _view.selectedScontoIcon.Text = Device.RuntimePlatform == "Android" ? "\uF06B" : "\uE8B1";
                // Discount text is chosen in this order: the alternative discount if one is set,
                // then the text discount if it is not blank, then the percentage. Example:
                // ScontoPercentuale 20 with neither of the others set shows "20%".
                if (SelectedPasto.ScontoAlternativo != SCONTO_ALTERNATIVO.Undefined)
                {
                    _view.selectedSconto.Text = SelectedPasto.ScontoAlternativo.Stringify();
                }
                else if (!string.IsNullOrWhiteSpace(SelectedPasto.ScontoTestuale))
                {
                    _view.selectedSconto.Text = SelectedPasto.ScontoTestuale;
                }
                else
                {
                    _view.selectedSconto.Text = SelectedPasto.ScontoPercentuale.ToString() + "%";
                }

                // Copies the venue's Instagram value, trimmed, to the clipboard so the user can
                // paste it when sharing.
                CrossClipboard.Current.SetText(SelectedLocale.Instagram.Trim());
                SetCondivisioneLayout();
                _view.LocaleLayout.IsVisible = false;
                _view.ConfermaLayout.IsVisible = true;
                _view.loginLoader.IsVisible = false;
                // The summary label and finish button stay hidden until Share completes.
                _view.riepilogoCondivisioneLabel.IsVisible = false;
                _view.fineButton.IsVisible = false;
            }
            catch (Exception exc)
            {
                await _view.DisplayAlert(Lang.Error, exc.Message, "Ok");
                this.ToAcceptPic(null, null);
            }
        }

        /// <summary>
        /// Hides the confirmation step behind the loader while the story record is built and saved
        /// on a background thread. If saving fails, the user gets an error and returns to the
        /// sharing layout.
        /// </summary>
        public async void Share()
        {
            try
            {
                _view.ConfermaLayout.IsVisible = false;
                _view.loginLoader.IsVisible = true;

                await Task.Run(() =>
                {
                    // One UtcNow value feeds IDStoria (as a timestamp string), Timestamp and
                    // Giorno, so the three always agree.
                    var timestampDT = DateTime.UtcNow;
                    var timestampString = timestampDT.GetTimestamp().ToString();

                    // The user name is encrypted with the user's Id as the second argument.
                    // Immagine is set to a fixed "-".
                    var storiaLoader = new StoriaLoader()
                    {
                        IDUtente = DorteTecModel.Instance.DBUtenti.CurrentCliente.Id,
                        IDLocale = SelectedLocale.IdLocale,
                        IDStoria = timestampString,
                        NazioneLocale = SelectedLocale.Nazione,
                        LocalitaLocale = SelectedLocale.Localita,
                        NomeLocale = SelectedLocale.NomeAttività,
                        InstagramLocale = SelectedLocale.Instagram,
                        IdPasto = SelectedPasto.Id,
                        ScontoPercentuale = SelectedPasto.ScontoPercentuale,
                        ScontoAlternativo = SelectedPasto.ScontoAlternativo,
                        ScontoTestuale = SelectedPasto.ScontoTestuale,
                        ScontoAsString = SelectedPasto.GetScontoAsString(),
                        NomeUtente = Crypto.Encrypt(DorteTecModel.Instance.DBUtenti.CurrentCliente.NomeUtente, DorteTecModel.Instance.DBUtenti.CurrentCliente.Id),
                        TipoPasto = SelectedPasto.TipoPasto,
                        Timestamp = timestampDT.GetTimestamp(),
                        Immagine = "-",
                        Giorno = timestampDT.GetGiorno()
                    };

                    DorteTecModel.Instance.DBStorie.CreateStoriaLoader(storiaLoader);
                });

                // Once saving succeeds, the confirmation returns with the summary and finish
                // button visible.
                _view.ConfermaLayout.IsVisible = true;
                _view.loginLoader.IsVisible = false;
                _view.riepilogoCondivisioneLabel.IsVisible = true;
                _view.fineButton.IsVisible = true;
            }
            catch (Exception exc)
            {
                await _view.DisplayAlert(Lang.Error, Lang.SharePhotoFailed, "Ok");
                this.ToAcceptPic(null, null);
            }
        }

        public async void TakeVideo()
        {
        }

        /// <summary>
        /// Both the menu and the profile handlers open ProfilePage(false) as a modal inside a
        /// NavigationPage.
        /// </summary>
        private async void ToMenu(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(false)));
        }

        public async void ToProfile(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(false)));
        }

        private void Indietro(object sender, EventArgs e)
        {
            this.OnBackPressed();
        }

        /// <summary>
        /// Checks layouts in order. From the venue list it returns to the photo layout. From the
        /// confirmation it pops the modal if opened from a detail page, otherwise it returns to the
        /// venue list. From the photo layout it pops only when opened from a detail page. Any other
        /// state does nothing.
        /// </summary>
        public async void OnBackPressed()
        {
            if (_view.LocaleLayout.IsVisible)
            {
                this.SetFotoLayout();
            }
            else if (_view.ConfermaLayout.IsVisible)
            {
                if (_isFromDettaglio)
                {
                    await _view.Navigation.PopModalAsync();
                }
                else
                {
                    this.ToLocaleSelection();
                }
            }
            else if (_view.FotoLayout.IsVisible && _isFromDettaglio)
            {
                await _view.Navigation.PopModalAsync();
            }
        }

        public bool IsFromDettaglio()
        {
            return _isFromDettaglio;
        }

        /// <summary>
        /// Returns null, because this controller holds no media file.
        /// </summary>
        public MediaFile GetCurrentMediaFile()
        {
            return null;
        }

        public void TakeNewMediaFile()
        {
        }

        public async void TakePic()
        {
        }

        public async void TakeFromGallery()
        {
        }

        public async void ShowCurrentMediaFile()
        {
        }
    }
}
