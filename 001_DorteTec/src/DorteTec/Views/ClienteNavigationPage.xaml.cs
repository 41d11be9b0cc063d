/*
 * Builds a three-tab client screen in which each tab wraps a page in a NavigationPage and shows a
 * font-glyph icon. The constructor creates the tabs in a fixed order: home, camera, then search.
 * It stores the home page in the shared DorteTecModel singleton and hands this tabbed page to the
 * home and search pages. When the selected tab changes, pageChanged matches the tab by its title
 * and recolors the icons. The selected tab's icon gets PrimaryColor and the other two get
 * SecondaryTextColor.
 */
using Plugin.FirebasePushNotification;
using DorteTec.Models;
using DorteTec.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteNavigationPage : TabbedPage
    {
        /// <summary>
        /// Each icon is kept in a field beside the NavigationPage that shows it, so pageChanged can
        /// recolor the icons after construction.
        /// </summary>
        private FontImageSource homePageIcon;
        private NavigationPage homePage;
        private FontImageSource cameraPageIcon;
        private NavigationPage cameraPage;
        private FontImageSource localiPageIcon;
        private NavigationPage localiPage;

        public ClienteNavigationPage()
        {
            InitializeComponent();
            // The home page is created before the tabs and stored on the singleton, so other code
            // can reach this same instance through DorteTecModel.Instance.HomePage.
            DorteTecModel.Instance.HomePage = new ClienteHomePage(this);

            // The glyph and the font family are both chosen by platform, and each glyph only
            // renders in its own family. Android uses the FontAwesome file and other platforms use
            // "Material", so changing one without the other breaks the icon.
            homePageIcon = new FontImageSource()
            {
                Glyph = Device.RuntimePlatform == "Android" ? "\uF015" : "\uEA44"
            };
            // The resource must hold a Color for this cast to succeed. Every icon starts in
            // SecondaryTextColor.
            homePageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);
            homePageIcon.Size = 25;
            homePageIcon.FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material";

            homePage = new NavigationPage((Page)DorteTecModel.Instance.HomePage)
            {
                Title = Lang.Home,
                IconImageSource = homePageIcon
            };
            Children.Add(homePage);


            cameraPageIcon = new FontImageSource()
            {
                Glyph = Device.RuntimePlatform == "Android" ? "\uF030" : "\uE412"
            };
            cameraPageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);
            cameraPageIcon.Size = 25;
            cameraPageIcon.FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material";

            cameraPage = new NavigationPage(new ClienteCameraPage())
            {
                Title = Lang.Scatta,
                IconImageSource = cameraPageIcon
            };
            Children.Add(cameraPage);

            localiPageIcon = new FontImageSource()
            {
                Glyph = Device.RuntimePlatform == "Android" ? "\uF002" : "\uE8B6"
            };
            localiPageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);
            localiPageIcon.Size = 25;
            localiPageIcon.FontFamily = Device.RuntimePlatform == "Android" ? "FontAwesome5FreeSolid900.otf#Regular" : "Material";

            localiPage = new NavigationPage(new ClienteLocaliPage(this))
            {
                Title = Lang.Cerca,
                IconImageSource = localiPageIcon
            };
            Children.Add(localiPage);

            // The handler tells tabs apart by Title, so each tab's title must stay distinct and
            // equal to the Lang value set above.
            this.CurrentPageChanged += pageChanged;

            // The handler is attached to the shared CrossFirebasePushNotification.Current
            // instance, not to this page.
            CrossFirebasePushNotification.Current.OnNotificationReceived += NotificationReceived;
        }

        private async void NotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
        }

        private void pageChanged(object sender, EventArgs e)
        {
            // For example, when the camera tab is selected, CurrentPage.Title equals Lang.Scatta,
            // so the camera icon turns PrimaryColor and the other two turn SecondaryTextColor. A
            // page whose title matches none of the three branches leaves all colors unchanged.
            if (this.CurrentPage.Title == Lang.Home)
            {
                homePageIcon.Color = ((Color)Application.Current.Resources["PrimaryColor"]);
                cameraPageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);
                localiPageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);

                homePage.IconImageSource = homePageIcon;
                cameraPage.IconImageSource = cameraPageIcon;
                localiPage.IconImageSource = localiPageIcon;
            }
            else if (this.CurrentPage.Title == Lang.Scatta)
            {
                homePageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);
                cameraPageIcon.Color = ((Color)Application.Current.Resources["PrimaryColor"]);
                localiPageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);

                homePage.IconImageSource = homePageIcon;
                cameraPage.IconImageSource = cameraPageIcon;
                localiPage.IconImageSource = localiPageIcon;
            }
            else if (this.CurrentPage.Title == Lang.Cerca)
            {
                homePageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);
                cameraPageIcon.Color = ((Color)Application.Current.Resources["SecondaryTextColor"]);
                localiPageIcon.Color = ((Color)Application.Current.Resources["PrimaryColor"]);

                homePage.IconImageSource = homePageIcon;
                cameraPage.IconImageSource = cameraPageIcon;
                localiPage.IconImageSource = localiPageIcon;
            }
        }
    }
}
