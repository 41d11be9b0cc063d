/*
 * Drives the team-side detail page for one venue, filling `TeamDettaglioLocalePage` from a
 * `Locale` record and handling its buttons. A customer flow starts with `InitByCliente`, which
 * fetches the record by id, country and locality; an owner flow starts with `InitByRistoratore`,
 * which uses the model's current venue. Both paths set `_idLocale` and `_isRistoratore`, then call
 * `Init`, which builds `Current`, binds the header fields and ends in `SwitchToSconti`.
 * `SwitchToSconti` re-reads the record through `Update` and then rebuilds the per-day discount
 * rows with `PopulateSconti`. `Load` and `SwitchToSconti` share the loader and section visibility
 * flags, so `Load` is called first to show the spinner.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Clipboard;
using Plugin.Connectivity;
using Plugin.Messaging;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services.Interfaces;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using DorteTec.Views.Team;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorteTec.Controller.Team
{
    public class TeamDettaglioLocaleController : IDettaglioLocaleController
    {
        /// <summary>
        /// Set by either Init entry point; `Update`, `CopiaDeepLink` and `ToScatta` use it to
        /// address the venue.
        /// </summary>
        private string _idLocale;
        /// <summary>
        /// True in owner mode. It selects the data source in `Update`, and it decides whether
        /// `ToMenu`, the `Init` error path and `OnBackPressed` navigate.
        /// </summary>
        private bool _isRistoratore;

        /// <summary>
        /// Holds the last values shown on the page; `Update` compares fresh database values against
        /// it and overwrites only those that differ.
        /// </summary>
        public DettaglioLocaleViewModel Current { get; set; }
        public DettaglioLocalePage View { get; set; }
        public TeamDettaglioLocalePage TeamView { get; set; }

        public TeamDettaglioLocaleController(TeamDettaglioLocalePage view)
        {
            this.TeamView = view;
        }

        #region Inizializzazione


        public async void InitByCliente(string idLocale, string localita, string nazione)
        {
            try
            {
                // Shows the loader and hides the content sections until `SwitchToSconti` reveals
                // them again.
                this.Load();

                this._idLocale = idLocale;
                this._isRistoratore = false;

                this.TeamView.clienteButtonsLayout.IsVisible = true;

                // With no connection, the venue is never queried: the user sees the no-internet
                // alert and the modal page is closed.
                if (CrossConnectivity.Current.IsConnected)
                {
                    Locale locale = null;
                    // The database lookup runs off the UI thread; the closure writes `locale`,
                    // which is read once the await resumes.
                    await Task.Run(() => { locale = DorteTecModel.Instance.DBLocali.Get(idLocale, nazione, localita); });

                    if (locale != null)
                    {
                        Init(locale);
                    }
                    else
                    {
                        await this.TeamView.DisplayAlert(Lang.Error, "", "Ok");
                        await this.TeamView.Navigation.PopModalAsync();
                    }
                }
                else
                {
                    await this.TeamView.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    await this.TeamView.Navigation.PopModalAsync();
                }
            }
            catch (Exception e)
            {
                await this.TeamView.DisplayAlert(Lang.Error, "", "Ok");
                await this.TeamView.Navigation.PopModalAsync();
            }
        }

        public async void InitByRistoratore()
        {
            try
            {
                this.Load();

                // Owner mode performs no connectivity check and no query; it reads the venue
                // already held in `DBLocali.CurrentLocale`.
                this._idLocale = DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale;
                this._isRistoratore = true;

                // Owners get no customer action buttons and no back arrow. The toolbar menu button
                // shows a platform-specific settings glyph, and the title is a fixed string.
                this.TeamView.clienteButtonsLayout.IsVisible = false;
                this.TeamView.TopToolbar.indietroButton.IsVisible = false;
                this.TeamView.TopToolbar.menu.Text = Device.RuntimePlatform == "Android" ? "\uf013" : "\ue8b8";
                this.TeamView.TopToolbar.title.Text = "Il tuo locale";

                Init(DorteTecModel.Instance.DBLocali.CurrentLocale);
            }
            catch (Exception e)
            {
                await this.TeamView.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Shared by both entry points. It expects `locale` to be non-null and wires the toolbar
        /// handlers with `+=` on each call.
        /// </summary>
        public async void Init(Locale locale)
        {
            try
            {
            string immagine = "";
            string instagramLocale = "";

            // Each icon gets one glyph code on Android and a different one on other platforms; the
            // codes are taken as given.
            this.TeamView.condividiIcona.Text = Device.RuntimePlatform == "Android" ? "\uf1e0" : "\ue6b8";
            this.TeamView.dettaglioIconaFasciaPrezzo.Text = Device.RuntimePlatform == "Android" ? "\uf4c0" : "\uef63";
            this.TeamView.dettaglioIconaCategoria.Text = Device.RuntimePlatform == "Android" ? "\uf015" : "\ue88a";
            this.TeamView.dettaglioIconaTipoCucina.Text = Device.RuntimePlatform == "Android" ? "\uf2e7" : "\ue561";
            this.TeamView.dettaglioIconaIndirizzo.Text = Device.RuntimePlatform == "Android" ? "\uf3c5" : "\ue0c8";
            this.TeamView.scattaIcon.Text = Device.RuntimePlatform == "Android" ? "\uf560" : "\ue53f";
            this.TeamView.chiamaIcon.Text = Device.RuntimePlatform == "Android" ? "\uf879" : "\ue61d";
            this.TeamView.trovaIcon.Text = Device.RuntimePlatform == "Android" ? "\uf277" : "\ue55b";


            // The image and the Instagram value come from separate lookups keyed by `IdLocale`,
            // run on a background thread before the view model is built.
            await Task.Run(() =>
            {
                immagine = DorteTecModel.Instance.DBLocali.GetImmagine(locale.IdLocale);
                instagramLocale = DorteTecModel.Instance.DBLocali.GetInstagramLocale(locale.IdLocale);
            });

            // The day, menu and story collections start empty. `Update`, reached through
            // `SwitchToSconti`, fills the day lists through `ToViewModels`.
            this.Current = new DettaglioLocaleViewModel()
            {
                Immagine = immagine,
                Instagram = instagramLocale,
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
                PastiLunedi = new System.Collections.ObjectModel.ObservableCollection<PastoViewModel>(),
                PastiMartedi = new System.Collections.ObjectModel.ObservableCollection<PastoViewModel>(),
                PastiMercoledi = new System.Collections.ObjectModel.ObservableCollection<PastoViewModel>(),
                PastiGiovedi = new System.Collections.ObjectModel.ObservableCollection<PastoViewModel>(),
                PastiVenerdi = new System.Collections.ObjectModel.ObservableCollection<PastoViewModel>(),
                PastiSabato = new System.Collections.ObjectModel.ObservableCollection<PastoViewModel>(),
                PastiDomenica = new System.Collections.ObjectModel.ObservableCollection<PastoViewModel>(),
                Menu = new System.Collections.ObjectModel.ObservableCollection<string>(),
                Storie = new System.Collections.ObjectModel.ObservableCollection<StoriaViewModel>(),
                StorieSet = new System.Collections.ObjectModel.ObservableCollection<StorieSetViewModel>(),
            };



            this.TeamView.TopToolbar.menu.Clicked += ToMenu;

            // Tapping the toolbar title scrolls the page's main scroll view back to the top with
            // animation.
            var g = new TapGestureRecognizer();
            g.Tapped += (s, e) => { this.TeamView.baseLayout.ScrollToAsync(0, 0, true); };
            this.TeamView.TopToolbar.title.GestureRecognizers.Add(g);

            this.TeamView.TopToolbar.indietroButton.Clicked += Back;
            this.TeamView.dettaglioImmagine.Source = Current.Immagine;
            this.TeamView.dettaglioNomeAttività.Text = Current.Nome;
            this.TeamView.dettaglioCategoria.Text = Current.CategorieAttivita;
            this.TeamView.dettaglioFasciaPrezzo.Text = Current.FasciaPrezzo;
            this.TeamView.dettaglioTipoCucina.Text = Current.TipiCucina;
            // The address line is "locality, street", using the display form of the street from
            // `GetIndirizzoForView`.
            this.TeamView.dettaglioIndirizzo.Text = $"{Current.Localita}, {Current.Via}";

            // A venue with no price band hides that whole row, not just its text.
            if (string.IsNullOrWhiteSpace(Current.FasciaPrezzo))
            {
                this.TeamView.dettaglioFasciaPrezzoLayout.IsVisible = false;
            }

            if (string.IsNullOrWhiteSpace(Current.Instagram))
            {
                this.TeamView.instagramIcona.IsVisible = false;
            }

            // In the Admin app version, the customer buttons and back arrow are shown even in
            // owner mode. This overrides the hiding done in `InitByRistoratore`; `OnBackPressed`
            // also lets Admin pop.
            if (Models.DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                this.TeamView.clienteButtonsLayout.IsVisible = true;
                this.TeamView.TopToolbar.indietroButton.IsVisible = true;
            }

            // Called with null sender and args because it is also used as an event handler. It
            // performs the first data refresh and builds the discount rows.
            SwitchToSconti(null, null);            
            }
            catch (Exception ex)
            {
                await this.TeamView.DisplayAlert(Lang.Error, "", "Ok");
                // The modal is popped only in customer mode, matching the two entry points' error
                // handling.
                if (!this._isRistoratore)
                {
                    await this.TeamView.Navigation.PopModalAsync();
                }
            }
        }

        #endregion

        #region Gestione Dettaglio


        #region Update dei dati dal Database
        /// <summary>
        /// Reloads the venue and copies changed fields into `Current`. On the normal path it has no
        /// `await`, so when run inside `Task.Run` it finishes before that task completes. All
        /// exceptions are swallowed, so a failed refresh leaves `Current` unchanged.
        /// </summary>
        private async void Update()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await this.TeamView.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }

                Locale locale;

                if (this._isRistoratore)
                {
                    // In owner mode, the model's current venue is refreshed first, and then that
                    // refreshed instance is read.
                    DorteTecModel.Instance.DBLocali.UpdateCurrentLocale();

                    locale = DorteTecModel.Instance.DBLocali.CurrentLocale;
                }
                else
                {
                    // The customer lookup uses the country and locality already in `Current`, that
                    // is, the values from the previous load, before they are updated below.
                    locale = DorteTecModel.Instance.DBLocali.Get(this._idLocale, Current.Nazione, Current.Localita);
                }

                var immagine = DorteTecModel.Instance.DBLocali.GetImmagine(locale.IdLocale);
                var instagramLocale = DorteTecModel.Instance.DBLocali.GetInstagramLocale(locale.IdLocale);

                // Each scalar field is overwritten only when it differs. `Nazione` and `Telefono`
                // are not refreshed here and keep the values set in `Init`.
                if (Current.Immagine != immagine)
                {
                    Current.Immagine = immagine;
                }

                if (Current.Instagram != instagramLocale)
                {
                    Current.Instagram = instagramLocale;
                }

                if (Current.Nome != locale.NomeAttività)
                {
                    Current.Nome = locale.NomeAttività;
                }

                string categorieAttivita = locale.GetCategorieAttivitaView();
                if (Current.CategorieAttivita != categorieAttivita)
                {
                    Current.CategorieAttivita = categorieAttivita;
                }

                string tipiCucina = locale.GetTipiCucinaView();
                if (Current.TipiCucina != tipiCucina)
                {
                    Current.TipiCucina = tipiCucina;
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


                // `ToViewModels` is handed each day's existing collection, so the lists created in
                // `Init` are kept and filled in place rather than replaced.
                locale.Pasti.ToViewModels(GIORNO.Lun, Current.PastiLunedi);
                locale.Pasti.ToViewModels(GIORNO.Mar, Current.PastiMartedi);
                locale.Pasti.ToViewModels(GIORNO.Mer, Current.PastiMercoledi);
                locale.Pasti.ToViewModels(GIORNO.Gio, Current.PastiGiovedi);
                locale.Pasti.ToViewModels(GIORNO.Ven, Current.PastiVenerdi);
                locale.Pasti.ToViewModels(GIORNO.Sab, Current.PastiSabato);
                locale.Pasti.ToViewModels(GIORNO.Dom, Current.PastiDomenica);
            }
            catch (Exception e)
            {

            }
        }
        #endregion

        #region Storie
        private void GetStorie(Locale locale)
        {
        }
        #endregion

        #region Condividi

        public async void CopiaDeepLink()
        {
            // The link is built from the venue's country, locality and id through the
            // `GetDynamicLink` extension on the country string.
            var link = Current.Nazione.GetDynamicLink(Current.Localita, this._idLocale);

            CrossClipboard.Current.SetText(link);

            // iOS confirms the copy with a modal alert; other platforms use the platform
            // `IMessage` service's long toast.
            if (Device.RuntimePlatform == "iOS")
            {
                await this.TeamView.DisplayAlert(Lang.Share, Lang.PastedLink, "Ok");
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert(Lang.PastedLink);
            }
        }
        #endregion

        #region Bottoni della View
        public async void ToInstagramLocale()
        {
            try
            {
                // `Launcher.OpenAsync` receives the stored Instagram value directly as the URI.
                // Failures, such as an empty or invalid value, are silently ignored.
                await Launcher.OpenAsync(this.Current.Instagram);
            }
            catch (Exception e)
            {

            }
        }

        public async void ToChiama()
        {
            try
            {
                var phoneCallTask = CrossMessaging.Current.PhoneDialer;
                // When the device cannot place calls, the number itself is shown in the alert so
                // the user can still read it; a null number shows as empty.
                if (phoneCallTask.CanMakePhoneCall)
                    phoneCallTask.MakePhoneCall(Current.Telefono, Current.Nome);
                else
                    await this.TeamView.DisplayAlert(Lang.Error, Current.Telefono ?? "", "Ok");
            }
            catch (Exception e)
            {
                await this.TeamView.DisplayAlert(Lang.PhoneCallError, "", "Ok");
            }
        }

        public async void ToMappa()
        {
            try
            {
                // The map query uses country, street address and locality. The street comes from
                // the location form of the address (`GetIndirizzoForLocation`), which can differ
                // from the display form shown on the page.
                var placemark = new Placemark
                {
                    CountryName = Current.Nazione,
                    AdminArea = null,
                    Thoroughfare = Current.Indirizzo,
                    Locality = Current.Localita,
                };

                // The same location-form address is used as the label of the map pin.
                var options = new MapLaunchOptions { Name = Current.Indirizzo };

                await Map.OpenAsync(placemark, options);
            }
            catch (Exception e)
            {
                await this.TeamView.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Opens the camera page only when today's list has at least one entry and none of them is
        /// "Nessuno". For example, a Monday list of [lunch, "Nessuno"] gives `found` = false, and
        /// an empty list also gives false.
        /// </summary>
        public async void ToScatta()
        {
            var oggi = DateTime.Now.GetGiorno();

            bool found = false;
            // Any day value outside the seven cases leaves `found` false, so the no-discount alert
            // is shown.
            switch (oggi)
            {
                case GIORNO.Lun:
                    found = (Current.PastiLunedi != null && Current.PastiLunedi.Count > 0 && !Current.PastiLunedi.Any(x => x.TipoPasto == "Nessuno"));
                    break;
                case GIORNO.Mar:
                    found = (Current.PastiMartedi != null && Current.PastiMartedi.Count > 0 && !Current.PastiMartedi.Any(x => x.TipoPasto == "Nessuno"));
                    break;
                case GIORNO.Mer:
                    found = (Current.PastiMercoledi != null && Current.PastiMercoledi.Count > 0 && !Current.PastiMercoledi.Any(x => x.TipoPasto == "Nessuno"));
                    break;
                case GIORNO.Gio:
                    found = (Current.PastiGiovedi != null && Current.PastiGiovedi.Count > 0 && !Current.PastiGiovedi.Any(x => x.TipoPasto == "Nessuno"));
                    break;
                case GIORNO.Ven:
                    found = (Current.PastiVenerdi != null && Current.PastiVenerdi.Count > 0 && !Current.PastiVenerdi.Any(x => x.TipoPasto == "Nessuno"));
                    break;
                case GIORNO.Sab:
                    found = (Current.PastiSabato != null && Current.PastiSabato.Count > 0 && !Current.PastiSabato.Any(x => x.TipoPasto == "Nessuno"));
                    break;
                case GIORNO.Dom:
                    found = (Current.PastiDomenica != null && Current.PastiDomenica.Count > 0 && !Current.PastiDomenica.Any(x => x.TipoPasto == "Nessuno"));
                    break;
            }


            if (found)
            {
                // The camera page receives the same id, country and locality used to identify the
                // venue here.
                await this.TeamView.Navigation.PushModalAsync(new NavigationPage(new TeamClienteCameraPage(this._idLocale, Current.Nazione, Current.Localita)));
            }
            else
            {
                await this.TeamView.DisplayAlert("Ops!", Lang.NoDiscountToday, "Ok");
            }
        }

        private async void ToMenu(object sender, EventArgs e)
        {
            // The connectivity check runs before the mode check, so owners offline also get the
            // alert even though nothing would open.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await this.TeamView.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                return;
            }

            try
            {
                // Only customers open the profile page, so `ProfilePage` always receives false
                // here; in owner mode the menu tap does nothing after the check.
                if (!this._isRistoratore)
                {
                    await this.TeamView.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(this._isRistoratore)));
                }
            }
            catch (Exception) { }
        }
        #endregion

        /// <summary>
        /// Refreshes the page after the venue changes. It re-runs `Update`, rebinds the header
        /// labels, then calls `SwitchToSconti`, which runs `Update` a second time before rebuilding
        /// the rows. The Instagram icon and price-row visibility set in `Init` are not re-evaluated
        /// here.
        /// </summary>
        public async void HandleUpdatedLocale()
        {
            this.Load();
            await Task.Run(() => { Update(); });

            this.TeamView.dettaglioImmagine.Source = Current.Immagine;
            this.TeamView.dettaglioNomeAttività.Text = Current.Nome;
            this.TeamView.dettaglioFasciaPrezzo.Text = Current.FasciaPrezzo;
            this.TeamView.dettaglioCategoria.Text = Current.CategorieAttivita;
            this.TeamView.dettaglioTipoCucina.Text = Current.TipiCucina;
            this.TeamView.dettaglioIndirizzo.Text = $"{Current.Localita}, {Current.Via}";

            SwitchToSconti(null, null);
        }

        #endregion

        /// <summary>
        /// Pairs with `SwitchToSconti`: this shows the spinner and hides the image, info and
        /// discount sections.
        /// </summary>
        public void Load()
        {
            this.TeamView.stackLoader.IsVisible = true;
            this.TeamView.dettaglioImmagine.IsVisible = false;
            this.TeamView.stackInfoDettaglio.IsVisible = false;
            this.TeamView.stackScontiDettaglio.IsVisible = false;
        }

        /// <summary>
        /// Public so it can serve as a UI event handler; the parameters are not used.
        /// </summary>
        public async void SwitchToSconti(object sender, EventArgs e)
        {
            try
            {
                // The image and info sections become visible at once. The discount section is
                // hidden again right after, so only the spinner marks it as loading until the rows
                // are rebuilt.
                this.TeamView.dettaglioImmagine.IsVisible = true;
                this.TeamView.stackInfoDettaglio.IsVisible = true;
                this.TeamView.stackScontiDettaglio.IsVisible = true;

                this.TeamView.stackLoader.IsVisible = true;
                this.TeamView.stackScontiDettaglio.IsVisible = false;

                // `Update` completes inside this task on its normal path, so `PopulateSconti`
                // reads filled day lists.
                await Task.Run(() => { Update(); });
                PopulateSconti();

                this.TeamView.stackLoader.IsVisible = false;

                this.TeamView.stackScontiDettaglio.IsVisible = true;
            }
            catch (Exception ex)
            {
                await this.TeamView.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// For each weekday, clears that day's container and adds one row per `PastoViewModel`.
        /// Clearing first avoids duplicated rows when the page is refreshed. An empty day list
        /// leaves its container empty.
        /// </summary>
        private void PopulateSconti()
        {
            this.TeamView.stackLunedi.Children.Clear();
            foreach (var pasto in Current.PastiLunedi)
            {
                this.TeamView.stackLunedi.Children.Add(GetPastoLine(pasto));
            }

            this.TeamView.stackMartedi.Children.Clear();
            foreach (var pasto in Current.PastiMartedi)
            {
                this.TeamView.stackMartedi.Children.Add(GetPastoLine(pasto));
            }

            this.TeamView.stackMercoledi.Children.Clear();
            foreach (var pasto in Current.PastiMercoledi)
            {
                this.TeamView.stackMercoledi.Children.Add(GetPastoLine(pasto));
            }

            this.TeamView.stackGiovedi.Children.Clear();
            foreach (var pasto in Current.PastiGiovedi)
            {
                this.TeamView.stackGiovedi.Children.Add(GetPastoLine(pasto));
            }

            this.TeamView.stackVenerdi.Children.Clear();
            foreach (var pasto in Current.PastiVenerdi)
            {
                this.TeamView.stackVenerdi.Children.Add(GetPastoLine(pasto));
            }

            this.TeamView.stackSabato.Children.Clear();
            foreach (var pasto in Current.PastiSabato)
            {
                this.TeamView.stackSabato.Children.Add(GetPastoLine(pasto));
            }

            this.TeamView.stackDomenica.Children.Clear();
            foreach (var pasto in Current.PastiDomenica)
            {
                this.TeamView.stackDomenica.Children.Add(GetPastoLine(pasto));
            }
        }

        /// <summary>
        /// Builds one horizontal row per meal entry with a centered label. The theme colors are
        /// read from application resources by key, so `TertiaryTextColor` and `PrimaryColor` must
        /// be defined there.
        /// </summary>
        private StackLayout GetPastoLine(PastoViewModel pasto)
        {
            StackLayout res = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };

            // A "Nessuno" entry is shown with the localized no-discount text in the tertiary color
            // instead of its `Sconto` value.
            if (pasto.TipoPasto == "Nessuno")
            {
                res.Children.Add(new Label()
                {
                    Text = Lang.NoDiscount,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = (Color)Application.Current.Resources["TertiaryTextColor"],
                });
            }
            else
            {
                res.Children.Add(new Label()
                {
                    Text = pasto.Sconto,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = (Color)Application.Current.Resources["PrimaryColor"],
                });
            }

            return res;
        }

        /// <summary>
        /// Back navigation is allowed for customers, and for owners only in the Admin version. A
        /// non-Admin owner page ignores back presses.
        /// </summary>
        public async void OnBackPressed()
        {
            if (!_isRistoratore || DorteTecModel.Instance.AppVersion == AppVersion.Admin)
            {
                await this.TeamView.Navigation.PopModalAsync();
            }
        }
        /// <summary>
        /// Event-handler adapter wired to the toolbar back button in `Init`.
        /// </summary>
        public void Back(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        public void ToPrenota()
        {
        }

        public void Preferito()
        {
        }


    }
}
