/*
 * Sets the glyphs and font families of the toolbar's back and menu buttons by platform: Android
 * gets one font file and set of codes, and every other platform gets the Material font.
 */
using DorteTec.Views;
using DorteTec.Views.Utils;
using Xamarin.Forms;

namespace DorteTec.Controller
{
    public class TopToolbarController : Interfaces.ITopToolbarController
    {
        TopToolbarLayout _view;

        public TopToolbarController(TopToolbarLayout view)
        {
            _view = view;
        }

        public void Init()
        {
            _view.indietroButton.Text = Device.RuntimePlatform == "Android" ? "\uF078" : "\uE5E0";
            _view.indietroButton.FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material";

            _view.menu.Text = Device.RuntimePlatform == "Android" ? "\uF0C9" : "\uE5D2";
            _view.menu.FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material";
        }
    }
}
