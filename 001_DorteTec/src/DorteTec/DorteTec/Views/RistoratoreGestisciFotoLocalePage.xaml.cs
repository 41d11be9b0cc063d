/*
 * Venue photo management page that passes every action to a controller from the factory. The
 * constructor picks edit or create setup, the remove button reads the photo's id and URL from
 * nearby labels, and the back button goes through the controller.
 */
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;
using DorteTec.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RistoratoreGestisciFotoLocalePage : ContentPage
    {

        public RistoratoreGestisciFotoLocalePage(bool isModifying, DettaglioLocalePage dettaglioLocaleView = null)
        {
            InitializeComponent();

            // The controller must exist before the Init call below, since both branches use it.
            _controller = ControllerFactory.Instance.GetController(this, dettaglioLocaleView);



            if (isModifying)
                _controller.InitToModify();
            else
                _controller.InitToCreate();
        }

      

        #region Metodi gestione interfaccia

        public void RimuoviImmagine(object sender, EventArgs e)
        {
            // The button must sit in a StackLayout whose second and third children are Labels
            // holding the id and URL. Any other layout fails the casts or the indexing.
            StackLayout s = (StackLayout)((Button)sender).Parent;

            var id = ((Label)s.Children[1]).Text;
            var url = ((Label)s.Children[2]).Text;

            _controller.RemoveFoto(id, url);

        }

       

        #endregion


        protected override bool OnBackButtonPressed()
        {
            _controller.Back(null, null);
            // Returning true stops the default back navigation, so leaving the page depends on the
            // controller's Back.
            return true;
        }


        #region Riferimenti View

        IRistoratoreGestisciFotoLocaleController _controller { set; get; }

        #endregion

    }
}
