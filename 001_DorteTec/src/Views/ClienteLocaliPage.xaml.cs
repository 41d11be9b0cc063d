/*
 * Forwards every user action on this Xamarin.Forms page to a controller. The page gets the
 * controller from ControllerFactory by passing itself, so the controller can call back through
 * IClienteLocaliPageView and IInvokable. The constructor records the creating thread's id for
 * IsOnMainThread before calling the controller's Init. The handlers are thin: each one maps a tap
 * to a meal type, a cuisine type or an activity category.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Database;
using DorteTec.Services;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using System.Windows.Input;
using DorteTec.Database.Model;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteLocaliPage : ContentPage, IClienteLocaliPageView, IInvokable
    {
        public ICommand ItemTapped { get; set; }
        private IClienteLocaliController _controller;
        private int _mainThreadId;

        /// <summary>
        /// Compares the current thread with the id stored in the constructor, and is only
        /// meaningful once that id has been recorded.
        /// </summary>
        public bool IsOnMainThread => Environment.CurrentManagedThreadId == _mainThreadId;

        public ClienteLocaliPage(ClienteNavigationPage view)
        {
            InitializeComponent();
            _controller = ControllerFactory.Instance.GetController(this);
            // This is set before Init runs, so any IsOnMainThread check made during Init compares
            // against the constructing thread and not against 0.
            _mainThreadId = Environment.CurrentManagedThreadId;
            _controller.Init();
        }

        /// <summary>
        /// The sender must be a StackLayout, or the cast throws. Only direct children whose runtime
        /// type is exactly CheckBox are toggled, so nested or derived checkboxes are left
        /// unchanged.
        /// </summary>
        public void FilterTap(object o, EventArgs e)
        {
            foreach (View v in ((StackLayout)o).Children)
            {
                if (v.GetType() == typeof(CheckBox))
                {
                    CheckBox cb = (CheckBox)v;
                    cb.IsChecked = !cb.IsChecked;
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            _controller.OnBackPressed();
            // Returning true stops the default back navigation, which leaves the response to the
            // back button entirely to the controller.
            return true;
        }

        private void ToBigMap(object sender, EventArgs e)
        {
            _controller.ToMap(null, null);
        }

        private void MapClicked(object sender, EventArgs e)
        {
            _controller.MapIconClicked();
        }

        private void IdeeColazione(object sender, EventArgs e)
        {
            _controller.IdeePasto(TIPO_PASTO.Colazione);
        }

        private void IdeePranzo(object sender, EventArgs e)
        {
            _controller.IdeePasto(TIPO_PASTO.Pranzo);
        }

        private void IdeeAperitivo(object sender, EventArgs e)
        {
            _controller.IdeePasto(TIPO_PASTO.Aperitivo);
        }

        private void IdeeCena(object sender, EventArgs e)
        {
            _controller.IdeePasto(TIPO_PASTO.Cena);
        }

        private void CucinaSushi(object sender, EventArgs e)
        {
            _controller.Cucina(TIPO_CUCINA.Sushi);
        }

        /// <summary>
        /// Pizza, fast food and restaurant go through Categoria by activity category, while the
        /// other cuisine buttons go through Cucina by cuisine type.
        /// </summary>
        private void CucinaPizza(object sender, EventArgs e)
        {
            _controller.Categoria(CATEGORIA_ATTIVITA.Pizzeria);
        }

        private void CucinaFastFood(object sender, EventArgs e)
        {
            _controller.Categoria(CATEGORIA_ATTIVITA.FastFood);
        }

        private void CucinaHamburger(object sender, EventArgs e)
        {
            _controller.Cucina(TIPO_CUCINA.Hamburger);
        }

        private void CucinaRistorante(object sender, EventArgs e)
        {
            _controller.Categoria(CATEGORIA_ATTIVITA.Ristorante);
        }

        private void CucinaPoke(object sender, EventArgs e)
        {
            _controller.Cucina(TIPO_CUCINA.Poke);
        }

        private void CucinaCocktailBar(object sender, EventArgs e)
        {
            _controller.Cucina(TIPO_CUCINA.CocktailBar);
        }

        private void CucinaCarne(object sender, EventArgs e)
        {
            _controller.Cucina(TIPO_CUCINA.Carne);
        }

        private void CucinaPesce(object sender, EventArgs e)
        {
            _controller.Cucina(TIPO_CUCINA.Pesce);
        }

        private void CucinaBirra(object sender, EventArgs e)
        {
            _controller.Cucina(TIPO_CUCINA.Birre);
        }

        /// <summary>
        /// Despite its name, this loads the Bar activity category.
        /// </summary>
        private void CaricaAltri(object sender, EventArgs e)
        {
            _controller.Categoria(CATEGORIA_ATTIVITA.Bar);
        }

        private void Search(object sender, EventArgs e)
        {
            // Passes the search bar's current text unchanged, which may be empty or null.
            _controller.Search(searchBarRisultato.Text);
        }

        private void ClearFilter(object sender, EventArgs e)
        {
            _controller.ClearFilters();
        }

        private void ToSetFilter(object sender, EventArgs e)
        {
            _controller.FiltersButtonClicked(null,null);
        }

        private void VediAltri(object sender, EventArgs e)
        {
            _controller.VediAltri();
        }
    }
}
