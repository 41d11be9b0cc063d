/*
 * Drives the client home screen of a Xamarin.Forms app: on first appearance it loads an island
 * record, the signed-in user's preferred neighbourhoods, the day's activities and their visible
 * meals, then builds the view model and fills a carousel from a paged carousel query. The public
 * ShowPosta, ShowAttività and ShowMap methods switch the page between a meal carousel, an activity
 * carousel and map pins, and the page hands itself to its view model, which is built with it.
 * Shared state is the meal and activity collections, the skipCount offset sent with each carousel
 * query, and the state string naming the current carousel. A GPS path reuses a position cached in
 * secure storage for up to 40 minutes, reverse-geocodes it to a sub-locality and stores the
 * resulting neighbourhood as the user's location.
 */
namespace DorteTec.Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using DorteTec.Resources;
    using DorteTec.Services;
    using DorteTec.Models;
    using Xamarin.Forms;
    using DorteTec.ViewModels.Base;
    using DorteTec.ViewModels.Client;
    using Xamarin.Forms.Xaml;
    using DorteTec.Views.Interfaces;
    using DorteTec.Views.Utils;
    using Xamarin.Essentials;
    using System.Linq;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using FFImageLoading.Forms;
    using Plugin.FirebasePushNotification;
    using Plugin.Messaging;
    using Xamarin.Forms.Maps;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        public event EventHandler<List<Pasto>> PastiChanged;

        ApplicationService service;
        PushNotificationService pushService;

        /// <summary>
        /// The collection properties are replaced with new instances rather than refilled, so
        /// anything holding the old instance keeps the old contents.
        /// </summary>
        public ObservableCollection<Attivita> AttivitàVicine { get; set; } = new ObservableCollection<Attivita>();
        public ObservableCollection<Pasto> PastiVicini { get; set; } = new ObservableCollection<Pasto>();
        public ObservableCollection<Pasto> PastiCarousel { get; set; } = new ObservableCollection<Pasto>();
        /// <summary>
        /// Plain copy of the last meal list loaded or shown, kept apart from the observable
        /// PastiVicini.
        /// </summary>
        private List<Pasto> pastiReali { get; set; } = new List<Pasto>();
        /// <summary>
        /// Built as a comma-separated string in LoadDataAndBindModel; for example ["Centro",
        /// "Porto"] becomes "Centro, Porto".
        /// </summary>
        public string QuartieriPreferiti { get; set; }
        /// <summary>
        /// Offset passed to every GetcarouselPasti call; the code here only ever sets it to 0.
        /// </summary>
        private int skipCount;
        public ClienteHomePage()
        {
            InitializeComponent();
            QuartieriPreferiti = "";
            service = new ApplicationService();
            pushService = new PushNotificationService();
            // The carousel takes a fifth of the display height from Xamarin.Essentials, which
            // reports pixels; a 1920-pixel-high screen gives 384.
            carousel.HeightRequest = DeviceDisplay.MainDisplayInfo.Height / 5;
            carousel.WidthRequest = DeviceDisplay.MainDisplayInfo.Width;
            // The map stays disabled until ShowMap has pins to show.
            customMap.IsEnabled = false;

            this.skipCount = 0;
        }

        /// <summary>
        /// Guards against reloading every time the page reappears, for example after popping a
        /// detail view.
        /// </summary>
        private bool HasLoadedData = false;
        /// <summary>
        /// A new Command is created on each read of the property.
        /// </summary>
        public ICommand ActiveCommand => new Command<IInvokable>(Activated);

        /// <summary>
        /// LoadDataAndBindModel is async void and not awaited, so the flag is set right away; a
        /// second appearance while loading is still under way will not start another load.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (!HasLoadedData)
            {
                this.LoadDataAndBindModel();
                this.HasLoadedData = true;
            }
        }

        private void Activated(IInvokable invokable)
        {
            // Adds the notification-opened handler on each activation; this code never removes it.
            CrossFirebasePushNotification.Current.OnNotificationOpened += CurrentOnNotificationOpened;
        }

        /// <summary>
        /// Fetches the carousel page at skipCount; a non-empty result is bound as-is, while an
        /// empty one shows the no-results label and binds a single blank Pasto so the carousel
        /// still has one item to render.
        /// </summary>
        public async Task AggiornaPastiCarousel()
        {
            PastiVicini.Clear();
            var listaPastiCarousel = await service.GetcarouselPasti(skipCount);
            if (listaPastiCarousel.Count > 0)
            {
                carousel.ItemsSource = listaPastiCarousel;
                PastiCarousel = new ObservableCollection<Pasto>(listaPastiCarousel);
            }
            else
            {
                LabelRisultatiNonTrovati.IsVisible = true;
                Pasto p1 = new Pasto();
                List<Pasto> l1 = new List<Pasto>();
                l1.Add(p1);
                carousel.ItemsSource = l1;
            }
        }

        /// <summary>
        /// Counts the meals accepted by the neighbourhood filter; it only ever grows, across every
        /// call.
        /// </summary>
        int cont = 0;
        private async void LoadDataAndBindModel()
        {
            // The island fetched here is applied through SetIsola before any of the per-activity
            // logic below reads Isola.
            var isolaTest = await this.service.GetIsolaById(Isola.id);
            this.SetIsola(isolaTest as Isola);

            // The user is read from secure storage as JSON; when nothing is stored under "User",
            // utente stays null and no preference filter is built.
            LimitedUser utente = await SecureStorage.GetAsync("User") != null ? JsonConvert.DeserializeObject<LimitedUser>(await SecureStorage.GetAsync("User")) : null;
            List<string> quartieriPreferiti = null;
            if (utente != null)
            {
                // The null-conditional yields null when GetUser returns null, leaving the
                // preferences unset.
                quartieriPreferiti = (await service.GetUser(utente.Id))?.QuartieriPreferiti;
                if (quartieriPreferiti != null)
                    for (int i = 0; i < quartieriPreferiti.Count; i++)
                    {
                        QuartieriPreferiti += ((i == 0) ? "" : ", ") + quartieriPreferiti[i];
                    }
            }
            // A missing preference list becomes empty, which the filter below treats as accepting
            // every neighbourhood.
            quartieriPreferiti = quartieriPreferiti ?? new List<string>();


            var attivitaVicine = new List<Attivita>();
            var pastiVicini = new List<Pasto>();

            // Activities are queried for the current island, and each one's meals are then fetched
            // one at a time, in sequence.
            attivitaVicine = await this.service.GetAttivitàofTheDayByIsola(Isola.id);
            foreach (Attivita a in attivitaVicine)
            {
                List<Pasto> pasti = await service.GetPastiVisibiliDiQuellaAttività(a);
                // With meals enabled, a meal is kept only if there are no preferences or its
                // activity's Quartiere is among them; with preferences ["Centro"], an activity in
                // "Porto" adds nothing. With meals disabled, each activity instead adds one zeroed
                // placeholder Pasto that carries only its activity id.
                if (Isola.pastoEnabled)
                    foreach (Pasto p in pasti)
                    {
                        if ((quartieriPreferiti.Count() == 0 || quartieriPreferiti.Contains(a.Quartiere)))
                        {
                            pastiVicini.Add(p);
                            cont++;
                        }
                    }
                else
                    pastiVicini.Add(new Pasto() { Disponibilita = 0, Attivita = a.Id, PrezzoScontato=0,PrezzoPieno=0, PrezzoSpot=false});
            }
            PastiVicini = new ObservableCollection<Pasto>(pastiVicini);
            pastiReali = new List<Pasto>(pastiVicini);


            // The view model is created only after the meal lists are in place, and it receives
            // this page, the two services and the flyout footer.
            BindingContext = new ClienteHomeViewModel(this, service, pushService, FlyoutFooterView);

            await AggiornaPastiCarousel();
        }

        /// <summary>
        /// Same query as AggiornaPastiCarousel, but it binds the observable PastiCarousel. Setting
        /// ItemsSource to null first makes the carousel drop its old items before taking the new
        /// collection.
        /// </summary>
        private async Task FillPastiCarousel()
        {
            PastiVicini.Clear();
            var listaPastiCarousel = await service.GetcarouselPasti(skipCount);

            if (listaPastiCarousel.Count > 0)
            {
                PastiCarousel = new ObservableCollection<Pasto>(listaPastiCarousel);
                carousel.ItemsSource = null;
                carousel.ItemsSource = PastiCarousel;
                // The label stays visible when fewer than three items come back; a page of 2 meals
                // shows them together with the no-results label.
                if (carousel.ItemsSource.Cast<Pasto>().ToList().Count >= 3)
                    LabelRisultatiNonTrovati.IsVisible = false;
                else
                    LabelRisultatiNonTrovati.IsVisible = true;
            }
            else
            {
                LabelRisultatiNonTrovati.IsVisible = true;
                Pasto p1 = new Pasto();
                List<Pasto> l1 = new List<Pasto>();
                l1.Add(p1);
                carousel.ItemsSource = l1;
            }
        }
        /// <summary>
        /// Loads the detail view model with the view model's current Attività before pushing the
        /// page. The close handler is attached after the push completes; it refreshes the selected
        /// visible meals, pops the page and hides the detail background, in that order.
        /// </summary>
        private async Task FillAttivita(AttivitaDetailView attivitaDetailView, IClienteHomePageViewModel viewModel)
        {
            await (attivitaDetailView.BindingContext as AttivitaDetailViewModel).LoadData(viewModel.Attività);
            await Navigation.PushAsync(attivitaDetailView);
            attivitaDetailView.CloseDetailsTapped += async (sender, id) =>
            {
                (viewModel as ClienteHomeViewModel).UpdatePastiVisibiliSelezionati();

                await Navigation.PopAsync();
                HideDetailViewBackground();
            };
        }

        /// <summary>
        /// Builds each activity card in code. The tap command binds to this page's ItemTapped
        /// property, while CommandParameter and every other binding path resolve against the item
        /// itself.
        /// </summary>
        private DataTemplate CreateAttivitaCarouselItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var immagine = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 120
                };
                immagine.SetBinding(CachedImage.SourceProperty, "Immagine");
                // Only iOS and Android get a loading placeholder image; other platforms get none.
                if (Device.RuntimePlatform == Device.iOS)
                    immagine.LoadingPlaceholder = "Loading_icon.gif";
                else if (Device.RuntimePlatform == Device.Android)
                    immagine.LoadingPlaceholder = "loadingPlaceholder.png";

                var nomeAttivita = new Label { Style = FindStyle("NomeAttivitàStyle") };
                nomeAttivita.SetBinding(Label.TextProperty, "NomeAttività");

                var quartiere = new Label { Style = FindStyle("QuartiereStyle") };
                quartiere.SetBinding(Label.TextProperty, "Quartiere");

                var pastoMaxSconto = new Label { Style = FindStyle("PastoValueStyle") };
                pastoMaxSconto.SetBinding(Label.TextProperty, "PastoMaxSconto");

                var maxSconto = new Label { Style = FindStyle("SecondaryScontoValueStyle") };
                maxSconto.SetBinding(Label.TextProperty, "MaxSconto");

                var distanza = new Label { Style = FindStyle("DistanzaStyle") };
                distanza.SetBinding(Label.TextProperty, "DistanzaView");

                var scontoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(14, 2, 12, 2),
                    Children = { pastoMaxSconto, maxSconto }
                };

                var testoLayout = new StackLayout
                {
                    Style = FindStyle("carouselViewStackTestoStyle"),
                    Children = { nomeAttivita, quartiere, scontoLayout, distanza }
                };

                var contenutoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children = { immagine, testoLayout }
                };

                var frame = new Frame
                {
                    Style = FindStyle("carouselViewFrameStyle"),
                    Content = contenutoLayout
                };

                var itemLayout = new StackLayout
                {
                    Children = { frame }
                };
                itemLayout.GestureRecognizers.Add(tapGestureRecognizer);

                return itemLayout;
            });
        }

        /// <summary>
        /// Looks up the style in the page's own resources first and falls back to the application's
        /// resources; a key missing from both is not handled here.
        /// </summary>
        private Style FindStyle(string key)
        {
            return (Style)(Resources.TryGetValue(key, out object value) ? value : Application.Current.Resources[key]);
        }

        #region Interface members

        /// <summary>
        /// Removing the refresh handler before adding it keeps exactly one subscription, however
        /// often this runs. The label set here is overridden by FillPastiCarousel, which decides
        /// from the carousel query instead: 5 meals passed in with 2 returned by the query ends
        /// with the label visible.
        /// </summary>
        public async Task ShowPosta(List<Pasto> listapastivisibili)
        {
            if (customMap.IsEnabled == true)
            {
                customMap.IsEnabled = false;
            }
            refreshView.Refreshing -= RefreshView_Refreshing;
            refreshView.Refreshing += RefreshView_Refreshing;
                    

            if (listapastivisibili.Count > 0)
                LabelRisultatiNonTrovati.IsVisible = false;
            else
            {
                LabelRisultatiNonTrovati.IsVisible = true;
            }


            PastiVicini.Clear();
            pastiReali = new List<Pasto>(listapastivisibili);
            PastiVicini = new ObservableCollection<Pasto>(listapastivisibili);

            (BindingContext as ClienteHomeViewModel).SelectedButton = HomeSelezionabili.Posta;

            state = "PastiCarouselView";
            await FillPastiCarousel();
        }
        /// <summary>
        /// Hides the loader and creates one place pin per entry at its activity's latitude and
        /// longitude, labelled with the activity name. The same list becomes both CustomPins and
        /// ItemsSource, and any pins already on the map are cleared.
        /// </summary>
        public void ShowMap(List<PastoMap> listaMappa)
        {
            loader.IsVisible = false;
            loader.IsBusy = false;
            loader.LoadingMessage = "loading";
            List<Pin> mapPinsList = new List<Pin>();

            foreach (PastoMap pasto in listaMappa)
            {
                var mapPin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Xamarin.Forms.Maps.Position(pasto.Attività.Lat, pasto.Attività.Long),
                    Label = pasto.Attività.Nome,
                };

                mapPinsList.Add(mapPin);
            }

            customMap.CustomPins = mapPinsList;
            customMap.Pins.Clear();

            customMap.ItemsSource = mapPinsList;
            customMap.IsEnabled = true;
        }
        #endregion

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            (this.BindingContext as ClienteHomeViewModel).SearchText = this.mainSearchBar.Text;
        }

        /// <summary>
        /// The spinner is turned off only after RefreshPreferitiTap finishes.
        /// </summary>
        private async void RefreshView_Refreshing(object sender, EventArgs e)
        {
            await RefreshPreferitiTap();
            refreshView.IsRefreshing = false;
        }


        #region Layout Mondo Fedele
        bool isGoogleMapsRowVisible = false;
        bool isLoaderVisible = false;
        string state = null;


        /// <summary>
        /// The height request is fixed at 70 and the minimum at 30, whatever icon is set.
        /// </summary>
        public void ChangeSearchBarIcon(string filename)
        {
            this.mainSearchBar.HeightRequest = 70;
            this.mainSearchBar.SearchIconImageSource = ImageSource.FromFile(filename);
            this.mainSearchBar.MinimumHeightRequest = 30;
        }

        /// <summary>
        /// The push is not awaited, so the close handler is attached while navigation may still be
        /// under way.
        /// </summary>
        public void OpenNotifiche()
        {
            NotificheView notificheView = new NotificheView();
            Navigation.PushAsync(notificheView);
            notificheView.CloseDetailsTapped += async (sender, id) =>
            {
                await Navigation.PopAsync();
                await AppShell.Current.HideDetailViewBackground();
            };
        }
        #endregion

        #region gestione posizione tramite gps
        /// <summary>
        /// Stores the location service's result as JSON under "LocalPosition", the key that
        /// GetPosition reads.
        /// </summary>
        private async Task UpdatePosition()
        {
            LocalPosition localPosition = await new MyLocationService().GetLocalPosition();
            await SecureStorage.SetAsync("LocalPosition", JsonConvert.SerializeObject(localPosition));
        }

        /// <summary>
        /// A stored position is reused for up to 40 minutes. A position stored 50 minutes ago, one
        /// with no StoredDate, or nothing stored at all triggers a fresh lookup. GetAttivitàVicine
        /// is then started without awaiting it.
        /// </summary>
        private async Task GetPosition()
        {
            string sLocalPosition = await SecureStorage.GetAsync("LocalPosition");

            LocalPosition localPosition = sLocalPosition == null ? null : JsonConvert.DeserializeObject<LocalPosition>(sLocalPosition);


            if (localPosition?.StoredDate != null)
            {
                // StoredDate is parsed as text with DateTime.Parse, which uses the current
                // culture.
                if (DateTime.Now.Subtract(DateTime.Parse(localPosition.StoredDate)).TotalMinutes > 40)
                    localPosition = await GetAndUpdateLocalPosition();
            }
            else
                localPosition = await GetAndUpdateLocalPosition();

            this.GetAttivitàVicine(new Position(localPosition.Latitude, localPosition.Longitude));
        }

        /// <summary>
        /// Writes a fresh position and then reads it back; if storage returns nothing, an empty
        /// LocalPosition is returned instead of null.
        /// </summary>
        private async Task<LocalPosition> GetAndUpdateLocalPosition()
        {
            LocalPosition localPosition;
            await UpdatePosition();
            string sLocalPosition = await SecureStorage.GetAsync("LocalPosition");
            localPosition = sLocalPosition == null ? new LocalPosition() : JsonConvert.DeserializeObject<LocalPosition>(sLocalPosition);
            return localPosition;
        }

        /// <summary>
        /// Fallback for a missing position or any failure: the map is turned off and an empty meal
        /// list is shown.
        /// </summary>
        private async Task SomethingBad()
        {
            customMap.IsEnabled = false;
            await this.ShowPosta(new List<Pasto>());
        }

        /// <summary>
        /// A position of exactly (0, 0) counts as no position. Otherwise the first placemark's
        /// SubLocality selects the island; when no island is found, MyLocation falls back to the
        /// view model's current island neighbourhood before it is saved. Any exception, including a
        /// geocoding failure, ends in SomethingBad.
        /// </summary>
        private async void GetAttivitàVicine(Position p)
        {
            if (isLoaderVisible)
            {
                this.loader.IsVisible = false;
                this.loader.IsBusy = false;
                isLoaderVisible = false;
            }
            try
            {
                if (p.Latitude != 0 || p.Longitude != 0)
                {
                    var nearbyPlacemarks = await Geocoding.GetPlacemarksAsync(p.Latitude, p.Longitude);

                    var placemark = nearbyPlacemarks?.FirstOrDefault();

                    (this.BindingContext as ClienteHomeViewModel).MyLocation = placemark?.SubLocality;
                    Isola i = await this.service.GetQuartiereIsoladelPasto(placemark?.SubLocality);
                    this.SetIsola(i);

                    ClienteHomeViewModel context = this.BindingContext as ClienteHomeViewModel;
                    context.MyLocation = i != null ? i.quartiere : context.Isola.quartiere;
                    await SecureStorage.SetAsync(StaticResources.MyLocationKeyName, context.MyLocation);

                    this.GetAttivitàVicineDaDoveMiTrovo(new Position(p.Latitude, p.Longitude));
                }
                else
                {
                    await SomethingBad();
                }
            }
            catch (Exception e)
            {
                await SomethingBad();
            }
        }

        #endregion

        #region azioni utente

        /// <summary>
        /// Walks up the parent chain until it reaches an AppShell, so the page must sit under one;
        /// the tap is then forwarded to the shell view model's command.
        /// </summary>
        private void openGoogleMapsView_Tapped(object sender, EventArgs e)
        {
            var args = new TappedEventArgs(e.ToString());
            var parent = this.Parent;
            while (!(parent is AppShell))
                parent = parent.Parent;
            ((parent as AppShell).BindingContext as AppShellViewModel).OnContentViewTappedCommand.Execute(args);

        }



        public bool carouselLatestPosition = false;
        /// <summary>
        /// Three shell steps run in order: hide the menu items, switch to the detail tab bar, then
        /// show the single detail view with its background.
        /// </summary>
        public async Task SwitchVisibilityGoogleMaps()
        {
            await AppShell.Current.HideMenuItems();

            await AppShell.Current.GoToDetailTabBar();

            await AppShell.Current.ShowSingleDetailView(showBackground: true);
        }
        #endregion

        private void tabbarBtnMercatini_Clicked(object sender, EventArgs e)
        {
            (this.BindingContext as ClienteHomeViewModel).CommandMarket();
        }

        /// <summary>
        /// Removes the pull-to-refresh handler, so refreshing does nothing in activity mode until
        /// ShowPosta adds it back. An empty list shows the label and binds one blank Attivita as a
        /// placeholder. The method then selects the Higiene button, records the activity state and
        /// fills the carousel.
        /// </summary>
        public async Task ShowAttività(List<Attivita> listaattivitaofday)
        {
            refreshView.Refreshing -= RefreshView_Refreshing;


            if (listaattivitaofday.Count > 0)
                LabelRisultatiNonTrovati.IsVisible = false;
            else
            {
                LabelRisultatiNonTrovati.IsVisible = true;
                Attivita a = new Attivita();
                List<Attivita> l1 = new List<Attivita>();
                l1.Add(a);
                carousel.ItemsSource = l1;
            }

            AttivitàVicine.Clear();
            AttivitàVicine = new ObservableCollection<Attivita>(listaattivitaofday);

            (BindingContext as ClienteHomeViewModel).SelectedButton = HomeSelezionabili.Higiene;
            state = "AttivitàCarouselView";
            await FillAttivitàCarousel();
        }

    }
}
