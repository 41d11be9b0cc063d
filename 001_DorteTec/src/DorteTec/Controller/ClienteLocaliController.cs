/*
 * Drives a page for browsing venues ("locali") as a list or on a map, with filters for meal type,
 * cuisine, business category and day. Init loads the device location, fills the area picker, loads
 * venues for the chosen area through UpdateCurrentResult, wires the event handlers and ends in
 * ClearFilters. Search narrows the loaded venues with ManageFilters, turns them into view models,
 * orders and pages them, then refreshes the list, the map pins and the carousel through UpdateMap.
 * The page switches between loading, search, results, filters and map modes; each To* method sets
 * the visibility of the stacks and toolbar for one mode. Map pins, custom pins and the map itself
 * are shared with the DorteTecModel singleton, and selection state lives in the IsSelected flag of
 * each CustomPin.
 */
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Services.Interfaces;
using DorteTec.Utils.Extensions;
using DorteTec.Views;
using DorteTec.Views.Models;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;



namespace DorteTec.Controller
{
    public class ClienteLocaliController : BaseController<ClienteLocaliPage>, IClienteLocaliController
    {
        /// <summary>
        /// Raw venues loaded for the current area; replaced only by UpdateCurrentResult and used to
        /// find a venue's coordinates from a view model's Id.
        /// </summary>
        private List<Locale> CurrentResult { get; set; }
        /// <summary>
        /// View models for the latest search or reload, before paging; VediAltri pages over this
        /// collection and the counter label shows its Count as the total.
        /// </summary>
        private ObservableCollection<LocaleViewModel> CurrentViewModelResult { get; set; }
        /// <summary>
        /// Reference point for distances: the device position for "Vicino a te", otherwise the
        /// area's capital town.
        /// </summary>
        private Location CurrentLocation { get; set; }
        /// <summary>
        /// Set when the area or the distance ordering changes so the next UpdateCurrentResult
        /// reloads venues instead of reusing CurrentResult.
        /// </summary>
        private bool hasChangedLocalita;

        private IKeyboardHelper keyboard;
        /// <summary>
        /// Persistent meal filters applied by ManageFilters; the matching *TempFilter field
        /// remembers one filter added from a quick action so Back can undo it.
        /// </summary>
        private List<TIPO_PASTO> pastoFilters;
        private TIPO_PASTO pastoTempFilter;

        private List<TIPO_CUCINA> cucinaFilters;
        private TIPO_CUCINA cucinaTempFilter;

        private List<CATEGORIA_ATTIVITA> attivitaFilters;
        private CATEGORIA_ATTIVITA attivitaTempFilter;

        /// <summary>
        /// Number of results shown in the list: reset to 40 by Search and raised by 10 for each
        /// VediAltri.
        /// </summary>
        private int currentLimit;
        /// <summary>
        /// True while the map mode is the active mode, so Search, ClearFilters and Back return to
        /// the map instead of the search view.
        /// </summary>
        private bool isOnMap;
        /// <summary>
        /// Set only during PinClicked's carousel scroll, so MoveMap skips recentring the camera
        /// while it is true.
        /// </summary>
        private bool pinClicked;
        

        public ClienteLocaliController(ClienteLocaliPage view) : base(view)
        {
            // Keeps the page locally so the handlers below can reach its named controls.
            _view = view;

            // Platform keyboard helper resolved through the Xamarin DependencyService; only iOS
            // subscribes to its show and hide events.
            keyboard = DependencyService.Get<IKeyboardHelper>();
            
            pastoFilters = new List<TIPO_PASTO>();
            cucinaFilters = new List<TIPO_CUCINA>();
            attivitaFilters = new List<CATEGORIA_ATTIVITA>();


            hasChangedLocalita = false;
            isOnMap = false;
            pinClicked = false;

            


        }

        /// <summary>
        /// Startup sequence; the order matters because handlers are attached only after the initial
        /// values are set, so setting them does not fire SelectedLocalita or the ordering handlers.
        /// </summary>
        public async void Init()
        {

            ToLoad();

            // Each glyph is a code point in a per-platform icon font: one value for Android and
            // another for every other platform.
            _view.TopToolbar.indietroButton.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf053" : "\ue5e0";
            _view.iconaFilterLabel.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf0b0" : "\uef4f";
            _view.clearFilterLabel.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf00d" : "\ue5cd";
            _view.localitaLabel.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf3c5" : "\ue0c8";
            _view.giornoLabel.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf784" : "\ue916";
            _view.colazioneIcon.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf7b6" : "\ue541";
            _view.pranzoIcon.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf291" : "\uf1f5";
            _view.aperitivoIcon.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf57b" : "\ue540";
            _view.cenaIcon.Text = Xamarin.Forms.Device.RuntimePlatform == "Android" ? "\uf2e7" : "\ue56c";
            _view.TopToolbar.menu.FontFamily = "Bold";
            _view.TopToolbar.menu.FontSize = 17;

            // Day picker entries; ToGiorno later maps the selected text back to a GIORNO value.
            _view.giornoPicker.ItemsSource = new List<string>() { (GIORNO.Tutti).Stringify(),
                (GIORNO.Lun).Stringify(), (GIORNO.Mar).Stringify(), (GIORNO.Mer).Stringify(),
                (GIORNO.Gio).Stringify(), (GIORNO.Ven).Stringify(), (GIORNO.Sab).Stringify(),
                (GIORNO.Dom).Stringify() };

            // Waits for the location refresh so CurrentLocation is set before the area picker and
            // the venue load use it.
            await Task.Run(() => LoadCurrentLocation());

            // With a known position the picker gets a "Vicino a te" entry in front of the areas,
            // it is selected and results are ordered by distance.
            if (DorteTecModel.Instance.HasLocalized)
            {
                List<string> localitaVicine = new List<string>() { "Vicino a te" };
                _view.cittaEntry.ItemsSource = localitaVicine.Concat(DorteTecModel.Instance.AllArea).ToList();
                _view.cittaEntry.SelectedItem = localitaVicine.FirstOrDefault();

                _view.orderScontoMiglioreCheckbox.IsChecked = false;
                _view.orderDistanzaDaTeCheckbox.IsChecked = true;
            }
            else
            {
                // Without a position the area comes from the model's base locality and results are
                // ordered by best discount.
                _view.cittaEntry.ItemsSource = DorteTecModel.Instance.AllArea;

                DorteTecModel.Instance.AllLocalita.GetLocalitaFromLocation(CurrentLocation);

                _view.cittaEntry.SelectedItem = DorteTecModel.Instance.DBLocalita.LocalitaBase.Area;


                _view.orderScontoMiglioreCheckbox.IsChecked = true;
                _view.orderDistanzaDaTeCheckbox.IsChecked = false;
            }

            
            // Attached after SelectedItem is set above, so the initial selection does not start a
            // second load.
            _view.cittaEntry.SelectedIndexChanged += SelectedLocalita;

            // Forces the first UpdateCurrentResult to load venues even though the area picker has
            // not raised a change.
            hasChangedLocalita = true;

            _view.ItemTapped = new Command(OnItemTapped);

            await UpdateCurrentResult();

            _view.orderScontoMiglioreCheckbox.CheckedChanged += ScontoMiglioreSelected;
            _view.orderDistanzaDaTeCheckbox.CheckedChanged += DistanzaDaTeSelected;

            _view.risultatoMap.CurrentItemChanged += RisultatoMap_CurrentItemChanged;

            _view.TopToolbar.menu.Clicked += FiltersButtonClicked;
            _view.TopToolbar.indietroButton.Clicked += Back;
            _view.risultato.ItemSelected += ToDettaglio;

            if (Device.RuntimePlatform == "iOS")
            {
                keyboard.KeyboardIsShown += Keyboard_KeyboardIsShown;
                keyboard.KeyboardIsHidden += Keyboard_KeyboardIsHidden;
            }

            // Calls the selector layouts' show-all handlers directly with null arguments.
            _view.categoriaAttivitaSelectorLayout.VediTutteCategorie(null, null);
            _view.tipoCucinaSelectorLayout.VediTutteCucine(null, null);

            // Resets the day and all filters, rebuilds view models and map, and shows the map or
            // search view.
            ClearFilters();

            


        }


        /// <summary>
        /// Area picker handler: reloads venues for the new area, then opens the filters screen even
        /// if the load failed.
        /// </summary>
        private async void SelectedLocalita(object sender, EventArgs e)
        {
            ToLoad();
            

            try
            {

                // A null selection leaves the current results untouched.
                if (_view.cittaEntry.SelectedItem != null)
                {
                    hasChangedLocalita = true;
                    await UpdateCurrentResult();

                    // Rebuilds the unfiltered view models with GIORNO.Tutti and refreshes the map
                    // for the new area.
                    CurrentViewModelResult = CurrentResult.ToList().ToViewModels(CurrentLocation, GIORNO.Tutti);
                    UpdateMap();
                }
            }
            catch (Exception exc)
            {
                // Any load failure is shown with its message; the flow still continues to the
                // filters screen.
                await _view.DisplayAlert(Lang.Error, exc.Message, "Ok");
            }

            ToSetFilters();
        }
        private async void ToProfile(object sender, EventArgs e)
        {
            await _view.Navigation.PushModalAsync(new NavigationPage(new ProfilePage(false)));
        }

        /// <summary>
        /// Runs a search with the current filters and optional text; async void, so callers do not
        /// wait for it and errors are handled here.
        /// </summary>
        public async void Search(string text)
        {
            try
            {
                

                // Offline searches only show an alert and leave the current view as it is.
                if (CrossConnectivity.Current.IsConnected)
                {
                    // Shows the result loader while the background work runs.
                    LoadResult();

                    // Reloads venues only if the area, the ordering or the model's refresh flag
                    // changed; otherwise CurrentResult is reused.
                    await UpdateCurrentResult();

                    List<Locale> filteredResult = ManageFilters(CurrentResult);

                    Location location = CurrentLocation;

                    // With distance ordering selected, distances are measured from the device
                    // position rather than from the area's reference point.
                    if (_view.orderDistanzaDaTeCheckbox.IsChecked)
                    {
                        location = DorteTecModel.Instance.CurrentLocation;
                    }

                    IEnumerable<LocaleViewModel> result = new List<LocaleViewModel>();

                    await Task.Run(() =>
                    {
                        // The day from the picker also goes to ToViewModels together with the meal
                        // filters.
                        GIORNO giorno = ((string)_view.giornoPicker.SelectedItem).ToGiorno();

                        // Text filtering applies only to non-blank text, on top of the category
                        // filters.
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            CurrentViewModelResult = filteredResult.FilterByText(text).ToViewModels(location ,giorno, pastoFilters);
                        }
                        else
                        {
                            CurrentViewModelResult = filteredResult.ToViewModels(location, giorno, pastoFilters);
                        }

                        // Each new search starts again from the first 40 results.
                        currentLimit = 40;

                        // The two ordering checkboxes are kept mutually exclusive by their
                        // handlers, so exactly one branch applies.
                        if (_view.orderScontoMiglioreCheckbox.IsChecked)
                        {
                            result = CurrentViewModelResult.Order(OrderBy.ScontoMigliore, (string)_view.cittaEntry.SelectedItem).Take(currentLimit);
                        }
                        else
                        {
                            result = CurrentViewModelResult.Order(OrderBy.Distanza, (string)_view.cittaEntry.SelectedItem).Take(currentLimit);
                        }

                        // Holds the background task for 300 ms before the results are handed to
                        // the list.
                        Thread.Sleep(300);
                    });


                    

                    // Back on the calling context, the list gets the paged results and the counter
                    // shows shown versus total.
                    _view.risultato.ItemsSource = result;

                    SetResultCounterLabel(result.Count());

                    // Map pins and carousel are rebuilt from the new CurrentViewModelResult.
                    UpdateMap();

                    if (isOnMap)
                    {
                        ToMap(null, null);
                    }
                    else
                    {
                        ToResult();
                    }
                }
                else
                {
                    await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
                }


            }
            catch (Exception)
            {
                ToSearch(null, null);
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Reloads venues for the selected area only when a reload was requested; always returns
        /// true.
        /// </summary>
        private async Task<bool> UpdateCurrentResult()
        {
            if (hasChangedLocalita || DorteTecModel.Instance.LocaliNeedsRefresh)
            {
                // Flags are cleared before loading, so a failure inside the task does not retry on
                // the next call.
                hasChangedLocalita = false;
                DorteTecModel.Instance.LocaliNeedsRefresh = false;

                await Task.Run(() =>
                {
                    string nomeLocalita = (string)_view.cittaEntry.SelectedItem;

                    // The "Vicino a te" entry uses the device position; any other entry is an area
                    // name resolved to its capital town.
                    if (nomeLocalita == "Vicino a te")
                    {
                        CurrentLocation = DorteTecModel.Instance.CurrentLocation;
                    }
                    else
                    {
                        Localita capoluogo = nomeLocalita.GetCapoluogoArea();
                        // If no capital is found, CurrentLocation keeps its previous value.
                        if (capoluogo != null)
                        {
                            CurrentLocation = new Location(capoluogo.Latitudine, capoluogo.Longitudine);
                        }
                    }

                    // The venues are loaded for the area of the first locality near
                    // CurrentLocation; First throws if that list is empty.
                    List<Localita> currentLocations = DorteTecModel.Instance.AllLocalita.GetCurrentLocalitaVicine(CurrentLocation);


                    CurrentResult = DorteTecModel.Instance.DBLocali.GetAll("Italia", currentLocations.First().Area);
                });

                // When the load produced a list, the view models are rebuilt without day or meal
                // filters and the map is refreshed.
                if (CurrentResult != null)
                {
                    CurrentViewModelResult = CurrentResult.ToList().ToViewModels(CurrentLocation, GIORNO.Tutti);
                    UpdateMap();
                }


            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Rebuilds every pin from CurrentViewModelResult and resets the carousel; both the view's
        /// map and the model's Pins and CustomPins lists are cleared first so they stay in step.
        /// </summary>
        private void UpdateMap()
        {
            _view.map.Pins.Clear();
            DorteTecModel.Instance.Pins.Clear();
            DorteTecModel.Instance.CustomPins.Clear();

            // Shares the page's map with the model, which uses it in UpdateMapPins.
            DorteTecModel.Instance.map = _view.map;
            _view.risultatoMap.ItemsSource = new List<LocaleViewModel>();
            foreach (LocaleViewModel item in CurrentViewModelResult)
            {
                // View models without a matching loaded venue get no pin and cannot be selected on
                // the map.
                var locale = CurrentResult.Find(x => x.IdLocale == item.Id);
                if (locale != null)
                {
                    // CustomPin carries the data the selection logic uses, including IsSelected;
                    // it is linked to the Pin below by the venue id.
                    CustomPin pin = new CustomPin
                    {
                        IdLocale = locale.IdLocale,
                        Position = new Position(locale.Latitudine, locale.Longitudine),
                        NomeLocale = locale.NomeAttività,
                        IsSelected = false,
                        Peso = item.PesoMaxSconto,
                        Distanza = item.Distanza
                    };

                    // StyleId holds the venue id; PinClicked and SelectedPinChanged find pins and
                    // view models through it.
                    Pin p = new Pin()
                    {
                        StyleId = item.Id,
                        Position = new Position(locale.Latitudine, locale.Longitudine),
                        Label = item.MaxSconto
                    };
                    p.MarkerClicked += PinClicked;

                    DorteTecModel.Instance.Pins.Add(p);
                    DorteTecModel.Instance.CustomPins.Add(pin);



                    _view.map.Pins.Add(p);
                }
            }

            // The carousel shows all results ordered by distance with an empty area name, whatever
            // ordering the list uses.
            var sortedResult = CurrentViewModelResult.Order(OrderBy.Distanza,"");

            _view.risultatoMap.ItemsSource = sortedResult;

            // Setting null first makes the next assignment a real change even if the first item is
            // the same, so CurrentItemChanged fires and the map centres on it.
            _view.risultatoMap.CurrentItem = null;
            _view.risultatoMap.CurrentItem = sortedResult.FirstOrDefault();
            
        }

        /// <summary>
        /// Map pin tap: shows the 10 venues nearest to the tapped one in the carousel, highlights
        /// its pin and centres the map on it.
        /// </summary>
        private void PinClicked(object sender, PinClickedEventArgs e)
        {
            Pin pin = (Pin)sender;

            // Finds the view model whose Id matches the pin's StyleId; a tap on a pin with no
            // matching result does nothing.
            LocaleViewModel selectedViewModel = CurrentViewModelResult.AsQueryable()
                .Where(x => x.Id == pin.StyleId)
                .FirstOrDefault();
            

            if(selectedViewModel != null)
            {
                pinClicked = true;

                // Sorting by distance from the tapped venue puts it first, since its own distance
                // is zero; e.g. with 57 results the carousel holds the tapped venue and its 9
                // nearest neighbours.
                var sortedResult = CurrentViewModelResult.OrderBy(x => DorteTec.Services.Localization.GetDistance(x.Latitudine, x.Longitudine, selectedViewModel.Latitudine, selectedViewModel.Longitudine)).Take(10).ToList();
                _view.risultatoMap.ItemsSource = sortedResult;



                // Android scrolls to the item itself, other platforms to index 0; both target the
                // first entry, because the tapped venue sorts first.
                if (Device.RuntimePlatform == Device.Android)
                {
                    _view.risultatoMap.ScrollTo(selectedViewModel, position: ScrollToPosition.Start, animate: true);
                }
                else
                {
                    _view.risultatoMap.ScrollTo(0, position: ScrollToPosition.Start, animate: true);
                }

                // From here MoveMap may recentre again; the explicit MoveMap below does the
                // recentring for the tap.
                pinClicked = false;


                var locale = CurrentResult.Find(x => x.IdLocale == selectedViewModel.Id);
                if (locale != null)
                {
                    SelectedPinChanged(selectedViewModel.Id);
                    // Uses the model's stored zoom as the radius, so the zoom level is kept while
                    // the centre moves.
                    MoveMap(locale.Latitudine, locale.Longitudine, DorteTecModel.Instance.CurrentZoomMap);
                }
            }

        }


        /// <summary>
        /// Carousel swipe: highlights the pin of the newly shown venue and centres the map on it.
        /// </summary>
        private void RisultatoMap_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (_view.risultatoMap.CurrentItem != null)
            {
                LocaleViewModel currentItem = (LocaleViewModel)_view.risultatoMap.CurrentItem;

                var locale = CurrentResult.Find(x => x.IdLocale == currentItem.Id);
                if (locale != null)
                {
                    SelectedPinChanged(currentItem.Id);
                    MoveMap(locale.Latitudine, locale.Longitudine, DorteTecModel.Instance.CurrentZoomMap);
                }
            }

        }

        /// <summary>
        /// Moves the selection highlight: the currently selected CustomPin is cleared and the one
        /// with the given venue id is set.
        /// </summary>
        private void SelectedPinChanged(string id)
        {

            // Only one CustomPin is expected to be selected; this finds the first one marked
            // selected.
            CustomPin deselectedCustomPin = DorteTecModel.Instance.CustomPins.Where(x => x.IsSelected).FirstOrDefault();
            if (deselectedCustomPin != null)
            {
                Pin deselectedPin = _view.map.Pins.Where(x => x.StyleId == deselectedCustomPin.IdLocale).FirstOrDefault();
                if (deselectedPin != null)
                {
                    // The pin is removed and added again after its CustomPin flag changes, so the
                    // map's pin collection reports a change for it.
                    _view.map.Pins.Remove(deselectedPin);

                    // Remove and re-add put the updated CustomPin at the end of the model list.
                    DorteTecModel.Instance.CustomPins.Remove(deselectedCustomPin);
                    deselectedCustomPin.IsSelected = false;
                    DorteTecModel.Instance.CustomPins.Add(deselectedCustomPin);

                    _view.map.Pins.Add(deselectedPin);
                }

            }


            // The Pin is looked up in the model list, so it is found even when it is not on the
            // map.
            Pin selectedPin = DorteTecModel.Instance.Pins.Where(x => x.StyleId == id).FirstOrDefault();
            if (selectedPin != null)
            {
                // Removes the pin only if it is on the map; it is added back below after its
                // CustomPin is marked selected.
                if (_view.map.Pins.Contains(selectedPin))
                {
                    _view.map.Pins.Remove(selectedPin);
                }


                CustomPin selectDorteTecPin = DorteTecModel.Instance.CustomPins.Where(x => x.IdLocale == selectedPin.StyleId).FirstOrDefault();
                if (selectDorteTecPin != null)
                {
                    DorteTecModel.Instance.CustomPins.Remove(selectDorteTecPin);

                    selectDorteTecPin.IsSelected = true;
                    DorteTecModel.Instance.CustomPins.Add(selectDorteTecPin);
                }



                _view.map.Pins.Add(selectedPin);
            }

        }

        /// <summary>
        /// Centres the map on a point with the given radius in kilometres, unless a pin tap is
        /// scrolling the carousel, and toggles the zoom hint.
        /// </summary>
        private void MoveMap(double latitude, double longitude, double kilometersRange)
        {
            

            if (!pinClicked)
            {
                // IsAutoMoving marks the shared model while the region change and pin refresh
                // below run.
                DorteTecModel.Instance.IsAutoMoving = true;

                var mapSpan = MapSpan.FromCenterAndRadius(new Position(latitude, longitude), Distance.FromKilometers(kilometersRange));
                _view.map.MoveToRegion(mapSpan);

                DorteTecModel.Instance.UpdateMapPins(kilometersRange);
                
                DorteTecModel.Instance.IsAutoMoving = false;
            }

            // Hysteresis: the hint hides at 0.6 km or less, shows at 0.9 km or more, and between
            // those keeps its state, e.g. 0.75 km changes nothing.
            if(kilometersRange <= 0.6)
            {
                _view.mapZoomLabel.IsVisible = false;
            }
            else if(kilometersRange >= 0.9)
            {
                _view.mapZoomLabel.IsVisible = true;
            }

        }


        /// <summary>
        /// Opens the venue detail page for a carousel item, only if the item's id is among the
        /// loaded venues.
        /// </summary>
        public async void MapItemSelected(LocaleViewModel item)
        {
            var locale = CurrentResult.Find(x => x.IdLocale == item.Id);
            if (locale != null)
            {
                await _view.Navigation.PushModalAsync(new NavigationPage(new DettaglioLocalePage(item.Id, item.Localita, item.Nazione, false)));
            }
        }
        /// <summary>
        /// Shows 10 more results from the existing view models without reloading or refiltering;
        /// does nothing when all results are already shown.
        /// </summary>
        public async void VediAltri()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // E.g. 57 results with limit 40: one call raises the limit to 50, the next to 60,
                // and then the guard stops further calls.
                if (CurrentViewModelResult.Count > currentLimit)
                {
                    // Swaps the counter and link for the small loader while the next page is
                    // prepared.
                    LoadVediAltri();

                    IEnumerable<LocaleViewModel> result = new List<LocaleViewModel>();

                    await Task.Run(() =>
                    {
                        // Uses the same ordering rule as Search so the longer page starts with the
                        // same items.
                        currentLimit += 10;

                        if (_view.orderScontoMiglioreCheckbox.IsChecked)
                        {
                            result = CurrentViewModelResult.Order(OrderBy.ScontoMigliore, (string)_view.cittaEntry.SelectedItem).Take(currentLimit);
                        }
                        else
                        {
                            result = CurrentViewModelResult.Order(OrderBy.Distanza, (string)_view.cittaEntry.SelectedItem).Take(currentLimit);
                        }


                        Thread.Sleep(300);
                    });


                    _view.risultato.ItemsSource = result;

                    SetResultCounterLabel(result.Count());

                    // ToResult hides the loader and decides through ManageVediAltriLabel whether
                    // more can be loaded.
                    ToResult();
                }
            }
            else
            {
                // Offline calls only show an alert; the list stays as it is.
                await _view.DisplayAlert(Lang.Error, Lang.NoInternet, "Ok");
            }
        }

        /// <summary>
        /// iOS only: the back button stays visible while the keyboard is up and is hidden again
        /// when the keyboard closes on the search view.
        /// </summary>
        private void Keyboard_KeyboardIsHidden(object sender, EventArgs e)
        {
            if (_view.StackRicerca.IsVisible)
            {
                _view.TopToolbar.indietroButton.IsVisible = false;
            }

        }

        private void Keyboard_KeyboardIsShown(object sender, EventArgs e)
        {
            _view.TopToolbar.indietroButton.IsVisible = true;
        }

        /// <summary>
        /// Shows how many items the list holds versus the full result count, e.g. "40 risultati
        /// visualizzati su 57".
        /// </summary>
        private void SetResultCounterLabel(int count)
        {
            _view.resultCounterLabel.Text = $"{count} risultati visualizzati su {CurrentViewModelResult.Count}";

        }
        /// <summary>
        /// Keeps the two ordering checkboxes exclusive with at least one checked; setting the other
        /// box raises its own handler, which finds a box checked and does nothing.
        /// </summary>
        private void ScontoMiglioreSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.orderScontoMiglioreCheckbox.IsChecked)
            {
                _view.orderDistanzaDaTeCheckbox.IsChecked = false;
            }
            else
            {
                // Unchecking the only checked box checks it again, so one ordering is always
                // selected.
                if (!_view.orderScontoMiglioreCheckbox.IsChecked && !_view.orderDistanzaDaTeCheckbox.IsChecked)
                {
                    _view.orderScontoMiglioreCheckbox.IsChecked = true;
                }
            }

        }
        /// <summary>
        /// Like ScontoMiglioreSelected, and also marks a reload because distance ordering changes
        /// which location the results are measured from.
        /// </summary>
        private void DistanzaDaTeSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.orderDistanzaDaTeCheckbox.IsChecked)
            {
                _view.orderScontoMiglioreCheckbox.IsChecked = false;
                hasChangedLocalita = true;
            }
            else
            {
                if (!_view.orderScontoMiglioreCheckbox.IsChecked && !_view.orderDistanzaDaTeCheckbox.IsChecked)
                {
                    _view.orderDistanzaDaTeCheckbox.IsChecked = true;
                    hasChangedLocalita = true;
                }
            }
        }

        

        public void MapIconClicked()
        {
            ToMap(null, null);
        }

        /// <summary>
        /// Loading state for VediAltri: the link area and counter are hidden while the small loader
        /// is shown.
        /// </summary>
        public void LoadVediAltri()
        {
            _view.vediAltriLabel.IsVisible = true;
            _view.resultCounterLabel.IsVisible = false;
            _view.vediAltriLoader.IsVisible = true;
            _view.vediAltriLayout.IsVisible = false;
        }

        /// <summary>
        /// Shows the "see more" link only while the limit is below the result count, e.g. limit 40
        /// with 57 results shows it and limit 60 hides it.
        /// </summary>
        private void ManageVediAltriLabel()
        {
            if (currentLimit >= CurrentViewModelResult.Count)
            {
                _view.vediAltriLabel.IsVisible = false;
            }
            else
            {
                _view.vediAltriLabel.IsVisible = true;
            }

            _view.resultCounterLabel.IsVisible = true;
            _view.vediAltriLoader.IsVisible = false;
            _view.vediAltriLayout.IsVisible = true;
        }
        /// <summary>
        /// Results mode with the list hidden and the result loader shown while Search works.
        /// </summary>
        public void LoadResult()
        {
            _view.resultLoader.IsVisible = true;
            _view.vediAltriLayout.IsVisible = false;


            _view.loginLoader.IsVisible = false;
            _view.StackRicercaRisultato.IsVisible = true;
            _view.risultato.IsVisible = false;
            _view.StackRicerca.IsVisible = false;
            _view.StackRisultato.IsVisible = true;
            _view.StackFilter.IsVisible = false;

            _view.StackMap.IsVisible = false;
        }
        /// <summary>
        /// Full-page loading state: hides every mode stack and shows the main loader.
        /// </summary>
        public void ToLoad()
        {
            _view.loginLoader.IsVisible = true;


            _view.StackRicercaRisultato.IsVisible = false;
            _view.StackRicerca.IsVisible = false;
            _view.StackRisultato.IsVisible = false;
            _view.StackFilter.IsVisible = false;

            _view.StackMap.IsVisible = false;
        }
        /// <summary>
        /// Search mode: refreshes the filter summary and shows the search stack; leaves map mode.
        /// </summary>
        public void ToSearch(object sender, EventArgs e)
        {
            isOnMap = false;

            SetFilterView();

            _view.mapLabel.IsVisible = true;

            _view.loginLoader.IsVisible = false;

            _view.TopToolbar.indietroButton.IsVisible = false;

            _view.StackRicercaRisultato.IsVisible = true;
            _view.StackRicerca.IsVisible = true;
            _view.StackRisultato.IsVisible = false;
            _view.StackFilter.IsVisible = false;
            _view.TopToolbar.menu.IsVisible = true;
            _view.StackMap.IsVisible = false;


        }
        /// <summary>
        /// Filters mode: opens the filter form with checkboxes filled from the persistent filter
        /// lists.
        /// </summary>
        private void ToSetFilters()
        {
            // On iOS an open keyboard is closed before the form is shown.
            if(keyboard.IsShowingKeyboard && Device.RuntimePlatform == "iOS")
            {
                keyboard.HideKeyboard();
            }

            // Without a device position distance ordering is hidden and unchecked.
            if (!DorteTecModel.Instance.HasLocalized)
            {
                _view.distanzaDaTeLayout.IsVisible = false;
                _view.distanzaDaTeBoxView.IsVisible = false;
                _view.orderDistanzaDaTeCheckbox.IsChecked = false;
            }
            else
            {
                _view.distanzaDaTeLayout.IsVisible = true;
                _view.distanzaDaTeBoxView.IsVisible = true;
            }

            // Opening the filter form keeps any quick-action filter as a persistent one: the temp
            // marker is cleared but the filter stays in its list.
            if(attivitaTempFilter != CATEGORIA_ATTIVITA.Undefined || cucinaTempFilter != TIPO_CUCINA.Undefined || pastoTempFilter != TIPO_PASTO.Undefined)
            {
                ClearTempFilters(false);
                SetFilterView();
            }


            // The toolbar button reads "Fatto" here; FiltersButtonClicked treats a click while
            // this stack is visible as applying the form.
            _view.TopToolbar.title.Text = "Filtri";

            _view.TopToolbar.menu.Text = "Fatto";

            // Syncs the checkboxes from the lists; must run after the temp filters are settled
            // above.
            PopulateFields();

            _view.loginLoader.IsVisible = false;

            _view.TopToolbar.indietroButton.IsVisible = true;

            _view.StackRicercaRisultato.IsVisible = false;
            _view.StackRicerca.IsVisible = false;
            _view.StackRisultato.IsVisible = false;
            _view.StackFilter.IsVisible = true;
            _view.TopToolbar.menu.IsVisible = true;

            _view.StackMap.IsVisible = false;

        }
        /// <summary>
        /// Results mode: shows the list and decides whether the "see more" link appears.
        /// </summary>
        public void ToResult()
        {
            SetFilterView();


            // Must run before the layout is shown so the link matches currentLimit and the result
            // count.
            ManageVediAltriLabel();

            _view.mapLabel.IsVisible = true;

            _view.resultLoader.IsVisible = false;


            _view.vediAltriLayout.IsVisible = true;

            _view.loginLoader.IsVisible = false;


            _view.StackRicercaRisultato.IsVisible = true;
            _view.risultato.IsVisible = true;



            _view.StackRicerca.IsVisible = false;
            _view.StackRisultato.IsVisible = true;
            _view.StackFilter.IsVisible = false;

            _view.TopToolbar.indietroButton.IsVisible = true;
            _view.TopToolbar.menu.IsVisible = true;

            _view.StackMap.IsVisible = false;


        }
        /// <summary>
        /// Map mode: shows the map stack and hides the list and the result loader.
        /// </summary>
        public void ToMap(object sender, EventArgs e)
        {
            isOnMap = true;

            SetFilterView();

            _view.TopToolbar.title.Text = $"VelvaTix";

            _view.TopToolbar.menu.Text = "Filtri";

            _view.mapLabel.IsVisible = false;

            _view.resultLoader.IsVisible = false;


            _view.vediAltriLayout.IsVisible = false;

            _view.loginLoader.IsVisible = false;


            _view.StackRicercaRisultato.IsVisible = true;
            _view.risultato.IsVisible = false;




            _view.StackRicerca.IsVisible = false;
            _view.StackRisultato.IsVisible = false;
            _view.StackFilter.IsVisible = false;

            _view.TopToolbar.indietroButton.IsVisible = true;
            _view.TopToolbar.menu.IsVisible = true;

            _view.StackMap.IsVisible = true;
        }
        /// <summary>
        /// List row tap: opens the detail page for the tapped venue.
        /// </summary>
        private async void ToDettaglio(object sender, EventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises this handler again with null, which returns
                // here.
                if (((ListView)sender).SelectedItem == null)
                {
                    return;
                }

                // Deselecting lets the same row be tapped again later.
                var item = (LocaleViewModel)((ListView)sender).SelectedItem;
                ((ListView)sender).SelectedItem = null;

                await _view.Navigation.PushModalAsync(new NavigationPage(new DettaglioLocalePage(item.Id, item.Localita, item.Nazione, false)));
            }
            catch (Exception)
            {
                await _view.DisplayAlert(Lang.Error, "", "Ok");
            }
        }

        private void Back(object sender, EventArgs e)
        {
            OnBackPressed();
        }
        /// <summary>
        /// Back handling in priority order: close the iOS keyboard, leave the filter form,
        /// otherwise undo quick filters and go back to search.
        /// </summary>
        public void OnBackPressed()
        {
            if (keyboard.IsShowingKeyboard && Device.RuntimePlatform == "iOS")
            {
                keyboard.HideKeyboard();
                return;
            }

            // Leaving the filter form copies the checkbox states into the filter lists but does
            // not run a search.
            if (_view.StackFilter.IsVisible)
            {
                ToLoad();
                ManagePastiFilters();
                ManageCategorieAttivitaFilters();
                ManageTipologieCucinaFilters();

                SetFilterView();

                if (isOnMap)
                {
                    ToMap(null, null);
                }
                else
                {
                    ToSearch(null, null);
                }

                return;
            }

            // Leaving the map clears isOnMap, so the step below returns to the search view.
            if (isOnMap)
            {
                isOnMap = false;
            }

            // Back undoes a quick-action filter: the temp filter is also removed from its
            // persistent list.
            if (attivitaTempFilter != CATEGORIA_ATTIVITA.Undefined || cucinaTempFilter != TIPO_CUCINA.Undefined || pastoTempFilter != TIPO_PASTO.Undefined)
            {
                ClearTempFilters(true);
                SetFilterView();
            }


            if (isOnMap)
            {
                ToMap(null, null);
            }
            else
            {
                ToSearch(null, null);
            }
        }

        /// <summary>
        /// Filters venues: a venue must match at least one selected value in each non-empty group
        /// (meal, cuisine, category) and, when a day is chosen, serve a meal on that day.
        /// </summary>
        private List<Locale> ManageFilters(List<Locale> currentResult)
        {
            System.Linq.Expressions.Expression<Func<Locale, bool>> query = null;
            // Each clause is an Any over one group's values, so values in the same group are
            // OR-ed.
            if (pastoFilters.Count > 0)
            {
                query = x => x.Pasti.Any(p => pastoFilters.Contains(p.TipoPasto));
            }
            if (cucinaFilters.Count > 0)
            {
                var newQuery = (System.Linq.Expressions.Expression<Func<Locale, bool>>)(x => x.TipiCucina.Any(t => cucinaFilters.Contains(t)));
                
                if(query != null)
                {
                    // The new lambda is invoked with the first lambda's parameter, so both bodies
                    // test the same venue and AndAlso can join them into one lambda.
                    var invokedExpr = System.Linq.Expressions.Expression.Invoke(newQuery, query.Parameters.Cast<System.Linq.Expressions.Expression>());
                    // E.g. meal {Pranzo} and cuisine {Pizza, Sushi}: a venue passes only if it has
                    // a Pranzo meal and lists Pizza or Sushi among its cuisines.
                    query = System.Linq.Expressions.Expression.Lambda<Func<Locale, bool>>(System.Linq.Expressions.Expression.AndAlso(query.Body, invokedExpr), query.Parameters);
                }
                else
                {
                     query = newQuery;
                }
            }
            if(attivitaFilters.Count > 0)
            {
                var newQuery = (System.Linq.Expressions.Expression<Func<Locale, bool>>)(x => x.Categorie.Any(c => attivitaFilters.Contains(c)));

                if (query != null)
                {
                    var invokedExpr = System.Linq.Expressions.Expression.Invoke(newQuery, query.Parameters.Cast<System.Linq.Expressions.Expression>());
                    query = System.Linq.Expressions.Expression.Lambda<Func<Locale, bool>>(System.Linq.Expressions.Expression.AndAlso(query.Body, invokedExpr), query.Parameters);
                }
                else
                {
                    query = newQuery;
                }
            }

            GIORNO giorno = ((string)_view.giornoPicker.SelectedItem).ToGiorno();

            if (giorno != GIORNO.Tutti)
            {
                // The day matches if any of the venue's meals lists that day, whatever its meal
                // type.
                var newQuery = (System.Linq.Expressions.Expression<Func<Locale, bool>>)(x => x.Pasti.Any(p => p.Giorni.Contains(giorno)));

                if (query != null)
                {
                    var invokedExpr = System.Linq.Expressions.Expression.Invoke(newQuery, query.Parameters.Cast<System.Linq.Expressions.Expression>());
                    query = System.Linq.Expressions.Expression.Lambda<Func<Locale, bool>>(System.Linq.Expressions.Expression.AndAlso(query.Body, invokedExpr), query.Parameters);
                }
                else
                {
                    query = newQuery;
                }
            }

            // With no filter selected the input list itself is returned unfiltered.
            if (query != null)
            {
                // The lambdas capture the filter lists; ToList runs the query at once, so their
                // current contents are used.
                return currentResult.AsQueryable().Where(query).ToList();
            }
            else
            {
                return currentResult;
            }

        }

        /// <summary>
        /// Builds the one-line filter summary: place, then each non-empty filter group and the day,
        /// joined with "• " and cut to 75 characters.
        /// </summary>
        private void SetFilterView()
        {
            _view.filterLayout.IsVisible = false;

            string localita = (string)_view.cittaEntry.SelectedItem;

            // An area name is shown as its capital town when one is found; "Vicino a te" is shown
            // as is.
            if(localita != "Vicino a te")
            {
                string area = (string)_view.cittaEntry.SelectedItem;
                var result = DorteTecModel.Instance.AllCapoluoghi.Find(x => x.Area == area);
                if (result != null)
                {
                    localita = result.Localita;
                }
            }

            // The trailing space makes the string non-blank whenever a place is set, so the group
            // checks below then always add a separator.
            string labelString = $"{localita} ";



            if (pastoFilters.Count > 0 )
            {
                if (!string.IsNullOrWhiteSpace(labelString))
                {
                    labelString += "• ";
                }
                foreach (var item in pastoFilters)
                {
                    // Meal filters use ToString, unlike the Stringify used for the other groups.
                    labelString += item.ToString() + " ";
                }
            }
            if (cucinaFilters.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(labelString))
                {
                    labelString += "• ";
                }
                foreach (var item in cucinaFilters)
                {
                    labelString += item.Stringify() + " ";
                }
            }
            if (attivitaFilters.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(labelString))
                {
                    labelString += "• ";
                }
                foreach (var item in attivitaFilters)
                {
                    labelString += item.Stringify() + " ";
                }
            }
            // The day is added whenever its text maps to a known GIORNO value.
            if(((string)_view.giornoPicker.SelectedItem).ToGiorno() != GIORNO.Undefined)
            {
                if (string.IsNullOrWhiteSpace(labelString))
                {
                    labelString = (string)_view.giornoPicker.SelectedItem;
                }
                else
                {
                    labelString += "• " + (string)_view.giornoPicker.SelectedItem;
                }
            }

            // Longer summaries are cut to 75 characters and then get "..." appended.
            if (labelString.Count() > 75)
            {
                labelString = labelString.Substring(0, 75) + "...";
            }

            _view.filterLabel.Text = labelString;

            // The clear icon is hidden only when the summary equals the literal place plus "•
            // Tutti i giorni"; any other text shows it.
            if(_view.filterLabel.Text == $"{localita} • Tutti i giorni")
            {
                _view.clearFilterLabel.IsVisible = false;
            }
            else
            {
                _view.clearFilterLabel.IsVisible = true;
            }

            if(!string.IsNullOrWhiteSpace(labelString))
            {
                _view.filterLayout.IsVisible = true;
            }

            _view.TopToolbar.title.Text = $"VelvaTix";
            _view.TopToolbar.menu.Text = "Filtri";

        }

        /// <summary>
        /// Toolbar button: on the filter form it applies the checkboxes and searches, elsewhere it
        /// opens the form.
        /// </summary>
        public void FiltersButtonClicked(object sender, EventArgs e)
        {
            if (_view.StackFilter.IsVisible)
            {
                ToLoad();

                ManagePastiFilters();
                ManageCategorieAttivitaFilters();
                ManageTipologieCucinaFilters();


                // Re-runs the search with the results search bar's text so the new filters apply.
                Search(_view.searchBarRisultato.Text);
            }
            else
            {
                ToSetFilters();
            }

        }


        /// <summary>
        /// Resets the day to GIORNO.Tutti and empties all filter lists, then rebuilds the
        /// unfiltered view models and map and returns to the map or search view.
        /// </summary>
        public void ClearFilters()
        {
            ToLoad();

            _view.giornoPicker.SelectedItem = GIORNO.Tutti.Stringify();

            pastoFilters.Clear();
            cucinaFilters.Clear();
            attivitaFilters.Clear();

            // The emptied lists uncheck every box on the form.
            PopulateFields();

            SetFilterView();

            // On the first call from Init CurrentResult may still be null; the map is then left as
            // it is.
            if (CurrentResult != null)
            {
                CurrentViewModelResult = CurrentResult.ToList().ToViewModels(CurrentLocation, GIORNO.Tutti);

                UpdateMap();
            }
            

            if (isOnMap)
            {
                ToMap(null, null);
            }
            else
            {
                ToSearch(null, null);
            }
        }

        /// <summary>
        /// Forgets any quick-action filters; with true they are also removed from the persistent
        /// lists, with false they stay applied.
        /// </summary>
        public void ClearTempFilters(bool removeFromPersistentFilters)
        {
            if (pastoTempFilter != TIPO_PASTO.Undefined)
            {
                if(removeFromPersistentFilters)
                {
                    pastoFilters.Remove(pastoTempFilter);
                }
                pastoTempFilter = TIPO_PASTO.Undefined;
            }
            if (cucinaTempFilter != TIPO_CUCINA.Undefined)
            {
                if(removeFromPersistentFilters)
                {
                    cucinaFilters.Remove(cucinaTempFilter);
                }
                cucinaTempFilter = TIPO_CUCINA.Undefined;
            }
            if (attivitaTempFilter != CATEGORIA_ATTIVITA.Undefined)
            {
                if(removeFromPersistentFilters)
                {
                    attivitaFilters.Remove(attivitaTempFilter);
                }
                attivitaTempFilter = CATEGORIA_ATTIVITA.Undefined;
            }
        }

        /// <summary>
        /// Quick action: adds a meal filter and searches; the filter counts as temporary only if it
        /// was not already selected.
        /// </summary>
        public async void IdeePasto(TIPO_PASTO tipoPasto)
        {
            try
            {
                if(!pastoFilters.Contains(tipoPasto))
                {
                    pastoFilters.Add(tipoPasto);
                    pastoTempFilter = tipoPasto;
                }
                Search(_view.searchBarRisultato.Text);
            }
            catch (Exception exc)
            {
                await _view.DisplayAlert("Errore: ", exc.Message, "Ok");
            }
        }
        /// <summary>
        /// Same as IdeePasto for a cuisine filter.
        /// </summary>
        public async void Cucina(TIPO_CUCINA tipoCucina)
        {
            try
            {
                if(!cucinaFilters.Contains(tipoCucina))
                {
                    cucinaFilters.Add(tipoCucina);
                    cucinaTempFilter = tipoCucina;
                }
                
                Search(_view.searchBarRisultato.Text);
            }
            catch (Exception exc)
            {
                await _view.DisplayAlert("Errore: ", exc.Message, "Ok");
            }
        }
        /// <summary>
        /// Same as IdeePasto for a business category filter.
        /// </summary>
        public async void Categoria(CATEGORIA_ATTIVITA categoriaAttivita)
        {
            try
            {
                if(!attivitaFilters.Contains(categoriaAttivita))
                {
                    attivitaFilters.Add(categoriaAttivita);
                    attivitaTempFilter = categoriaAttivita;
                }
                
                Search(_view.searchBarRisultato.Text);
            }
            catch (Exception exc)
            {
                await _view.DisplayAlert("Errore: ", exc.Message, "Ok");
            }
        }

        /// <summary>
        /// Copies the four meal checkbox states into pastoFilters through the list extension, one
        /// call per checkbox.
        /// </summary>
        private void ManagePastiFilters()
        {
            pastoFilters.UpdateTipoPastoFromCheckbox(TIPO_PASTO.Colazione, _view.colazioneCheckbox.IsChecked);

            pastoFilters.UpdateTipoPastoFromCheckbox(TIPO_PASTO.Pranzo, _view.pranzoCheckbox.IsChecked);

            pastoFilters.UpdateTipoPastoFromCheckbox(TIPO_PASTO.Aperitivo, _view.aperitivoCheckbox.IsChecked);

            pastoFilters.UpdateTipoPastoFromCheckbox(TIPO_PASTO.Cena, _view.cenaCheckbox.IsChecked);
        }

        /// <summary>
        /// Copies each category checkbox of the selector layout into attivitaFilters, one call per
        /// category.
        /// </summary>
        private void ManageCategorieAttivitaFilters()
        {
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Ristorante, _view.categoriaAttivitaSelectorLayout.ristoranteCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Pizzeria, _view.categoriaAttivitaSelectorLayout.pizzeriaCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Bar, _view.categoriaAttivitaSelectorLayout.barCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.FastFood, _view.categoriaAttivitaSelectorLayout.fastFoodCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Osteria, _view.categoriaAttivitaSelectorLayout.osteriaCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Trattoria, _view.categoriaAttivitaSelectorLayout.trattoriaCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Bistrot, _view.categoriaAttivitaSelectorLayout.bistrotCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Pub, _view.categoriaAttivitaSelectorLayout.pubCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Pasticceria, _view.categoriaAttivitaSelectorLayout.pasticceriaCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Gelateria, _view.categoriaAttivitaSelectorLayout.gelateriaCheckbox.IsChecked);
            attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Enoteca, _view.categoriaAttivitaSelectorLayout.enotecaCheckbox.IsChecked);

        }
        /// <summary>
        /// Copies each cuisine checkbox of the selector layout into cucinaFilters, one call per
        /// cuisine.
        /// </summary>
        private void ManageTipologieCucinaFilters()
        {
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Sushi, _view.tipoCucinaSelectorLayout.sushiCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Orientale, _view.tipoCucinaSelectorLayout.orientaleCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Ramen, _view.tipoCucinaSelectorLayout.ramenCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Mediterranea, _view.tipoCucinaSelectorLayout.mediterraneaCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Messicana, _view.tipoCucinaSelectorLayout.messicanaCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Peruviana, _view.tipoCucinaSelectorLayout.peruvianaCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.PiattiTipiciLocali, _view.tipoCucinaSelectorLayout.tipiciLocaliCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Gourmet, _view.tipoCucinaSelectorLayout.gourmetCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Pizza, _view.tipoCucinaSelectorLayout.pizzaCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Pesce, _view.tipoCucinaSelectorLayout.pesceCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Carne, _view.tipoCucinaSelectorLayout.carneCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.CoffeeBar, _view.tipoCucinaSelectorLayout.coffeeBarCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.CocktailBar, _view.tipoCucinaSelectorLayout.cocktailBarCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Poke, _view.tipoCucinaSelectorLayout.pokeCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Healthy, _view.tipoCucinaSelectorLayout.healthyCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.PerCeliaci, _view.tipoCucinaSelectorLayout.celiaciCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Vegetariana, _view.tipoCucinaSelectorLayout.vegetarianaCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Vegana, _view.tipoCucinaSelectorLayout.veganaCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.LoungeBar, _view.tipoCucinaSelectorLayout.loungeBarCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.WineBar, _view.tipoCucinaSelectorLayout.wineBarCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Kebab, _view.tipoCucinaSelectorLayout.kebabCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Hamburger, _view.tipoCucinaSelectorLayout.hamburgerCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Panini, _view.tipoCucinaSelectorLayout.paniniCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Dolci, _view.tipoCucinaSelectorLayout.dolciCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Gelati, _view.tipoCucinaSelectorLayout.gelatiCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.StreetFood, _view.tipoCucinaSelectorLayout.streetFoodCheckbox.IsChecked);
            cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Birre, _view.tipoCucinaSelectorLayout.birreCheckbox.IsChecked);
        }

        /// <summary>
        /// Reverse of the Manage*Filters methods: sets each meal checkbox from pastoFilters and
        /// lets the selector layouts check their own boxes from the category and cuisine lists.
        /// </summary>
        private void PopulateFields()
        {
            if (pastoFilters.Contains(TIPO_PASTO.Colazione))
            {
                _view.colazioneCheckbox.IsChecked = true;
            }
            else
            {
                _view.colazioneCheckbox.IsChecked = false;
            }

            if (pastoFilters.Contains(TIPO_PASTO.Pranzo))
            {
                _view.pranzoCheckbox.IsChecked = true;
            }
            else
            {
                _view.pranzoCheckbox.IsChecked = false;
            }

            if (pastoFilters.Contains(TIPO_PASTO.Aperitivo))
            {
                _view.aperitivoCheckbox.IsChecked = true;
            }
            else
            {
                _view.aperitivoCheckbox.IsChecked = false;
            }

            if (pastoFilters.Contains(TIPO_PASTO.Cena))
            {
                _view.cenaCheckbox.IsChecked = true;
            }
            else
            {
                _view.cenaCheckbox.IsChecked = false;
            }

            _view.categoriaAttivitaSelectorLayout.Populate(attivitaFilters);
            _view.tipoCucinaSelectorLayout.Populate(cucinaFilters);

        }

        /// <summary>
        /// Refreshes the model's position and copies it into CurrentLocation.
        /// </summary>
        private async Task LoadCurrentLocation()
        {
            await DorteTecModel.Instance.UpdateLocation();
            CurrentLocation = DorteTecModel.Instance.CurrentLocation;
        }

        /// <summary>
        /// Carousel tap command set in Init; the tapped item is expected to be a LocaleViewModel.
        /// </summary>
        private void OnItemTapped(object selectedItem)
        {
            MapItemSelected((LocaleViewModel)selectedItem);
        }
    }
}
