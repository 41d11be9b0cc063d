/*
 * Code-behind for a Xamarin.Forms page that acts as the view for a controller obtained from
 * ControllerFactory. The controller is created in the constructor with this page, and then
 * initialised. Nearly every XAML event handler forwards to that controller, either with a fixed
 * meal, cuisine or category value or with the search bar text. The page itself only toggles filter
 * checkboxes, takes over the back button and reports whether the caller is on the thread that
 * built it.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Database.Model;
using DorteTec.Services;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteLocaliPage : ContentPage, IClienteLocaliPageView, IInvokable
    {
        /// <summary>
        /// Created once in the constructor; all page actions delegate to it.
        /// </summary>
        IClienteLocaliController _controller;
        /// <summary>
        /// Managed thread id of the thread that ran the constructor; the reference value for
        /// IsOnMainThread.
        /// </summary>
        int _mainThreadId;

        public ICommand ItemTapped { set; get; }

        /// <summary>
        /// True only when read on that same constructing thread, so callers can tell whether they
        /// are on the page's thread before touching it.
        /// </summary>
        public bool IsOnMainThread
        {
            get
            {
                return Environment.CurrentManagedThreadId == _mainThreadId;
            }
        }

        /// <summary>
        /// InitializeComponent runs first so XAML-named elements exist. The thread id is stored
        /// before Init, so IsOnMainThread already answers correctly if Init or its callbacks query
        /// it.
        /// </summary>
        public TeamClienteLocaliPage(TeamClienteNavigationPage view)
        {
            InitializeComponent();
            this._controller = ControllerFactory.Instance.GetController(this);
            this._mainThreadId = Environment.CurrentManagedThreadId;
            this._controller.Init();
        }
        /// <summary>
        /// The sender must be a StackLayout, or the cast throws. Each direct child whose exact type
        /// is CheckBox is flipped; subclasses and nested checkboxes are left unchanged.
        /// </summary>
        public void FilterTap(object o, EventArgs e)
        {
            foreach (Xamarin.Forms.View child in ((StackLayout)o).Children)
            {
                if (child.GetType() == typeof(CheckBox))
                {
                    CheckBox check = (CheckBox)child;
                    check.IsChecked = !check.IsChecked;
                }
            }
        }

        /// <summary>
        /// Returning true marks the back press as handled, so Xamarin.Forms does not pop the page
        /// itself and navigation is left to the controller.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            this._controller.OnBackPressed();
            return true;
        }

        void ToBigMap(object sender, EventArgs e)
        {
            this._controller.ToMap(null, null);
        }

        void MapClicked(object sender, EventArgs e)
        {
            this._controller.MapIconClicked();
        }

        void IdeeColazione(object sender, System.EventArgs e)
        {
            this._controller.IdeePasto(TIPO_PASTO.Colazione);
        }

        void IdeePranzo(object sender, System.EventArgs e)
        {
            this._controller.IdeePasto(TIPO_PASTO.Pranzo);
        }

        void IdeeAperitivo(object sender, System.EventArgs e)
        {
            this._controller.IdeePasto(TIPO_PASTO.Aperitivo);
        }

        void IdeeCena(object sender, System.EventArgs e)
        {
            this._controller.IdeePasto(TIPO_PASTO.Cena);
        }

        /// <summary>
        /// Sushi, Hamburger, Poke, CocktailBar, Carne, Pesce and Birre filter through Cucina.
        /// Pizza, FastFood, Ristorante and the "altri" handler go through Categoria instead.
        /// </summary>
        void CucinaSushi(object sender, System.EventArgs e)
        {
            this._controller.Cucina(TIPO_CUCINA.Sushi);
        }

        void CucinaPizza(object sender, System.EventArgs e)
        {
            this._controller.Categoria(CATEGORIA_ATTIVITA.Pizzeria);
        }

        void CucinaFastFood(object sender, System.EventArgs e)
        {
            this._controller.Categoria(CATEGORIA_ATTIVITA.FastFood);
        }

        void CucinaHamburger(object sender, System.EventArgs e)
        {
            this._controller.Cucina(TIPO_CUCINA.Hamburger);
        }

        void CucinaRistorante(object sender, System.EventArgs e)
        {
            this._controller.Categoria(CATEGORIA_ATTIVITA.Ristorante);
        }

        void CucinaPoke(object sender, System.EventArgs e)
        {
            this._controller.Cucina(TIPO_CUCINA.Poke);
        }

        void CucinaCocktailBar(object sender, System.EventArgs e)
        {
            this._controller.Cucina(TIPO_CUCINA.CocktailBar);
        }

        void CucinaCarne(object sender, System.EventArgs e)
        {
            this._controller.Cucina(TIPO_CUCINA.Carne);
        }

        void CucinaPesce(object sender, System.EventArgs e)
        {
            this._controller.Cucina(TIPO_CUCINA.Pesce);
        }

        void CucinaBirra(object sender, System.EventArgs e)
        {
            this._controller.Cucina(TIPO_CUCINA.Birre);
        }

        void CaricaAltri(object sender, System.EventArgs e)
        {
            // This handler loads the Bar category.
            this._controller.Categoria(CATEGORIA_ATTIVITA.Bar);
        }

        void Search(object sender, System.EventArgs e)
        {
            // The search bar's current text is passed as is, including an empty value.
            this._controller.Search(searchBarRisultato.Text);
        }

        void ClearFilter(object sender, System.EventArgs e)
        {
            this._controller.ClearFilters();
        }

        void ToSetFilter(object sender, System.EventArgs e)
        {
            this._controller.FiltersButtonClicked(null, null);
        }

        void VediAltri(object sender, System.EventArgs e)
        {
            this._controller.VediAltri();
        }
    }   
}
