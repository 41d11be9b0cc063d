/*
 * Shows price-band checkboxes. FilterTap toggles the checkboxes inside a tapped row, and Populate
 * checks the box that matches a FASCIA_PREZZO value.
 */
using DorteTec.Database.Model;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FasciaPrezzoSelectorLayout : StackLayout
    {

        public FasciaPrezzoSelectorLayout()
        {
            InitializeComponent();
        }

        // change the isChecked property of the given layout..
        public void FilterTap(object o, EventArgs e)
        {
            // The sender must be a StackLayout, or the cast throws. Every CheckBox child is
            // flipped, so a row holding two checkboxes toggles both.
            foreach (var child in ((((StackLayout)o).Children)))
            {
                // if this was the child change the relative isChecked property
                if (child.GetType() == typeof(CheckBox))
                {
                    var checkBox = (CheckBox)child;
                    checkBox.IsChecked = !checkBox.IsChecked;
                }
            }
        }

        public void Populate(FASCIA_PREZZO fasciaPrezzo)
        {
            // Populate only sets a box to true and never clears the others, so calling it with
            // Alta and then Media leaves both checked.
            if (fasciaPrezzo == FASCIA_PREZZO.Alta)
            {
                fasciaAltaCheckbox.IsChecked = true;
            }
            if (fasciaPrezzo == FASCIA_PREZZO.Media)
            {
                fasciaMediaCheckbox.IsChecked = true;
            }
            if (fasciaPrezzo == FASCIA_PREZZO.Economica)
            {
                fasciaEconomicaCheckbox.IsChecked = true;
            }
            if (fasciaPrezzo == FASCIA_PREZZO.Undefined)
            {
                fasciaNoCheckbox.IsChecked = true;
            }
        }
    }
}
