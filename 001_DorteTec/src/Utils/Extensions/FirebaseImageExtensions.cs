/*
 * Turns a list of FirebaseImage records into a bindable collection of view models, copying Id and
 * Immagine in the same order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DorteTec.Database.Model;
using DorteTec.Views.Models;

namespace DorteTec.Utils.Extensions
{
    public static class FirebaseImageExtensions
    {
        public static ObservableCollection<FirebaseImageViewModel> ToViewModels(this List<FirebaseImage> images)
        {
            ObservableCollection<FirebaseImageViewModel> l = new ObservableCollection<FirebaseImageViewModel>();
            foreach (var firebaseImage in images) l.Add(new FirebaseImageViewModel { Id = firebaseImage.Id, Immagine = firebaseImage.Immagine });
            return l;
        }

    }
}
