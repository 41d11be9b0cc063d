/*
 * Drives a page that searches venues (Locale) by area, free text, cuisine, activity category and
 * day, and shows them as a paged list, a map and a carousel. Init fills the pickers, gets the
 * device location, loads CurrentResult for the selected area and wires the view events. It ends
 * with ClearFilters, which builds the first view models and pins. Search narrows CurrentResult
 * with ManageFilters, turns it into CurrentViewModelResult, orders it and shows the first 40.
 * VediAltri adds 10 more, and UpdateMap rebuilds the pins held on the view and in
 * DorteTecModel.Instance. The To* methods switch screens by toggling the view's stacks, and
 * isOnMap decides whether list or map is the resting screen.
 */
using System;
using Xamarin.Forms;
using DorteTec.Views;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using DorteTec.Database.Model;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using DorteTec.Views.Models;
using Xamarin.Forms.Maps;
using DorteTec.Services;
using DorteTec.Resources;
using Plugin.Connectivity;
using Xamarin.Essentials;
using DorteTec.Utils.Extensions;
using DorteTec.Enums;
using DorteTec.Models;
using DorteTec.Controller.Interfaces;
using DorteTec.Views.Team;

namespace DorteTec.Controller.Team
{
    /// <summary>
    /// Controller for TeamClienteLocaliPage. The constructor only initializes state, and nothing is
    /// wired until Init runs.
    /// </summary>
    public class TeamClienteLocaliController : IClienteLocaliController
    {
        /// <summary>
        /// The page whose controls this controller reads and toggles. All screen state lives in the
        /// visibility of its stacks.
        /// </summary>
        TeamClienteLocaliPage _view;

        /// <summary>
        /// Raw venues for the selected area. Only UpdateCurrentResult replaces it, and it is the
        /// source for view models, pin coordinates and the Id lookups in the map and detail
        /// handlers.
        /// </summary>
        List<Locale> CurrentResult { get; set; }

        /// <summary>
        /// Dirty flag. While true, the next UpdateCurrentResult queries the venues again instead of
        /// reusing CurrentResult.
        /// </summary>
        bool hasChangedLocalita;

        /// <summary>
        /// View models after the filters and text search. The list paging, the result counter and
        /// the pins are all built from this collection.
        /// </summary>
        ObservableCollection<LocaleViewModel> CurrentViewModelResult { get; set; }

        /// <summary>
        /// Persistent cuisine filters, matched with OR inside ManageFilters and shown in the filter
        /// label.
        /// </summary>
        List<TIPO_CUCINA> cucinaFilters;
        /// <summary>
        /// Cuisine added through Cucina as a quick filter. It stays Undefined when none is pending,
        /// and ClearTempFilters resets it.
        /// </summary>
        TIPO_CUCINA cucinaTempFilter;

        /// <summary>
        /// Persistent activity-category filters, matched with OR against Locale.Categorie.
        /// </summary>
        List<CATEGORIA_ATTIVITA> attivitaFilters;
        /// <summary>
        /// Category added through Categoria as a quick filter. It is tracked apart so OnBackPressed
        /// can take it out again.
        /// </summary>
        CATEGORIA_ATTIVITA attivitaTempFilter;

        /// <summary>
        /// Number of ordered results shown in the list. Search resets it to 40 and VediAltri raises
        /// it by 10.
        /// </summary>
        int currentLimit;

        /// <summary>
        /// Centre used for the venue query and for distances. It is either the device position or
        /// the coordinates of the selected area's capoluogo.
        /// </summary>
        Location CurrentLocation { get; set; }

        /// <summary>
        /// Remembers whether the map is the active screen, so that Search, ClearFilters and
        /// OnBackPressed return there instead of to the search screen.
        /// </summary>
        bool isOnMap;

        /// <summary>
        /// Set only while PinClicked rebuilds and scrolls the carousel. While it is true, MoveMap
        /// leaves the map region alone.
        /// </summary>
        bool pinClicked;

        public TeamClienteLocaliController(TeamClienteLocaliPage view)
        {
            // Stores the page. The filter lists start empty, and both temp filters start at their
            // enum default.
            _view = view;

            cucinaFilters = new List<TIPO_CUCINA>();
            attivitaFilters = new List<CATEGORIA_ATTIVITA>();

            hasChangedLocalita = false;

            isOnMap = false;

            pinClicked = false;
        }

        /// <summary>
        /// Sets up the page once: icon glyphs, pickers, location, the first query and the event
        /// wiring. It is async void, so callers cannot await it, and an exception after the first
        /// await is not returned to them.
        /// </summary>
        public async void Init()
        {
            ToLoad();

            // Each icon label gets a different glyph code on Android than on other platforms.
            _view.TopToolbar.indietroButton.Text = Device.RuntimePlatform == "Android" ? "\uF053" : "\uE5E0";
            _view.iconaFilterLabel.Text = Device.RuntimePlatform == "Android" ? "\uF0B0" : "\uEF4F";
            _view.clearFilterLabel.Text = Device.RuntimePlatform == "Android" ? "\uF00D" : "\uE5CD";
            _view.localitaLabel.Text = Device.RuntimePlatform == "Android" ? "\uF3C5" : "\uE0C8";
            _view.giornoLabel.Text = Device.RuntimePlatform == "Android" ? "\uF784" : "\uE916";

            _view.TopToolbar.menu.FontFamily = "Bold";
            _view.TopToolbar.menu.FontSize = 17;

            // The day picker lists GIORNO.Tutti first and then the seven days, as display strings.
            // ToGiorno converts the chosen string back later.
            _view.giornoPicker.ItemsSource = new List<string>()
            {
                GiornoExtensions.Stringify(GIORNO.Tutti),
                GiornoExtensions.Stringify(GIORNO.Lun),
                GiornoExtensions.Stringify(GIORNO.Mar),
                GiornoExtensions.Stringify(GIORNO.Mer),
                GiornoExtensions.Stringify(GIORNO.Gio),
                GiornoExtensions.Stringify(GIORNO.Ven),
                GiornoExtensions.Stringify(GIORNO.Sab),
                GiornoExtensions.Stringify(GIORNO.Dom)
            };

            // The location update runs on a worker thread. CurrentLocation is copied from the
            // shared model once it finishes.
            await Task.Run(async () =>
            {
                await DorteTecModel.Instance.UpdateLocation();
                CurrentLocation = DorteTecModel.Instance.CurrentLocation;
            });

            // With a device fix, the area picker gets an extra first entry, "Vicino a te", and
            // results default to ordering by distance.
            if (DorteTecModel.Instance.HasLocalized)
            {
                var SelettoreVicinoATe = new List<string> { "Vicino a te" };
                // "Vicino a te" works as a marker value. UpdateCurrentResult and SetFilterView
                // compare against this exact string.
                _view.cittaEntry.ItemsSource = SelettoreVicinoATe.Concat(DorteTecModel.Instance.AllArea).ToList();

                _view.cittaEntry.SelectedItem = "Vicino a te";

                _view.orderScontoMiglioreCheckbox.IsChecked = false;
                _view.orderDistanzaDaTeCheckbox.IsChecked = true;
            }
            else
            {
                // Without a fix, only real areas are offered. The one preselected is the area of
                // DBLocalita.LocalitaBase, and ordering defaults to the best discount.
                _view.cittaEntry.ItemsSource = DorteTecModel.Instance.AllArea;

                var localita = DorteTecModel.Instance.AllLocalita.GetLocalitaFromLocation(CurrentLocation);
                _view.cittaEntry.SelectedItem = DorteTecModel.Instance.DBLocalita.LocalitaBase.Area;

                _view.orderScontoMiglioreCheckbox.IsChecked = true;
                _view.orderDistanzaDaTeCheckbox.IsChecked = false;
            }

            // Subscribed only after the initial SelectedItem is set, so that the first selection
            // does not run SelectedLocalita.
            _view.cittaEntry.SelectedIndexChanged += SelectedLocalita;

            // Forces the first UpdateCurrentResult to query, whatever LocaliNeedsRefresh says.
            hasChangedLocalita = true;

            // Taps on map items arrive as a command parameter, which is cast to LocaleViewModel.
            _view.ItemTapped = new Command(selectedItem => MapItemSelected((LocaleViewModel)selectedItem));

            // Loads CurrentResult before anything below reads it. ClearFilters at the end
            // dereferences it.
            await UpdateCurrentResult();

            // The checkbox handlers are attached after their initial values were set above, so
            // those assignments skip the mutual-exclusion logic.
            _view.orderScontoMiglioreCheckbox.CheckedChanged += ScontoMiglioreSelected;
            _view.orderDistanzaDaTeCheckbox.CheckedChanged += DistanzaDaTeSelected;

            // Attached before ClearFilters runs UpdateMap, so the carousel's first item already
            // selects its pin and centres the map.
            _view.risultatoMap.CurrentItemChanged += RisultatoMap_CurrentItemChanged;

            _view.TopToolbar.menu.Clicked += FiltersButtonClicked;
            _view.TopToolbar.indietroButton.Clicked += Back;

            _view.risultato.ItemSelected += ToDettaglio;

            _view.categoriaAttivitaSelectorLayout.VediTutteCategorie(null, null);
            _view.tipoCucinaSelectorLayout.VediTutteCucine(null, null);

            // Builds the unfiltered view models, the pins and the filter label, then shows the
            // search screen, because isOnMap is still false.
            ClearFilters();
        }

        /// <summary>
        /// Handler for a new area choice. It reloads the venues, rebuilds view models and pins, and
        /// then always opens the filter screen, even after an error.
        /// </summary>
        async void SelectedLocalita(object sender, EventArgs e)
        {
            ToLoad();

            try
            {
                if (_view.cittaEntry.SelectedItem != null)
                {
                    // Marks the data dirty so UpdateCurrentResult re-centres and queries the new
                    // area.
                    hasChangedLocalita = true;

                    await UpdateCurrentResult();

                    // These view models come from the unfiltered result with GIORNO.Tutti, so the
                    // pins show every venue of the area until the next Search.
                    CurrentViewModelResult = CurrentResult.ToList().ToViewModels(CurrentLocation, GIORNO.Tutti);

                    UpdateMap();
                }
            }
            catch(Exception exc)
            {
                await _view.DisplayAlert(Resources.Lang.Error, exc.Message, "Ok");
            }

            ToSetFilters();
        }

        async void ToProfile(object sender, EventArgs e)
        {
            var page = new NavigationPage(new ProfilePage(false));
            await _view.Navigation.PushModalAsync(page);
        }

        /// <summary>
        /// Full search pipeline. It reloads when dirty, applies the filters and the text, builds
        /// view models, orders them, and shows the first 40 in the list and all of them as pins.
        /// Any exception drops back to the search screen with an alert that has an empty message.
        /// </summary>
        public async void Search(string text)
        {
            try
            {
                // Without a network it stops before anything changes, so the current list and map
                // stay as they are.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await _view.DisplayAlert(Resources.Lang.Error, Resources.Lang.NoInternet, "Ok");
                    return;
                }

                LoadResult();

                await UpdateCurrentResult();

                var filteredResult = ManageFilters(CurrentResult);

                // Distances are measured from CurrentLocation, which may be a capoluogo. When
                // ordering by distance, the device position is used instead.
                var location = CurrentLocation;

                if (_view.orderDistanzaDaTeCheckbox.IsChecked)
                {
                    location = DorteTecModel.Instance.CurrentLocation;
                }

                IEnumerable<LocaleViewModel> result = new List<LocaleViewModel>();

                await Task.Run(() =>
                {
                    // The selected day goes into ToViewModels as well as ManageFilters.
                    var giorno = GiornoExtensions.ToGiorno((string)_view.giornoPicker.SelectedItem);

                    // A text search narrows the already filtered venues before they become view
                    // models. Blank or whitespace text skips this step.
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        CurrentViewModelResult = filteredResult
                        .FilterByText(text)
                        .ToList()
                        .ToViewModels(location, giorno);
                    }
                    else
                    {
                        CurrentViewModelResult = filteredResult.ToViewModels(location, giorno);
                    }

                    // Each new search shows the first 40 results again, dropping whatever
                    // VediAltri had added.
                    currentLimit = 40;

                    // Only one of the two ordering checkboxes is checked at a time, because of
                    // their handlers. When the discount box is off, ordering falls back to
                    // distance.
                    if (_view.orderScontoMiglioreCheckbox.IsChecked)
                    {
                        result = CurrentViewModelResult
                        .Order(OrderBy.ScontoMigliore, (string)_view.cittaEntry.SelectedItem)
                        .Take(currentLimit);
                    }
                    else
                    {
                        result = CurrentViewModelResult
                        .Order(OrderBy.Distanza, (string)_view.cittaEntry.SelectedItem)
                        .Take(currentLimit);
                    }

                    Thread.Sleep(300);
                });

                // result is a lazy Take over the ordered collection. Assigning it and calling
                // Count both enumerate it.
                _view.risultato.ItemsSource = result;

                SetResultCounterLabel(result.Count());

                UpdateMap();

                // After a search the user returns to whichever screen was active, so filtering
                // from the map stays on the map.
                if (isOnMap)
                {
                    ToMap(null, null);
                }
                else
                {
                    ToResult();
                }
            }
            catch(Exception)
            {
                ToSearch(null, null);
                await _view.DisplayAlert(Resources.Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Queries the venues again only when the area changed or the shared model asks for a
        /// refresh. Otherwise CurrentResult is reused. The returned value is always true.
        /// </summary>
        async Task<bool> UpdateCurrentResult()
        {
            if(hasChangedLocalita || DorteTecModel.Instance.LocaliNeedsRefresh)
            {
                // Both flags are cleared before the query runs, so a failure inside the task does
                // not leave them set.
                hasChangedLocalita = false;
                DorteTecModel.Instance.LocaliNeedsRefresh = false;

                await Task.Run(() =>
                {
                    var area = (string)_view.cittaEntry.SelectedItem;

                    // For "Vicino a te", the centre is the device position. For a named area it is
                    // its capoluogo, and when no capoluogo is found CurrentLocation keeps its
                    // previous value.
                    if (area == "Vicino a te")
                    {
                        CurrentLocation = DorteTecModel.Instance.CurrentLocation;
                    }
                    else
                    {
                        var capoluogo = ((string)_view.cittaEntry.SelectedItem).GetCapoluogoArea();
                        if (capoluogo != null)
                        {
                            CurrentLocation = new Location(capoluogo.Latitudine, capoluogo.Longitudine);
                        }
                    }

                    // The query area is the Area of the first locality near CurrentLocation, not
                    // the picker string itself. If that sequence is empty, First throws.
                    CurrentResult = DorteTecModel.Instance.DBLocali.GetAll("Italia", DorteTecModel.Instance.AllLocalita.GetCurrentLocalitaVicine(CurrentLocation).First().Area);
                });
            }

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Rebuilds every pin from CurrentViewModelResult, in two forms: Pin objects on the view's
        /// map, and CustomPin records in DorteTecModel.Instance that carry selection, weight and
        /// distance. Both lists are cleared first, so the pins match the current results one to
        /// one.
        /// </summary>
        void UpdateMap()
        {
            _view.map.Pins.Clear();
            DorteTecModel.Instance.Pins.Clear();
            DorteTecModel.Instance.CustomPins.Clear();

            // Hands the map control to the shared model, which UpdateMapPins and the pin lists
            // work with.
            DorteTecModel.Instance.map = _view.map;

            _view.risultatoMap.ItemsSource = new List<LocaleViewModel>();

            foreach (var item in CurrentViewModelResult)
            {
                // A view model gets a pin only if its Id matches a venue in CurrentResult. The
                // coordinates are taken from the Locale.
                var locale = CurrentResult.Find(x => x.IdLocale == item.Id);
                if(locale != null)
                {
                    var customPin = new CustomPin()
                    {
                        IdLocale = locale.IdLocale,
                        Position = new Position(locale.Latitudine, locale.Longitudine),
                        NomeLocale = locale.NomeAttività,
                        IsSelected = false,
                        Peso = item.PesoMaxSconto,
                        Distanza = item.Distanza
                    };

                    // StyleId carries the venue Id. PinClicked and SelectedPinChanged use it to
                    // match a Pin with its view model and its CustomPin.
                    var pin = new Pin()
                    {
                        StyleId = item.Id,
                        Position = new Position(locale.Latitudine, locale.Longitudine),
                        Label = item.MaxSconto
                    };

                    pin.MarkerClicked += PinClicked;

                    DorteTecModel.Instance.Pins.Add(pin);
                    DorteTecModel.Instance.CustomPins.Add(customPin);

                    _view.map.Pins.Add(pin);
                }
            }

            // The carousel always lists all results by distance, regardless of the ordering chosen
            // for the list.
            var orderedCurrentViewModelResult = CurrentViewModelResult.Order(OrderBy.Distanza, "");

            _view.risultatoMap.ItemsSource = orderedCurrentViewModelResult;
            // Setting the item to null first makes the next assignment a change even when the
            // first item is unchanged, so RisultatoMap_CurrentItemChanged selects its pin and
            // centres the map.
            _view.risultatoMap.CurrentItem = null;
            _view.risultatoMap.CurrentItem = orderedCurrentViewModelResult.FirstOrDefault();
        }

        /// <summary>
        /// Handler for a pin tap. It refills the carousel with the 10 venues nearest the tapped
        /// one, scrolls to it, highlights its pin and centres the map on it.
        /// </summary>
        void PinClicked(object sender, PinClickedEventArgs e)
        {
            var pin = (Pin)sender;
            var selectedViewModel = CurrentViewModelResult.AsQueryable().Where(x => x.Id == pin.StyleId).FirstOrDefault();

            if(selectedViewModel != null)
            {
                pinClicked = true;

                // The tapped venue is 0 km from itself, so it normally heads this list. For
                // example, with 25 results the carousel holds the tapped one plus its 9 nearest
                // neighbours.
                var itemsSource = CurrentViewModelResult.OrderBy(x => Localization.GetDistance(x.Latitudine, x.Longitudine, selectedViewModel.Latitudine, selectedViewModel.Longitudine)).ToList().Take(10).ToList();
                _view.risultatoMap.ItemsSource = itemsSource;

                // Android scrolls to the item itself. Other platforms scroll to index 0, which is
                // where the distance ordering places the tapped venue.
                if (Device.RuntimePlatform == "Android")
                {
                    _view.risultatoMap.ScrollTo(selectedViewModel, null, ScrollToPosition.Start, true);
                }
                else
                {
                    _view.risultatoMap.ScrollTo(0, -1, ScrollToPosition.Start, true);
                }

                // Cleared before MoveMap below, so the tap still moves the map. The flag only
                // suppresses MoveMap calls raised synchronously by the carousel changes above.
                pinClicked = false;

                var locale = CurrentResult.Find(x => x.IdLocale == selectedViewModel.Id);
                if (locale != null)
                {
                    SelectedPinChanged(selectedViewModel.Id);
                    MoveMap(locale.Latitudine, locale.Longitudine, DorteTecModel.Instance.CurrentZoomMap);
                }
            }
        }

        /// <summary>
        /// When the user swipes the carousel, the matching pin is highlighted and the map follows.
        /// Null items, and items without a venue in CurrentResult, are ignored.
        /// </summary>
        void RisultatoMap_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if(_view.risultatoMap.CurrentItem != null)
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
        /// Moves the highlight to the venue with this id. The old selected CustomPin is flipped to
        /// unselected and the new one to selected. Each affected Pin is removed from the map and
        /// added back, so the map's collection reports a change for it after its CustomPin flag
        /// changed.
        /// </summary>
        void SelectedPinChanged(string id)
        {
            // At most one CustomPin is expected to be selected. Only the first one found is
            // cleared.
            var deselectedCustomPin = DorteTecModel.Instance.CustomPins.Where(x => x.IsSelected).FirstOrDefault();
            if (deselectedCustomPin != null)
            {
                var deselectedPin = _view.map.Pins.Where(x => x.StyleId == deselectedCustomPin.IdLocale).FirstOrDefault();
                // The old selection is reset only when its Pin is still on the map. Otherwise its
                // IsSelected flag stays true.
                if(deselectedPin != null)
                {
                    _view.map.Pins.Remove(deselectedPin);
                    DorteTecModel.Instance.CustomPins.Remove(deselectedCustomPin);
                    deselectedCustomPin.IsSelected = false;
                    DorteTecModel.Instance.CustomPins.Add(deselectedCustomPin);
                    _view.map.Pins.Add(deselectedPin);
                }
            }

            var selectedPin = DorteTecModel.Instance.Pins.Where(x => x.StyleId == id).FirstOrDefault();
            if (selectedPin != null)
            {
                // Removed first so that the Add below neither duplicates it nor fails when it was
                // missing.
                if (_view.map.Pins.Contains(selectedPin))
                {
                    _view.map.Pins.Remove(selectedPin);
                }
                var selectedCustomPin = DorteTecModel.Instance.CustomPins.Where(x => x.IdLocale == selectedPin.StyleId).FirstOrDefault();
                if(selectedCustomPin != null)
                {
                    DorteTecModel.Instance.CustomPins.Remove(selectedCustomPin);
                    selectedCustomPin.IsSelected = true;
                    DorteTecModel.Instance.CustomPins.Add(selectedCustomPin);
                }
                _view.map.Pins.Add(selectedPin);
            }
        }

        /// <summary>
        /// Centres the map on a point with the given radius in kilometres, unless a pin tap is in
        /// progress. It also sets the visibility of the zoom label.
        /// </summary>
        void MoveMap(double latitude, double longitude, double kilometersRange)
        {
            if (!pinClicked)
            {
                // IsAutoMoving is true only for the duration of this programmatic move and pin
                // refresh, which lets shared-model code tell it apart from a user pan.
                DorteTecModel.Instance.IsAutoMoving = true;

                var mapSpan = MapSpan.FromCenterAndRadius(
                    new Position(latitude, longitude), Distance.FromKilometers(kilometersRange));
                _view.map.MoveToRegion(mapSpan);

                DorteTecModel.Instance.UpdateMapPins(kilometersRange);

                DorteTecModel.Instance.IsAutoMoving = false;
            }

            // The thresholds form a dead band. At 0.6 km or less the label hides, at 0.9 km or
            // more it shows, and a value such as 0.75 keeps its previous visibility.
            if (kilometersRange <= 0.6)
            {
                _view.mapZoomLabel.IsVisible = false;
            }
            else if(kilometersRange >= 0.9)
            {
                _view.mapZoomLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// Opens the venue detail modally for a map item, but only if the item still matches a
        /// venue in CurrentResult.
        /// </summary>
        public async void MapItemSelected(LocaleViewModel item)
        {
            var locale = CurrentResult.Find(x => x.IdLocale == item.Id);
            if (locale != null)
            {
                var page = new NavigationPage(new TeamDettaglioLocalePage(item.Id, item.Localita, item.Nazione, false));
                await _view.Navigation.PushModalAsync(page);
            }
        }

        /// <summary>
        /// Shows 10 more of the already ordered results without querying or filtering again. It
        /// does nothing offline or when everything is already shown.
        /// </summary>
        public async void VediAltri()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await _view.DisplayAlert(Resources.Lang.Error, Resources.Lang.NoInternet, "Ok");
                return;
            }

            // Example: with 57 results and a limit of 40, clicks raise the limit to 50 and then
            // 60. After the second click all 57 are listed, and ManageVediAltriLabel hides the
            // link.
            if (CurrentViewModelResult.Count > currentLimit)
            {
                LoadVediAltri();

                IEnumerable<LocaleViewModel> result = new List<LocaleViewModel>();

                await Task.Run(() =>
                {
                    currentLimit += 10;

                    if (_view.orderScontoMiglioreCheckbox.IsChecked)
                    {
                        result = CurrentViewModelResult
                        .Order(OrderBy.ScontoMigliore, (string)_view.cittaEntry.SelectedItem)
                        .Take(currentLimit);
                    }
                    else
                    {
                        result = CurrentViewModelResult
                        .Order(OrderBy.Distanza, (string)_view.cittaEntry.SelectedItem)
                        .Take(currentLimit);
                    }

                    Thread.Sleep(300);
                });

                _view.risultato.ItemsSource = result;

                SetResultCounterLabel(result.Count());

                ToResult();
            }
        }

        /// <summary>
        /// The text reads shown count over the total of CurrentViewModelResult, which includes the
        /// text filter. For example, 40 of 57 is shown as "40 risultati visualizzati su 57".
        /// </summary>
        void SetResultCounterLabel(int count)
        {
            _view.resultCounterLabel.Text = $"{count} risultati visualizzati su {CurrentViewModelResult.Count}";
        }

        /// <summary>
        /// Together with DistanzaDaTeSelected, this makes the two ordering checkboxes act as a
        /// radio pair. Checking one unchecks the other, and clearing the last checked one turns it
        /// back on. The change raised by the nested assignment matches neither branch, so it does
        /// not loop.
        /// </summary>
        void ScontoMiglioreSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.orderScontoMiglioreCheckbox.IsChecked)
            {
                _view.orderDistanzaDaTeCheckbox.IsChecked = false;
            }

            // Avoid unselecting both checkboxes
            else if (!_view.orderScontoMiglioreCheckbox.IsChecked && !_view.orderDistanzaDaTeCheckbox.IsChecked)
            {
                _view.orderScontoMiglioreCheckbox.IsChecked = true;
            }
        }

        /// <summary>
        /// Both turning distance ordering on and forcing it back on mark the data dirty, so the
        /// next Search queries again. Unchecking it because the discount box was checked does not.
        /// </summary>
        void DistanzaDaTeSelected(object sender, CheckedChangedEventArgs e)
        {
            if (_view.orderDistanzaDaTeCheckbox.IsChecked)
            {
                _view.orderScontoMiglioreCheckbox.IsChecked = false;

                hasChangedLocalita = true;
            }

            // Avoid unselecting both checkboxes
            else if (!_view.orderScontoMiglioreCheckbox.IsChecked && !_view.orderDistanzaDaTeCheckbox.IsChecked)
            {
                _view.orderDistanzaDaTeCheckbox.IsChecked = true;

                hasChangedLocalita = true;
            }
        }

        public void MapIconClicked()
        {
            ToMap(null, null);
        }

        /// <summary>
        /// Hides the counter and the "more" layout and shows its loader while VediAltri computes
        /// the longer list.
        /// </summary>
        public void LoadVediAltri()
        {
            _view.vediAltriLabel.IsVisible = true;
            _view.resultCounterLabel.IsVisible = false;
            _view.vediAltriLoader.IsVisible = true;
            _view.vediAltriLayout.IsVisible = false;
        }

        /// <summary>
        /// The "more" link stays visible while results remain beyond currentLimit. For example, a
        /// limit of 40 with 40 or fewer results hides it. The counter and layout are restored
        /// either way.
        /// </summary>
        void ManageVediAltriLabel()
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
        /// Loading state of the result screen: the result stack is visible with its loader, and the
        /// list is hidden until ToResult.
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
        /// Hides every stack and shows only the page loader. It is used before work that ends in
        /// another To* call.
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
        /// Search screen. Entering it clears isOnMap, so later searches return to the list, and the
        /// back button is hidden.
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
        /// Opens the filter screen. It hides the distance option when there is no location fix, and
        /// commits any pending quick filter as a persistent one. It then sets the checkboxes from
        /// the filter lists.
        /// </summary>
        void ToSetFilters()
        {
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

            // ClearTempFilters(false) keeps the quick filter in its list but forgets that it was
            // temporary, so OnBackPressed will no longer remove it.
            if (attivitaTempFilter != CATEGORIA_ATTIVITA.Undefined || cucinaTempFilter != TIPO_CUCINA.Undefined)
            {
                ClearTempFilters(false);
                SetFilterView();
            }

            // Set after SetFilterView, which resets the toolbar title and menu text. Reversing the
            // order would undo these values.
            _view.TopToolbar.title.Text = "Filtri";
            _view.TopToolbar.menu.Text = "Fatto";

            // The filter checkboxes are filled from cucinaFilters and attivitaFilters, so the
            // screen shows the current state.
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
        /// List screen. The filter label and "more" link are refreshed, and the back and menu
        /// buttons are shown.
        /// </summary>
        public void ToResult()
        {
            SetFilterView();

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
        /// Map screen. It sets isOnMap, so later searches, clears and backs return here.
        /// </summary>
        public void ToMap(object sender, EventArgs e)
        {
            isOnMap = true;

            SetFilterView();

            _view.TopToolbar.title.Text = "VelvaTix";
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
        /// Opens the detail of a tapped list row, then clears the selection so that the same row
        /// can be tapped again.
        /// </summary>
        async void ToDettaglio(object sender, EventArgs e)
        {
            try
            {
                // Clearing SelectedItem below raises ItemSelected again with a null item. This
                // return ends that second call.
                if (((ListView)sender).SelectedItem == null)
                {
                    return;
                }
                
                var item = (LocaleViewModel)((ListView)sender).SelectedItem;
                            
                ((ListView)sender).SelectedItem = null;
                var page = new NavigationPage(new TeamDettaglioLocalePage(item.Id, item.Localita, item.Nazione, false));
                await _view.Navigation.PushModalAsync(page);
            }
            catch(Exception)
            {
                await _view.DisplayAlert(Resources.Lang.Error, "", "Ok");
            }
        }

        /// <summary>
        /// Builds one predicate from the active filters. Values inside a filter are ORed through
        /// Any and Contains, and the filters are ANDed with each other. For example, cuisines
        /// {Sushi, Pizza} with category {Bar} keeps venues that have Sushi or Pizza and also Bar.
        /// With no filters and day Tutti, the input list itself is returned.
        /// </summary>
        List<Locale> ManageFilters(List<Locale> currentResult)
        {
            Expression<Func<Locale, bool>> predicate = null;

            if (cucinaFilters.Count > 0)
            {
                Expression<Func<Locale, bool>> tmp = x => x.TipiCucina.Any(t => cucinaFilters.Contains(t));
                // Expression.Invoke applies the new lambda to the existing parameter, so both
                // halves of AndAlso test the same Locale. The same pattern is repeated for the
                // category and day filters.
                predicate = predicate != null ? Expression.Lambda<Func<Locale, bool>>(Expression.AndAlso(predicate.Body, Expression.Invoke(tmp, predicate.Parameters.Cast<Expression>())), predicate.Parameters) : tmp;
            }

            if (attivitaFilters.Count > 0)
            {
                Expression<Func<Locale, bool>> tmp = x => x.Categorie.Any(c => attivitaFilters.Contains(c));
                predicate = predicate != null ? Expression.Lambda<Func<Locale, bool>>(Expression.AndAlso(predicate.Body, Expression.Invoke(tmp, predicate.Parameters.Cast<Expression>())), predicate.Parameters) : tmp;
            }

            var giorno = GiornoExtensions.ToGiorno((string)_view.giornoPicker.SelectedItem);
            if (giorno != GIORNO.Tutti)
            {
                // A venue passes the day filter if any of its Pasti includes the chosen day.
                Expression<Func<Locale, bool>> tmp = x => x.Pasti.Any(p => p.Giorni.Contains(giorno));
                predicate = predicate != null ? Expression.Lambda<Func<Locale, bool>>(Expression.AndAlso(predicate.Body, Expression.Invoke(tmp, predicate.Parameters.Cast<Expression>())), predicate.Parameters) : tmp;
            }

            if(predicate != null)
            {
                // The list is wrapped with AsQueryable, so the built expression is compiled and
                // run in memory.
                return currentResult.AsQueryable().Where(predicate).ToList();
            }

            return currentResult;
        }

        /// <summary>
        /// Writes the summary label of the active filters. It shows the area, then "- " with the
        /// cuisines, "- " with the categories, and "- " with the day, truncated to 75 characters.
        /// The clear icon appears only when something beyond the area and the all-days text is set.
        /// </summary>
        void SetFilterView()
        {
            _view.filterLayout.IsVisible = false;

            var area = (string)_view.cittaEntry.SelectedItem;
            // A named area is shown as the Localita of its capoluogo when one is found. "Vicino a
            // te" is shown as it is.
            if (area != "Vicino a te")
            {
                var areaString = (string)_view.cittaEntry.SelectedItem;

                var Capoluogo = DorteTecModel.Instance.AllCapoluoghi.Find(x => x.Area == areaString);

                if (Capoluogo != null)
                {
                    area = Capoluogo.Localita;
                }
            }

            // The trailing space keeps a non-empty area from being whitespace, so each later
            // section is prefixed with "- ".
            var filter = area + " ";

            if (cucinaFilters.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    filter += "- ";
                }

                foreach (var item in cucinaFilters)
                {
                    filter += item.Stringify() + " ";
                }
            }

            if (attivitaFilters.Count > 0)
            {
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    filter += "- ";
                }

                foreach (var item in attivitaFilters)
                {
                    filter += item.Stringify() + " ";
                }
            }

            // Every day, Tutti included, is appended. Only a picker string that ToGiorno maps to
            // Undefined is left out.
            if (GiornoExtensions.ToGiorno((string)_view.giornoPicker.SelectedItem) != GIORNO.Undefined)
            {
                if (string.IsNullOrWhiteSpace(filter))
                {
                    filter = (string)_view.giornoPicker.SelectedItem;
                }
                else
                {
                    filter += @"- " + (string)_view.giornoPicker.SelectedItem;
                }
            }

            // Count here counts characters. An 80-character label becomes its first 75 characters
            // plus "...", 78 in total.
            if (filter.Count() > 75)
            {
                filter = filter.Substring(0, 75) + "...";
            }

            _view.filterLabel.Text = filter;

            // The clear icon is hidden when the label is exactly the area followed by " - Tutti i
            // giorni", meaning no cuisine or category is set and the day picker shows that text.
            if (_view.filterLabel.Text == area + " - Tutti i giorni")
            {
                _view.clearFilterLabel.IsVisible = false;
            }
            else
            {
                _view.clearFilterLabel.IsVisible = true;
            }

            if (!string.IsNullOrWhiteSpace(filter))
            {
                _view.filterLayout.IsVisible = true;
            }

            _view.TopToolbar.title.Text = "VelvaTix";
            _view.TopToolbar.menu.Text = "Filtri";
        }

        /// <summary>
        /// The toolbar menu button toggles the filter screen. Pressing it on the filter screen
        /// reads the checkboxes into the filter lists and runs Search with the current search text.
        /// Pressing it anywhere else opens the filter screen.
        /// </summary>
        public void FiltersButtonClicked(object sender, EventArgs e)
        {
            if (_view.StackFilter.IsVisible)
            {
                ToLoad();

                ManageCategorieAttivitaFilters();
                ManageTipologieCucinaFilters();

                Search(_view.searchBarRisultato.Text);
            }
            else
            {
                ToSetFilters();
            }
        }

        /// <summary>
        /// Resets the day to Tutti and empties both filter lists, then rebuilds the view models and
        /// pins from the unfiltered CurrentResult, which must already be loaded. The temp filter
        /// fields are not touched.
        /// </summary>
        public void ClearFilters() 
        {
            ToLoad();

            _view.giornoPicker.SelectedItem = GiornoExtensions.Stringify(GIORNO.Tutti);

            cucinaFilters.Clear();
            attivitaFilters.Clear();

            PopulateFields();

            SetFilterView();

            CurrentViewModelResult = CurrentResult.ToList().ToViewModels(CurrentLocation, GIORNO.Tutti);

            UpdateMap();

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
        /// Forgets the pending quick filters. With true, each one is also removed from its
        /// persistent list, which drops a single matching entry. Cucina and Categoria never add
        /// duplicates, so that entry is the only one.
        /// </summary>
        public void ClearTempFilters(bool removeFromPersistentFilters)
        {
            if (cucinaTempFilter != TIPO_CUCINA.Undefined)
            {
                if (removeFromPersistentFilters)
                {
                    cucinaFilters.Remove(cucinaTempFilter);
                }

                cucinaTempFilter = TIPO_CUCINA.Undefined;
            }

            if (attivitaTempFilter != CATEGORIA_ATTIVITA.Undefined)
            {
                if (removeFromPersistentFilters)
                {
                    attivitaFilters.Remove(attivitaTempFilter);
                }

                attivitaTempFilter = CATEGORIA_ATTIVITA.Undefined;
            }
        }

        public async void IdeePasto(TIPO_PASTO tipoPasto)
        {
        }

        /// <summary>
        /// Quick filter for one cuisine. It is added and remembered as temporary only when it is
        /// not already active. Search then runs with the current text and handles its own errors.
        /// </summary>
        public async void Cucina(TIPO_CUCINA tipoCucina)
        {
            try
            {
                if (!cucinaFilters.Contains(tipoCucina))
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
        /// Same as Cucina, but for an activity category. An already active category does not
        /// replace attivitaTempFilter.
        /// </summary>
        public async void Categoria(CATEGORIA_ATTIVITA categoriaAttivita)
        {
            try
            {
                if (!attivitaFilters.Contains(categoriaAttivita))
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
        /// Syncs attivitaFilters with the filter screen by passing each category and its checkbox
        /// state to UpdateCategoriaAttivitaFromCheckbox. Categories without a checkbox here are
        /// left alone.
        /// </summary>
        void ManageCategorieAttivitaFilters()
        {
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Ristorante, _view.categoriaAttivitaSelectorLayout.ristoranteCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Pizzeria, _view.categoriaAttivitaSelectorLayout.pizzeriaCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Bar, _view.categoriaAttivitaSelectorLayout.barCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.FastFood, _view.categoriaAttivitaSelectorLayout.fastFoodCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Osteria, _view.categoriaAttivitaSelectorLayout.osteriaCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Trattoria, _view.categoriaAttivitaSelectorLayout.trattoriaCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Bistrot, _view.categoriaAttivitaSelectorLayout.bistrotCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Pub, _view.categoriaAttivitaSelectorLayout.pubCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Pasticceria, _view.categoriaAttivitaSelectorLayout.pasticceriaCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Gelateria, _view.categoriaAttivitaSelectorLayout.gelateriaCheckbox.IsChecked);
            this.attivitaFilters.UpdateCategoriaAttivitaFromCheckbox(CATEGORIA_ATTIVITA.Enoteca, _view.categoriaAttivitaSelectorLayout.enotecaCheckbox.IsChecked);
        }

        /// <summary>
        /// Syncs cucinaFilters with the cuisine checkboxes in the same way, one call per cuisine.
        /// </summary>
        void ManageTipologieCucinaFilters()
        {
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Sushi, _view.tipoCucinaSelectorLayout.sushiCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Orientale, _view.tipoCucinaSelectorLayout.orientaleCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Ramen, _view.tipoCucinaSelectorLayout.ramenCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Mediterranea, _view.tipoCucinaSelectorLayout.mediterraneaCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Messicana, _view.tipoCucinaSelectorLayout.messicanaCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Peruviana, _view.tipoCucinaSelectorLayout.peruvianaCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.PiattiTipiciLocali, _view.tipoCucinaSelectorLayout.tipiciLocaliCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Gourmet, _view.tipoCucinaSelectorLayout.gourmetCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Pizza, _view.tipoCucinaSelectorLayout.pizzaCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Pesce, _view.tipoCucinaSelectorLayout.pesceCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Carne, _view.tipoCucinaSelectorLayout.carneCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.CoffeeBar, _view.tipoCucinaSelectorLayout.coffeeBarCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.CocktailBar, _view.tipoCucinaSelectorLayout.cocktailBarCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Poke, _view.tipoCucinaSelectorLayout.pokeCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Healthy, _view.tipoCucinaSelectorLayout.healthyCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.PerCeliaci, _view.tipoCucinaSelectorLayout.celiaciCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Vegetariana, _view.tipoCucinaSelectorLayout.vegetarianaCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Vegana, _view.tipoCucinaSelectorLayout.veganaCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.LoungeBar, _view.tipoCucinaSelectorLayout.loungeBarCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.WineBar, _view.tipoCucinaSelectorLayout.wineBarCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Kebab, _view.tipoCucinaSelectorLayout.kebabCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Hamburger, _view.tipoCucinaSelectorLayout.hamburgerCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Panini, _view.tipoCucinaSelectorLayout.paniniCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Dolci, _view.tipoCucinaSelectorLayout.dolciCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Gelati, _view.tipoCucinaSelectorLayout.gelatiCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.StreetFood, _view.tipoCucinaSelectorLayout.streetFoodCheckbox.IsChecked);
            this.cucinaFilters.UpdateTipoCucinaFromCheckbox(TIPO_CUCINA.Birre, _view.tipoCucinaSelectorLayout.birreCheckbox.IsChecked);
        }

        /// <summary>
        /// Pushes both filter lists into the selector layouts, which is the opposite direction from
        /// the two Manage methods above.
        /// </summary>
        void PopulateFields()
        {
            _view.categoriaAttivitaSelectorLayout.Populate(attivitaFilters);
            _view.tipoCucinaSelectorLayout.Populate(cucinaFilters);
        }

        void Back(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// On the filter screen, back keeps the checkbox changes without searching and returns to
        /// the map or the search screen. Anywhere else it leaves the map and undoes any pending
        /// quick filter, including its persistent entry.
        /// </summary>
        public void OnBackPressed()
        {
            if (_view.StackFilter.IsVisible)
            {
                ToLoad();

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
            }
            else
            {
                if (isOnMap)
                {
                    // isOnMap is cleared here, so the check at the end of this branch always leads
                    // to the search screen.
                    isOnMap = false;
                }

                if (attivitaTempFilter != CATEGORIA_ATTIVITA.Undefined || cucinaTempFilter != TIPO_CUCINA.Undefined)
                {
                    // Passing true removes the quick filter from its persistent list as well, and
                    // the label is then refreshed to match.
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
        }
    }
}
