/*
 * Cuisine icon shown in the home. A tap finds the enclosing home page through HomeShopView.Home
 * and runs its CucinaTapped command with the icon's binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconCucinaView : ContentView
    {
        public IconCucinaView()
        {
            InitializeComponent();
        }

        // Filtra i locali della home per la cucina scelta
        private void ToCucina(object sender, EventArgs e)
        {
            // Home walks up the Parent chain until it meets a TeamClienteHomePage, so this view
            // has to sit inside one.
            HomeShopView.Home(this).CucinaTapped.Execute(BindingContext);
        }
    }
}
