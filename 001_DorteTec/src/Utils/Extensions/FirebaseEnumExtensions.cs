/*
 * Converts between FirebaseEnum records and bindable FirebaseEnumViewModel items in both
 * directions, copying Nome and Valore and keeping their order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DorteTec.Database.Model;
using DorteTec.Views.Models;

namespace DorteTec.Utils.Extensions
{
    public static class FirebaseEnumExtensions
    {
        public static ObservableCollection<FirebaseEnumViewModel> ToViewModels(this List<FirebaseEnum> enums)
        {
            ObservableCollection<FirebaseEnumViewModel> l = new ObservableCollection<FirebaseEnumViewModel>();
            foreach (var firebaseEnum in enums) l.Add(new FirebaseEnumViewModel { Nome = firebaseEnum.Nome, Valore = firebaseEnum.Valore });
            return l;
        }

        public static List<FirebaseEnum> ToDBModels(this ObservableCollection<FirebaseEnumViewModel> enums)
        {
            List<FirebaseEnum> l = new List<FirebaseEnum>();
            // The FirebaseEnum constructor takes Valore first and Nome second, the reverse of the
            // order in which the view model is filled above.
            foreach (var firebaseEnum in enums) l.Add(new FirebaseEnum(firebaseEnum.Valore, firebaseEnum.Nome));
            return l;
        }
    }
}
