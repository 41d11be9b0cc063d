/*
 * Builds the profile page's view tree in code: a tappable menu, an account-deletion form, a loader
 * and a rules panel, all stacked in one layout.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using DorteTec.Views.Utils;
using Lang = DorteTec.Resources.Lang;

namespace DorteTec.Views {
public partial class ProfilePage : global::Xamarin.Forms.ContentPage {
    /// <summary>
    /// Defers to __InitComponentRuntime and returns early when a resource loader or XAML file
    /// provider can supply this page.
    /// </summary>
    private void InitializeComponent() {
        if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled) {
            var resourceLoader = new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery {
                AssemblyName = typeof(global::DorteTec.Views.ProfilePage).GetTypeInfo().Assembly.GetName(), 
                ResourcePath = "Views/ProfilePage.xaml", 
                Instance = this
            };
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(resourceLoader)) {
                __InitComponentRuntime();
                return;
            }
        }
        if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null) {
            __InitComponentRuntime();
            return;
        }

        T StaticResource<T>(string key) {
            object value;
            if (Resources.TryGetValue(key, out value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        void OnTap(View view, EventHandler tapped) {
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            view.GestureRecognizers.Add(tap);
        }

        StackLayout MenuRow(Label icon, Label label) {
            var row = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Style = StaticResource<Style>("IconLabelLayout")
            };
            icon.Style = StaticResource<Style>("secondaryIconLabel");
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            row.Children.Add(icon);
            row.Children.Add(label);
            return row;
        }

        BoxView Separator() {
            return new BoxView { Style = StaticResource<Style>("horizontalSeparator") };
        }

        Label LinkLabel(string text, EventHandler tapped, Thickness margin, LayoutOptions verticalOptions) {
            var span = new Span {
                Text = text,
                TextColor = StaticResource<Color>("PrimaryColor"),
                TextDecorations = TextDecorations.Underline
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            span.GestureRecognizers.Add(tap);
            var formatted = new FormattedString();
            formatted.Spans.Add(span);
            return new Label {
                Margin = margin,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = verticalOptions,
                FormattedText = formatted
            };
        }

        FlowDirection = Device.FlowDirection;

        // Title bar
        TopToolbar = new TopToolbarLayout {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = StaticResource<Color>("PrimaryColor"),
            Margin = new Thickness(0, 0, 0, 0)
        };
        var titleLayout = new StackLayout {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(0, 0, 0, 0)
        };
        titleLayout.Children.Add(TopToolbar);
        NavigationPage.SetTitleView(this, titleLayout);

        // Profile menu
        profiloLayout = new StackLayout {
            Orientation = StackOrientation.Vertical,
            Margin = new Thickness(10, 10, 10, 10),
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        tutorialIcon = new Label();
        tutorialButtonLayout = new StackLayout();
        OnTap(tutorialButtonLayout, Tutorial);
        tutorialButtonLayout.Children.Add(MenuRow(tutorialIcon, new Label { Text = Lang.Tutorial }));
        tutorialButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(tutorialButtonLayout);

        regoloamentoIcon = new Label();
        regolamentoButtonLayout = new StackLayout();
        OnTap(regolamentoButtonLayout, Regolamento);
        regolamentoButtonLayout.Children.Add(MenuRow(regoloamentoIcon, new Label { Text = Lang.Rules }));
        regolamentoButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(regolamentoButtonLayout);

        couponIcon = new Label();
        couponLabel = new Label();
        couponButtonLayout = new StackLayout();
        OnTap(couponButtonLayout, Coupon);
        couponButtonLayout.Children.Add(MenuRow(couponIcon, couponLabel));
        couponButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(couponButtonLayout);

        prenotazioniIcon = new Label();
        prenotazioniLabel = new Label { Text = Lang.Reservations };
        prenotazioniButtonLayout = new StackLayout();
        OnTap(prenotazioniButtonLayout, Prenotazioni);
        prenotazioniButtonLayout.Children.Add(MenuRow(prenotazioniIcon, prenotazioniLabel));
        prenotazioniButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(prenotazioniButtonLayout);

        segnalazioniIcon = new Label();
        segnalazioniButtonLayout = new StackLayout();
        OnTap(segnalazioniButtonLayout, Segnalazioni);
        segnalazioniButtonLayout.Children.Add(MenuRow(segnalazioniIcon, new Label { Text = Lang.Reports }));
        segnalazioniButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(segnalazioniButtonLayout);

        modificaAccountIcon = new Label();
        modificaAccountButtonLayout = new StackLayout();
        OnTap(modificaAccountButtonLayout, ModificaAccount);
        modificaAccountButtonLayout.Children.Add(MenuRow(modificaAccountIcon, new Label { Text = Lang.EditAccount }));
        modificaAccountButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(modificaAccountButtonLayout);

        modificaPasswordIcon = new Label();
        modificaPasswordButtonLayout = new StackLayout();
        OnTap(modificaPasswordButtonLayout, ModificaPassword);
        modificaPasswordButtonLayout.Children.Add(MenuRow(modificaPasswordIcon, new Label { Text = Lang.EditPassword }));
        modificaPasswordButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(modificaPasswordButtonLayout);

        esciIcon = new Label();
        esciButtonLayout = new StackLayout();
        OnTap(esciButtonLayout, Esci);
        esciButtonLayout.Children.Add(MenuRow(esciIcon, new Label { Text = Lang.Exit }));
        esciButtonLayout.Children.Add(Separator());
        profiloLayout.Children.Add(esciButtonLayout);

        eliminaAccountIcon = new Label();
        eliminaAccountButtonLayout = new StackLayout();
        OnTap(eliminaAccountButtonLayout, EliminaAccount);
        eliminaAccountButtonLayout.Children.Add(MenuRow(eliminaAccountIcon, new Label { Text = Lang.DeleteAccount }));
        profiloLayout.Children.Add(eliminaAccountButtonLayout);

        noMailIDAppleLabel = new Label {
            Margin = new Thickness(35, 5, 35, 20),
            FontSize = 13,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.EndAndExpand
        };
        profiloLayout.Children.Add(noMailIDAppleLabel);

        profiloLayout.Children.Add(LinkLabel(Lang.Privacy, Privacy, new Thickness(35, 0, 35, 5), LayoutOptions.EndAndExpand));
        profiloLayout.Children.Add(LinkLabel(Lang.TermsConditions, TerminiECondizioni, new Thickness(35, 0, 35, 15), LayoutOptions.End));

        // Account deletion
        passwordEntry = new Entry { IsPassword = true };
        confermaEliminaAccountBaseButton = new Button { Text = Lang.AccountDeletion };
        eliminaBaseLayout = new StackLayout();
        eliminaBaseLayout.Children.Add(new Label { Text = Lang.AccountDeletionTutorial });
        eliminaBaseLayout.Children.Add(passwordEntry);
        eliminaBaseLayout.Children.Add(confermaEliminaAccountBaseButton);

        confermaEliminaAccountCredentialsButton = new Button { Text = Lang.AccountDeletion };
        eliminaCredentialsLayout = new StackLayout();
        eliminaCredentialsLayout.Children.Add(confermaEliminaAccountCredentialsButton);

        eliminaLayout = new StackLayout { Style = StaticResource<Style>("BaseFormLayout") };
        eliminaLayout.Children.Add(eliminaBaseLayout);
        eliminaLayout.Children.Add(eliminaCredentialsLayout);

        // Loading indicator
        loader = new StackLayout { Style = StaticResource<Style>("BaseFormLayout") };
        loader.Children.Add(new ActivityIndicator());

        // Rules
        var percentageLayout = new StackLayout();
        percentageLayout.Children.Add(new Label { Text = Lang.PercentageDiscounts, FontFamily = "ExtraBold" });
        percentageLayout.Children.Add(new Label { Text = Lang.PercentageDiscountsTutorial });

        var giftsLayout = new StackLayout();
        giftsLayout.Children.Add(new Label { Text = Lang.Gifts, FontFamily = "ExtraBold" });
        giftsLayout.Children.Add(new Label { Text = Lang.GiftsTutorial });

        var takeAwayLayout = new StackLayout();
        takeAwayLayout.Children.Add(new Label { Text = Lang.TakeAwayDiscounts, FontFamily = "ExtraBold" });
        takeAwayLayout.Children.Add(new Label { Text = Lang.TakeAwayDiscountsTutorial1 });
        takeAwayLayout.Children.Add(new Label { Text = Lang.TakeAwayDiscountsTutorial2, Margin = new Thickness(5, 0, 0, 0) });
        takeAwayLayout.Children.Add(new Label { Text = Lang.TakeAwayDiscountsTutorial3, Margin = new Thickness(5, 0, 0, 0) });
        takeAwayLayout.Children.Add(new Label { Text = Lang.TakeAwayDiscountsTutorial4, Margin = new Thickness(5, 0, 0, 0) });

        instagramPolicyLayout = new InstagramPolicyLayout {
            VerticalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(5, 20, 5, 20)
        };

        regoleLayout = new StackLayout { Style = StaticResource<Style>("BaseFormLayout") };
        regoleLayout.Children.Add(percentageLayout);
        regoleLayout.Children.Add(giftsLayout);
        regoleLayout.Children.Add(takeAwayLayout);
        regoleLayout.Children.Add(instagramPolicyLayout);

        var mainLayout = new StackLayout();
        mainLayout.Children.Add(profiloLayout);
        mainLayout.Children.Add(eliminaLayout);
        mainLayout.Children.Add(loader);
        mainLayout.Children.Add(regoleLayout);
        Content = mainLayout;
    }
}
}
