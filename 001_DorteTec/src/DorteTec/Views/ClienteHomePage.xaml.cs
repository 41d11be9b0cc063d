/*
 * Builds the home page's InEvidenza list cells in code. It also wraps the XAML initialization.
 * Each cell stacks a cached image over name, Quartiere and discount labels inside a styled Frame.
 * A tap on the cell sends the bound item to the page's ItemTapped command. Styles are looked up by
 * key in the page's resources first and then in the application's.
 */
using FFImageLoading.Forms;
using Newtonsoft.Json;
using DorteTec.Resources;
using DorteTec.Services;
using DorteTec.Services.Dtos;
using DorteTec.ViewModel.ClienteViewModels.HomePageVMs;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {

        private void InitializePage()
        {
            // Page-level resources declared in the XAML are loaded here, so FindStyle only sees
            // them once this has run.
            InitializeComponent();
        }

        private DataTemplate CreateInEvidenzaItemTemplate()
        {
            // The factory runs once per realized cell, so every cell gets its own gesture
            // recognizer and views.
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The command is bound with the page itself as the source, not the cell's item, so
                // ItemTapped must be a page property. The "." parameter binding passes the whole
                // item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 170
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("Immagine"));
                // Loading placeholders are set only on iOS and Android. Other platforms show
                // nothing while the image loads.
                if (Device.RuntimePlatform == Device.iOS)
                    image.LoadingPlaceholder = ImageSource.FromFile("Loading_icon.gif");
                else if (Device.RuntimePlatform == Device.Android)
                    image.LoadingPlaceholder = ImageSource.FromFile("loadingPlaceholder.png");

                var nomeLabel = new Label { Style = FindStyle("NomeAttivitàStyle") };
                nomeLabel.SetBinding(Label.TextProperty, new Binding("NomeAttività"));

                var quartiereLabel = new Label { Style = FindStyle("QuartiereStyle") };
                quartiereLabel.SetBinding(Label.TextProperty, new Binding("Quartiere"));

                var pastoLabel = new Label { Style = FindStyle("PastoValueStyle") };
                pastoLabel.SetBinding(Label.TextProperty, new Binding("PastoMaxSconto"));

                var scontoLabel = new Label { Style = FindStyle("SecondaryScontoValueStyle") };
                scontoLabel.SetBinding(Label.TextProperty, new Binding("MaxSconto"));

                var prezziStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(14, 2, 12, 2)
                };
                prezziStack.Children.Add(pastoLabel);
                prezziStack.Children.Add(scontoLabel);

                var testoStack = new StackLayout { Style = FindStyle("carouselViewStackTestoStyle") };
                testoStack.Children.Add(nomeLabel);
                testoStack.Children.Add(quartiereLabel);
                testoStack.Children.Add(prezziStack);

                var contentStack = new StackLayout();
                contentStack.Children.Add(image);
                contentStack.Children.Add(testoStack);

                var frame = new Frame
                {
                    Style = FindStyle("carouselViewInEvidenzaFrameStyle"),
                    Content = contentStack
                };

                var root = new StackLayout();
                // The gesture sits on the outer stack, so a tap anywhere on the frame triggers it.
                root.GestureRecognizers.Add(tapGesture);
                root.Children.Add(frame);
                return root;
            });
        }

        private Style FindStyle(string key)
        {
            // A page entry hides an app-wide entry with the same key. If the page value isn't a
            // Style, the result is null and the application resources are not tried.
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
                return pageValue as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as Style;
            // A key found in neither place gives null, which leaves the view with default styling
            // instead of throwing.
            return null;
        }
    }
}
