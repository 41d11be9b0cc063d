/*
 * Declares an empty base controller that has only a parameterless constructor and holds no state.
 */
using DorteTec.Views;
using DorteTec.Database.Model;
using DorteTec.Utils;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    /// <summary>
    /// Base dortetec controller
    /// </summary>
    public class BaseDorteTecController
    {
        public BaseDorteTecController()
        {

        }
    }
}
