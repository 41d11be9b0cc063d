using System;
using DorteTec.Views.Team;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeShopView : ContentView
    {
        private bool resizeForCarousel;

        // Nei caroselli la card ha una larghezza fissa
        public bool ResizeForCarousel
        {
            get => resizeForCarousel;
            set
            {
                resizeForCarousel = value;
                WidthRequest = value ? 220 : -1;
            }
        }

        public HomeShopView()
        {
            InitializeComponent();
        }

        // La home che mostra la card
        internal static TeamClienteHomePage Home(Element view)
        {
            while (!(view is TeamClienteHomePage)) view = view.Parent;
            return (TeamClienteHomePage)view;
        }

        // Apre il locale con il comando della home
        private void ToDettaglio(object sender, EventArgs e)
        {
            Home(this).ItemTapped.Execute(BindingContext);
        }
    }
}
