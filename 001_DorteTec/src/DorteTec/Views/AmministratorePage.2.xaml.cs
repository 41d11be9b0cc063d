/*
 * An administration page that loads toponyms, special controls and municipalities through
 * ResponseAmministratoreAgent and shows each sorted list in its own ListView. The three loads run
 * in the background every time the page appears. Add buttons push editor pages, and the toponym,
 * special-control and point editors reload their list when they disappear. Tapping a row opens the
 * same editor for that item. The toolbar action discards the stored token and logs in again. The
 * RegId button lets the admin switch the app to the RegID of the admin's toponym.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DorteTec.Agent.ResponseAgent;
using DorteTec.Helpers;
using DorteTec.ViewModels;
using static DorteTec.Settings.Settings;
using Logger = DorteTec.Logging.Logger;
using DorteTec.Agent.TopologyAgent;
using DorteTec.Agent.TokenAgent;
using Xamarin.Essentials;
using DorteTec.Views.RootPage;

using DorteTecJavaClassLibrary.PojoClasses.Service;
using DorteTecJavaClassLibrary.PojoClasses.Impl;
using DorteTecShared;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmministratorePage : ContentPage
    {
        public List<Toponimo> ListToponimi { get; set; }
        public List<ControlloSpeciale> ListControlliSpeciali { get; set; }
        public List<Comune> ListComuni { get; set; }
        public List<Punto> ListPunti { get; set; }
        
        private AmministratoreViewModel viewModel;
        
        public AmministratorePage()
        {
            InitializeComponent();

            viewModel = new AmministratoreViewModel();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            # pragma warning disable CS4014
            // The tasks are started and not awaited, which is why CS4014 is suppressed; the three
            // loads overlap and may finish in any order, and OnAppearing returns at once.
            Task.Run(async () => await this.LoadToponimi()); //ESEGUIAMO IN MODO CONCORRENTE I CARICAMENTI MANTENENDO CONTEMPORANEAMENTE RESPONSIVE LA APP
            Task.Run(async () => await this.LoadControlliSpeciali());
            Task.Run(async () => await this.LoadComuni());
            # pragma warning restore CS4014
        }
        
        protected async Task LoadToponimi() 
        {
            // Chiamiamo le API passando TOPONIMI
            Logger.Info("Eseguo retrieving Toponimi");
            // Because of ConfigureAwait(false) the rest of the method may run on a pool thread, so
            // the ItemsSource assignment below is posted to the main thread.
            ListToponimi = await ResponseAmministratoreAgent.Instance.CallAmministratoreResponse("Toponimi").ConfigureAwait(false);
            // Sorts in place with culture-sensitive string comparison on Nome, before the list is
            // handed to the view.
            ListToponimi.Sort((x, y) => x.Nome.CompareTo(y.Nome));
            Device.BeginInvokeOnMainThread(() => ListViewToponimi.ItemsSource = ListToponimi);
        }
        protected async Task LoadControlliSpeciali()
        {
            // Chiamiamo le API passando ControlliSpeciali
            Logger.Info("Eseguo retrieving ControlliSpeciali");
            ListControlliSpeciali = await ResponseAmministratoreAgent.Instance.CallAmministratoreResponse("ControlliSpeciali").ConfigureAwait(false);
            ListControlliSpeciali.Sort((x, y) => x.Nome.CompareTo(y.Nome));
            Device.BeginInvokeOnMainThread(() => ListViewControlliSpeciali.ItemsSource = ListControlliSpeciali);
        }
        protected async Task LoadComuni()
        {
            // Chiamiamo le API passando Comuni
            Logger.Info("Eseguo retrieving Comuni");
            ListComuni = await ResponseAmministratoreAgent.Instance.CallAmministratoreResponse("Comuni").ConfigureAwait(false);
            // Municipalities are ordered by NomeAttività, not by Nome.
            ListComuni.Sort((x, y) => x.NomeAttività.CompareTo(y.NomeAttività));
            Device.BeginInvokeOnMainThread(() => ListViewComuni.ItemsSource = ListComuni);
        }
        private async void OnButtonToponimoClicked(object sender, EventArgs e)
        {
            Logger.Info("Aggiunta di un toponimo.");
            var newToponimoPage = new NewToponimoPage();
            // Disappearing fires when the editor is popped, and also when another page is pushed
            // over it, so the toponym list is reloaded from the server to show any change.
            newToponimoPage.Disappearing += (sender2, e2) =>
            {
                Task.Run(async () => await this.LoadToponimi());
            };

            await Application.Current.MainPage.Navigation.PushAsync(newToponimoPage);
        }
        private async void OnButtonControlloSpecialeClicked(object sender, EventArgs e)
        {
            Logger.Info("Aggiunta di un controllo speciale.");
            var newControlloSpecialePage = new NewControlloSpecialePage();
            newControlloSpecialePage.Disappearing += (sender2, e2) =>
            {
                Task.Run(async () => await this.LoadControlliSpeciali());
            };

            await Application.Current.MainPage.Navigation.PushAsync(newControlloSpecialePage);
        }
        private async void OnButtonComuneClicked(object sender, EventArgs e)
        {
            Logger.Info("Aggiunta di un comune.");
            // No Disappearing handler is attached here, so the municipality list is only refreshed
            // the next time this page appears.
            await Application.Current.MainPage.Navigation.PushAsync(new RegisterClientePage());
        }

        private async void ListViewToponimi_OnTapped(object sender, EventArgs e)
        {
            var toponimo = (Toponimo)ListViewToponimi.SelectedItem;
            if(toponimo == null) return;
            // The selected object itself becomes the editor's BindingContext, so the editor works
            // on the instance held in ListToponimi.
            await Application.Current.MainPage.Navigation.PushAsync(new NewToponimoPage {BindingContext=toponimo, Title = "Modifica Toponimo"});
            // PushAsync completes once navigation finishes, not when the editor closes; clearing
            // the selection here lets the same row be tapped again.
            ListViewToponimi.SelectedItem = null;
        }
        private async void ListViewControlliSpeciali_OnTapped(object sender, EventArgs e)
        {
            var controlloSpeciale = (ControlloSpeciale)ListViewControlliSpeciali.SelectedItem;
            if (controlloSpeciale == null) return;
            await Application.Current.MainPage.Navigation.PushAsync(new NewControlloSpecialePage { BindingContext = controlloSpeciale, Title = "Modifica Controllo Speciale" });
            ListViewControlliSpeciali.SelectedItem = null;
        }
        private async void ListViewComuni_OnTapped(object sender, EventArgs e)
        {
            var comune = (Comune)ListViewComuni.SelectedItem;
            if (comune == null) return;
            // The municipality is handed over through the static Comune.CurrentModificaComune
            // rather than a BindingContext, so it must be set before the page is created.
            Comune.CurrentModificaComune = comune;
            await Application.Current.MainPage.Navigation.PushAsync(new RegisterClientePage { Title = "Modifica Comune" });
            ListViewComuni.SelectedItem = null;
        }

        private async void ToolbarItem_OnClicked(object sender, EventArgs e)
        {
            // Contattore.Contatore is nonzero while a re-login is running, so a second click only
            // logs the counter and returns.
            if(Contattore.Contatore > 0) {
                Logger.Info("Contatore crash Amministratore: " + Contattore.Contatore.ToString());
                return;
            }
            Contattore.Contatore = Contattore.Contatore + 1;
            TokenAgent agent = new TokenAgent();

            // Clears the in-memory token, the stored JSON and the "Token" secure-storage entry, in
            // that order, before Login runs.
            TokenAgent.Token = String.Empty;
            await TokenAgent.Json("");
            await DorteTec.Helpers.SecureStorageHelper.Delete("Token");
            await agent.Login();
            // The counter is reset only after Login completes, which allows the next click.
            Contattore.Contatore = 0;
        }

        private async void BtnRegId_Clicked(object sender, EventArgs e)
        {
            // If no toponym comes back, no dialog is shown and the RegID stays as it is.
            Toponimo toponimo = await ResponseAmministratoreAgent.Instance.CallForToponimo();

            if (toponimo != null)
            {
                var action = await DisplayAlert("Attenzione!", $"Usando questo RegID potresti creare dei dati di test. \n\nRegId Suggerito dall'applicazione: \n{RegidHelper.Instance.RegId} \n\n RegId Toponimi dell'admin: \n{toponimo.RegID}\n\n", "Torna indietro", "Utilizza RegId toponimo");
                // DisplayAlert returns true for the accept button, here "Torna indietro", so true
                // means the user cancelled.
                if (action)
                {
                    await DisplayAlert("Azione annullata", "Ritornerai alla pagina precedente.", "Ok");
                }
                else
                {
                    // Replaces the app's RegID with the toponym's; going back means repeating this
                    // step from this page.
                    RegidHelper.Instance.AddRegId(toponimo.RegID);
                    await DisplayAlert("Azione compiuta", "Da adesso l'applicazione utilizzerà lo stesso RegID del toponimo di questo amministratore. \n\nSe devi tornare al RegId precedente, basterà rientrare nella pagina come amministratore. \n\nDopo potrai tornare al RegId precedente cliccando nello stesso modo il pulsante.", "Ok");
                }
            }
        }

        private async void OnButtonAggiungiPuntoClicked(object sender, EventArgs e)
        {
            var dd = new EntrySetPuntiControllo();
            // After the point editor closes, the special-control list is reloaded, not a point
            // list.
            dd.Disappearing += (sender2, e2) =>
            {
                Task.Run(async () => await this.LoadControlliSpeciali());
            };

            await Application.Current.MainPage.Navigation.PushAsync(dd);
        }
    }
}
