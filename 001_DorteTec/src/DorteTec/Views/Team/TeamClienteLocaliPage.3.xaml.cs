/*
 * Builds in code a card view for a locale item: a tappable frame with an image on the left and,
 * beside it, the business name above two rows of icon and discount pairs for breakfast, lunch,
 * aperitivo and dinner. LocaleCardTemplate holds the owning page, which serves both as the first
 * place styles are looked up and as the source of the tap command. Each call to LoadDataTemplate
 * returns a fresh view tree whose labels and image bind by path, so the item set as its binding
 * context supplies all displayed data.
 */
using FFImageLoading.Forms;
using DorteTec.Models;
using DorteTec.Services.Interface;
using DorteTec.ViewModels.Team;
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
            // Runs first so the XAML-declared elements and page resources exist before anything
            // reads them.
            InitializeComponent();
            
        }

        private sealed class LocaleCardTemplate
        {
            /// <summary>
            /// Owning page; may be null, which FindResource guards against, and is the binding
            /// source for the tap command.
            /// </summary>
            private readonly TeamClienteLocaliPage page;

            public LocaleCardTemplate(TeamClienteLocaliPage page)
            {
                this.page = page;
            }

            private object FindResource(string key)
            {
                // Page resources are searched first, so a page-level style with the same key wins
                // over the application one.
                if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out var value))
                    return value;
                // Fallback when the page is null or lacks the key; the ResourceDictionary indexer
                // throws KeyNotFoundException if the application resources lack it too.
                return Application.Current.Resources[key];
            }

            private Label CreateIconLabel(string path)
            {
                var label = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 14
                };
                // Binds text to the given property path on the item; the style is applied
                // afterwards, but the locally set FontSize of 14 still takes precedence over any
                // FontSize setter in that style.
                label.SetBinding(Label.TextProperty, path);
                label.Style = (Style)FindResource("iconLabel");
                return label;
            }

            private Label CreateScontoLabel(string path)
            {
                var label = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                label.SetBinding(Label.TextProperty, path);
                label.Style = (Style)FindResource("LocaliScontoValueStyle");
                // Margin is forced to zero after the style, overriding any margin the style sets.
                label.Margin = new Thickness(0, 0, 0, 0);
                return label;
            }

            internal object LoadDataTemplate()
            {
                var root = new StackLayout();

                var frame = new Frame();
                frame.Style = (Style)FindResource("carouselViewMapFrameStyle");

                var tap = new TapGestureRecognizer();
                // The command comes from the page's ItemTapped property, not from the item,
                // because the binding source is the page itself.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: page));
                // The path "." passes the whole bound item as the command parameter, so the page's
                // command receives the tapped item.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                frame.GestureRecognizers.Add(tap);

                var content = new StackLayout { Orientation = StackOrientation.Horizontal };

                var image = new CachedImage { Aspect = Aspect.AspectFill };
                image.SetBinding(CachedImage.SourceProperty, "Immagine");
                // Only iOS and Android get a loading placeholder; on any other platform none is
                // set.
                if (Device.RuntimePlatform == Device.iOS)
                    image.LoadingPlaceholder = ImageSource.FromFile("Loading_icon.gif");
                else if (Device.RuntimePlatform == Device.Android)
                    image.LoadingPlaceholder = ImageSource.FromFile("loadingPlaceholder.png");
                image.WidthRequest = 150;
                image.HeightRequest = 120;
                content.Children.Add(image);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(5, 0, 5, 0)
                };

                var nome = new Label();
                nome.SetBinding(Label.TextProperty, "NomeAttività");
                nome.Style = (Style)FindResource("LocaliNomeAttivitàStyle");
                nome.Margin = new Thickness(0, 0, 0, 0);
                details.Children.Add(nome);

                // First row: breakfast aligned to the start and lunch centered, 15 units apart.
                var primaRiga = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Spacing = 15
                };

                var colazione = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start
                };
                var iconaColazione = CreateIconLabel("IconaColazione");
                // Only the breakfast icon gets this per-platform tweak: Android shifts it 1 unit
                // right, while iOS and other platforms keep zero margin.
                if (Device.RuntimePlatform == Device.iOS)
                    iconaColazione.Margin = new Thickness(0, 0, 0, 0);
                else if (Device.RuntimePlatform == Device.Android)
                    iconaColazione.Margin = new Thickness(1, 0, 0, 0);
                else
                    iconaColazione.Margin = default(Thickness);
                colazione.Children.Add(iconaColazione);
                colazione.Children.Add(CreateScontoLabel("MaxScontoColazione"));
                primaRiga.Children.Add(colazione);

                var pranzo = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                pranzo.Children.Add(CreateIconLabel("IconaPranzo"));
                pranzo.Children.Add(CreateScontoLabel("MaxScontoPranzo"));
                primaRiga.Children.Add(pranzo);

                details.Children.Add(primaRiga);

                // Second row mirrors the first, with aperitivo at the start and dinner centered.
                var secondaRiga = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Spacing = 15
                };

                var aperitivo = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start
                };
                aperitivo.Children.Add(CreateIconLabel("IconaAperitivo"));
                aperitivo.Children.Add(CreateScontoLabel("MaxScontoAperitivo"));
                secondaRiga.Children.Add(aperitivo);

                var cena = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };
                cena.Children.Add(CreateIconLabel("IconaCena"));
                cena.Children.Add(CreateScontoLabel("MaxScontoCena"));
                secondaRiga.Children.Add(cena);

                details.Children.Add(secondaRiga);

                content.Children.Add(details);
                frame.Content = content;
                // The frame is wrapped in an outer StackLayout, which is what the method returns
                // rather than the frame itself.
                root.Children.Add(frame);
                return root;
            }
        }
    }
}
