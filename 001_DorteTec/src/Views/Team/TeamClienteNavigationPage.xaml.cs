/*
 * Builds a three-tab client screen in which each tab wraps a page in its own NavigationPage with a
 * platform-specific font icon, and keeps the icon colours matched to the selected tab. The
 * constructor resets the shared page counter, creates the home page and stores it in the model
 * singleton, then builds the icons and tabs, adds them, and only then attaches pageChanged.
 * pageChanged finds the selected tab by comparing its title with the localized strings used at
 * construction.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DorteTec.Models;
using Plugin.FirebasePushNotification;
using static DorteTec.Models.DorteTecModel;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteNavigationPage : TabbedPage
    {
        /// <summary>
        /// Each icon is kept as a field next to its tab so that pageChanged can recolour the same
        /// FontImageSource instances later; the camera and search pairs work the same way.
        /// </summary>
        FontImageSource homePageIcon;
        NavigationPage homePage;

        FontImageSource cameraPageIcon;
        NavigationPage cameraPage;

        FontImageSource localiPageIcon;
        NavigationPage localiPage;

        public TeamClienteNavigationPage()
        {
            // Almeno una istanza di questo oggetto deve esistere, resettare il numero di pagine per navigare Totali
            // per catturare un evento (BackButtonPressed) alla pressione del tasto back virtuale
            
            InitializeComponent();

            NavigationPageModel.NumberOfPages = 0;


            // Inizializzo il modello dei dati relativo alla pagina Home
            DorteTecModel.Instance.HomePage = new TeamClienteHomePage(this);



            // Android gets a FontAwesome glyph and other platforms a Material glyph; every icon
            // starts at size 25 in SecondaryTextColor, and the other two icons follow the same
            // pattern.
            homePageIcon = new FontImageSource
            {
                Glyph = Device.RuntimePlatform == Device.Android ? "\uF015" : "\uEA44",
                Color = (Color)Application.Current.Resources["SecondaryTextColor"],
                Size = 25,
                FontFamily = Device.RuntimePlatform == Device.Android ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
            };
            // This Title is also the key pageChanged uses to recognise the tab, so changing it
            // without changing that comparison leaves the icon unhighlighted.
            homePage = new NavigationPage((Page)DorteTecModel.Instance.HomePage) { Title = DorteTec.Resources.Lang.Home, IconImageSource = homePageIcon };



            cameraPageIcon = new FontImageSource
            {
                Glyph = Device.RuntimePlatform == Device.Android ? "\uF030" : "\uE412",
                Color = (Color)Application.Current.Resources["SecondaryTextColor"],
                Size = 25,
                FontFamily = Device.RuntimePlatform == Device.Android ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
            };
            cameraPage = new NavigationPage(new TeamClienteCameraPage()) { Title = DorteTec.Resources.Lang.Scatta, IconImageSource = cameraPageIcon };



            localiPageIcon = new FontImageSource
            {
                Glyph = Device.RuntimePlatform == Device.Android ? "\uF002" : "\uE8B6",
                Color = (Color)Application.Current.Resources["SecondaryTextColor"],
                Size = 25,
                FontFamily = Device.RuntimePlatform == Device.Android ? "FontAwesome5FreeSolid900.otf#Regular" : "Material"
            };
            localiPage = new NavigationPage(new TeamClienteLocaliPage(this)) { Title = DorteTec.Resources.Lang.Cerca, IconImageSource = localiPageIcon };


            // The insertion order fixes the tab order: home, camera, search.
            Children.Add(homePage);
            Children.Add(cameraPage);
            Children.Add(localiPage);
            

            // The handler is attached only after the tabs exist, so a page change raised while
            // adding them never reaches pageChanged, and all three icons begin in
            // SecondaryTextColor.
            CurrentPageChanged += pageChanged;



            CrossFirebasePushNotification.Current.OnNotificationReceived += NotificationReceived;
        }

        private async void NotificationReceived(object source, FirebasePushNotificationDataEventArgs e) {
        }

        /// <summary>
        /// Example: selecting the second tab makes CurrentPage the camera NavigationPage titled
        /// Lang.Scatta, so the Home test fails and the Scatta test matches. The camera icon then
        /// turns PrimaryColor and the other two return to SecondaryTextColor. A title that matches
        /// none of the three leaves every colour unchanged.
        /// </summary>
        private void pageChanged(object sender, EventArgs e)
        {
            if ((string)CurrentPage.Title == DorteTec.Resources.Lang.Home) {
                homePageIcon.Color = (Color)Application.Current.Resources["PrimaryColor"];
                cameraPageIcon.Color = (Color)Application.Current.Resources["SecondaryTextColor"];
                localiPageIcon.Color = (Color)Application.Current.Resources["SecondaryTextColor"];

                homePage.IconImageSource = homePageIcon;
                cameraPage.IconImageSource = cameraPageIcon;
                localiPage.IconImageSource = localiPageIcon;

                return;
            }


            if ((string)CurrentPage.Title == DorteTec.Resources.Lang.Scatta) {
                homePageIcon.Color = (Color)Application.Current.Resources["SecondaryTextColor"];
                cameraPageIcon.Color = (Color)Application.Current.Resources["PrimaryColor"];
                localiPageIcon.Color = (Color)Application.Current.Resources["SecondaryTextColor"];

                homePage.IconImageSource = homePageIcon;
                cameraPage.IconImageSource = cameraPageIcon;
                localiPage.IconImageSource = localiPageIcon;

                return;
            }


            if ((string)CurrentPage.Title == DorteTec.Resources.Lang.Cerca) {
                homePageIcon.Color = (Color)Application.Current.Resources["SecondaryTextColor"];
                cameraPageIcon.Color = (Color)Application.Current.Resources["SecondaryTextColor"];
                localiPageIcon.Color = (Color)Application.Current.Resources["PrimaryColor"];

                homePage.IconImageSource = homePageIcon;
                cameraPage.IconImageSource = cameraPageIcon;
                localiPage.IconImageSource = localiPageIcon;

                return;
            }
        }
    }
}
