/*
 * Helpers for the meal-type icon and for keeping filter lists in step with checkboxes. The three
 * typed filter wrappers all share one generic update.
 */
using System.Collections.Generic;
using DorteTec.Database.Model;

namespace DorteTec.Utils.Extensions
{
    public static class TipoPastoExtensions
    {
        public static string GetIcon(this TIPO_PASTO tipoPasto)
        {
            // Builds a temporary Pasto only to reuse its icon mapping for the given meal type.
            return new Pasto { TipoPasto = tipoPasto }.GetTipoPastoAsIcon();
        }

        public static void UpdateTipoPastoFromCheckbox(this List<TIPO_PASTO> filters, TIPO_PASTO tipoPasto, bool isChecked)
        {
            UpdateFromCheckbox(filters, tipoPasto, isChecked);
        }

        public static void UpdateTipoCucinaFromCheckbox(this List<TIPO_CUCINA> filters, TIPO_CUCINA tipoCucina, bool isChecked)
        {
            UpdateFromCheckbox(filters, tipoCucina, isChecked);
        }

        public static void UpdateCategoriaAttivitaFromCheckbox(this List<CATEGORIA_ATTIVITA> filters, CATEGORIA_ATTIVITA categoria, bool isChecked)
        {
            UpdateFromCheckbox(filters, categoria, isChecked);
        }

        static void UpdateFromCheckbox<T>(List<T> filters, T value, bool isChecked)
        {
            // Checking adds a value only if absent, so repeated checks leave no duplicates.
            // Unchecking removes it, and unchecking an absent value changes nothing.
            if (isChecked && !filters.Contains(value)) filters.Add(value);
            if (!isChecked) filters.Remove(value);
        }
    }
}
