/*
 * Admin page whose list shows each place awaiting verification as one bold black label bound to
 * the item's NomeLocale property.
 */
using DorteTec.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AmministratorePage : ContentPage
    {
        public AmministratorePage()
        {
            InitializeComponent();
            // Must come after InitializeComponent, which creates the LocaliDaVerificare element
            // from the XAML; before that call the field is null.
            LocaliDaVerificare.ItemTemplate = CreaLocaleTemplate();
        }

        private DataTemplate CreaLocaleTemplate()
        {
            // The factory runs once per cell, so each row gets its own Label instance.
            return new DataTemplate(() =>
            {
                var nomeLocale = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };
                // The path is resolved against each row item's BindingContext.
                nomeLocale.SetBinding(Label.TextProperty, "NomeLocale");
                return new ViewCell { View = nomeLocale };
            });
        }
    }
}
