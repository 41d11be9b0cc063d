/*
 * Copies the fields of Segnalazione records into SegnalazioneViewModel instances, either one at a
 * time or as an ObservableCollection built in list order. The model's Nome field becomes
 * NomeUtente.
 */
using DorteTec.Database.Model;
using DorteTec.Views.Models;
using System.Collections.ObjectModel;

namespace DorteTec.Utils.Extensions
{
    public static class SegnalazioneExtensions
    {
        public static SegnalazioneViewModel ToViewModel(this Segnalazione segnalazione)
        {
            return new SegnalazioneViewModel()
            {
                Id = segnalazione.Id,
                NomeUtente = segnalazione.Nome,
                Testo = segnalazione.Testo,
                IsRistoratore = segnalazione.IsRistoratore
            };
        }

        public static ObservableCollection<SegnalazioneViewModel> ToViewModels(this System.Collections.Generic.List<Segnalazione> segnalazioni)
        {
            var result = new ObservableCollection<SegnalazioneViewModel>();

            foreach (var segnalazione in segnalazioni)
            {
                result.Add(segnalazione.ToViewModel());
            }

            return result;
        }

    }
}
