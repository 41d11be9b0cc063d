/*
 * Builds the page's visual tree from its XAML markup at runtime, then looks up each named element
 * and stores it in the field of the same name so the rest of the class can reach the controls.
 * Loading must finish before any lookup, because the lookups search the name scope that loading
 * creates.
 */
using Xamarin.Forms;

namespace DorteTec.Views.Team {
    public partial class TeamClienteLocaliPage : ContentPage, DorteTec.Views.Interfaces.IClienteLocaliPageView, DorteTec.Views.Interfaces.IInvokable {
        /// <summary>
        /// Calling this a second time would rebuild the page content from the markup and rebind
        /// every field to the new elements.
        /// </summary>
        private void __InitComponentRuntime() {
            // Creates the page's elements and registers their names; every FindByName call below
            // depends on this having run first.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(TeamClienteLocaliPage));
            // The root element carries this name, so this field refers to the page instance
            // itself.
            clienteLocaliPage = this.FindByName<ContentPage>("clienteLocaliPage");
            TopToolbar = this.FindByName<DorteTec.Views.Utils.TopToolbarLayout>("TopToolbar");
            StackRicercaRisultato = this.FindByName<StackLayout>("StackRicercaRisultato");
            searchBarRisultato = this.FindByName<SearchBar>("searchBarRisultato");
            filterLayout = this.FindByName<StackLayout>("filterLayout");
            iconaFilterLabel = this.FindByName<Label>("iconaFilterLabel");
            filterLabel = this.FindByName<Label>("filterLabel");
            clearFilterLabel = this.FindByName<Label>("clearFilterLabel");
            mapLabel = this.FindByName<Label>("mapLabel");
            StackRicerca = this.FindByName<ScrollView>("StackRicerca");
            StackRisultato = this.FindByName<StackLayout>("StackRisultato");
            risultato = this.FindByName<ListView>("risultato");
            resultLoader = this.FindByName<StackLayout>("resultLoader");
            vediAltriLayout = this.FindByName<StackLayout>("vediAltriLayout");
            resultCounterLabel = this.FindByName<Label>("resultCounterLabel");
            vediAltriLoader = this.FindByName<ActivityIndicator>("vediAltriLoader");
            vediAltriLabel = this.FindByName<Label>("vediAltriLabel");
            StackMap = this.FindByName<StackLayout>("StackMap");
            // The generic type given to each lookup has to match the element type declared in the
            // markup for the cast to succeed.
            map = this.FindByName<DorteTec.Services.CustomMap>("map");
            mapZoomLabel = this.FindByName<Label>("mapZoomLabel");
            risultatoMap = this.FindByName<Xamarin.Forms.CarouselView>("risultatoMap");
            StackFilter = this.FindByName<ScrollView>("StackFilter");
            localitaLabel = this.FindByName<Label>("localitaLabel");
            cittaEntry = this.FindByName<Picker>("cittaEntry");
            giornoLabel = this.FindByName<Label>("giornoLabel");
            giornoPicker = this.FindByName<Picker>("giornoPicker");
            orderScontoMiglioreCheckbox = this.FindByName<CheckBox>("orderScontoMiglioreCheckbox");
            distanzaDaTeBoxView = this.FindByName<BoxView>("distanzaDaTeBoxView");
            distanzaDaTeLayout = this.FindByName<StackLayout>("distanzaDaTeLayout");
            orderDistanzaDaTeCheckbox = this.FindByName<CheckBox>("orderDistanzaDaTeCheckbox");
            categoriaAttivitaSelectorLayout = this.FindByName<DorteTec.Views.Utils.CategoriaAttivitaSelectorLayout>("categoriaAttivitaSelectorLayout");
            tipoCucinaSelectorLayout = this.FindByName<DorteTec.Views.Utils.TipoCucinaSelectorLayout>("tipoCucinaSelectorLayout");
            // A name missing from the markup gives a null field rather than stopping the loading.
            loginLoader = this.FindByName<StackLayout>("loginLoader");
        }
    }
}
