/*
 * Keeps a set of category checkboxes, declared in the companion XAML, in step with a list of
 * CATEGORIA_ATTIVITA values. Populate checks or clears each box from a list. FilterTap flips the
 * boxes inside a tapped row. VediTutteCategorie shows or hides the longer category panel. The
 * controls themselves are the only state, so the checked boxes are the whole result that callers
 * can read back.
 */
using DorteTec.Database.Model;
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriaAttivitaSelectorLayout : StackLayout
    {
        public CategoriaAttivitaSelectorLayout()
        {
            // Builds the named controls from the XAML, which every other method touches, so
            // nothing may call them before the constructor ends.
            InitializeComponent();
        }

        /// <summary>
        /// The sender must be a StackLayout, or the cast throws. Only its direct children whose
        /// exact runtime type is CheckBox are flipped, so a subclass or a checkbox nested deeper is
        /// left alone. For example, a row holding a label and an unchecked box ends with the box
        /// checked.
        /// </summary>
        public void FilterTap(object o, EventArgs e)
        {
            foreach (var element in ((StackLayout)o).Children)
            {
                if (element.GetType() == typeof(CheckBox))
                {
                    CheckBox c = (CheckBox) element;
                    c.IsChecked = !c.IsChecked;
                }
            }
        }

        /// <summary>
        /// Visibility and label text change together, so the label always names the next action:
        /// "Comprimi" while the panel is open, "Vedi tutte" while it is closed.
        /// </summary>
        public void VediTutteCategorie(object sender, EventArgs e)
        {
            if (allCategorieLayout.IsVisible)
            {
                allCategorieLayout.IsVisible = false;
                vediTutteCategorieLabel.Text = "Vedi tutte";
            }
            else
            {
                allCategorieLayout.IsVisible = true;
                vediTutteCategorieLabel.Text = "Comprimi";
            }
        }

        /// <summary>
        /// Sets all eleven checkboxes, so any category missing from the list is cleared rather than
        /// left as it was. Duplicates change nothing. A null list throws at the first Contains. For
        /// example, [Bar, Pub] leaves only the bar and pub boxes checked.
        /// </summary>
        public void Populate(List<CATEGORIA_ATTIVITA> categorie)
        {
            if (categorie.Contains(CATEGORIA_ATTIVITA.Ristorante))
            {
                ristoranteCheckbox.IsChecked = true;
            } else
            {
                ristoranteCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Pizzeria))
            {
                pizzeriaCheckbox.IsChecked = true;
            } else
            {
                pizzeriaCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Bar))
            {
                barCheckbox.IsChecked = true;                       
            } else
            {
                barCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.FastFood))
            {
                fastFoodCheckbox.IsChecked = true;
            } else
            {
                fastFoodCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Osteria))
            {
                osteriaCheckbox.IsChecked = true;
            } else
            {
                osteriaCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Trattoria))
            {
                trattoriaCheckbox.IsChecked = true;
            } else
            {
                trattoriaCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Bistrot))
            {
                bistrotCheckbox.IsChecked = true;
            } else
            {
                bistrotCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Pub))
            {
                pubCheckbox.IsChecked = true;
            } else
            {
                pubCheckbox.IsChecked = false;
            }
                
            if (categorie.Contains(CATEGORIA_ATTIVITA.Pasticceria))
            {
                pasticceriaCheckbox.IsChecked = true;
            } else
            {
                pasticceriaCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Gelateria))
            {
                gelateriaCheckbox.IsChecked = true;
            } else
            {
                gelateriaCheckbox.IsChecked = false;
            }

            if (categorie.Contains(CATEGORIA_ATTIVITA.Enoteca))
            {
                enotecaCheckbox.IsChecked = true;
            } else
            {
                enotecaCheckbox.IsChecked = false;
            }
        }
    }
}
