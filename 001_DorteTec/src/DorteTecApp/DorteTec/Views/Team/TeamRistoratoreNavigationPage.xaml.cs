/*
 * Builds two tabs, each wrapping a page in its own navigation stack, with per-platform icons; the
 * second tab is fixed at construction to the model's current locale.
 */
using DorteTec.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamRistoratoreNavigationPage : TabbedPage
    {
       
        public TeamRistoratoreNavigationPage()
        {
            InitializeComponent();
            // Glyph and font family switch together by platform, so each glyph must exist in the
            // font chosen with it.
            FontImageSource locImgSource = new Xamarin.Forms.FontImageSource()
            {
                Glyph = Device.RuntimePlatform == "Android" ? "\uF0C0" : "\uE87C",
                Size = 25,
                FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
            };
            // Tabs appear in the order they are added.
            Children.Add(new NavigationPage(new RistoratoreClientiPage())
            { Title = "Clienti", IconImageSource = locImgSource });

           
            FontImageSource teamIconSource = new Xamarin.Forms.FontImageSource()
            {
                Glyph = Device.RuntimePlatform == "Android" ? "\uF015" : "\uE88A",
                Size = 25,
                FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
            };
            // CurrentLocale is read once here and must already be set; later changes leave this
            // tab unchanged.
            Children.Add(new NavigationPage(new TeamDettaglioLocalePage(DorteTecModel.Instance.DBLocali.CurrentLocale.IdLocale,DorteTecModel.Instance.DBLocali.CurrentLocale.Localita,DorteTecModel.Instance.DBLocali.CurrentLocale.Nazione,true))
            { Title = "Locale", IconImageSource = teamIconSource });
               
        }
    }
}
