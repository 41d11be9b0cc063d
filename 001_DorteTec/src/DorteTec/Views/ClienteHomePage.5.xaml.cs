/*
 * Code-behind for the client home page, which sets up the view model, reacts to named string
 * events after a login or a notification, turns tapped carousel cards into Shell navigation and
 * reopens a chat from saved notification state. A static SemaforoClearState is shared across page
 * instances; its PropertyChanged event pushes the login page, and the handler is attached in the
 * constructor and OnNavigatedTo and detached in OnNavigatedFrom. Reopening a chat on resume
 * happens in OnSizeAllocated: it either starts the chat at once or swaps in a fresh view model and
 * defers the chat to a callback that runs after the data has loaded. The carousel card template is
 * built in code, and its styles come from FindStyle.
 */
using FFImageLoading.Forms;
using DorteTec.DependencyServices.ClearStateApp;
using DorteTec.DependencyServices.FileHelper;
using DorteTec.DependencyServices.FindAddress;
using DorteTec.DependencyServices.Interfaces;
using DorteTec.FireBasePushNotification;
using DorteTec.Models;
using DorteTec.Services;
using DorteTec.Services.Interfaces;
using DorteTec.ViewModels;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage,IClienteHomePage,IInvokable
    {
        static Cliente ClienteLocal;
        object sender;
        string NamePage;
        List<string> StatoAttivitàAccettate;
        static bool IsOpeningSearchPageFromNavigationBar;
        /// <summary>
        /// Static, so the value is shared by every instance of the page; it is set to true just
        /// before the carousel navigates.
        /// </summary>
        static bool IsFromCarouselView;//true=viene dal caroselView,false=viene dalla navigation bar

        List<string> NomiLocalitàPrincipali;
        List<Località> Posizioni;

        /// <summary>
        /// Reassigned by each constructor, but every instance subscribes its own handler to
        /// whatever object GetSemaforoClearState returns.
        /// </summary>
        static SemaforoClearState semaforoClearState;
        public ClienteHomePage()
        {
            semaforoClearState = SemaforoClearState.GetSemaforoClearState();
            // Subscribed before InitializeComponent, so a clear-state change can reach this page
            // even before it is first navigated to.
            semaforoClearState.PropertyChanged += ClearStateChangedNotification_PropertyChanged;

            InitializeComponent();
            BindingContext = new ClienteHomeViewModel("ClienteHomePage");
        }

        /// <summary>
        /// Dispatches on a fixed set of names, and an unknown name does nothing. The argument must
        /// not be null, because Equals is called on it.
        /// </summary>
        public void Invoke(string argument)
        {
            if(argument.Equals("LoginClienteSuccessful"))
            {
                ClienteHomeViewModel clienteHomeViewModel = BindingContext as ClienteHomeViewModel;
                clienteHomeViewModel.FillPostPopularData();
            }
            else if(argument.Equals("LoginRistoratoreSuccessful"))
            {
                AccessoPerLeAttivitàPopolari solo_nel_caso_di_una_esperienza_permutaType2_caricata_al_login_di_un_cliente;
                ClienteHomeViewModel clienteHomeViewModel = BindingContext as ClienteHomeViewModel;
                // When the popular list is an AccessoPerLeAttivitàPopolari, only its
                // AlreadyGetMore flag is reset so that it can load more later. Any other list, or
                // a null one, is rebuilt from scratch with FillPostPopularData.
                if (clienteHomeViewModel != null && (solo_nel_caso_di_una_esperienza_permutaType2_caricata_al_login_di_un_cliente = clienteHomeViewModel.PostPopularList as AccessoPerLeAttivitàPopolari) != null)
                    solo_nel_caso_di_una_esperienza_permutaType2_caricata_al_login_di_un_cliente.AlreadyGetMore = false;
                else
                {
                     (BindingContext as ClienteHomeViewModel).FillPostPopularData();
                }
            }
            else if(argument.Equals("InvokeDorteTecNotifica"))
            {
                ReadDorteTecNotification.ExecuteAsync(null);
            }
        }

        /// <summary>
        /// The sender parameter hides the sender field, so the null check below tests the argument,
        /// not the value stored by the clear-state handler.
        /// </summary>
        private async void CarouselView_ItemTapped(object sender, object obj, object parameter)
        {
            EtichettaAttività etichettaAttività = obj as EtichettaAttività;
            DatiPersonali datiPersonali = BindingContext as DatiPersonali;

            if (datiPersonali == null) return;
            bool navigate = true;
            if(etichettaAttività !=null && navigate)
            {
                // A client, or a user with no account type, who taps a card where OnSconto is 0
                // but ScontoValue is above 0 gets the curiosity alert and is not navigated. For
                // example, ScontoValue 10 with OnSconto 0 shows the alert, while OnSconto 1
                // navigates.
                if ((datiPersonali.TipoUtenza == null || TipoUtenza.Cliente.Equals(datiPersonali.TipoUtenza)) && etichettaAttività.OnSconto == 0 && etichettaAttività.ScontoValue > 0)
                {
                    await DisplayAlert("", LocalizationResourceManager.GetString("SentiamoCuriositàMessaggio"), "OK", LocalizationResourceManager.GetString("SentiamoCuriositàBottone"));
                }
                else
                {
                    // PopToRootAsync is not awaited, so the route change below starts without
                    // waiting for the stack to unwind.
                    if (sender == null)Shell.Current.Navigation.PopToRootAsync();
                    IsFromCarouselView = true;
                    // The leading "///" makes this an absolute Shell route. For IdAttività 12 and
                    // a name of Bar, the route becomes ///AttivitàPage?IdAttività=12&Nome=Bar.
                    await Shell.Current.GoToAsync("///AttivitàPage?IdAttività=" + (obj as EtichettaAttività).IdAttività + "&Nome=" + (obj as EtichettaAttività).NomeAttività);
                }
               
            }
        }
        //Correzione del bug: App avviata da background non fa il redirect alla chat corretta
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This path runs only when the view model reports that the user has already been sent
            // into a chat and an ActionModelState is stored under Constanti.ActionModelState.
            if (BindingContext is ClienteHomeViewModel && (BindingContext as ClienteHomeViewModel).isInviatoUtenteInUnaChat)
            {
                ActionModelState actionModelState = Services.ApplicationState.GetApplicationState(Constanti.ActionModelState) as ActionModelState;
                if (actionModelState != null)
                {
                    // The chat is started only when already on the dispatcher thread. Otherwise
                    // nothing happens here and the stored state is kept.
                    if ((BindingContext as ClienteHomeViewModel).Dispatcher.IsInvokeRequired == false)
                    {
                        // Convert maps null fields to 0 or false rather than throwing, and a null
                        // idOrdine becomes an empty string.
                        MessageEvent msge = new MessageEvent
                        {
                            note = actionModelState.Text,
                            badge = Convert.ToInt32(actionModelState.Badge),
                            IsClienteMessaggio = Convert.ToBoolean(actionModelState.IsClienteMessaggio),
                            IsRistoratoreMessaggio = Convert.ToBoolean(actionModelState.IsRistoratoreMessaggio),
                            IsSoloMessaggioClientePrenotazioneNonConfermataDalRistoratore = Convert.ToBoolean(actionModelState.IsSoloMessaggioClientePrenotazioneNonConfermataDalRistoratore),
                            IdAttivitàCorrente = Convert.ToInt32(actionModelState.IdAttivitàCorrente),
                            IdAttivitàMessaggio = Convert.ToInt32(actionModelState.IdAttivitàMessaggio),
                            Titolo = actionModelState.Titolo,
                            Numero = Convert.ToInt32(actionModelState.Numero),
                            idOrdine = actionModelState.idOrdine ?? string.Empty,
                        };
                        WriteNotificationInApp.WNIA.AvviaChatDaMessaggioDorteTecNotification(msge);
                        // The stored state is removed right after use, so a later OnAppearing does
                        // not open the same chat a second time.
                        actionModelState.RemoveActionModelApplicationState();
                    }

                }
            }

        }
        //Resume da background
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // This runs on every layout pass, so the stored object is checked each time the page
            // size is allocated.
            var actionModelState = Views.Services.ManageObject.GetObject((Int64)ObjectAppSharing.MessageEvent) as ActionModelState;
           
            // The direct path needs a connected chat, and the user must not already be in one.
            // Unlike the other two builders, this one passes idOrdine through without turning null
            // into an empty string.
            if(BindingContext is ClienteHomeViewModel && (BindingContext as ClienteHomeViewModel).IsConnectedToCloudFirestoreBasicChat &&
                (BindingContext as ClienteHomeViewModel).isInviatoUtenteInUnaChat==false &&
                actionModelState !=null)
            {
                 ResetNotificationOnTheApplicationIcon.RN.RemoveOrSetNotificationOnTheApplicationIcon(actionModelState.Badge);
                WriteNotificationInApp.WNIA.AvviaChatDaMessaggioDorteTecNotification(new MessageEvent
                {
                    rowsChanged = actionModelState.RowsChanged,
                    note = actionModelState.Text,
                    badge = Convert.ToInt32(actionModelState.Badge),
                    idOrdine = actionModelState.idOrdine,
                    IsClienteMessaggio = Convert.ToBoolean(actionModelState.IsClienteMessaggio),
                    IsRistoratoreMessaggio = Convert.ToBoolean(actionModelState.IsRistoratoreMessaggio),
                    IsSoloMessaggioClientePrenotazioneNonConfermataDalRistoratore = Convert.ToBoolean(actionModelState.IsSoloMessaggioClientePrenotazioneNonConfermataDalRistoratore),
                    IdAttivitàCorrente = Convert.ToInt32(actionModelState.IdAttivitàCorrente),
                    IdAttivitàMessaggio = Convert.ToInt32(actionModelState.IdAttivitàMessaggio),
                    Titolo = actionModelState.Titolo,
                    Numero = Convert.ToInt32(actionModelState.Numero)
                });
            }
            else if(actionModelState != null)
            {
                //Ripristina la variabile di stato dell'applicazione che controlla l'evento di avvio da fuori : Questo per evitare di scatenare delle eccezioni di cambiamento stato dalla pagina della chat alla mappa
                BindingContext = new ClienteHomeViewModel("ClienteHomePage");
                // Replacing BindingContext first means the callback below is attached to the new
                // view model's AsyncDataClass, not to the one that was discarded.
                ResetNotificationOnTheApplicationIcon.RN.RemoveOrSetNotificationOnTheApplicationIcon(actionModelState.Badge);
                 (BindingContext as ClienteHomeViewModel).AsyncDataClass.WhatToDoAfterLoadingData = LoadWhitAsyncDataAfterInvokingFromTheChat;
            }
        }
        /// <summary>
        /// Runs as the WhatToDoAfterLoadingData callback once the fresh view model has loaded its
        /// data. It reads the shared object again instead of relying on the copy captured in
        /// OnSizeAllocated.
        /// </summary>
        async void LoadWhitAsyncDataAfterInvokingFromTheChat()
        {
            var actionModelState = Views.Services.ManageObject.GetObject((Int64)ObjectAppSharing.MessageEvent) as ActionModelState;
            if (BindingContext is ClienteHomeViewModel && actionModelState != null)
            {
                (BindingContext as ClienteHomeViewModel).AsyncDataClass.WhatToDoAfterLoadingData = null;
                MessageEvent msge = new MessageEvent
                {
                    rowsChanged = actionModelState.RowsChanged,
                    note = actionModelState.Text,
                    badge = Convert.ToInt32(actionModelState.Badge),
                    IsClienteMessaggio = Convert.ToBoolean(actionModelState.IsClienteMessaggio),
                    IsRistoratoreMessaggio = Convert.ToBoolean(actionModelState.IsRistoratoreMessaggio),
                    IsSoloMessaggioClientePrenotazioneNonConfermataDalRistoratore = Convert.ToBoolean(actionModelState.IsSoloMessaggioClientePrenotazioneNonConfermataDalRistoratore),
                    IdAttivitàCorrente = Convert.ToInt32(actionModelState.IdAttivitàCorrente),
                    IdAttivitàMessaggio = Convert.ToInt32(actionModelState.IdAttivitàMessaggio),
                    Titolo = actionModelState.Titolo,
                    Numero = Convert.ToInt32(actionModelState.Numero),
                    idOrdine =actionModelState.idOrdine ?? string.Empty,
                };
                WriteNotificationInApp.WNIA.AvviaChatDaMessaggioDorteTecNotification(msge);
               await Task.Delay(200);
            }
            
        }

        protected override void OnDisappearing()
        {
                base.OnDisappearing();
            // Leaving the page sets OpenChatPage on the view model.
            if (BindingContext is ClienteHomeViewModel)
                (BindingContext as ClienteHomeViewModel).OpenChatPage = true;
        }

        //Gestione eventi clear state
        private  void AttivitaLoginToolBarItem_Clicked(object sender, EventArgs e)
        {
            App.ExternCollectorNotificationMessage.ClientLoginPageIsOpen = true;
            // Raising the clear-state flag happens even when no page is pushed. The login page is
            // pushed only when a sender is supplied.
            semaforoClearState.clearState = true;
            if (sender!=null)
                this.Navigation.PushAsync(new AttivitàLoginPage());
         
        }
        //Event ReStartAppWithLastClientState - ascolta l'evento modifica - memoria cache - portata a null da clear state permanente
        void ClearStateChangedNotification_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender is kept in a field and then passed on, so whether the login page opens
            // depends on the event carrying a non-null sender.
            this.sender = sender;
            App.ExternCollectorNotificationMessage.ClientLoginPageIsOpen = true;
            AttivitaLoginToolBarItem_Clicked(this.sender, new EventArgs());
        }
        protected override void OnNavigatedTo(NavigatedToEventArgs args)
        {
            base.OnNavigatedTo(args);
            // Removing the handler before adding it keeps it attached only once, even though the
            // constructor has already subscribed it.
            semaforoClearState.PropertyChanged -= ClearStateChangedNotification_PropertyChanged;
            semaforoClearState.PropertyChanged += ClearStateChangedNotification_PropertyChanged;
        }
        protected override  void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            // Detaching the handler when leaving the page stops clear-state changes from pushing
            // the login page from a page that is not shown.
            semaforoClearState.PropertyChanged -= ClearStateChangedNotification_PropertyChanged;
            base.OnNavigatedFrom(args);
        }

        //Template della scheda attività nel carosello
        DataTemplate CreateCarouselItemTemplate()
        {
            // The factory runs once per carousel item and builds a fresh card each time, so
            // controls are never shared between items.
            return new DataTemplate(() =>
            {
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The command binds to an ItemTapped property on the page itself, and the
                // parameter binds to the whole item through ".".
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                ImageSource loadingPlaceholder = null;
                // iOS gets a GIF placeholder and Android a PNG. On any other platform the
                // placeholder stays null.
                if (Device.RuntimePlatform == Device.iOS)
                    loadingPlaceholder = ImageSource.FromFile("Loading_icon.gif");
                else if (Device.RuntimePlatform == Device.Android)
                    loadingPlaceholder = ImageSource.FromFile("loadingPlaceholder.png");

                var immagine = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    LoadingPlaceholder = loadingPlaceholder,
                    HeightRequest = 120d
                };
                // The image, fixed at 120 units high and cropped by AspectFill, binds to the
                // item's Immagine property.
                immagine.SetBinding(CachedImage.SourceProperty, "Immagine");

                var nomeAttività = new Label { Style = FindStyle("NomeAttivitàStyle") };
                nomeAttività.SetBinding(Label.TextProperty, "NomeAttività");

                var quartiere = new Label { Style = FindStyle("QuartiereStyle") };
                quartiere.SetBinding(Label.TextProperty, "Quartiere");

                var scontoValue = new Label { Style = FindStyle("ScontoValueStyle") };
                // The discount label shows MaxScontoAperitivo, not the ScontoValue that the tap
                // handler checks.
                scontoValue.SetBinding(Label.TextProperty, "MaxScontoAperitivo");

                var distanza = new Label { Style = FindStyle("DistanzaStyle") };
                distanza.SetBinding(Label.TextProperty, "DistanzaView");

                var stackTesto = new StackLayout { Style = FindStyle("carouselViewStackTestoStyle") };
                stackTesto.Children.Add(nomeAttività);
                stackTesto.Children.Add(quartiere);
                stackTesto.Children.Add(scontoValue);
                stackTesto.Children.Add(distanza);

                var stackContenuto = new StackLayout { Orientation = StackOrientation.Vertical };
                stackContenuto.Children.Add(immagine);
                stackContenuto.Children.Add(stackTesto);

                var frame = new Frame
                {
                    Style = FindStyle("carouselViewFrameStyle"),
                    Content = stackContenuto
                };

                var stackScheda = new StackLayout();
                // The tap recognizer sits on the outermost layout, so a tap anywhere on the card
                // fires the command.
                stackScheda.GestureRecognizers.Add(tapGestureRecognizer);
                stackScheda.Children.Add(frame);
                return stackScheda;
            });
        }

        /// <summary>
        /// Looks in the page's resources first and then in the application's resources. It returns
        /// null when the key is missing or the value is not a Style, which leaves the control with
        /// its default styling.
        /// </summary>
        Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
