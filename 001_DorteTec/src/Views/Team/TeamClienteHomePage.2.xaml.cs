/*
 * Shows a carousel of employee cards and, when one is tapped, loads that employee's business and
 * opens its location view as a popup. Invoke must run first: it unpacks a bundle holding the
 * client list, the view model and coordinates, fills the view model and binds the carousel. Each
 * card's tap gesture binds back to this page's ItemDetailCommand, which hands the card's Attivita
 * to ItemTapped. ItemTapped loads the business through the view model, online or offline depending
 * on connectivity, and closes the loading popup on every exit path.
 */
using DorteTec.Model;
using DorteTec.ResourcesProject;
using DorteTec.ViewModels.Interfaces;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using DorteTec.Model.DBModel;
using FFImageLoading.Forms;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        /// <summary>
        /// Stays null until Invoke assigns it, so ItemTapped checks for null before using it.
        /// </summary>
        private ITeamClienteViewModel teamClienteViewModel;

        private UtilityAnimation UtilAnimation { get; set; }

        /// <summary>
        /// A new command is built on each read; it casts the parameter to Dipendente, so the
        /// carousel items must be Dipendente objects.
        /// </summary>
        public EventsCommand ItemDetailCommand => new EventsCommand((obj) => ItemTapped(((Dipendente)obj).Attivita));

        /// <summary>
        /// Returning true marks the press as handled; the page is popped explicitly instead, and
        /// PopAsync is not awaited.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            Navigation.PopAsync();
            return true;
        }

        /// <summary>
        /// The template is assigned after InitializeComponent because dipendenteCarouselView only
        /// exists from then on. Content is likewise read after it, since that is when it is
        /// populated.
        /// </summary>
        public TeamClienteHomePage()
        {
            InitializeComponent();
            dipendenteCarouselView.ItemTemplate = CreateDipendenteItemTemplate();

            this.UtilAnimation = new UtilityAnimation((VisualElement)this.Content);
            
            SetApparence();
        }

        //Crea il template delle schede nel carousel view
        private DataTemplate CreateDipendenteItemTemplate()
        {
            // Every card takes its text from the bound Dipendente's properties and its styles from
            // dynamic resources. Those styles are registered later by SetApparence, and dynamic
            // resources pick them up when they are added.
            return new DataTemplate(() =>
            {
                Label CreateBoundLabel(string path, string styleKey)
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, path);
                    label.SetDynamicResource(VisualElement.StyleProperty, styleKey);
                    return label;
                }

                var tapGesture = new TapGestureRecognizer();
                // The source is the page itself, not the card's binding context, because
                // ItemDetailCommand lives on the page.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemDetailCommand", source: this));
                // "." binds the whole item, so the command receives the Dipendente shown on the
                // card.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var immagine = new CachedImage
                {
                    Aspect = Aspect.AspectFill
                };
                immagine.SetBinding(CachedImage.SourceProperty, "Immagine");
                // Only iOS and Android get a loading placeholder; on any other platform the image
                // has none while loading.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    immagine.LoadingPlaceholder = "Loading_icon.gif";
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    immagine.LoadingPlaceholder = "loadingPlaceholder.png";
                }
                immagine.HeightRequest = 120;

                // Holds the two discount labels side by side beneath the business name and
                // neighbourhood.
                var scontiStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(14, 2, 12, 2)
                };
                scontiStack.Children.Add(CreateBoundLabel("PastoMaxSconto", "PastoValueStyle"));
                scontiStack.Children.Add(CreateBoundLabel("MaxSconto", "SecondaryScontoValueStyle"));

                var testoStack = new StackLayout();
                testoStack.SetDynamicResource(VisualElement.StyleProperty, "carouselViewStackTestoStyle");
                testoStack.Children.Add(CreateBoundLabel("NomeAttività", "NomeAttivitàStyle"));
                testoStack.Children.Add(CreateBoundLabel("Quartiere", "QuartiereStyle"));
                testoStack.Children.Add(scontiStack);
                testoStack.Children.Add(CreateBoundLabel("DistanzaView", "DistanzaStyle"));

                var contenutoStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical
                };
                contenutoStack.Children.Add(immagine);
                contenutoStack.Children.Add(testoStack);

                var frame = new Frame
                {
                    Content = contenutoStack
                };
                frame.SetDynamicResource(VisualElement.StyleProperty, "carouselViewFrameStyle");

                // The tap gesture sits on the outer layout, so a tap anywhere on the frame
                // triggers it.
                var root = new StackLayout();
                root.GestureRecognizers.Add(tapGesture);
                root.Children.Add(frame);
                return root;
            });
        }

        /// <summary>
        /// Registers on this page the named styles that the card template refers to through
        /// SetDynamicResource.
        /// </summary>
        private void SetApparence()
        {
            LabelUtils.CreateLabelStyleWithName("carouselViewFrameStyle", Frame.StyleProperty, typeof(Frame), this);
            LabelUtils.CreateLabelStyleWithName("carouselViewStackTestoStyle", VisualElement.StyleProperty, typeof(StackLayout), this);
            LabelUtils.CreateLabelStyleWithName("NomeAttivitàStyle", VisualElement.StyleProperty, typeof(Label), this);
            LabelUtils.CreateLabelStyleWithName("QuartiereStyle", VisualElement.StyleProperty, typeof(Label), this);
            LabelUtils.CreateLabelStyleWithName("PastoValueStyle", VisualElement.StyleProperty, typeof(Label), this);
            LabelUtils.CreateLabelStyleWithName("SecondaryScontoValueStyle", VisualElement.StyleProperty, typeof(Label), this);
            LabelUtils.CreateLabelStyleWithName("DistanzaStyle", VisualElement.StyleProperty, typeof(Label), this);
        }

        //Legge il bundle e inizializza il viewModel
        public void Invoke(object parameters)
        {
            // The bundle must contain the keys "ListaDipendenti", "ViewModel", "latitude" and
            // "longitude"; a missing key or a wrong type makes a cast throw.
            var param = (IBundle)parameters;
            Lista_Clienti ListaClienti = (Lista_Clienti)param.GetBundle("ListaDipendenti");
            teamClienteViewModel = (ITeamClienteViewModel)param.GetBundle("ViewModel");

            // Unboxing needs boxed double values; a boxed float or int would throw
            // InvalidCastException.
            double latitude = (double)param.GetBundle("latitude");
            double longitude = (double)param.GetBundle("longitude");

            SetInitData(ListaClienti, latitude, longitude);
        }
        public void InvokeSpesa(object parameters)
        {
        }

        //Inizializza i dati nel carousel view
        private void SetInitData(Lista_Clienti ListaClienti, double latitude, double longitude)
        {
            // The list goes to the view model before the distance calculation so that the
            // calculation works on these employees, and the carousel is bound to the same list
            // afterwards.
            teamClienteViewModel.ListaDipendenti = ListaClienti.Dipendenti;
            teamClienteViewModel.CalcolaDistanzaRistoranti(new UtilityMaps(), longitude, latitude);
            dipendenteCarouselView.ItemsSource = ListaClienti.Dipendenti;
        }


        //Carica il cliente selezionato e mostra la sua locazione
        private async void ItemTapped(AttivitaCliente currAttivita)
        {
            // The loading popup opens before any check, so every return below closes it first.
            PopUpUtils popUp = new PopUpUtils();

            await popUp.PopUpLoadingAsync();

            // Quits without loading for a missing business, a negative Preferiti or a view model
            // that Invoke has not yet set.
            if((currAttivita == null) || (currAttivita.Preferiti < 0) || (teamClienteViewModel == null))
            {
                await popUp.PopUpLoadingCloseAsync();
                return;
            }

            ConnectionLoader connectionLoader = new ConnectionLoader();
                       
            // The unit of work is disposed as soon as the view model has loaded the business,
            // before any UI work.
            using (UnitOfWork unitOfWork = new UnitOfWork(new DorteTecContextStarter()))
            {
                if (connectionLoader.ConnectionAvailable())
                {
                    teamClienteViewModel.SetClienteOnline(currAttivita, unitOfWork);
                }
                else
                {
                    teamClienteViewModel.SetClienteOfline(currAttivita, unitOfWork);
                }
            }

            // If neither load filled clientOnline, nothing can be shown, so the method just closes
            // the loader.
            if (teamClienteViewModel.AttContattiWrapper.clientOnline == null)
            {
                await popUp.PopUpLoadingCloseAsync();
                return;
            }

            // A business flagged ForseChiuso opens no location view; only the loader is closed.
            if (!teamClienteViewModel.AttContattiWrapper.clientOnline.ForseChiuso)
            {
                PopUpUtils.SelectClienteContatti(teamClienteViewModel.AttContattiWrapper);

                // The location view is created and invoked only once per wrapper. When one already
                // exists, no popup is pushed.
                if (teamClienteViewModel.AttContattiWrapper.locationView == null)
                {
                    teamClienteViewModel.AttContattiWrapper.locationView = new LocationView();
                    teamClienteViewModel.AttContattiWrapper.locationView.Invoke(new Bundle().PutBundle("ContattiWrapper", teamClienteViewModel.AttContattiWrapper),
                        teamClienteViewModel.AttContattiWrapper.UtilityMaps);
                    BackButtonUtils backButton = new BackButtonUtils(teamClienteViewModel.AttContattiWrapper.locationView);

                    await popUp.PopUpLoadingCloseAsync();
                    // The loader closes before the location popup is pushed; the push is not
                    // awaited.
                    Navigation.PushPopupAsync(teamClienteViewModel.AttContattiWrapper.locationView);
                }
                else
                {
                    await popUp.PopUpLoadingCloseAsync();
                }

            }
            else
            {
                await popUp.PopUpLoadingCloseAsync();
            }
        }

    }
}
