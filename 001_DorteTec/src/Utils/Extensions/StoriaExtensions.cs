/*
 * Maps a stored story to its view model. It formats the timestamp as local time, takes the meal
 * name and icon from TipoPasto, and starts every story as downloadable and not downloading.
 */
using DorteTec.Database.Models;
using DorteTec.Views.Models;
using Xamarin.Forms;

namespace DorteTec.Utils.Extensions
{
    public static class StoriaExtensions
    {
        public static StoriaViewModel ToViewModel(this Storia storia)
        {
            return new StoriaViewModel
            {
                Id = storia.IDStoria,
                IdUtente = storia.IDUtente,
                Immagine = storia.Immagine,
                NomeUtente = storia.NomeUtente,
                Orario = storia.Timestamp.GetDateTime().LocalizeAndBeautify(),
                TipoPasto = storia.TipoPasto.ToString(),
                Sconto = storia.Sconto,
                UserIcon = (Device.RuntimePlatform == "Android") ? "\uf015" : "\ue88a",
                PastoIcon = storia.TipoPasto.GetIcon(),
                IsDownloadable = true,
                IsDownloading = false,
            };
        }
    }
}
