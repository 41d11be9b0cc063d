/*
 * Drives the customer home screen: it binds observable lists of venue view models to the page's
 * carousels and lists, loads the venues for the current area on a background thread, and then
 * rebuilds every list on the main thread. Init wires the controls and handlers, resolves the
 * position and then calls FirstUpdate, which checks the app version before it calls Update and
 * builds the cuisine filter strip. The lunch, aperitivo and dinner lists each keep their own
 * ordering, which paired checkboxes change and which rebuilds only that list. A timer advances the
 * featured carousel, and ToLoad, ToHome and ToNoLocali switch between the loading, home and
 * no-venues states.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace DorteTec.Controller
{
    public class ClienteHomeController : BaseController<ClienteHomePage>, DorteTec.Controller.Interfaces.IClienteHomeController
	{
        //Observable Collections per il caricamento 
        ObservableCollection<LocaleViewModel> inEvidenzaViewModels, popolariViewModels, preferitiViewModels, cucineViewModels;

        /// <summary>
        /// Section lists bound once in Init and refilled in place by the Manage methods, so the
        /// views see Clear/Add notifications instead of a new instance. Most of them end with an
        /// "IGNORE" placeholder entry that ToDettaglio refuses to open.
        /// </summary>
        ObservableCollection<LocaleViewModel> allLocaleDistanzaViewModels, allLocaleScontoViewModels, omaggiViewModels;
        /// <summary>
        /// The three meal lists are capped at 50 real entries, and the tomorrow list at 80; each
        /// one is rebuilt by its own Manage method.
        /// </summary>
        ObservableCollection<LocaleViewModel> pranzoViewModels, aperitivoViewModels, cenaViewModels, domaniViewModels;

        /// <summary>
        /// Fires every 1600 ms with AutoReset, but AutoScrollInEvidenza only moves the carousel on
        /// every other tick.
        /// </summary>
        System.Timers.Timer inEvidenzaTimer;
        /// <summary>
        /// Stays false until the timer's first tick, which only sets it. This delays the first
        /// carousel move by one interval.
        /// </summary>
        bool firstInEvidenza;
        /// <summary>
        /// Area name passed to the venue and popular queries in Update. It is set from the picker,
        /// from the first known area in Init, or by ManageAutoLocation when a position is
        /// available.
        /// </summary>
        string currentArea;
        /// <summary>
        /// Result of the last Localize call. It is separate from
        /// DorteTecModel.Instance.HasLocalized, which Update and ManageTutti read instead.
        /// </summary>
        bool hasLocalized;

        /// <summary>
        /// Current sort key for each meal list. Init sets all three to ScontoMigliore to match the
        /// checkboxes it checks by default.
        /// </summary>
        OrderBy OrdinamentoPranzo, OrdinamentoAperitivo, OrdinamentoCena;
        /// <summary>
        /// Alternates between 0 and 1 on each timer tick once firstInEvidenza is set, so the
        /// carousel advances only on ticks that find it at 1.
        /// </summary>
        int timerPostition;

        public ClienteHomeController(ClienteHomePage view) : base(view)
        {
            // Keeps the page in this class's own field; every method below reaches the page's
            // controls through _view.
            _view = view;
            inEvidenzaViewModels = new ObservableCollection<LocaleViewModel>();
            popolariViewModels = new ObservableCollection<LocaleViewModel>();
            preferitiViewModels = new ObservableCollection<LocaleViewModel>();
            cucineViewModels = new ObservableCollection<LocaleViewModel>();
            allLocaleDistanzaViewModels = new ObservableCollection<LocaleViewModel>();
            allLocaleScontoViewModels = new ObservableCollection<LocaleViewModel>();
            omaggiViewModels = new ObservableCollection<LocaleViewModel>();
            pranzoViewModels = new ObservableCollection<LocaleViewModel>();
            aperitivoViewModels = new ObservableCollection<LocaleViewModel>();
            cenaViewModels = new ObservableCollection<LocaleViewModel>();
            domaniViewModels = new ObservableCollection<LocaleViewModel>();

            // The timer is enabled here at construction, before Init binds the carousel. Early
            // ticks only flip the flags or move a carousel that has no items yet.
            inEvidenzaTimer = new System.Timers.Timer(1600);
            inEvidenzaTimer.Elapsed += AutoScrollInEvidenza;
            inEvidenzaTimer.AutoReset = true;
            inEvidenzaTimer.Enabled = true;
            firstInEvidenza = false;

            timerPostition = 0;

            hasLocalized = false;
        }

        /// <summary>
        /// Runs on a timer thread, so the Position change is marshalled to the main thread. Tick
        /// trace on Android: the first tick sets firstInEvidenza, the second sets timerPostition to
        /// 1, and the third advances the carousel and resets it to 0, so moves happen every 3200 ms
        /// starting at about 4800 ms.
        /// </summary>
        private void AutoScrollInEvidenza(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (firstInEvidenza)
            {
                if (timerPostition == 0)
                {
                    timerPostition = 1;
                    return;
                }

                // Wraps to the first item when the last one is showing. With 4 items, the
                // positions cycle 0,1,2,3,0.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_view.inEvidenzaCarousel.Position == inEvidenzaViewModels.Count - 1)
                    {
                        _view.inEvidenzaCarousel.Position = 0;
                    }
                    else
                    {
                        _view.inEvidenzaCarousel.Position = _view.inEvidenzaCarousel.Position + 1;
                    }
                });

                timerPostition = 0;
            }
            else
            {
                // On iOS the method calls itself at once. That inner pass sees the flag already
                // set and sets timerPostition to 1, so the first move comes on the very next tick,
                // at about 3200 ms instead of 4800 ms.
                firstInEvidenza = true;

                ////RICHIAMARE SELF SE IOS
                if(Device.RuntimePlatform == "iOS")
                    AutoScrollInEvidenza(null, null);
            }
        }

        /// <summary>
        /// Pauses the carousel auto-scroll. The check makes repeated calls harmless, and the tick
        /// counters keep their values for StartTimer.
        /// </summary>
        public void StopTimer()
        {
            if (inEvidenzaTimer.Enabled)
                inEvidenzaTimer.Enabled = false;
        }

        /// <summary>
        /// Resumes auto-scroll with the same interval; it does nothing if the timer is already
        /// running.
        /// </summary>
        public void StartTimer()
        {
            if (!inEvidenzaTimer.Enabled)
                inEvidenzaTimer.Enabled = true;
        }

        /// <summary>
        /// Entry point for the page. The loader is shown first, the controls and handlers are
        /// wired, the position is resolved before an area is chosen, and only then does FirstUpdate
        /// load the data. Every exception in the sequence ends in a generic error alert with an
        /// empty message.
        /// </summary>
        public async void Init()
        {
            ToLoad();

            _view.TopToolbar.indietroButton.IsVisible = false;

            try
            {
                // Icon glyphs differ by platform, so each icon label gets a separate Android and
                // non-Android code point.
                _view.doveSeiIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF3C5" : "\uE0C8";

                //Sorgente caricamento
                _view.inEvidenzaCarousel.ItemsSource = inEvidenzaViewModels;
                _view.popolariView.ItemsSource = popolariViewModels;
                _view.preferitiView.ItemsSource = preferitiViewModels;
                _view.AllLocaleView.ItemsSource = allLocaleDistanzaViewModels;
                _view.AllLocaleScontoView.ItemsSource = allLocaleScontoViewModels;
                _view.OmaggiView.ItemsSource = omaggiViewModels;
                _view.DomaniView.ItemsSource = domaniViewModels;

                //PRANZO
                _view.AllLocalePranzoView.ItemsSource = pranzoViewModels;
                OrdinamentoPranzo = OrderBy.ScontoMigliore;
                _view.pranzoOrderLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF0B0" : "\uEF4F";
                _view.chiudiOrdinaPranzoLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF00D" : "\uE5CD";
                _view.pranzoIconLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF291" : "\uF1F5";
                // The checkboxes get their initial state before their CheckedChanged handlers are
                // attached, so these assignments do not trigger a rebuild of the lunch list.
                _view.pranzoOrderByDistanzaCheckbox.IsChecked = false;
                _view.pranzoOrderByScontoCheckbox.IsChecked = true;
                _view.pranzoOrderByDistanzaCheckbox.CheckedChanged += PranzoByDistanzaSelected;
                _view.pranzoOrderByScontoCheckbox.CheckedChanged += PranzoByScontoSelected;
                _view.pranzoOrderFrame.IsVisible = false;
                _view.pranzoLoader.IsVisible = false;

                //APERITIVO
                _view.AllLocaleAperitivoView.ItemsSource = aperitivoViewModels;
                OrdinamentoAperitivo = OrderBy.ScontoMigliore;
                _view.aperitivoOrderLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF0B0" : "\uEF4F";
                _view.chiudiOrdinaAperitivoLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF00D" : "\uE5CD";
                _view.aperitivoIconLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF57B" : "\uE540";
                _view.aperitivoOrderByDistanzaCheckbox.IsChecked = false;
                _view.aperitivoOrderByScontoCheckbox.IsChecked = true;
                _view.aperitivoOrderByDistanzaCheckbox.CheckedChanged += AperitivoByDistanzaSelected;
                _view.aperitivoOrderByScontoCheckbox.CheckedChanged += AperitivoByScontoSelected;
                _view.aperitivoOrderFrame.IsVisible = false;
                _view.aperitivoLoader.IsVisible = false;

                //CENA
                _view.AllLocaleCenaView.ItemsSource = cenaViewModels;
                OrdinamentoCena = OrderBy.ScontoMigliore;
                _view.cenaOrderLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF0B0" : "\uEF4F";
                _view.chiudiOrdinaCenaLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF00D" : "\uE5CD";
                _view.cenaIconLabel.Text = Device.RuntimePlatform == Device.Android ? "\uF2E7" : "\uE56C";
                _view.cenaOrderByDistanzaCheckbox.IsChecked = false;
                _view.cenaOrderByScontoCheckbox.IsChecked = true;
                _view.cenaOrderByDistanzaCheckbox.CheckedChanged += CenaByDistanzaSelected;
                _view.cenaOrderByScontoCheckbox.CheckedChanged += CenaByScontoSelected;
                _view.cenaOrderFrame.IsVisible = false;
                _view.cenaLoader.IsVisible = false;

                // Taps on any venue list pass the tapped LocaleViewModel to ToDettaglio, which
                // skips the "IGNORE" placeholders.
                _view.ItemTapped = new Command(selectedItem => ToDettaglio((LocaleViewModel)selectedItem));
                _view.TopToolbar.indietroButton.Clicked += ToHome;
                _view.TopToolbar.menu.Clicked += ToMenu;

                //Controllo posizione
                await Localize();

                // Without a position the user must pick an area. The first area in the list
                // becomes the default, and the handler is attached only after SelectedItem is set,
                // so that default does not trigger a reload.
                if(!hasLocalized)
                {
                    currentArea = DorteTecModel.Instance.AllArea.First();

                    _view.cittaEntry.ItemsSource = DorteTecModel.Instance.AllArea;
                    _view.cittaEntry.SelectedItem = currentArea;
                    _view.cittaEntry.SelectedIndexChanged += SelectedCity;
                    _view.doveSeiLayout.IsVisible = true;
                }
                else
                {
                    _view.doveSeiLayout.IsVisible = false;
                }

                // Shows the home scroll view right away; FirstUpdate below fills the lists
                // afterwards, or switches to the no-venues view.
                ToHome(null, null);

                HideCucineResult();

                // During the tutorial the featured section stays hidden, and Update also keeps it
                // hidden while NeedsTutorial is true.
                if(DorteTecModel.Instance.NeedsTutorial)
                {
                    _view.tutorialLayout.IsVisible = true;

                    _view.inEvidenzaLayout.IsVisible = false;

                    var tutorialImmaginiList = new List<string>() { "Immagine1.png", "Immagine2.png", "Immagine3.png", "Immagine4.png", "Immagine5.png" };
                    _view.tutorialCarousel.ItemsSource = tutorialImmaginiList;

                    // Looping is turned off only on Android; on other platforms the carousel keeps
                    // its default Loop setting.
                    if(Device.RuntimePlatform == "Android")
                        _view.tutorialCarousel.Loop = false;

                    _view.tutorialCarousel.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                    _view.tutorialCarousel.HeightRequest = 220;
                    _view.tutorialCarousel.PeekAreaInsets = 0;

                    _view.tutorialCarousel.CurrentItemChanged += TutorialChanged;
                    // Called once by hand so that the first indicator button is highlighted before
                    // the user swipes.
                    TutorialChanged(null, null);
                }
                else
                {
                    _view.tutorialLayout.IsVisible = false;
                }

                // Not awaited, so Init continues with the token check and the deep link as soon as
                // FirstUpdate reaches its first pending await.
                FirstUpdate();

                // The token check uses the current customer's Id and is skipped when the Apple
                // sign-in gave no email; that case instead gets the warning at the end of Init.
                if(DorteTecModel.Instance.AppleLoginStatus != AppleLoginStatus.NoMail)
                {
                    await DorteTecModel.Instance.CheckFCMToken(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id, false);
                }

                //Gestisco Deep Link
                if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.LocalitaDeepLink) && !string.IsNullOrWhiteSpace(DorteTecModel.Instance.IdDeepLink) && !string.IsNullOrWhiteSpace(DorteTecModel.Instance.NazioneDeepLink))
                {
                    await _view.Navigation.PushModalAsync(new NavigationPage(new DettaglioLocalePage(DorteTecModel.Instance.IdDeepLink, DorteTecModel.Instance.LocalitaDeepLink, DorteTecModel.Instance.NazioneDeepLink, false)));

                    DorteTecModel.Instance.IdDeepLink = "";
                    DorteTecModel.Instance.DeepLink = "";
                    DorteTecModel.Instance.NazioneDeepLink = "";
                    DorteTecModel.Instance.LocalitaDeepLink = "";
                }

                await Services.Permissions.GetCamera();

                if (DorteTecModel.Instance.AppleLoginStatus == AppleLoginStatus.NoMail)
                {
                    await _view.DisplayAlert(Resources.Lang.Warning, Resources.Lang.IDAppleNoMailWarning, "Ok");
                }
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Runs UpdateLocation on a thread-pool thread so the UI stays responsive. Any exception
        /// counts as "not localized", and the method returns the stored flag.
        /// </summary>
        public async Task<bool> Localize()
        {
            await Task.Run(async () =>
            {
                try
                {
                    hasLocalized = await DorteTecModel.Instance.UpdateLocation();
                }
                catch (Exception ex)
                {
                    hasLocalized = false;
                }
            });

            return hasLocalized;
        }

        public bool HasLocalized()
        {
            return hasLocalized;
        }

        /// <summary>
        /// Changes currentArea only when a position is known. It uses the area of the locality
        /// matching CurrentLocation, or the base locality's area when no locality matches. Without
        /// a position, the area from the picker or from Init stays in place.
        /// </summary>
        public void ManageAutoLocation()
        {
            if (hasLocalized)
            {
                Localita localita = DorteTecModel.Instance.AllLocalita.GetLocalitaFromLocation(DorteTecModel.Instance.CurrentLocation);

                if (localita != null)
                {
                    currentArea = localita.Area;
                    return;
                }

                currentArea = DorteTecModel.Instance.DBLocalita.LocalitaBase.Area;
            }
        }

        /// <summary>
        /// Picker handler. It moves CurrentLocation to the chosen area's main town and then reloads
        /// everything through Update. It always ends by showing the home view, even after an error
        /// alert.
        /// </summary>
        async void SelectedCity(object sender, EventArgs e)
        {
            ToLoad();

            try
            {
                if (_view.cittaEntry.SelectedItem != null)
                {
                    if(CrossConnectivity.Current.IsConnected)
                    {
                        currentArea = (string)_view.cittaEntry.SelectedItem;

                        // If no main town is found, the alert is shown but Update still runs with
                        // the previous CurrentLocation and the newly chosen area.
                        Localita capoluogo = currentArea.GetCapoluogoArea();

                        if (capoluogo != null)
                        {
                            DorteTecModel.Instance.CurrentLocation = new Location(capoluogo.Latitudine, capoluogo.Longitudine);
                        }
                        else
                        {
                            await _view.DisplayAlert("Errore", "La località scelta non è stata trovata.", "Ok");
                        }

                        await Update();
                    }
                    else
                    {
                        await _view.DisplayAlert("Errore", "Connessione a internet assente.", "Ok");
                    }
                }
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert("Errore", ex.Message, "Ok");
            }

            ToHome(null, null);
        }

        /// <summary>
        /// Tap handler for a cuisine chip. The two blank padding chips have no name and are
        /// ignored. Otherwise it restyles the chips, filters in the background and shows at most 30
        /// results, or resets the chip when nothing matches.
        /// </summary>
        async void LoadCucineResult(CucinaFilterViewModel selectedItem)
        {
            if (!string.IsNullOrWhiteSpace(selectedItem.Nome))
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                    return;
                }

                // This overload with no arguments only switches the results area to its loader.
                // The cuisine filtering happens further down.
                LoadCucineResult();

                //Pulisco sempre la CollectionView
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _view.cucineResultView.ItemsSource = null;
                }

                // Resets every chip to the unselected style first, so only the tapped chip ends up
                // underlined and bold.
                foreach (CucinaFilterViewModel item in _view.cucineIconsView.ItemsSource)
                {
                    item.TextColor = (Color)(Xamarin.Forms.Color)Application.Current.Resources["SecondaryTextColor"];
                    item.TextDecorations = Xamarin.Forms.TextDecorations.None;
                    item.TextFontFamily = "SemiBold";
                }

                selectedItem.TextColor = (Color)(Xamarin.Forms.Color)Application.Current.Resources["PrimaryColor"];
                selectedItem.TextDecorations = Xamarin.Forms.TextDecorations.Underline;
                selectedItem.TextFontFamily = "Bold";

                // The filter runs off the UI thread. The extra 800 ms sleep keeps the loader
                // visible for at least that long.
                await Task.Run(() =>
                {
                    FilterByCucina(selectedItem);

                    Thread.Sleep(800);
                });

                if (cucineViewModels != null && cucineViewModels.Count > 0)
                {
                    var risultati = new List<LocaleViewModel>();

                    // Results are sorted nearest-first when this controller has a position, and by
                    // best discount otherwise. In both cases only the first 30 are kept, and a
                    // placeholder is added after them.
                    if (hasLocalized)
                    {
                        risultati = cucineViewModels.Order(OrderBy.Distanza).ToList().Take(30).ToList();
                    }
                    else
                    {
                        risultati = cucineViewModels.Order(OrderBy.ScontoMigliore).ToList().Take(30).ToList();
                    }

                    risultati.Add(new LocaleViewModel() { Id = "IGNORE" });

                    _view.cucineResultView.ItemsSource = risultati;

                    ShowCucineResult();
                }
                else
                {
                    // When nothing matches, the chip text takes the background colour and loses
                    // its underline, and the results area is hidden.
                    selectedItem.TextColor = (Color)(Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                    selectedItem.TextDecorations = Xamarin.Forms.TextDecorations.None;

                    HideCucineResult();
                }
            }
        }

        /// <summary>
        /// Rebuilds cucineViewModels, replacing the field, from the venues already loaded for
        /// today, using the first filter criterion that is defined, checked in the order cuisine
        /// type, business category, meal type. For "Pizza", which sets both a type and a category,
        /// only the type is used. If all three are Undefined the field keeps its previous contents.
        /// Returns whether the field has any entries.
        /// </summary>
        bool FilterByCucina(CucinaFilterViewModel filter)
        {
            var today = DateTime.Now.GetGiorno();

            if (filter.TipoCucina != TIPO_CUCINA.Undefined)
            {
                cucineViewModels = DorteTecModel.Instance.AllLocale
                    .Where(x => x.TipiCucina.Contains(filter.TipoCucina))
                    .ToList()
                    .ToViewModels(DorteTecModel.Instance.CurrentLocation, today);
            }
            else if (filter.CategoriaAttivita != CATEGORIA_ATTIVITA.Undefined)
            {
                cucineViewModels = DorteTecModel.Instance.AllLocale
                    .Where(x => x.Categorie.Contains(filter.CategoriaAttivita))
                    .ToList()
                    .ToViewModels(DorteTecModel.Instance.CurrentLocation, today);
            }
            else if (filter.TipoPasto != TIPO_PASTO.Undefined)
            {
                cucineViewModels = DorteTecModel.Instance.AllLocale
                    .Where(i => i.Pasti.Any(x => x.TipoPasto == filter.TipoPasto))
                    .ToList()
                    .ToViewModels(DorteTecModel.Instance.CurrentLocation, today);

                // For the breakfast filter, each result's headline discount and icon are replaced
                // with its breakfast-specific values, so the result list shows the breakfast
                // offer.
                if(filter.TipoPasto == TIPO_PASTO.Colazione)
                {
                    foreach (var item in cucineViewModels)
                    {
                        item.MaxSconto = item.MaxScontoColazione;
                        item.PastoMaxSconto = item.IconaColazione;
                    }
                }
            }

            return cucineViewModels != null && cucineViewModels.Count() > 0;
        }

        /// <summary>
        /// Chips with an empty name take the background colour, which makes the trailing padding
        /// chips blend in. Named chips use the secondary colour.
        /// </summary>
        CucinaFilterViewModel CreateCucinaFilterViewModel(string nome, string immagine, TIPO_CUCINA tipoCucina, CATEGORIA_ATTIVITA categoriaAttivita, TIPO_PASTO tipoPasto, string textFontFamily)
        {
            return new CucinaFilterViewModel()
            {
                Nome = nome,
                Immagine = immagine,
                TipoCucina = tipoCucina,
                CategoriaAttivita = categoriaAttivita,
                TipoPasto = tipoPasto,
                BackgroundColor = (Color)(string.IsNullOrWhiteSpace(nome) ? (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"] : (Xamarin.Forms.Color)Application.Current.Resources["SecondaryColor"]),
                TextDecorations = Xamarin.Forms.TextDecorations.None, //sempre vuoto
                TextColor = (Color)(Xamarin.Forms.Color)Application.Current.Resources["SecondaryTextColor"],
                TextFontFamily = textFontFamily
            };
        }

        /// <summary>
        /// Runs the version check first; on any result other than Ok it loads nothing. Otherwise it
        /// calls Update, then offers each cuisine chip only if FilterByCucina finds matches for it.
        /// This leaves cucineViewModels holding the results of the last probe. It returns true in
        /// every case.
        /// </summary>
        public async Task<bool> FirstUpdate()
        {
            if(await CheckVersione())
            {
                await Update();

                var cucineViewModelsList = new ObservableCollection<CucinaFilterViewModel>();

                var sushi = CreateCucinaFilterViewModel("Sushi", "sushi.png", TIPO_CUCINA.Sushi, CATEGORIA_ATTIVITA.Undefined, TIPO_PASTO.Undefined, "SemiBold");

                if (FilterByCucina(sushi))
                    cucineViewModelsList.Add(sushi);

                var pizza = CreateCucinaFilterViewModel("Pizza", "pizza.png", TIPO_CUCINA.Pizza, CATEGORIA_ATTIVITA.Pizzeria, TIPO_PASTO.Undefined, "SemiBold");

                if (FilterByCucina(pizza))
                    cucineViewModelsList.Add(pizza);

                var cocktail = CreateCucinaFilterViewModel("Cocktail", "bar.png", TIPO_CUCINA.CocktailBar, CATEGORIA_ATTIVITA.Undefined, TIPO_PASTO.Undefined, "SemiBold");

                if (FilterByCucina(cocktail))
                    cucineViewModelsList.Add(cocktail);

                var poke = CreateCucinaFilterViewModel("Poke", "poke.png", TIPO_CUCINA.Poke, CATEGORIA_ATTIVITA.Undefined, TIPO_PASTO.Undefined, "SemiBold");

                if (FilterByCucina(poke))
                    cucineViewModelsList.Add(poke);

                var burger = CreateCucinaFilterViewModel("Burger", "hamburger.png", TIPO_CUCINA.Hamburger, CATEGORIA_ATTIVITA.Undefined, TIPO_PASTO.Undefined, "SemiBold");

                if (FilterByCucina(burger))
                    cucineViewModelsList.Add(burger);

                var dolci = CreateCucinaFilterViewModel(Lang.Colazione, "colazioneIconFilter.png", TIPO_CUCINA.Undefined, CATEGORIA_ATTIVITA.Undefined, TIPO_PASTO.Colazione, "SemiBold");

                if (FilterByCucina(dolci))
                    cucineViewModelsList.Add(dolci);

                // With no matching cuisine at all, the whole filter strip is hidden and no tap
                // command is assigned.
                if (cucineViewModelsList.Count < 1)
                {
                    _view.cucineLayout.IsVisible = false;
                }
                else
                {
                    // Two unnamed chips are appended after the real ones; LoadCucineResult ignores
                    // taps on them because their name is empty.
                    cucineViewModelsList.Add(CreateCucinaFilterViewModel("", "", TIPO_CUCINA.Undefined, CATEGORIA_ATTIVITA.Undefined, TIPO_PASTO.Undefined, "SemiBold"));
                    cucineViewModelsList.Add(CreateCucinaFilterViewModel("", "", TIPO_CUCINA.Undefined, CATEGORIA_ATTIVITA.Undefined, TIPO_PASTO.Undefined, "SemiBold"));

                    _view.cucineIconsView.ItemsSource = cucineViewModelsList;

                    _view.CucinaTapped = new Command(selectedItem => LoadCucineResult((CucinaFilterViewModel)selectedItem));
                }
            }

            return true;
        }

        /// <summary>
        /// Ok lets loading continue. Outdated shows the update alert and calls Init again, and that
        /// path reaches this check again through FirstUpdate, so the alert comes back for as long
        /// as the result stays Outdated. Any other result returns false with no message.
        /// </summary>
        public async Task<bool> CheckVersione()
        {
            var res = Services.Version.CheckVersion();

            switch(res)
            {
                case AppVersionCheckResult.Ok:
                    return true;
                case AppVersionCheckResult.Outdated:
                    await Application.Current.MainPage.DisplayAlert("Ops!", "Abbiamo introdotto un aggiornamento per il quale questa versione dell'applicazione risulta non più compatibile con il sistema. Per favore, aggiorna l'applicazione e riprova!", "Ok");

                    Init();
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Reloads venue data for currentArea and refreshes every section, then sets each section's
        /// visibility from how many entries it holds. The database reads run off the UI thread, but
        /// the collections are refilled on the main thread because they are bound to views.
        /// </summary>
        public async Task<bool> Update()
        {
            try
            {
                //Pulizia
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _view.inEvidenzaCarousel.ItemsSource = null;
                    _view.popolariView.ItemsSource = null;
                    _view.preferitiView.ItemsSource = null;
                    _view.AllLocaleScontoView.ItemsSource = null;
                    _view.AllLocaleView.ItemsSource = null;
                    _view.OmaggiView.ItemsSource = null;
                    _view.AllLocalePranzoView.ItemsSource = null;
                    _view.AllLocaleAperitivoView.ItemsSource = null;
                    _view.AllLocaleCenaView.ItemsSource = null;
                    _view.DomaniView.ItemsSource = null;
                }

                //Tutti
                if(CrossConnectivity.Current.IsConnected)
                {
                    await Task.Run(() =>
                    {
                        try
                        {
                            // Runs first so that the area queries below use the area matching the
                            // current position.
                            ManageAutoLocation();

                            GIORNO today = DateTime.Today.GetGiorno();

                            DorteTecModel.Instance.Pesi = DorteTecModel.Instance.DBLocali.GetPesi();
                            //Carico tutti i locali
                            DorteTecModel.Instance.AllLocale = DorteTecModel.Instance.DBLocali.GetAll("Italia", currentArea).Where(x => x.Pasti.Any(i => i.Giorni.Contains(today))).ToList();

                            //Carico quelli in evidenza
                            DorteTecModel.Instance.InEvidenza = DorteTecModel.Instance.DBLocali.GetAllInEvidenza("Italia");

                            //Carico quelli popolari
                            DorteTecModel.Instance.Popolari = DorteTecModel.Instance.DBLocali.GetAllPopolari("Italia", currentArea);

                            //Carico i preferiti
                            DorteTecModel.Instance.Preferiti = DorteTecModel.Instance.DBLocali.GetPreferiti(DorteTecModel.Instance.DBUtenti.CurrentCliente.Id);

                            // The collections are rebuilt on the main thread. Wait blocks this
                            // background task until that finishes, so the visibility checks after
                            // the await see the filled lists. Any exception in this block is
                            // caught and dropped, and the lists keep whatever they held at that
                            // point.
                            Device.InvokeOnMainThreadAsync(() =>
                            {
                                ManageTutti(today);

                                ManagePranzo(today);
                                ManageAperitivo(today);
                                ManageCena(today);
                            }).Wait();
                        }
                        catch (Exception ex)
                        {
                        }
                    });
                }
                else
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                }

                //In Evidenza
                if (inEvidenzaViewModels != null && inEvidenzaViewModels.Count > 0 && !DorteTecModel.Instance.NeedsTutorial)
                {
                    _view.inEvidenzaLayout.IsVisible = true;
                    _view.inEvidenzaCarousel.ItemsSource = inEvidenzaViewModels;
                }
                else
                {
                    _view.inEvidenzaLayout.IsVisible = false;
                }

                // ManageTutti caps the popular list at 10 and adds a placeholder after them, so
                // the section appears only when exactly 10 popular venues were matched (10 + 1 =
                // 11).
                if (popolariViewModels != null && popolariViewModels.Count() == 11)
                {
                    _view.popolariLayout.IsVisible = true;
                    _view.popolariView.ItemsSource = popolariViewModels;
                }
                else
                {
                    _view.popolariLayout.IsVisible = false;
                }

                // A count above 1 means at least one real favourite besides the trailing
                // placeholder.
                if (preferitiViewModels != null && preferitiViewModels.Count() > 1)
                {
                    _view.preferitiLayout.IsVisible = true;
                    _view.preferitiView.ItemsSource = preferitiViewModels;
                }
                else
                {
                    _view.preferitiLayout.IsVisible = false;
                }

                //Controllo posizione
                if (DorteTecModel.Instance.HasLocalized)
                {
                    _view.AllLocaleView.ItemsSource = allLocaleDistanzaViewModels;
                    _view.AllLocaleLayout.IsVisible = true;
                    _view.pranzoOrderLabel.IsVisible = true;
                    _view.aperitivoOrderLabel.IsVisible = true;
                    _view.cenaOrderLabel.IsVisible = true;
                }
                else
                {
                    _view.AllLocaleLayout.IsVisible = false;
                    _view.pranzoOrderLabel.IsVisible = false;
                    _view.aperitivoOrderLabel.IsVisible = false;
                    _view.cenaOrderLabel.IsVisible = false;
                }

                _view.AllLocaleScontoView.ItemsSource = allLocaleScontoViewModels;

                //Omaggi
                _view.OmaggiView.ItemsSource = omaggiViewModels;

                _view.AllLocalePranzoView.ItemsSource = pranzoViewModels;

                _view.AllLocaleAperitivoView.ItemsSource = aperitivoViewModels;

                _view.AllLocaleCenaView.ItemsSource = cenaViewModels;

                _view.DomaniView.ItemsSource = domaniViewModels;

                //ViewModels Mancanti
                int finalCount = inEvidenzaViewModels.Count + popolariViewModels.Count + allLocaleDistanzaViewModels.Count + allLocaleScontoViewModels.Count + omaggiViewModels.Count + pranzoViewModels.Count + aperitivoViewModels.Count + cenaViewModels.Count + domaniViewModels.Count;

                if (finalCount < 9)
                {
                    ToNoLocali();
                }
            }
            catch (Exception ex)
            {
                await _view.DisplayAlert(Lang.Error, ex.Message, "Ok");
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Builds the general sections. Featured, favourites and popular use view models built for
        /// every day (GIORNO.Tutti) and shuffled. The discount, distance and gifts lists use the
        /// given day, and the tomorrow list uses the next day's weekday. Each list is cleared
        /// before it is refilled.
        /// </summary>
        public void ManageTutti(GIORNO giorno)
        {
            var viewModels = DorteTecModel.Instance.AllLocale.ToViewModels(DorteTecModel.Instance.CurrentLocation, GIORNO.Tutti);

            // Shuffling gives featured and favourite venues a random order on each refresh,
            // because they are added in the order of this list.
            viewModels.Shuffle();

            inEvidenzaViewModels.Clear();
            preferitiViewModels.Clear();

            foreach (var item in viewModels)
            {
                if (DorteTecModel.Instance.InEvidenza != null && DorteTecModel.Instance.InEvidenza.Contains(item.Id))
                {
                    inEvidenzaViewModels.Add(item);
                }

                // At most 80 favourites are added before the placeholder.
                if (DorteTecModel.Instance.Preferiti != null && DorteTecModel.Instance.Preferiti.Contains(item.Id) && preferitiViewModels.Count() < 80)
                {
                    preferitiViewModels.Add(item);
                }
            }

            preferitiViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });

            if (DorteTecModel.Instance.Popolari != null)
            {
                popolariViewModels.Clear();

                // Popular venues follow the order of the Popolari id list, not the shuffled order.
                // Ids with no loaded venue are skipped, and the loop stops adding at 10.
                foreach (var popolare in DorteTecModel.Instance.Popolari)
                {
                    if (popolariViewModels.Count() < 10)
                    {
                        var pop = viewModels.Where(x => x.Id == popolare).FirstOrDefault();

                        if (pop != null)
                        {
                            popolariViewModels.Add(pop);
                        }
                    }
                }

                popolariViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
            }

            var locali = DorteTecModel.Instance.AllLocale.ToViewModels(DorteTecModel.Instance.CurrentLocation, giorno);

            allLocaleScontoViewModels.Clear();
            foreach (var item in locali.Order(OrderBy.ScontoMigliore))
            {
                // The check comes before Add, so at most 80 real entries are kept and the
                // placeholder makes 81.
                if (allLocaleScontoViewModels.Count >= 80)
                    break;

                allLocaleScontoViewModels.Add(item);
            }
            allLocaleScontoViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });

            //Controllo posizione
            if (DorteTecModel.Instance.HasLocalized)
            {
                allLocaleDistanzaViewModels.Clear();
                foreach (var item in locali.Order(OrderBy.Distanza))
                {
                    if (allLocaleDistanzaViewModels.Count >= 80)
                        break;

                    allLocaleDistanzaViewModels.Add(item);
                }
                allLocaleDistanzaViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
            }

            //Omaggi
            omaggiViewModels.Clear();
            foreach (var item in locali.Order(OrderBy.ScontoMigliore))
            {
                if (omaggiViewModels.Count >= 80)
                    break;

                // A venue counts as a gift offer when its best discount text has no percent sign.
                // For example, "20%" is skipped and any text without a "%" is kept.
                if (!item.MaxSconto.Contains("%"))
                {
                    omaggiViewModels.Add(item);
                }
            }
            omaggiViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });

            //Domani
            var nextDay = DateTime.Now.AddDays(1).GetGiorno();
            domaniViewModels.Clear();

            var domani = DorteTecModel.Instance.AllLocale.ToViewModels(DorteTecModel.Instance.CurrentLocation, nextDay);

            foreach (var item in domani.Order(OrderBy.ScontoMigliore))
            {
                if (domaniViewModels.Count >= 80)
                    break;

                domaniViewModels.Add(item);
            }
            domaniViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
        }

        /// <summary>
        /// Keeps the two lunch checkboxes mutually exclusive and never both unchecked; unchecking
        /// the only checked box checks it again. Setting the other box raises its CheckedChanged,
        /// so the sibling handler also runs UpdatePranzo before this one sets the new ordering; the
        /// later call here rebuilds with the chosen ordering.
        /// </summary>
        private void PranzoByScontoSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.pranzoOrderByScontoCheckbox.IsChecked)
            {
                _view.pranzoOrderByDistanzaCheckbox.IsChecked = false;
                OrdinamentoPranzo = OrderBy.ScontoMigliore;
            }
            else if (!_view.pranzoOrderByDistanzaCheckbox.IsChecked && !_view.pranzoOrderByScontoCheckbox.IsChecked)
            {
                _view.pranzoOrderByScontoCheckbox.IsChecked = true;
                OrdinamentoPranzo = OrderBy.ScontoMigliore;
            }

            UpdatePranzo();
        }

        /// <summary>
        /// Mirror of PranzoByScontoSelected for ordering by distance.
        /// </summary>
        private void PranzoByDistanzaSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.pranzoOrderByDistanzaCheckbox.IsChecked)
            {
                _view.pranzoOrderByScontoCheckbox.IsChecked = false;
                OrdinamentoPranzo = OrderBy.Distanza;
            }
            else if (!_view.pranzoOrderByDistanzaCheckbox.IsChecked && !_view.pranzoOrderByScontoCheckbox.IsChecked)
            {
                _view.pranzoOrderByDistanzaCheckbox.IsChecked = true;
                OrdinamentoPranzo = OrderBy.Distanza;
            }

            UpdatePranzo();
        }

        /// <summary>
        /// Hides the list, shows the loader and closes the sort panel, then rebuilds the lunch list
        /// synchronously on the UI thread. The list is reattached after an 800 ms pause, during
        /// which the loader stays visible.
        /// </summary>
        private async void UpdatePranzo()
        {
            _view.AllLocalePranzoView.IsVisible = false;
            _view.pranzoLoader.IsVisible = true;
            _view.pranzoOrderFrame.IsVisible = false;

            if (Device.RuntimePlatform == Device.iOS)
            {
                _view.AllLocalePranzoView.ItemsSource = null;
            }

            ManagePranzo(DateTime.Today.GetGiorno());

            await Task.Run(() => { Thread.Sleep(800); });

            _view.AllLocalePranzoView.ItemsSource = pranzoViewModels;
            _view.AllLocalePranzoView.IsVisible = true;
            _view.pranzoLoader.IsVisible = false;
        }

        /// <summary>
        /// Toggles the lunch sort panel; UpdatePranzo also closes it when the ordering changes.
        /// </summary>
        public void OrderPranzo()
        {
            if(_view.pranzoOrderFrame.IsVisible)
            {
                _view.pranzoOrderFrame.IsVisible = false;
            }
            else
            {
                _view.pranzoOrderFrame.IsVisible = true;
            }
        }

        public void AltriPranzo()
        {
        }

        /// <summary>
        /// Lunch list: venues that have a lunch meal, sorted by the chosen key for lunch, at most
        /// 50 entries, then the placeholder. Entries whose lunch discount is "-" are skipped.
        /// </summary>
        public void ManagePranzo(GIORNO giorno)
        {
            pranzoViewModels.Clear();

            var viewModels = DorteTecModel.Instance.AllLocale.Where(i => i.Pasti.Any(x => x.TipoPasto == TIPO_PASTO.Pranzo)).ToList().ToViewModels(DorteTecModel.Instance.CurrentLocation, giorno);

            foreach (var item in viewModels.Order(OrdinamentoPranzo, TIPO_PASTO.Pranzo))
            {
                if (pranzoViewModels.Count >= 50)
                    break;

                //Verifico se l'informazione del tag è aggiornata
                if (item.MaxScontoPranzo != "-")
                {
                    pranzoViewModels.Add(item);
                }
            }

            pranzoViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
        }

        /// <summary>
        /// Same exclusive-checkbox logic as the lunch handlers, applied to the aperitivo ordering.
        /// </summary>
        private void AperitivoByScontoSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.aperitivoOrderByScontoCheckbox.IsChecked)
            {
                _view.aperitivoOrderByDistanzaCheckbox.IsChecked = false;
                OrdinamentoAperitivo = OrderBy.ScontoMigliore;
            }
            else if (!_view.aperitivoOrderByDistanzaCheckbox.IsChecked && !_view.aperitivoOrderByScontoCheckbox.IsChecked)
            {
                _view.aperitivoOrderByScontoCheckbox.IsChecked = true;
                OrdinamentoAperitivo = OrderBy.ScontoMigliore;
            }

            UpdateAperitivo();
        }

        /// <summary>
        /// Mirror of AperitivoByScontoSelected for ordering by distance.
        /// </summary>
        private void AperitivoByDistanzaSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.aperitivoOrderByDistanzaCheckbox.IsChecked)
            {
                _view.aperitivoOrderByScontoCheckbox.IsChecked = false;
                OrdinamentoAperitivo = OrderBy.Distanza;
            }
            else if (!_view.aperitivoOrderByDistanzaCheckbox.IsChecked && !_view.aperitivoOrderByScontoCheckbox.IsChecked)
            {
                _view.aperitivoOrderByDistanzaCheckbox.IsChecked = true;
                OrdinamentoAperitivo = OrderBy.Distanza;
            }

            UpdateAperitivo();
        }

        /// <summary>
        /// Same sequence as UpdatePranzo, with a 1000 ms pause before the list is reattached.
        /// </summary>
        private async void UpdateAperitivo()
        {
            _view.AllLocaleAperitivoView.IsVisible = false;
            _view.aperitivoLoader.IsVisible = true;
            _view.aperitivoOrderFrame.IsVisible = false;

            if (Device.RuntimePlatform == Device.iOS)
            {
                _view.AllLocaleAperitivoView.ItemsSource = null;
            }

            ManageAperitivo(DateTime.Today.GetGiorno());

            await Task.Run(() => { Thread.Sleep(1000); });

            _view.AllLocaleAperitivoView.ItemsSource = aperitivoViewModels;
            _view.AllLocaleAperitivoView.IsVisible = true;
            _view.aperitivoLoader.IsVisible = false;
        }

        /// <summary>
        /// Toggles the aperitivo sort panel.
        /// </summary>
        public void OrderAperitivo()
        {
            if (_view.aperitivoOrderFrame.IsVisible)
            {
                _view.aperitivoOrderFrame.IsVisible = false;
            }
            else
            {
                _view.aperitivoOrderFrame.IsVisible = true;
            }
        }

        public void AltriAperitivo()
        {
        }

        /// <summary>
        /// Same rules as ManagePranzo for the aperitivo meal: at most 50 entries, those whose
        /// aperitivo discount is "-" skipped, and a placeholder at the end.
        /// </summary>
        public void ManageAperitivo(GIORNO giorno)
        {
            aperitivoViewModels.Clear();

            var viewModels = DorteTecModel.Instance.AllLocale.Where(i => i.Pasti.Any(x => x.TipoPasto == TIPO_PASTO.Aperitivo)).ToList().ToViewModels(DorteTecModel.Instance.CurrentLocation, giorno);

            foreach (var item in viewModels.Order(OrdinamentoAperitivo, TIPO_PASTO.Aperitivo))
            {
                if (aperitivoViewModels.Count >= 50)
                    break;

                //Verifico se l'informazione del tag è aggiornata
                if (item.MaxScontoAperitivo != "-")
                {
                    aperitivoViewModels.Add(item);
                }
            }

            aperitivoViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
        }

        /// <summary>
        /// Same exclusive-checkbox logic as the lunch handlers, applied to the dinner ordering.
        /// </summary>
        void CenaByScontoSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.cenaOrderByScontoCheckbox.IsChecked)
            {
                _view.cenaOrderByDistanzaCheckbox.IsChecked = false;
                OrdinamentoCena = OrderBy.ScontoMigliore;
            }
            else if (!_view.cenaOrderByDistanzaCheckbox.IsChecked && !_view.cenaOrderByScontoCheckbox.IsChecked)
            {
                _view.cenaOrderByScontoCheckbox.IsChecked = true;
                OrdinamentoCena = OrderBy.ScontoMigliore;
            }

            UpdateCena();
        }

        /// <summary>
        /// Mirror of CenaByScontoSelected for ordering by distance.
        /// </summary>
        void CenaByDistanzaSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.cenaOrderByDistanzaCheckbox.IsChecked)
            {
                _view.cenaOrderByScontoCheckbox.IsChecked = false;
                OrdinamentoCena = OrderBy.Distanza;
            }
            else if (!_view.cenaOrderByDistanzaCheckbox.IsChecked && !_view.cenaOrderByScontoCheckbox.IsChecked)
            {
                _view.cenaOrderByDistanzaCheckbox.IsChecked = true;
                OrdinamentoCena = OrderBy.Distanza;
            }

            UpdateCena();
        }

        /// <summary>
        /// Same sequence as UpdatePranzo, with a 1000 ms pause before the list is reattached.
        /// </summary>
        private async void UpdateCena()
        {
            _view.AllLocaleCenaView.IsVisible = false;
            _view.cenaLoader.IsVisible = true;
            _view.cenaOrderFrame.IsVisible = false;

            if (Device.RuntimePlatform == Device.iOS)
            {
                _view.AllLocaleCenaView.ItemsSource = null;
            }

            ManageCena(DateTime.Today.GetGiorno());

            await Task.Run(() => { Thread.Sleep(1000); });

            _view.AllLocaleCenaView.ItemsSource = cenaViewModels;
            _view.AllLocaleCenaView.IsVisible = true;
            _view.cenaLoader.IsVisible = false;
        }

        /// <summary>
        /// Toggles the dinner sort panel.
        /// </summary>
        public void OrderCena()
        {
            if (_view.cenaOrderFrame.IsVisible)
            {
                _view.cenaOrderFrame.IsVisible = false;
            }
            else
            {
                _view.cenaOrderFrame.IsVisible = true;
            }
        }

        public void AltriCena()
        {
        }

        /// <summary>
        /// Same rules as ManagePranzo for the dinner meal: at most 50 entries, those whose dinner
        /// discount is "-" skipped, and a placeholder at the end.
        /// </summary>
        public void ManageCena(GIORNO giorno)
        {
            cenaViewModels.Clear();

            var viewModels = DorteTecModel.Instance.AllLocale.Where(i => i.Pasti.Any(x => x.TipoPasto == TIPO_PASTO.Cena)).ToList().ToViewModels(DorteTecModel.Instance.CurrentLocation, giorno);

            foreach (var item in viewModels.Order(OrdinamentoCena, TIPO_PASTO.Cena))
            {
                if (cenaViewModels.Count >= 50)
                    break;

                //Verifico se l'informazione del tag è aggiornata
                if (item.MaxScontoCena != "-")
                {
                    cenaViewModels.Add(item);
                }
            }

            cenaViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
        }

        /// <summary>
        /// Highlights the indicator button that matches the tutorial carousel position (0–4) with
        /// the primary colour and sets the other four to the background colour. Any other position
        /// leaves the buttons unchanged.
        /// </summary>
        void TutorialChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if(_view.tutorialCarousel.Position == 0)
            {
                _view.switch1Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["PrimaryColor"];
                _view.switch2Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 1)
            {
                _view.switch1Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["PrimaryColor"];
                _view.switch3Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 2)
            {
                _view.switch1Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["PrimaryColor"];
                _view.switch4Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 3)
            {
                _view.switch1Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["PrimaryColor"];
                _view.switch5Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
            }

            if (_view.tutorialCarousel.Position == 4)
            {
                _view.switch1Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Xamarin.Forms.Color)Application.Current.Resources["PrimaryColor"];
            }
        }

        /// <summary>
        /// Loading state: only the loader is visible. The home and no-venues views are hidden until
        /// ToHome or ToNoLocali runs.
        /// </summary>
        public void ToLoad()
        {
            _view.loginLoader.IsVisible = true;
            _view.homeScrollView.IsVisible = false;
            _view.noLocaliView.IsVisible = false;
        }

        /// <summary>
        /// Home state; it also hides the back button. It is used as the back button's Clicked
        /// handler as well, which is why it has the event signature.
        /// </summary>
        public void ToHome(object sender, EventArgs e)
        {
            _view.loginLoader.IsVisible = false;
            _view.homeScrollView.IsVisible = true;
            _view.TopToolbar.indietroButton.IsVisible = false;
            _view.noLocaliView.IsVisible = false;
        }

        /// <summary>
        /// Shown by Update when the section totals fall below its threshold.
        /// </summary>
        public void ToNoLocali()
        {
            _view.loginLoader.IsVisible = false;
            _view.homeScrollView.IsVisible = false;
            _view.TopToolbar.indietroButton.IsVisible = false;
            _view.noLocaliView.IsVisible = true;
        }

        /// <summary>
        /// Results area in loading state; ShowCucineResult or HideCucineResult ends it.
        /// </summary>
        public void LoadCucineResult()
        {
            _view.cucineResultLoader.IsVisible = true;
            _view.cucineResultView.IsVisible = false;
        }

        public void ShowCucineResult()
        {
            _view.cucineResultLoader.IsVisible = false;
            _view.cucineResultView.IsVisible = true;
        }

        public void HideCucineResult()
        {
            _view.cucineResultLoader.IsVisible = false;
            _view.cucineResultView.IsVisible = false;
        }

        /// <summary>
        /// Placeholder rows carry the Id "IGNORE" and open nothing. Any other venue opens its
        /// detail page modally inside a new NavigationPage.
        /// </summary>
        public async void ToDettaglio(LocaleViewModel item)
        {
            if (item.Id != "IGNORE")
            {
                await _view.Navigation.PushModalAsync(new NavigationPage(new DettaglioLocalePage(item.Id, item.Localita,item.Nazione, false)));
            }
        }

        async void ToMenu(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(false)));
        }

        /// <summary>
        /// Back on this page only restores the home view when another state (loading or no venues)
        /// is showing; otherwise it does nothing.
        /// </summary>
        public void OnBackPressed()
        {
            if (!_view.homeScrollView.IsVisible)
                ToHome(null, null);
        }
    }
}
