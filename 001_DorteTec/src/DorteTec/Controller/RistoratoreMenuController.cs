/*
 * Stores the RistoratoreMenuPage it is given; Init makes no change to that page.
 */
using DorteTec.Views;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class RistoratoreMenuController : Interfaces.IRistoratoreMenuController
    {
        RistoratoreMenuPage _view;

        public RistoratoreMenuController(RistoratoreMenuPage view)
        {
            _view = view;
        }

        public void Init()
        {
        }
    }
}
