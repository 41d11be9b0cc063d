/*
 * Drives a customer home page in Xamarin.Forms. It loads the venues for one area from the
 * DorteTecModel singleton and turns them into view-model collections: featured, popular, nearest,
 * best discount, gifts and cuisine results. These collections are bound to the page's views. Init
 * binds the collections and handlers, attempts localization, and runs Update, which reloads data
 * on a background task before ManageTutti rebuilds the collections. A timer advances the featured
 * carousel, and cuisine tiles run FilterByCucina, which overwrites the shared cucineViewModels
 * field. Most lists end with an "IGNORE" sentinel item, which ToDettaglio skips when tapped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using DorteTec.Views.Team;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace DorteTec.Controller.Team
{
    /// <summary>
    /// Holds a single page instance for its whole life. Every visibility change and binding goes
    /// through the _view fields, so the page must expose the named controls before Init runs.
    /// </summary>
    public class TeamClienteHomeController : IClienteHomeController
    {
        /// <summary>
        /// The page this controller drives. It is set once in the constructor and used by every
        /// method.
        /// </summary>
        private TeamClienteHomePage _view;
        /// <summary>
        /// The featured venues. The collection object itself is never replaced; ManageTutti clears
        /// and refills it, so bindings made in Init keep seeing updates.
        /// </summary>
        private ObservableCollection<LocaleViewModel> inEvidenzaViewModels;
        /// <summary>
        /// The popular venues, capped at ten real items plus the "IGNORE" sentinel. Update shows
        /// this row only when the count is exactly 11.
        /// </summary>
        private ObservableCollection<LocaleViewModel> popolariViewModels;
        /// <summary>
        /// Holds the result of the last FilterByCucina call. It is reassigned on every call, so
        /// after Init's tile checks it holds the breakfast result until a tile is tapped.
        /// </summary>
        private ObservableCollection<LocaleViewModel> cucineViewModels;
        /// <summary>
        /// The venues ordered by distance, at most 80 plus a sentinel. ManageTutti rebuilds it only
        /// when the model reports a location, so otherwise it keeps its previous contents.
        /// </summary>
        private ObservableCollection<LocaleViewModel> allLocaleDistanzaViewModels;
        /// <summary>
        /// The venues ordered by best discount, at most 80 plus a sentinel.
        /// </summary>
        private ObservableCollection<LocaleViewModel> allLocaleScontoViewModels;
        /// <summary>
        /// The venues whose best offer is not a percentage, taken in best-discount order, at most
        /// 80 plus a sentinel.
        /// </summary>
        private ObservableCollection<LocaleViewModel> omaggiViewModels;
        /// <summary>
        /// Raises Elapsed off the UI thread, so AutoScrollInEvidenza must marshal any change to the
        /// carousel onto the main thread.
        /// </summary>
        private System.Timers.Timer inEvidenzaTimer;
        /// <summary>
        /// Stays false until the first timer tick. That first tick only arms the auto-scroll.
        /// </summary>
        private bool firstInEvidenza;
        /// <summary>
        /// The area used for loading venues. It comes from the picker, from Init's first area, or
        /// from ManageAutoLocation when a location is known.
        /// </summary>
        private string currentArea;
        /// <summary>
        /// Holds the result of the last Localize call. It is distinct from
        /// DorteTecModel.Instance.HasLocalized, which Update and ManageTutti read instead.
        /// </summary>
        private bool hasLocalized;
        /// <summary>
        /// Toggles between 0 and 1 so that the carousel advances only on every second tick after
        /// arming.
        /// </summary>
        private int timerPostition;

        public TeamClienteHomeController(TeamClienteHomePage view)
        {
            _view = view;

            this.inEvidenzaViewModels = new ObservableCollection<LocaleViewModel>();
            this.popolariViewModels = new ObservableCollection<LocaleViewModel>();
            this.cucineViewModels = new ObservableCollection<LocaleViewModel>();
            this.allLocaleDistanzaViewModels = new ObservableCollection<LocaleViewModel>();
            this.allLocaleScontoViewModels = new ObservableCollection<LocaleViewModel>();
            this.omaggiViewModels = new ObservableCollection<LocaleViewModel>();

            // The interval is 1600 ms and the timer starts enabled, so ticks begin as soon as the
            // controller is built, even before Init binds the carousel.
            inEvidenzaTimer = new System.Timers.Timer(1600);
            inEvidenzaTimer.Elapsed += this.AutoScrollInEvidenza;
            inEvidenzaTimer.AutoReset = true;
            inEvidenzaTimer.Enabled = true;
            firstInEvidenza = false;
            timerPostition = 0;

            this.hasLocalized = false;
        }

        /// <summary>
        /// A worked trace on Android, one tick every 1.6 s. Tick 1 arms the scroll, tick 2 sets
        /// timerPostition to 1 and returns, and tick 3 advances the carousel and resets it to 0.
        /// After that the carousel moves every 3.2 s.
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

                Device.BeginInvokeOnMainThread(() =>
                {
                    // Wraps to the first item after the last one. For example, with 4 featured
                    // items, position 3 goes back to 0.
                    if (_view.inEvidenzaCarousel.Position == this.inEvidenzaViewModels.Count - 1)
                    {
                        _view.inEvidenzaCarousel.Position = 0;
                    }
                    else
                    {
                        _view.inEvidenzaCarousel.Position = _view.inEvidenzaCarousel.Position + 1;
                    }
                });

                // Reset on the timer thread right after queuing the UI move, so the next tick is a
                // skip tick.
                timerPostition = 0;
            }
            else
            {
                firstInEvidenza = true;

                // On iOS, the recursive call immediately consumes the skip tick (it sets
                // timerPostition to 1). The first move therefore comes on tick 2 instead of tick
                // 3.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    AutoScrollInEvidenza(null, null);
                }
            }
        }

        /// <summary>
        /// Only flips Enabled, so calling it twice is harmless. The counters are kept, so
        /// StartTimer resumes the same skip-or-move cycle.
        /// </summary>
        public void StopTimer()
        {
            if (inEvidenzaTimer.Enabled)
            {
                inEvidenzaTimer.Enabled = false;
            }
        }

        public void StartTimer()
        {
            if (!inEvidenzaTimer.Enabled)
            {
                inEvidenzaTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Because this is async void, failures cannot reach the caller. The surrounding try shows
        /// a generic error alert instead. The order matters: data is loaded with Update before the
        /// cuisine tiles are tested, because FilterByCucina reads DorteTecModel.Instance.AllLocale.
        /// </summary>
        public async void Init()
        {
            try
            {
                // Shows the loader and hides the home and no-venues views until ToHome runs.
                ToLoad();
                _view.TopToolbar.indietroButton.IsVisible = false;

                // Each platform gets its own glyph code for the location icon.
                _view.doveSeiIcon.Text = Device.RuntimePlatform == Device.Android ? "\uF3C5" : "\uE0C8";
                _view.inEvidenzaCarousel.ItemsSource = this.inEvidenzaViewModels;
                _view.popolariView.ItemsSource = this.popolariViewModels;
                _view.AllLocaleView.ItemsSource = this.allLocaleDistanzaViewModels;
                _view.AllLocaleScontoView.ItemsSource = this.allLocaleScontoViewModels;
                _view.OmaggiView.ItemsSource = this.omaggiViewModels;

                _view.ItemTapped = new Command((object selectedItem) =>
                {
                    ToDettaglio((LocaleViewModel)selectedItem);
                });

                _view.TopToolbar.indietroButton.Clicked += ToHome;
                _view.TopToolbar.menu.Clicked += ToMenu;

                // Awaited before choosing the area, because the area picker is shown only when no
                // location was obtained.
                await Localize();

                if (!this.hasLocalized)
                {
                    // Without a location, the first area becomes the default. The handler is
                    // attached after SelectedItem is set, so this initial selection does not
                    // trigger SelectedCity and a second reload.
                    this.currentArea = DorteTecModel.Instance.AllArea.First();
                    _view.cittaEntry.ItemsSource = DorteTecModel.Instance.AllArea;
                    _view.cittaEntry.SelectedItem = this.currentArea;
                    _view.cittaEntry.SelectedIndexChanged += SelectedCity;
                    _view.doveSeiLayout.IsVisible = true;
                }
                else
                {
                    _view.doveSeiLayout.IsVisible = false;
                }

                // On Android, the data loads before ToHome. This lets ToHome's empty-list check
                // see real counts.
                if (Device.RuntimePlatform == Device.Android)
                {
                    await Update();
                }

                // Hides the loader. On iOS this happens before Update has run, so the home view
                // appears while data is still loading.
                ToHome(null, null);
                HideCucineResult();

                // While the tutorial is shown, the featured carousel stays hidden. Update keeps it
                // hidden too by checking NeedsTutorial.
                if (DorteTecModel.Instance.NeedsTutorial)
                {
                    _view.tutorialLayout.IsVisible = true;
                    _view.inEvidenzaLayout.IsVisible = false;

                    // Five images, matching the five indicator buttons that TutorialChanged
                    // colours for positions 0 to 4.
                    _view.tutorialCarousel.ItemsSource = new List<string>()
                    {
                        "Immagine1.png",
                        "Immagine2.png",
                        "Immagine3.png",
                        "Immagine4.png",
                        "Immagine5.png"
                    };

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        _view.tutorialCarousel.Loop = false;
                    }
                    _view.tutorialCarousel.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
                    _view.tutorialCarousel.HeightRequest = 220;
                    _view.tutorialCarousel.PeekAreaInsets = new Thickness(0, 0, 0, 0);

                    _view.tutorialCarousel.CurrentItemChanged += TutorialChanged;
                    // Called once with null arguments to paint the indicator for the starting
                    // position. The handler does not read its arguments.
                    TutorialChanged(null, null);
                }
                else
                {
                    _view.tutorialLayout.IsVisible = false;
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    await Update();
                }

                ObservableCollection<CucinaFilterViewModel> filters = new ObservableCollection<CucinaFilterViewModel>();

                var sushiFilter = CreateCucinaFilterViewModel(
                    "Sushi",
                    "sushi.png",
                    TIPO_CUCINA.Sushi,
                    CATEGORIA_ATTIVITA.Undefined,
                    TIPO_PASTO.Undefined,
                    "SemiBold"
                );

                // A tile is added only if at least one loaded venue matches it. Each check
                // overwrites cucineViewModels as a side effect.
                if (FilterByCucina(sushiFilter))
                {
                    filters.Add(sushiFilter);
                }
                
                // The Pizza cuisine type takes precedence in FilterByCucina's else-if chain, so
                // the Pizzeria category is never consulted for this tile.
                var pizzaFilter = CreateCucinaFilterViewModel(
                    "Pizza",
                    "pizza.png",
                    TIPO_CUCINA.Pizza,
                    CATEGORIA_ATTIVITA.Pizzeria,
                    TIPO_PASTO.Undefined,
                    "SemiBold"
                );

                if (FilterByCucina(pizzaFilter))
                {
                    filters.Add(pizzaFilter);
                }
                
                var barFilter = CreateCucinaFilterViewModel(
                    "Cocktail",
                    "bar.png",
                    TIPO_CUCINA.CocktailBar,
                    CATEGORIA_ATTIVITA.Undefined,
                    TIPO_PASTO.Undefined,
                    "SemiBold"
                );

                if (FilterByCucina(barFilter))
                {
                    filters.Add(barFilter);
                }

                var pokeFilter = CreateCucinaFilterViewModel(
                    "Poke",
                    "poke.png",
                    TIPO_CUCINA.Poke,
                    CATEGORIA_ATTIVITA.Undefined,
                    TIPO_PASTO.Undefined,
                    "SemiBold"
                );

                if (FilterByCucina(pokeFilter))
                {
                    filters.Add(pokeFilter);
                }
                
                var hamburgerFilter = CreateCucinaFilterViewModel(
                    "Burger",
                    "hamburger.png",
                    TIPO_CUCINA.Hamburger,
                    CATEGORIA_ATTIVITA.Undefined,
                    TIPO_PASTO.Undefined,
                    "SemiBold"
                );

                if (FilterByCucina(hamburgerFilter))
                {
                    filters.Add(hamburgerFilter);
                }
                
                var breakfastFilter = CreateCucinaFilterViewModel(
                    Lang.Colazione,
                    "colazioneIconFilter.png",
                    TIPO_CUCINA.Undefined,
                    CATEGORIA_ATTIVITA.Undefined,
                    TIPO_PASTO.Colazione,
                    "SemiBold"
                );

                if (FilterByCucina(breakfastFilter))
                {
                    filters.Add(breakfastFilter);
                }

                // With no matching tile, the whole cuisine section is hidden and no tap command is
                // set.
                if (filters.Count < 1)
                {
                    _view.cucineLayout.IsVisible = false;
                }
                else
                {
                    // Two tiles with blank names are appended. CreateCucinaFilterViewModel gives
                    // them the page background colour, and LoadCucineResult ignores taps on them
                    // because their name is blank.
                    filters.Add(CreateCucinaFilterViewModel(
                        "",
                        "",
                        TIPO_CUCINA.Undefined,
                        CATEGORIA_ATTIVITA.Undefined,
                        TIPO_PASTO.Undefined,
                        "SemiBold"
                    ));

                    filters.Add(CreateCucinaFilterViewModel(
                        "",
                        "",
                        TIPO_CUCINA.Undefined,
                        CATEGORIA_ATTIVITA.Undefined,
                        TIPO_PASTO.Undefined,
                        "SemiBold"
                    ));

                    _view.cucineIconsView.ItemsSource = filters;

                    _view.CucinaTapped = new Command((object selectedItem) =>
                    {
                        LoadCucineResult((CucinaFilterViewModel)selectedItem);
                    });
                }

                // A detail page is opened only when locality, id and country are all present.
                if (!string.IsNullOrWhiteSpace(DorteTecModel.Instance.LocalitaDeepLink) &&
                    !string.IsNullOrWhiteSpace(DorteTecModel.Instance.IdDeepLink) &&
                    !string.IsNullOrWhiteSpace(DorteTecModel.Instance.NazioneDeepLink))
                {
                    await _view.Navigation.PushModalAsync(new NavigationPage(new DettaglioLocalePage(
                        DorteTecModel.Instance.IdDeepLink,
                        DorteTecModel.Instance.LocalitaDeepLink,
                        DorteTecModel.Instance.NazioneDeepLink,
                        false))
                    );

                    // The deep-link fields are cleared after the page is pushed, so a later Init
                    // does not reopen the same venue.
                    DorteTecModel.Instance.IdDeepLink = "";
                    DorteTecModel.Instance.DeepLink = "";
                    DorteTecModel.Instance.NazioneDeepLink = "";
                    DorteTecModel.Instance.LocalitaDeepLink = "";
                }

                await Permissions.GetCamera();
            }
            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Runs the model's location update on the thread pool. It stores the result in
        /// hasLocalized and returns the same value.
        /// </summary>
        public async Task<bool> Localize()
        {
            await Task.Run(async () => {
                this.hasLocalized = await DorteTecModel.Instance.UpdateLocation();
            });

            return this.hasLocalized;
        }

        public bool HasLocalized()
        {
            return this.hasLocalized;
        }

        /// <summary>
        /// Does nothing without a location, so the picker's area stays in effect. With one, the
        /// area of the matching locality overrides currentArea, falling back to the base locality's
        /// area when no locality matches.
        /// </summary>
        public void ManageAutoLocation()
        {
            if (this.hasLocalized)
            {
                var currentLocalita = DorteTecModel.Instance.AllLocalita.GetLocalitaFromLocation(DorteTecModel.Instance.CurrentLocation);
                if (currentLocalita != null)
                {
                    this.currentArea = currentLocalita.Area;
                }
                else
                {
                    this.currentArea = DorteTecModel.Instance.DBLocalita.LocalitaBase.Area;
                }
            }
        }

        /// <summary>
        /// Always ends in ToHome, even after an error, a missing connection or an unknown area, so
        /// the loader shown by ToLoad is always hidden again.
        /// </summary>
        private async void SelectedCity(object sender, EventArgs e)
        {
            ToLoad();

            try
            {
                if (_view.cittaEntry.SelectedItem != null)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        this.currentArea = (string)_view.cittaEntry.SelectedItem;

                        var area = this.currentArea.GetCapoluogoArea();
                        if (area != null)
                        {
                            // Moves the model's current location to the coordinates from
                            // GetCapoluogoArea, so the distances in the view models follow the
                            // chosen area.
                            DorteTecModel.Instance.CurrentLocation = new Xamarin.Essentials.Location(area.Latitudine, area.Longitudine);
                        }
                        else
                        {
                            // If the area is not found, the location is left unchanged, but Update
                            // still reloads venues for the new currentArea.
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
            catch (Exception err)
            {
                await _view.DisplayAlert("Errore", err.Message, "Ok");
            }

            ToHome(null, null);
        }

        /// <summary>
        /// Reacts to a tile tap. Blank tiles are ignored, connectivity is checked, the tapped tile
        /// is restyled, the filter runs in the background, and then either the top 30 results or
        /// nothing is shown.
        /// </summary>
        private async void LoadCucineResult(CucinaFilterViewModel selectedItem)
        {
            if (!string.IsNullOrWhiteSpace(selectedItem.Nome))
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                }
                else
                {
                    LoadCucineResult();
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        // On iOS the list source is cleared before new data arrives. Update uses
                        // the same pattern for its views.
                        _view.cucineResultView.ItemsSource = null;
                    }

                    // Every tile is reset to the default style before the tapped one is
                    // highlighted, so only one tile looks selected.
                    foreach (var item in _view.cucineIconsView.ItemsSource)
                    {
                        var filterItem = (CucinaFilterViewModel)item;
                        filterItem.TextColor = (Color)Application.Current.Resources["SecondaryTextColor"];
                        filterItem.TextDecorations = TextDecorations.None;
                        filterItem.TextFontFamily = "SemiBold";
                    }
                    selectedItem.TextColor = (Color)Application.Current.Resources["PrimaryColor"];
                    selectedItem.TextDecorations = TextDecorations.Underline;
                    selectedItem.TextFontFamily = "Bold";

                    await Task.Run(() =>
                    {
                        FilterByCucina(selectedItem);
                        // Adds a fixed 800 ms delay on the background thread after filtering,
                        // which keeps the result loader visible for at least that long.
                        System.Threading.Thread.Sleep(800);
                    });

                    if (cucineViewModels != null && cucineViewModels.Count > 0)
                    {
                        List<LocaleViewModel> cs2 = new List<LocaleViewModel>();

                        if (this.hasLocalized)
                        {
                            // Results are ordered by distance when a location is known, otherwise
                            // by best discount. Either way at most 30 are shown, plus the
                            // sentinel.
                            cs2 = this.cucineViewModels.Order(OrderBy.Distanza).ToList().Take(30).ToList();
                        }
                        else
                        {
                            cs2 = this.cucineViewModels.Order(OrderBy.ScontoMigliore).ToList().Take(30).ToList();
                        }

                        cs2.Add(new LocaleViewModel() { Id = "IGNORE" });
                        _view.cucineResultView.ItemsSource = cs2;
                        ShowCucineResult();
                    }
                    else
                    {
                        // With no results, the tapped tile gets the page background colour as its
                        // text colour and loses its underline, and the result list is hidden.
                        selectedItem.TextColor = (Color)Application.Current.Resources["BackgroundColor"];
                        selectedItem.TextDecorations = TextDecorations.None;
                        HideCucineResult();
                    }
                }
            }
        }

        /// <summary>
        /// Checks the criteria in a fixed order: cuisine type, then business category, then meal
        /// type, and only the first one that is not Undefined is used. If all three are Undefined,
        /// the field is left untouched and the return value reflects the previous call.
        /// </summary>
        private bool FilterByCucina(CucinaFilterViewModel filter)
        {
            // Today's day value is passed to ToViewModels, so the view models are built for the
            // current day.
            var today = DateTime.Now.GetGiorno();

            if (filter.TipoCucina != TIPO_CUCINA.Undefined)
            {
                this.cucineViewModels = DorteTecModel.Instance.AllLocale
                    .Where(x => x.TipiCucina.Contains(filter.TipoCucina))
                    .ToList()
                    .ToViewModels(DorteTecModel.Instance.CurrentLocation, today);
            }
            else if (filter.CategoriaAttivita != CATEGORIA_ATTIVITA.Undefined)
            {
                this.cucineViewModels = DorteTecModel.Instance.AllLocale
                    .Where(x => x.Categorie.Contains(filter.CategoriaAttivita))
                    .ToList()
                    .ToViewModels(DorteTecModel.Instance.CurrentLocation, today);
            }
            else if (filter.TipoPasto != TIPO_PASTO.Undefined)
            {
                this.cucineViewModels = DorteTecModel.Instance.AllLocale
                    .Where(i => i.Pasti.Any(x => x.TipoPasto == filter.TipoPasto))
                    .ToList()
                    .ToViewModels(DorteTecModel.Instance.CurrentLocation, today);

                // For breakfast, the breakfast-specific discount and icon replace the general
                // ones, so the result list shows breakfast offers.
                if (filter.TipoPasto == TIPO_PASTO.Colazione)
                {
                    foreach (var item in this.cucineViewModels)
                    {
                        item.MaxSconto = item.MaxScontoColazione;
                        item.PastoMaxSconto = item.IconaColazione;
                    }
                }
            }

            // Returns true only for a non-null, non-empty result. This decides whether Init adds
            // the tile.
            return this.cucineViewModels != null && this.cucineViewModels.Count() > 0;
        }

        private CucinaFilterViewModel CreateCucinaFilterViewModel(
            string nome, 
            string immagine, 
            TIPO_CUCINA tipoCucina, 
            CATEGORIA_ATTIVITA categoriaAttivita,
            TIPO_PASTO tipoPasto,
            string textFontFamily)
        {
            // A blank name marks a placeholder tile, drawn in the page background colour. Named
            // tiles use the secondary colour. All tiles start with no underline and secondary text
            // colour.
            var viewModel = new CucinaFilterViewModel
            {
                Nome = nome,
                Immagine = immagine,
                TipoCucina = tipoCucina,
                CategoriaAttivita = categoriaAttivita,
                TipoPasto = tipoPasto,
                BackgroundColor = string.IsNullOrWhiteSpace(nome) ? (Color)Application.Current.Resources["BackgroundColor"] : (Color)Application.Current.Resources["SecondaryColor"],
                TextDecorations = TextDecorations.None,
                TextColor = (Color)Application.Current.Resources["SecondaryTextColor"],
                TextFontFamily = textFontFamily
            };

            return viewModel;
        }

        /// <summary>
        /// The result is always true, even after a caught exception, so callers cannot use it to
        /// detect failure.
        /// </summary>
        public async Task<bool> Update()
        {
            try
            {
                // On iOS every list source is cleared first. Each one is reassigned further down,
                // except the nearest-venues list when no location is known.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _view.inEvidenzaCarousel.ItemsSource = null;
                    _view.popolariView.ItemsSource = null;
                    _view.AllLocaleScontoView.ItemsSource = null;
                    _view.AllLocaleView.ItemsSource = null;
                    _view.OmaggiView.ItemsSource = null;
                }

                if (CrossConnectivity.Current.IsConnected)
                {
                    // The heavy work runs on the thread pool. It resolves the area, computes
                    // today's day, and loads weights, venues, featured ids and popular ids into
                    // the singleton.
                    var giorno = await Task.Run(() =>
                    {
                        this.ManageAutoLocation();

                        var today = DateTime.Today.GetGiorno();

                        DorteTecModel.Instance.Pesi = DorteTecModel.Instance.DBLocali.GetPesi();
                        // Only venues with at least one meal served today are kept, for the
                        // country "Italia" and the current area.
                        DorteTecModel.Instance.AllLocale = DorteTecModel.Instance.DBLocali.GetAll("Italia", this.currentArea).Where(x => x.Pasti.Any(i => i.Giorni.Contains(today))).ToList();
                        // Featured ids are loaded for the whole country, not per area. ManageTutti
                        // still limits featured items to venues already loaded for the area.
                        DorteTecModel.Instance.InEvidenza = DorteTecModel.Instance.DBLocali.GetAllInEvidenza("Italia");
                        DorteTecModel.Instance.Popolari = DorteTecModel.Instance.DBLocali.GetAllPopolari("Italia", this.currentArea);

                        return today;
                    });

                    // Runs after the await, back on the calling context, because it mutates the
                    // bound collections.
                    ManageTutti(giorno);
                }
                else
                {
                    // Without a connection, the collections keep their previous contents and the
                    // visibility checks below use those.
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                }

                if (this.inEvidenzaViewModels != null && this.inEvidenzaViewModels.Count > 0 && !DorteTecModel.Instance.NeedsTutorial)
                {
                    _view.inEvidenzaLayout.IsVisible = true;
                    _view.inEvidenzaCarousel.ItemsSource = this.inEvidenzaViewModels;
                }
                else
                {
                    _view.inEvidenzaLayout.IsVisible = false;
                }

                // Exactly 11 means ten popular venues plus the sentinel, so the row appears only
                // when the cap of ten is reached.
                if (this.popolariViewModels != null && this.popolariViewModels.Count() == 11)
                {
                    _view.popolariLayout.IsVisible = true;
                    _view.popolariView.ItemsSource = this.popolariViewModels;
                }
                else
                {
                    _view.popolariLayout.IsVisible = false;
                }

                // Uses the model's own location flag, not this.hasLocalized, to decide whether to
                // show the nearest-venues row.
                if (DorteTecModel.Instance.HasLocalized)
                {
                    _view.AllLocaleView.ItemsSource = this.allLocaleDistanzaViewModels;
                    _view.AllLocaleLayout.IsVisible = true;
                }
                else
                {
                    _view.AllLocaleLayout.IsVisible = false;
                }

                _view.AllLocaleScontoView.ItemsSource = this.allLocaleScontoViewModels;
                _view.OmaggiView.ItemsSource = this.omaggiViewModels;
            }
            catch (Exception err)
            {
                await _view.DisplayAlert(Lang.Error, err.Message, "Ok");
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Rebuilds every home collection from DorteTecModel.Instance.AllLocale. The featured and
        /// popular lists use GIORNO.Tutti with a shuffled order, so both change order on every
        /// update. The discount, nearest and gift lists use the given day.
        /// </summary>
        public void ManageTutti(GIORNO giorno)
        {
            var completeList = DorteTecModel.Instance.AllLocale.ToViewModels(DorteTecModel.Instance.CurrentLocation, GIORNO.Tutti);
            completeList.Shuffle();

            this.inEvidenzaViewModels.Clear();
            this.popolariViewModels.Clear();

            foreach (var item in completeList)
            {
                if (DorteTecModel.Instance.InEvidenza != null && DorteTecModel.Instance.InEvidenza.Contains(item.Id))
                {
                    this.inEvidenzaViewModels.Add(item);
                }

                // The cap is checked before adding, so popular holds at most 10 venues, and which
                // ten depends on the shuffle.
                if (DorteTecModel.Instance.Popolari != null && DorteTecModel.Instance.Popolari.Contains(item.Id) && this.popolariViewModels.Count < 10)
                {
                    this.popolariViewModels.Add(item);
                }
            }

            // The sentinel is always appended. A popular list with no venues therefore still has a
            // count of 1, and Update hides the row.
            this.popolariViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });

            var viewModels = DorteTecModel.Instance.AllLocale.ToViewModels(DorteTecModel.Instance.CurrentLocation, giorno);

            //All locali
            this.allLocaleScontoViewModels.Clear();
            foreach (var item in viewModels.Order(OrderBy.ScontoMigliore))
            {
                // Stops after 80 venues, so the list holds at most 81 items including the
                // sentinel.
                if (this.allLocaleScontoViewModels.Count >= 80)
                {
                    break;
                }

                this.allLocaleScontoViewModels.Add(item);
            }

            this.allLocaleScontoViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });

            //Locali vicini
            if (DorteTecModel.Instance.HasLocalized)
            {
                this.allLocaleDistanzaViewModels.Clear();
                foreach (var item in viewModels.Order(OrderBy.Distanza))
                {
                    if (this.allLocaleDistanzaViewModels.Count >= 80)
                    {
                        break;
                    }

                    this.allLocaleDistanzaViewModels.Add(item);
                }

                this.allLocaleDistanzaViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
            }

            //Omaggi
            this.omaggiViewModels.Clear();
            foreach (var item in viewModels.Order(OrderBy.ScontoMigliore))
            {
                if (this.omaggiViewModels.Count >= 80)
                {
                    break;
                }

                // Only offers whose best discount text has no "%" sign are kept. The 80-item cap
                // counts only the kept items.
                if (!item.MaxSconto.Contains("%"))
                {
                    this.omaggiViewModels.Add(item);
                }
            }

            this.omaggiViewModels.Add(new LocaleViewModel() { Id = "IGNORE" });
        }

        /// <summary>
        /// Highlights the indicator button for positions 0 to 4 and dims the other four. Any other
        /// position leaves the colours unchanged.
        /// </summary>
        private void TutorialChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (_view.tutorialCarousel.Position == 0)
            {
                _view.switch1Button.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                _view.switch2Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
            }
            if (_view.tutorialCarousel.Position == 1)
            {
                _view.switch1Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                _view.switch3Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
            }
            if (_view.tutorialCarousel.Position == 2)
            {
                _view.switch1Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                _view.switch4Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
            }
            if (_view.tutorialCarousel.Position == 3)
            {
                _view.switch1Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
                _view.switch5Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
            }
            if (_view.tutorialCarousel.Position == 4)
            {
                _view.switch1Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch2Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch3Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch4Button.BackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                _view.switch5Button.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
            }
        }

        /// <summary>
        /// Loading state: the loader is shown and both the home and the no-venues views are hidden.
        /// </summary>
        public void ToLoad()
        {
            _view.loginLoader.IsVisible = true;
            _view.homeScrollView.IsVisible = false;
            _view.noLocaliView.IsVisible = false;
        }

        /// <summary>
        /// Worked check on Android: with every list holding only its sentinel, totals is 4, which
        /// is below 5, so the no-venues view replaces the home. One real venue in the discount list
        /// gives 2 there and a total of 5, if the nearest list also holds its sentinel.
        /// </summary>
        public void ToHome(object sender, EventArgs e)
        {
            _view.loginLoader.IsVisible = false;
            _view.homeScrollView.IsVisible = true;
            _view.TopToolbar.indietroButton.IsVisible = false;
            _view.noLocaliView.IsVisible = false;

            var totals = this.popolariViewModels.Count + this.allLocaleDistanzaViewModels.Count + this.allLocaleScontoViewModels.Count + this.omaggiViewModels.Count;
            // The check applies only on Android, where Init runs Update before calling ToHome.
            if (totals < 5 && Device.RuntimePlatform == Device.Android)
            {
                ToNoLocali();
            }
        }

        public void ToNoLocali()
        {
            _view.loginLoader.IsVisible = false;
            _view.homeScrollView.IsVisible = false;
            _view.TopToolbar.indietroButton.IsVisible = false;
            _view.noLocaliView.IsVisible = true;
        }

        /// <summary>
        /// This overload takes no arguments and only switches the cuisine area to its loader. The
        /// overload that takes a tile does the filtering.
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
        /// The sentinel item appended to every list has the id "IGNORE" and is skipped, so tapping
        /// it opens nothing.
        /// </summary>
        public async void ToDettaglio(LocaleViewModel item)
        {
            if (item.Id != "IGNORE")
            {
                // Opens the detail page modally, wrapped in its own NavigationPage, using the
                // venue's id, locality and country.
                await _view.Navigation.PushModalAsync(new NavigationPage(new TeamDettaglioLocalePage(item.Id, item.Localita, item.Nazione, false)));
            }
        }

        private async void ToMenu(object sender, EventArgs e)
        {
            // Opens the profile page modally inside a new NavigationPage.
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(false)));
        }

        /// <summary>
        /// When the loader or the no-venues view is showing, the back button returns to the home
        /// view. Otherwise it does nothing here.
        /// </summary>
        public void OnBackPressed()
        {
            if (!_view.homeScrollView.IsVisible)
            {
                ToHome(null, null);
            }
        }
    }
}
