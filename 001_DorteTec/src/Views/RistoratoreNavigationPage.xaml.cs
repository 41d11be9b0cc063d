/*
 * Sets up a tabbed shell with three tabs in a fixed order: RistoratoreGestionePrenotazioniPage,
 * RistoratoreClientiPage and DettaglioLocalePage. Each tab wraps its page in its own
 * NavigationPage, so each tab keeps its own navigation stack. Each tab gets a font-glyph icon. The
 * code picks the glyph and font family with the same platform check every time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;

using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views;
using DorteTec.Views.Utils;
using DorteTec.Views.Prenotazioni;
using DorteTec.Controller;
using DorteTec.Controller.Interfaces;

namespace DorteTec.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RistoratoreNavigationPage : TabbedPage
	{
		public RistoratoreNavigationPage ()
		{
			InitializeComponent ();

			// On Android the icon uses the bundled FontAwesome font file. On every other platform
			// it uses the "Material" font alias, with a different code point.
			FontImageSource prenotazioniIconSource = new FontImageSource()
			{
				Glyph = Device.RuntimePlatform == "Android" ? "\uF0C0" : "\uE7EF",
				Size = 25,
				FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
			};

			NavigationPage prenotazioniPage = new NavigationPage (new RistoratoreGestionePrenotazioniPage ())
			{
				Title = "Prenotazioni",
				IconImageSource = prenotazioniIconSource
			};

			// Tabs appear in the order they are added to Children.
			this.Children.Add (prenotazioniPage);

            FontImageSource clientiIconSource = new FontImageSource()
			{
				Glyph = Device.RuntimePlatform == "Android" ? "\uF0C0" : "\uE87C",
				Size = 25,
				FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
			};

			NavigationPage clientiPage = new NavigationPage (new RistoratoreClientiPage ())
			{
				Title = "Clienti",
				IconImageSource = clientiIconSource
			};

			this.Children.Add (clientiPage);

            FontImageSource locandaIcon = new FontImageSource()
            {
                Glyph = Device.RuntimePlatform == "Android" ? "\uF015" : "\uE88A",
                Size = 25,
                FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
            };

            // DBLocali.CurrentLocale must already be set when this constructor runs, or the
            // property reads throw. Its id, locality and country are read once here and passed in
            // as arguments.
            NavigationPage dettaglioLocandaPage = new NavigationPage(new DettaglioLocalePage(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale, DorteTecModel.Instance.DBLocali.CurrentLocale.Localita, DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione, true))
            {
                Title = "Locale",
                IconImageSource = locandaIcon
            };

            this.Children.Add(dettaglioLocandaPage);
        }
	}
}
