/*
 * Maps a stored booking slot to its view model, deriving the taken and free places from the slot's
 * per-key occupied counts.
 */
using System.Linq;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Views.Models;

namespace DorteTec.Utils.Extensions
{
    public static class SlotPrenotazioneExtensions
    {
        public static SlotPrenotazioneViewModel ToViewModel(this SlotPrenotazione item)
        {
            // Adds up every value of PostiOccupati, and a null dictionary counts as zero. For
            // example, values 2 and 3 with PostiTotali 10 give 5 taken and 5 available.
            int occupati = item.PostiOccupati?.Values.Sum() ?? 0;

            return new SlotPrenotazioneViewModel
            {
                IdInfoSlotPrenotazione = item.IdInfoSlotPrenotazione,
                IdSlotPrenotazione = item.IdSlotPrenotazione,
                IdLocale = item.IdLocale,

                OrarioInizio = item.TimestampInizio.GetDateTime().GetOrario(false),
                TimestampInizio = item.TimestampInizio,
                OrarioFine = item.TimestampFine.GetDateTime().GetOrario(false),
                TimestampFine = item.TimestampFine,

                PostiTotali = item.PostiTotali,
                PostiOccupati = occupati,
                PostiDisponibili = item.PostiTotali - occupati
            };
        }
    }
}
