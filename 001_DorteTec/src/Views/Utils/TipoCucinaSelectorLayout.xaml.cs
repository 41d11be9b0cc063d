/*
 * Code-behind for a Xamarin.Forms StackLayout that shows one checkbox per cuisine type. Populate
 * sets every checkbox from a list of TIPO_CUCINA values. FilterTap flips the checkboxes inside a
 * tapped row, and VediTutteCucine shows or hides the panel with the remaining cuisines. The
 * checkboxes, allTipiCucinaLayout and vediTutteCucineLabel are named elements from the XAML
 * markup, so InitializeComponent must run in the constructor before any other method touches them.
 */
using DorteTec.Database.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipoCucinaSelectorLayout : StackLayout
    {
        public TipoCucinaSelectorLayout()
        {
            // Builds the compiled XAML and assigns the named element fields; until this runs they
            // are null, and Populate or either handler would throw.
            InitializeComponent();
        }

        /// <summary>
        /// Event handler whose sender is expected to be the StackLayout that wraps a checkbox row,
        /// so tapping anywhere on the row toggles its box.
        /// </summary>
        public void FilterTap(object o, EventArgs e)
        {
            // A direct cast, so a sender of any other type throws InvalidCastException instead of
            // being ignored.
            StackLayout wrapper = (StackLayout)o;

            // Only direct children are scanned, so a checkbox nested inside another layout within
            // the wrapper is not reached, while every direct CheckBox child is flipped: a row with
            // two checkboxes toggles both.
            foreach(var child in wrapper.Children)
            {
                // GetType is compared for exact equality, so an instance of a type derived from
                // CheckBox would not match this test.
                if(child.GetType() == typeof(CheckBox))
                {
                    CheckBox currentCheckbox = (CheckBox)child;
                    currentCheckbox.IsChecked = !currentCheckbox.IsChecked;
                }
            }
        }

        /// <summary>
        /// Toggles the extra cuisines panel, and the label text names what the next tap will do:
        /// "Vedi tutte" while the panel is hidden and "Comprimi" while it is shown.
        /// </summary>
        public void VediTutteCucine(object sender, EventArgs e)
        {
            if(allTipiCucinaLayout.IsVisible)
            {
                allTipiCucinaLayout.IsVisible = false;
                vediTutteCucineLabel.Text = "Vedi tutte";
            }
            else
            {
                allTipiCucinaLayout.IsVisible = true;
                vediTutteCucineLabel.Text = "Comprimi";
            }
        }

        /// <summary>
        /// Writes each of the 27 checkboxes to true or false from membership in tipiCucina, so the
        /// result depends only on the list and not on the previous state: an empty list clears
        /// every box, and a null list throws at the first Contains call.
        /// </summary>
        public void Populate(List<TIPO_CUCINA> tipiCucina)
        {
            // Example: for a list holding Sushi and Pizza, only sushiCheckbox and pizzaCheckbox
            // end up checked and the other 25 boxes are set to false. Duplicate entries change
            // nothing, and values without a matching block below are ignored.
            if (tipiCucina.Contains(TIPO_CUCINA.Sushi))
            {
                // Assigning IsChecked can raise the checkbox's CheckedChanged event when the value
                // actually changes, so any handlers wired in XAML may run during Populate.
                sushiCheckbox.IsChecked = true;
            }
            else
            {
                sushiCheckbox.IsChecked = false;
            }
            if (tipiCucina.Contains(TIPO_CUCINA.Orientale))
            {
                orientaleCheckbox.IsChecked = true;
            }
            else
            {
                orientaleCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Ramen))
            {
                ramenCheckbox.IsChecked = true;
            }
            else
            {
                ramenCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Mediterranea))
            {
                mediterraneaCheckbox.IsChecked = true;
            }
            else
            {
                mediterraneaCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Messicana))
            {
                messicanaCheckbox.IsChecked = true;
            }
            else
            {
                messicanaCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Peruviana))
            {
                peruvianaCheckbox.IsChecked = true;
            }
            else
            {
                peruvianaCheckbox.IsChecked = false;
            }

            // The checkbox name does not mirror the enum member here: PiattiTipiciLocali maps to
            // tipiciLocaliCheckbox.
            if (tipiCucina.Contains(TIPO_CUCINA.PiattiTipiciLocali))
            {
                tipiciLocaliCheckbox.IsChecked = true;
            }
            else
            {
                tipiciLocaliCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Gourmet))
            {
                gourmetCheckbox.IsChecked = true;
            }
            else
            {
                gourmetCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Pizza))
            {
                pizzaCheckbox.IsChecked = true;
            }
            else
            {
                pizzaCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Pesce))
            {
                pesceCheckbox.IsChecked = true;
            }
            else
            {
                pesceCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Carne))
            {
                carneCheckbox.IsChecked = true;
            }
            else
            {
                carneCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.CoffeeBar))
            {
                coffeeBarCheckbox.IsChecked = true;
            }
            else
            {
                coffeeBarCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.CocktailBar))
            {
                cocktailBarCheckbox.IsChecked = true;
            }
            else
            {
                cocktailBarCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Poke))
            {
                pokeCheckbox.IsChecked = true;
            }
            else
            {
                pokeCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Healthy))
            {
                healthyCheckbox.IsChecked = true;
            }
            else
            {
                healthyCheckbox.IsChecked = false;
            }

            // PerCeliaci likewise maps to celiaciCheckbox, which is not named after the enum
            // member.
            if (tipiCucina.Contains(TIPO_CUCINA.PerCeliaci))
            {
                celiaciCheckbox.IsChecked = true;
            }
            else
            {
                celiaciCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Vegetariana))
            {
                vegetarianaCheckbox.IsChecked = true;
            }
            else
            {
                vegetarianaCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Vegana))
            {
                veganaCheckbox.IsChecked = true;
            }
            else
            {
                veganaCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.LoungeBar))
            {
                loungeBarCheckbox.IsChecked = true;
            }
            else
            {
                loungeBarCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.WineBar))
            {
                wineBarCheckbox.IsChecked = true;
            }
            else
            {
                wineBarCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Kebab))
            {
                kebabCheckbox.IsChecked = true;
            }
            else
            {
                kebabCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Hamburger))
            {
                hamburgerCheckbox.IsChecked = true;
            }
            else
            {
                hamburgerCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Panini))
            {
                paniniCheckbox.IsChecked = true;
            }
            else
            {
                paniniCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Dolci))
            {
                dolciCheckbox.IsChecked = true;
            }
            else
            {
                dolciCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.Gelati))
            {
                gelatiCheckbox.IsChecked = true;
            }
            else
            {
                gelatiCheckbox.IsChecked = false;
            }

            if (tipiCucina.Contains(TIPO_CUCINA.StreetFood))
            {
                streetFoodCheckbox.IsChecked = true;
            }
            else
            {
                streetFoodCheckbox.IsChecked = false;
            }

            // Last pairing. Each Contains call scans the whole list, so the method makes 27 linear
            // passes over tipiCucina.
            if (tipiCucina.Contains(TIPO_CUCINA.Birre))
            {
                birreCheckbox.IsChecked = true;
            }
            else
            {
                birreCheckbox.IsChecked = false;
            }
        }
    }
}
