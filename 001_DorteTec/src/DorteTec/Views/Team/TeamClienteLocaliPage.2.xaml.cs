/*
 * Builds the list-cell layout for the page's venue list. The constructor loads the XAML and then
 * queues the creation of a ClienteLocaliDataTemplateSelector, handing it this page, and stores the
 * template it returns in ListCellTemplateSelectorLocali. CreateLocaliCellTemplate describes each
 * cell as a cached image in a rounded frame above three bound labels, with styles looked up
 * through FindResource.
 */
using FFImageLoading.Forms;
using DorteTec.Services;
using DorteTec.Utils;
using DorteTec.Views.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Team
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamClienteLocaliPage : ContentPage, IClienteLocaliPageView, IInvokable
    {
        public TeamClienteLocaliPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the controls declared in XAML already exist
            // when the selector is built.
            LocaliDataTemplateSelector();
        }

        private void LocaliDataTemplateSelector()
        {
            // The assignment is queued on the main thread, so ListCellTemplateSelectorLocali is
            // set after the constructor returns, not during it.
            Device.BeginInvokeOnMainThread(() =>
            {
                ClienteLocaliDataTemplateSelector selector = new ClienteLocaliDataTemplateSelector(this);
                ListCellTemplateSelectorLocali = selector.LoadDataTemplate();
            });
        }

        internal DataTemplate CreateLocaliCellTemplate()
        {
            // The factory lambda runs once for each cell the list creates, so every cell gets its
            // own view instances, and the bindings resolve against that cell's item.
            return new DataTemplate(() =>
            {
                CachedImage immagine = new CachedImage
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 170
                };
                // Binding paths are plain strings and must match the item's property names
                // exactly, including the accented "NomeAttività".
                immagine.SetBinding(CachedImage.SourceProperty, "Immagine");
                // Only iOS and Android get a loading placeholder; on any other platform the image
                // stays blank until the source loads.
                if (Device.RuntimePlatform == Device.iOS)
                    immagine.LoadingPlaceholder = "Loading_icon.gif";
                else if (Device.RuntimePlatform == Device.Android)
                    immagine.LoadingPlaceholder = "loadingPlaceholder.png";

                // The shadow is turned off only on iOS. Zero padding lets the image fill the frame
                // up to its rounded edges.
                Frame frame = new Frame
                {
                    CornerRadius = 20,
                    HasShadow = Device.RuntimePlatform != Device.iOS,
                    Padding = new Thickness(0),
                    Margin = new Thickness(10, 0, 10, 0),
                    Content = immagine
                };

                Label nomeAttivitaLabel = new Label
                {
                    Style = (Style)FindResource("LocaliNomeAttivitàStyle"),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                nomeAttivitaLabel.SetBinding(Label.TextProperty, "NomeAttività");

                Label quartiereLabel = new Label
                {
                    Style = (Style)FindResource("LocaliQuartiereStyle"),
                    TextColor = (Color)FindResource("SecondaryTextColor"),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                quartiereLabel.SetBinding(Label.TextProperty, "Quartiere");

                Label scontoLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Style = (Style)FindResource("LocaliScontoValueStyle"),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                scontoLabel.SetBinding(Label.TextProperty, "MaxSconto");

                StackLayout scontoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start
                };
                scontoLayout.Children.Add(scontoLabel);

                StackLayout dettagliLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(20, 0, 20, 0)
                };
                dettagliLayout.Children.Add(nomeAttivitaLabel);
                dettagliLayout.Children.Add(quartiereLabel);
                dettagliLayout.Children.Add(scontoLayout);

                // The layout's default vertical orientation stacks the image above the details
                // block.
                StackLayout cellLayout = new StackLayout
                {
                    Margin = new Thickness(5, 5, 5, 5)
                };
                cellLayout.Children.Add(frame);
                cellLayout.Children.Add(dettagliLayout);

                return new ViewCell { View = cellLayout };
            });
        }

        /// <summary>
        /// The page's own dictionary is searched first and the application's second. If the key is
        /// in neither, TryGetValue leaves value null, so null is returned.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            Application.Current.Resources.TryGetValue(key, out value);
            return value;
        }
    }
}
