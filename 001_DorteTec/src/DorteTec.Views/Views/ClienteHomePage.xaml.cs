/*
 * Builds, in code rather than XAML, the view for each venue in the customer home page's carousel,
 * and finds the named styles that view uses. Each call to the template method creates a new view
 * tree whose image and labels bind to properties of whatever item becomes its binding context.
 * Tapping an item runs the page's ItemTapped command with that item as the parameter. Styles are
 * looked up in the page's own resources first, then in the application's.
 */
using System;
using System.Net.Http;

using Xamarin.Forms;


using Plugin.Messaging;
using DorteTec.Models;
using DorteTec.Resources;
using DorteTec.Views.Helpers;
using DorteTec.Views.Interfaces;
using DorteTec.Views.Utils;
using Constants = DorteTec.Views.Utils.Constants;

using FirebasePushNotification.Abstractions;
using DorteTec.Cache;
using DorteTec.ViewModels;
using Firebase.Storage;

using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.UI.Views;
using static DorteTec.Views.Utils.MiscellaneousUtil;
using static DorteTec.Views.Utils.Constants;
using DorteTec.Services;
using Newtonsoft.Json;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using Google.Apis.Auth.OAuth2;

namespace DorteTec.Views
{
    //Home page for Client
    // XAML and main logic for Home page for CLIENTE (Customer).
    // Represents the first page visited by a CLIENTE when launching the app.
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {        

        void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
        }

        // Item layout of the venue carousel: image, name, neighbourhood, best-discount meal, discount and distance.
        View LoadCarouselItemTemplate()
        {
            // The command binding uses the page as its source, so ItemTapped is resolved on the
            // page, not on the item; the "." binding passes the whole bound item as the command
            // parameter.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: this));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            // Only iOS and Android get a placeholder; on any other platform it stays null, so
            // nothing is shown while the image loads.
            ImageSource loadingPlaceholder = null;
            if (Device.RuntimePlatform == Device.iOS)
                loadingPlaceholder = "Loading_icon.gif";
            else if (Device.RuntimePlatform == Device.Android)
                loadingPlaceholder = "loadingPlaceholder.png";

            var image = new CachedImage
            {
                Aspect = Aspect.AspectFill,
                LoadingPlaceholder = loadingPlaceholder,
                HeightRequest = 120d
            };
            // String paths resolve against the item's binding context, so each label and the image
            // follow that item's properties.
            image.SetBinding(CachedImage.SourceProperty, "Immagine");

            var nomeAttivitaLabel = new Label { Style = GetStaticStyle("NomeAttivitàStyle") };
            nomeAttivitaLabel.SetBinding(Label.TextProperty, "NomeAttività");

            var quartiereLabel = new Label { Style = GetStaticStyle("QuartiereStyle") };
            quartiereLabel.SetBinding(Label.TextProperty, "Quartiere");

            var pastoLabel = new Label { Style = GetStaticStyle("PastoValueStyle") };
            pastoLabel.SetBinding(Label.TextProperty, "PastoMaxSconto");

            var scontoLabel = new Label { Style = GetStaticStyle("SecondaryScontoValueStyle") };
            scontoLabel.SetBinding(Label.TextProperty, "MaxSconto");

            // Puts the best-discount meal and its discount side by side on one row inside the text
            // stack.
            var scontoStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(14d, 2d, 12d, 2d)
            };
            scontoStack.Children.Add(pastoLabel);
            scontoStack.Children.Add(scontoLabel);

            var distanzaLabel = new Label { Style = GetStaticStyle("DistanzaStyle") };
            distanzaLabel.SetBinding(Label.TextProperty, "DistanzaView");

            var testoStack = new StackLayout { Style = GetStaticStyle("carouselViewStackTestoStyle") };
            testoStack.Children.Add(nomeAttivitaLabel);
            testoStack.Children.Add(quartiereLabel);
            testoStack.Children.Add(scontoStack);
            testoStack.Children.Add(distanzaLabel);

            var contentStack = new StackLayout { Orientation = StackOrientation.Vertical };
            contentStack.Children.Add(image);
            contentStack.Children.Add(testoStack);

            var frame = new Frame
            {
                Style = GetStaticStyle("carouselViewFrameStyle"),
                Content = contentStack
            };

            // The tap recognizer sits on the outer stack, so a tap anywhere on the framed card
            // fires the command.
            var root = new StackLayout();
            root.GestureRecognizers.Add(tapGesture);
            root.Children.Add(frame);
            return root;
        }

        Style GetStaticStyle(string key)
        {
            // A key found in the page's resources wins over the application's. If the value found
            // is not a Style, the cast throws InvalidCastException.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            // The fallback indexes the application dictionary directly, so a key that is in
            // neither dictionary fails here instead of returning null.
            return (Style)Application.Current.Resources[key];
        }
    }
}
