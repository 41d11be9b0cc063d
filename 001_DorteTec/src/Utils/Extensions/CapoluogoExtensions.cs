/*
 * Converts Capoluogo records into CapoluogoViewModel objects by copying only Localita and Area.
 * Conversion works on a single item or on a whole list, which becomes a bindable collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DorteTec.Database.Model;
using DorteTec.Views.Models;

namespace DorteTec.Utils.Extensions
{
    public static class CapoluogoExtensions
    {
        public static ObservableCollection<CapoluogoViewModel> ToViewModels(this List<Capoluogo> capoluoghi)
        {
            ObservableCollection<CapoluogoViewModel> l = new ObservableCollection<CapoluogoViewModel>();
            // Keeps the list's order; a null list throws when the foreach starts.
            foreach (var c in capoluoghi) l.Add(c.ToViewModel());
            return l;
        }

        public static CapoluogoViewModel ToViewModel(this Capoluogo capoluogo)
        {
            return new CapoluogoViewModel { Localita = capoluogo.Localita, Area = capoluogo.Area };
        }

    }
}
