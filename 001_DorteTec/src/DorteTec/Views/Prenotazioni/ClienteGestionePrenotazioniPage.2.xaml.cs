/*
 * Builds, in code, a page where the logged-in client can review their reservation requests and
 * active reservations, open either kind in a detail panel and cancel it. OnAppearing fetches both
 * lists from Database for App.LoggedInUser.UID, converts each item and binds it, then hides the
 * loader. A tap on either list goes through SetSelectedItemValuesAndVisibility, which points the
 * selected* fields at the request or the reservation detail controls. The tap handlers, cancel
 * handlers and goBack then work only through those aliases. InitializeComponent must run before
 * the constructor wires handlers, because it creates every control they subscribe to.
 */
using DorteTec.Models;
using DorteTec.Views.Locali;
using DorteTec.Views.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DorteTec.Models.LocaleModels;
using static DorteTec.Models.PrenotazioneModels;

namespace DorteTec.Views.Prenotazioni
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteGestionePrenotazioniPage : ContentPage
    {
        /// <summary>
        /// Set as the navigation title view; its back button is shown while a detail panel is open
        /// and hidden when the lists are shown.
        /// </summary>
        private TopToolbarLayout TopToolbar;
        private StackLayout riepilogoPrenotazioniView;
        private ListView richiestePrenotazioneListView;
        private ListView prenotazioniAttiveListView;
        private ScrollView dettaglioRichiestaPrenotazioneView;
        private Label iconaNomeLocaleRichiestaPrenotazioneLabel;
        private Label nomeLocaleRichiestaPrenotazioneLabel;
        private Label iconaNomeUtenteRichiestaPrenotazioneLabel;
        private Label nomeUtenteRichiestaPrenotazioneLabel;
        private Label iconaDataRichiestaPrenotazioneLabel;
        private Label dataRichiestaPrenotazioneLabel;
        private Label orarioRichiestaPrenotazioneLabel;
        private Label iconaPostiRichiestaPrenotazioneLabel;
        private Label postiRichiestaPrenotazioneLabel;
        private StackLayout annullaRichiestaPrenotazioneLayout;
        private Button annullaRichiestaPrenotazioneButton;
        private ScrollView dettaglioPrenotazioneView;
        private Label iconaNomeLocalePrenotazioneLabel;
        private Label nomeLocalePrenotazioneLabel;
        private Label iconaNomeUtentePrenotazioneLabel;
        private Label nomeUtentePrenotazioneLabel;
        private Label iconaDataPrenotazioneLabel;
        private Label dataPrenotazioneLabel;
        private Label orarioPrenotazioneLabel;
        private Label iconaPostiPrenotazioneLabel;
        private Label postiPrenotazioneLabel;
        private Label statoPrenotazioneLabel;
        private StackLayout annullaPrenotazioneLayout;
        private Button annullaPrenotazioneButton;
        /// <summary>
        /// Visible from construction until OnAppearing finishes both loads, and shown again while a
        /// cancellation is in progress.
        /// </summary>
        private StackLayout loginLoader;

        /// <summary>
        /// These fields alias the controls of whichever detail panel was last bound, so one set of
        /// handlers serves both lists; they stay null until the first tap.
        /// </summary>
        private ListView selectedListView;
        private Layout selectedListLayout;
        private Layout selectedDettaglioLayout;
        private Label selectedNomeUtenteLabel;
        private Label selectedPostiLabel;
        private Label selectedDataLabel;
        private Label selectedOrarioLabel;
        private Label selectedStatoLabel;
        private Label selectedNomeLocaleLabel;
        private string selectedNomeLocale;
        private string selectedNomeUtente;

        /// <summary>
        /// Each load replaces these lists with what Database returns. Database may return null,
        /// which the load methods check for.
        /// </summary>
        private List<RichiestaPrenotazioneModel> richiestePrenotazione;
        private List<PrenotazioneModel> prenotazioniAttive;

        /// <summary>
        /// The handlers are subscribed after InitializeComponent because the list views and buttons
        /// do not exist before it runs.
        /// </summary>
        public ClienteGestionePrenotazioniPage()
        {
            InitializeComponent();
            richiestePrenotazione = new List<RichiestaPrenotazioneModel>();
            prenotazioniAttive = new List<PrenotazioneModel>();

            richiestePrenotazioneListView.ItemTapped += richiestePrenotazioneListView_ItemTapped;
            prenotazioniAttiveListView.ItemTapped += prenotazioniAttiveListView_ItemTapped;
            annullaRichiestaPrenotazioneButton.Clicked += annullaRichiestaPrenotazione_Clicked;
            annullaPrenotazioneButton.Clicked += annullaPrenotazione_Clicked;
        }

        /// <summary>
        /// Stacks the summary, the two hidden detail panels and the loader in one root layout, and
        /// toggles IsVisible instead of navigating between pages.
        /// </summary>
        private void InitializeComponent()
        {
            FlowDirection = Device.FlowDirection;

            TopToolbar = new TopToolbarLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                Margin = new Thickness(0, 0, 0, 0)
            };
            var titleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            titleLayout.Children.Add(TopToolbar);
            NavigationPage.SetTitleView(this, titleLayout);

            var rootLayout = new StackLayout();

            // Riepilogo
            riepilogoPrenotazioniView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10, 10, 10),
                Spacing = 15
            };
            riepilogoPrenotazioniView.Children.Add(new Label
            {
                Text = DorteTec.Resources.Lang.ReservationRequests,
                Style = GetResource<Style>("SottoTitoloSezioneStyle")
            });
            richiestePrenotazioneListView = CreateListView();
            richiestePrenotazioneListView.ItemTemplate = new DataTemplate(LoadRichiestaPrenotazioneCell);
            riepilogoPrenotazioniView.Children.Add(richiestePrenotazioneListView);
            riepilogoPrenotazioniView.Children.Add(new Label
            {
                Text = DorteTec.Resources.Lang.Reservations,
                Style = GetResource<Style>("SottoTitoloSezioneStyle")
            });
            prenotazioniAttiveListView = CreateListView();
            prenotazioniAttiveListView.ItemTemplate = new DataTemplate(LoadPrenotazioneCell);
            riepilogoPrenotazioniView.Children.Add(prenotazioniAttiveListView);
            rootLayout.Children.Add(riepilogoPrenotazioniView);

            // Dettaglio richiesta di prenotazione
            var dettaglioRichiestaLayout = new StackLayout { Style = GetResource<Style>("BaseFormLayout") };

            var rigaNomeLocaleRichiesta = CreateRigaDettaglio();
            iconaNomeLocaleRichiestaPrenotazioneLabel = CreateIconaLabel();
            rigaNomeLocaleRichiesta.Children.Add(iconaNomeLocaleRichiestaPrenotazioneLabel);
            nomeLocaleRichiestaPrenotazioneLabel = CreateValoreLabel();
            rigaNomeLocaleRichiesta.Children.Add(nomeLocaleRichiestaPrenotazioneLabel);
            dettaglioRichiestaLayout.Children.Add(rigaNomeLocaleRichiesta);

            var rigaNomeUtenteRichiesta = CreateRigaDettaglio();
            iconaNomeUtenteRichiestaPrenotazioneLabel = CreateIconaLabel();
            iconaNomeUtenteRichiestaPrenotazioneLabel.Margin = AndroidMargin(2);
            rigaNomeUtenteRichiesta.Children.Add(iconaNomeUtenteRichiestaPrenotazioneLabel);
            nomeUtenteRichiestaPrenotazioneLabel = CreateValoreLabel();
            nomeUtenteRichiestaPrenotazioneLabel.Margin = AndroidMargin(1);
            rigaNomeUtenteRichiesta.Children.Add(nomeUtenteRichiestaPrenotazioneLabel);
            dettaglioRichiestaLayout.Children.Add(rigaNomeUtenteRichiesta);

            var rigaDataRichiesta = CreateRigaDettaglio();
            iconaDataRichiestaPrenotazioneLabel = CreateIconaLabel();
            iconaDataRichiestaPrenotazioneLabel.Margin = AndroidMargin(2);
            rigaDataRichiesta.Children.Add(iconaDataRichiestaPrenotazioneLabel);
            dataRichiestaPrenotazioneLabel = CreateValoreLabel();
            dataRichiestaPrenotazioneLabel.Margin = AndroidMargin(2);
            rigaDataRichiesta.Children.Add(dataRichiestaPrenotazioneLabel);
            orarioRichiestaPrenotazioneLabel = CreateValoreLabel();
            rigaDataRichiesta.Children.Add(orarioRichiestaPrenotazioneLabel);
            dettaglioRichiestaLayout.Children.Add(rigaDataRichiesta);

            var rigaPostiRichiesta = CreateRigaDettaglio();
            iconaPostiRichiestaPrenotazioneLabel = CreateIconaLabel();
            rigaPostiRichiesta.Children.Add(iconaPostiRichiestaPrenotazioneLabel);
            postiRichiestaPrenotazioneLabel = CreateValoreLabel();
            rigaPostiRichiesta.Children.Add(postiRichiestaPrenotazioneLabel);
            dettaglioRichiestaLayout.Children.Add(rigaPostiRichiesta);

            annullaRichiestaPrenotazioneLayout = new StackLayout();
            annullaRichiestaPrenotazioneButton = new Button { Text = DorteTec.Resources.Lang.UndoReservationRequest };
            annullaRichiestaPrenotazioneLayout.Children.Add(annullaRichiestaPrenotazioneButton);
            dettaglioRichiestaLayout.Children.Add(annullaRichiestaPrenotazioneLayout);

            dettaglioRichiestaPrenotazioneView = new ScrollView
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = dettaglioRichiestaLayout
            };
            rootLayout.Children.Add(dettaglioRichiestaPrenotazioneView);

            // Dettaglio prenotazione
            var dettaglioLayout = new StackLayout { Style = GetResource<Style>("BaseFormLayout") };

            var rigaNomeLocale = CreateRigaDettaglio();
            iconaNomeLocalePrenotazioneLabel = CreateIconaLabel();
            rigaNomeLocale.Children.Add(iconaNomeLocalePrenotazioneLabel);
            nomeLocalePrenotazioneLabel = CreateValoreLabel();
            rigaNomeLocale.Children.Add(nomeLocalePrenotazioneLabel);
            dettaglioLayout.Children.Add(rigaNomeLocale);

            var rigaNomeUtente = CreateRigaDettaglio();
            iconaNomeUtentePrenotazioneLabel = CreateIconaLabel();
            iconaNomeUtentePrenotazioneLabel.Margin = AndroidMargin(2);
            rigaNomeUtente.Children.Add(iconaNomeUtentePrenotazioneLabel);
            nomeUtentePrenotazioneLabel = CreateValoreLabel();
            nomeUtentePrenotazioneLabel.Margin = AndroidMargin(1);
            rigaNomeUtente.Children.Add(nomeUtentePrenotazioneLabel);
            dettaglioLayout.Children.Add(rigaNomeUtente);

            var rigaData = CreateRigaDettaglio();
            iconaDataPrenotazioneLabel = CreateIconaLabel();
            iconaDataPrenotazioneLabel.Margin = AndroidMargin(2);
            rigaData.Children.Add(iconaDataPrenotazioneLabel);
            dataPrenotazioneLabel = CreateValoreLabel();
            dataPrenotazioneLabel.Margin = AndroidMargin(2);
            rigaData.Children.Add(dataPrenotazioneLabel);
            orarioPrenotazioneLabel = CreateValoreLabel();
            rigaData.Children.Add(orarioPrenotazioneLabel);
            dettaglioLayout.Children.Add(rigaData);

            var rigaPosti = CreateRigaDettaglio();
            iconaPostiPrenotazioneLabel = CreateIconaLabel();
            rigaPosti.Children.Add(iconaPostiPrenotazioneLabel);
            postiPrenotazioneLabel = CreateValoreLabel();
            rigaPosti.Children.Add(postiPrenotazioneLabel);
            dettaglioLayout.Children.Add(rigaPosti);

            var rigaStato = CreateRigaDettaglio();
            rigaStato.Children.Add(new Label
            {
                Text = DorteTec.Resources.Lang.Status,
                FontFamily = "ExtraBold"
            });
            statoPrenotazioneLabel = CreateValoreLabel();
            rigaStato.Children.Add(statoPrenotazioneLabel);
            dettaglioLayout.Children.Add(rigaStato);

            annullaPrenotazioneLayout = new StackLayout();
            annullaPrenotazioneButton = new Button { Text = DorteTec.Resources.Lang.UndoReservation };
            annullaPrenotazioneLayout.Children.Add(annullaPrenotazioneButton);
            dettaglioLayout.Children.Add(annullaPrenotazioneLayout);

            dettaglioPrenotazioneView = new ScrollView
            {
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = dettaglioLayout
            };
            rootLayout.Children.Add(dettaglioPrenotazioneView);

            // Loader
            loginLoader = new StackLayout { Style = GetResource<Style>("BaseFormLayout") };
            loginLoader.Children.Add(new ActivityIndicator());
            rootLayout.Children.Add(loginLoader);

            Content = rootLayout;
        }

        /// <summary>
        /// HasUnevenRows lets each templated cell set its own height. The scroll bar is hidden, but
        /// the list still scrolls.
        /// </summary>
        private static ListView CreateListView()
        {
            return new ListView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 15),
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HasUnevenRows = true,
                BackgroundColor = GetResource<Color>("BackgroundColor")
            };
        }

        /// <summary>
        /// The 22-unit left margin indents every detail row the same way.
        /// </summary>
        private static StackLayout CreateRigaDettaglio()
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(22, 0, 0, 0)
            };
        }

        private static Label CreateIconaLabel()
        {
            return new Label { Style = GetResource<Style>("iconLabel") };
        }

        private static Label CreateValoreLabel()
        {
            return new Label { FontFamily = "SemiBold" };
        }

        /// <summary>
        /// On Android, AndroidMargin(2) gives Thickness(2,0,0,0); on every other platform the
        /// margin is zero.
        /// </summary>
        private static Thickness AndroidMargin(double left)
        {
            return Device.RuntimePlatform == Device.Android ? new Thickness(left, 0, 0, 0) : new Thickness(0, 0, 0, 0);
        }

        /// <summary>
        /// Reads from the application-wide resource dictionary; a missing key or a value of another
        /// type throws.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Runs on every appearance, so returning to the page refetches both lists. The loads run
        /// one after the other, and the loader hides only after both finish.
        /// </summary>
        protected override async void OnAppearing()
        {
            await loadRichiestePrenotazione();
            await loadPrenotazioniAttive();

            loginLoader.IsVisible = false;
        }

        /// <summary>
        /// Fetches the requests for the logged-in user's UID and binds them to the first list.
        /// </summary>
        private async Task loadRichiestePrenotazione()
        {
            richiestePrenotazione = await Database.getClienteRichiestePrenotazione(App.LoggedInUser.UID);

            // On null, the list keeps its previous ItemsSource and the icons below are left unset.
            if (richiestePrenotazione != null)
            {
                for (int i = 0; i < richiestePrenotazione.Count; i++)
                {
                    // Each item is converted in place before binding, so the cells get the
                    // converted values.
                    richiestePrenotazione[i].convert();
                }

                // List<T> raises no change notifications, so a fresh list is assigned here on each
                // reload.
                richiestePrenotazioneListView.ItemsSource = richiestePrenotazione;
                // The detail icon glyphs are set only after a successful fetch. They are drawn
                // with the font from the iconLabel style.
                iconaNomeLocaleRichiestaPrenotazioneLabel.Text = "\uf007";
                iconaDataRichiestaPrenotazioneLabel.Text = "\uf133";
                iconaPostiRichiestaPrenotazioneLabel.Text = "\uf468";
                iconaNomeUtenteRichiestaPrenotazioneLabel.Text = "\uf2be";
            }
        }

        private async Task loadPrenotazioniAttive()
        {
            prenotazioniAttive = await Database.getClientePrenotazioniAttive(App.LoggedInUser.UID);

            if (prenotazioniAttive != null)
            {
                for (int i = 0; i < prenotazioniAttive.Count; i++)
                {
                    prenotazioniAttive[i].convert();
                }

                prenotazioniAttiveListView.ItemsSource = prenotazioniAttive;
                iconaNomeLocalePrenotazioneLabel.Text = "\uf007";
                iconaDataPrenotazioneLabel.Text = "\uf133";
                iconaPostiPrenotazioneLabel.Text = "\uf468";
                iconaNomeUtentePrenotazioneLabel.Text = "\uf2be";
            }
        }

        /// <summary>
        /// Asks for confirmation with the venue and user names saved at tap time, then deletes the
        /// selected request.
        /// </summary>
        private async void annullaRichiestaPrenotazione_Clicked(object sender, EventArgs e)
        {
            if (await App.Current.MainPage.DisplayAlert(DorteTec.Resources.Lang.UndoReservationRequestMessage1, DorteTec.Resources.Lang.UndoReservationRequestMessage2 + " '" + selectedNomeLocale + "' " +
                DorteTec.Resources.Lang.UndoReservationRequestMessage3 + " '" + selectedNomeUtente + "'?", DorteTec.Resources.Lang.Yes, DorteTec.Resources.Lang.No))
            {
                loginLoader.IsVisible = true;

                // Relies on the list's SelectedItem still holding the tapped request; the tap
                // handlers do not clear their own list's selection.
                String docID = ((RichiestaPrenotazioneModel)selectedListView.SelectedItem).DocID;
                // On failure, the detail panel stays open and only the loader is hidden.
                if (await Database.cancellaRichiestaPrenotazioneCliente(docID) == true)
                {
                    // Hides the back button, reloads both lists, returns to the summary and clears
                    // the selection. Because selectedListView is kept, a later tap on the same
                    // list reuses the current aliases.
                    UpdateBackButtonVisibilityForLists();
                    await loadRichiestePrenotazione();
                    await loadPrenotazioniAttive();
                    selectedListLayout.IsVisible = true;
                    selectedDettaglioLayout.IsVisible = false;
                    selectedListView.SelectedItem = null;
                }

                // Hidden on both outcomes, but only after the user confirmed; declining never
                // shows the loader.
                loginLoader.IsVisible = false;
            }
        }

        /// <summary>
        /// Same flow as the request cancellation, but for the active reservation selected in the
        /// second list.
        /// </summary>
        private async void annullaPrenotazione_Clicked(object sender, EventArgs e)
        {
            if (await App.Current.MainPage.DisplayAlert(DorteTec.Resources.Lang.UndoReservationMessage1, DorteTec.Resources.Lang.UndoReservationMessage2 + " '" + selectedNomeLocale + "' " +
                DorteTec.Resources.Lang.UndoReservationMessage3 + " '" + selectedNomeUtente + "'?", DorteTec.Resources.Lang.Yes, DorteTec.Resources.Lang.No))
            {
                loginLoader.IsVisible = true;

                // The cast holds only while selectedListView is the reservations list, which a tap
                // on it ensures.
                String docID = ((PrenotazioneModel)selectedListView.SelectedItem).DocID;
                if (await Database.cancellaPrenotazioneCliente(docID) == true)
                {
                    UpdateBackButtonVisibilityForLists();
                    await loadRichiestePrenotazione();
                    await loadPrenotazioniAttive();
                    selectedListLayout.IsVisible = true;
                    selectedDettaglioLayout.IsVisible = false;
                    selectedListView.SelectedItem = null;
                }

                loginLoader.IsVisible = false;
            }
        }

        /// <summary>
        /// Binds the request detail panel if needed, switches from the summary to the detail, then
        /// fills the aliased labels from the tapped item.
        /// </summary>
        private void richiestePrenotazioneListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Same list as before: the aliases already point at the request controls, so only
            // visibility changes.
            if (selectedListView == richiestePrenotazioneListView)
            {
                UpdateBackButtonVisibilityForDetails();
                selectedListLayout.IsVisible = false;
                selectedDettaglioLayout.IsVisible = true;
            }
            else
            {
                // On the first tap, after goBack, or when switching from the other list, the
                // aliases are rebound first, because selectedListLayout is null until then.
                SetSelectedItemValuesAndVisibility(true);
                // Clears the other list's highlight, so at most one list holds a SelectedItem for
                // the cancel handlers to read.
                prenotazioniAttiveListView.SelectedItem = null;
                UpdateBackButtonVisibilityForDetails();
                selectedListLayout.IsVisible = false;
                selectedDettaglioLayout.IsVisible = true;
            }

            // Tapped items of this list are always RichiestaPrenotazioneModel, since its
            // ItemsSource is the request list.
            var item = (RichiestaPrenotazioneModel)e.Item;
            selectedNomeLocaleLabel.Text = item.LocaleDescriptor.Nome;
            // Stored in a field as well as shown, because the cancel confirmation builds its
            // message from it.
            selectedNomeUtente = item.Cliente.Nome + " " + item.Cliente.Cognome;
            selectedNomeUtenteLabel.Text = selectedNomeUtente;
            selectedDataLabel.Text = item.Giorno;
            selectedOrarioLabel.Text = item.Orario;
            selectedPostiLabel.Text = item.Posti.ToString();
            selectedStatoLabel.Text = item.Stato;
            // Saved for the cancel confirmation text, like selectedNomeUtente.
            selectedNomeLocale = item.LocaleDescriptor.Nome;
        }

        /// <summary>
        /// Mirror of the request tap handler for the active reservations list and its detail panel.
        /// </summary>
        private void prenotazioniAttiveListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (selectedListView == prenotazioniAttiveListView)
            {
                UpdateBackButtonVisibilityForDetails();
                selectedListLayout.IsVisible = false;
                selectedDettaglioLayout.IsVisible = true;
            }
            else
            {
                // Passing false binds every alias to the reservation detail controls.
                SetSelectedItemValuesAndVisibility(false);
                richiestePrenotazioneListView.SelectedItem = null;
                UpdateBackButtonVisibilityForDetails();
                selectedListLayout.IsVisible = false;
                selectedDettaglioLayout.IsVisible = true;
            }

            var item = (PrenotazioneModel)e.Item;
            selectedNomeLocaleLabel.Text = item.LocaleDescriptor.Nome;
            selectedNomeUtente = item.Cliente.Nome + " " + item.Cliente.Cognome;
            selectedNomeUtenteLabel.Text = selectedNomeUtente;
            selectedDataLabel.Text = item.Giorno;
            selectedOrarioLabel.Text = item.Orario;
            selectedPostiLabel.Text = item.Posti.ToString();
            selectedStatoLabel.Text = item.Stato;
            selectedNomeLocale = item.LocaleDescriptor.Nome;
        }

        /// <summary>
        /// With true, the aliases point at the request list and its detail controls; with false, at
        /// the reservation ones. Both cases share the same summary layout.
        /// </summary>
        private void SetSelectedItemValuesAndVisibility(bool isRichiestePrenotazioniList)
        {
            selectedListView = isRichiestePrenotazioniList ? richiestePrenotazioneListView : prenotazioniAttiveListView;
            selectedListLayout = riepilogoPrenotazioniView;
            selectedDettaglioLayout = isRichiestePrenotazioniList ? dettaglioRichiestaPrenotazioneView : dettaglioPrenotazioneView;
            selectedNomeLocaleLabel = isRichiestePrenotazioniList ? nomeLocaleRichiestaPrenotazioneLabel : nomeLocalePrenotazioneLabel;
            selectedNomeUtenteLabel = isRichiestePrenotazioniList ? nomeUtenteRichiestaPrenotazioneLabel : nomeUtentePrenotazioneLabel;
            selectedDataLabel = isRichiestePrenotazioniList ? dataRichiestaPrenotazioneLabel : dataPrenotazioneLabel;
            selectedOrarioLabel = isRichiestePrenotazioniList ? orarioRichiestaPrenotazioneLabel : orarioPrenotazioneLabel;
            selectedPostiLabel = isRichiestePrenotazioniList ? postiRichiestaPrenotazioneLabel : postiPrenotazioneLabel;
            // Both branches of this conditional pick statoPrenotazioneLabel.
            selectedStatoLabel = isRichiestePrenotazioniList ? statoPrenotazioneLabel : statoPrenotazioneLabel;

            // Shows the ListView and hides the detail panel; callers then switch the summary and
            // detail visibility right after.
            selectedListView.IsVisible = true;
            selectedDettaglioLayout.IsVisible = false;
        }

        /// <summary>
        /// Needs an earlier tap, since it uses selectedDettaglioLayout and selectedListLayout.
        /// Nulling selectedListView makes the next tap on either list rebind the aliases.
        /// </summary>
        async void goBack(object sender, EventArgs e)
        {
            selectedListView = null;
            selectedNomeLocale = null;
            selectedNomeUtente = null;
            selectedDettaglioLayout.IsVisible = false;
            selectedListLayout.IsVisible = true;
            UpdateBackButtonVisibilityForLists();
        }

        /// <summary>
        /// Shown whenever a detail panel is opened from a tap.
        /// </summary>
        private void UpdateBackButtonVisibilityForDetails()
        {
            TopToolbar.BackButtonIsVisible = true;
        }

        /// <summary>
        /// Called when returning to the summary, whether through goBack or after a successful
        /// cancellation.
        /// </summary>
        private void UpdateBackButtonVisibilityForLists()
        {
            TopToolbar.BackButtonIsVisible = false;
        }
    }
}
