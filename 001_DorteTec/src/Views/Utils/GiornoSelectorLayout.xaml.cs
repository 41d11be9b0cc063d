/*
 * A row of day checkboxes: tapping the "all days" label checks every day, while FilterTap flips
 * any checkbox sitting directly inside the tapped stack layout.
 */
using DorteTec.Resources;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiornoSelectorLayout : StackLayout
    {

        public GiornoSelectorLayout()
        {
            InitializeComponent();
            // This runs after InitializeComponent because tuttiGiorniLabel is only assigned there.
            var tuttiGiorniGestureRecognizer = new TapGestureRecognizer();
            tuttiGiorniGestureRecognizer.Tapped += (s, e) => SelezionaTuttiGiorni();
            tuttiGiorniLabel.GestureRecognizers.Add(tuttiGiorniGestureRecognizer);
        }

        public void FilterTap(object o, System.EventArgs e)
        {
            // The sender must be a StackLayout, or this cast throws InvalidCastException.
            var stackLayout = (StackLayout)o;
            foreach (var child in stackLayout.Children)
            {
                // The exact type match skips CheckBox subclasses and checkboxes nested deeper than
                // one level.
                if (child.GetType() == typeof(CheckBox))
                {
                    var checkbox = (CheckBox)child;
                    checkbox.IsChecked = !checkbox.IsChecked;
                }
            }
        }

        /// <summary>
        /// This only sets checkboxes to true, so tapping again leaves all seven checked.
        /// </summary>
        private void SelezionaTuttiGiorni()
        {
            lunediCheckbox.IsChecked = true;
            martediCheckbox.IsChecked = true;
            mercolediCheckbox.IsChecked = true;
            giovediCheckbox.IsChecked = true;
            venerdiCheckbox.IsChecked = true;
            sabatoCheckbox.IsChecked = true;
            domenicaCheckbox.IsChecked = true;
        }
    }
}
