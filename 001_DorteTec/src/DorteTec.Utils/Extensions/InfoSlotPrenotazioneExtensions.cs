/*
 * Turns booking-slot definitions into view models for the UI, each carrying its own concrete
 * slots. ToViewModels sends every definition through ToViewModel with the same shared slot list.
 * Each definition then picks out only the slots whose IdInfoSlotPrenotazione matches its own and
 * orders them by start time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Views.Models;

namespace DorteTec.Utils.Extensions
{
    public static class InfoSlotPrenotazioneExtensions
    {
        // TimestampInizio/TimestampFine of an InfoSlotPrenotazione are milliseconds from midnight
        public static InfoSlotPrenotazioneViewModel ToViewModel(this InfoSlotPrenotazione item, List<SlotPrenotazione> slots = null)
        {
            var vmSlots = new ObservableCollection<SlotPrenotazioneViewModel>();
            // A null slot list leaves Slots as an empty collection rather than null.
            if (slots != null)
            {
                // Slots of other definitions are skipped. Sorting by TimestampInizio lists them in
                // start order, e.g. slots starting at 20:00 and 19:00 come out as 19:00 then
                // 20:00.
                foreach (var slot in slots.Where(x => x.IdInfoSlotPrenotazione == item.IdInfoSlotPrenotazione).OrderBy(x => x.TimestampInizio))
                {
                    vmSlots.Add(slot.ToViewModel());
                }
            }

            return new InfoSlotPrenotazioneViewModel
            {
                IdInfoSlotPrenotazione = item.IdInfoSlotPrenotazione,
                IdLocale = item.IdLocale,

                Giorno = item.Giorno.Stringify(),
                OrarioInizio = item.TimestampInizio.GetDateTime().GetOrario(false),
                TimestampInizio = item.TimestampInizio,
                OrarioFine = item.TimestampFine.GetDateTime().GetOrario(false),
                TimestampFine = item.TimestampFine,

                PostiTotali = item.PostiTotali,
                ExpirationTimestamp = item.ExpirationTimestamp,
                ExpirationDate = item.ExpirationTimestamp.GetDateTime().ToString("dd/MM/yyyy"),
                Slots = vmSlots
            };
        }

        /// <summary>
        /// Output keeps the input order. Each item rescans the whole slot list, so the work grows
        /// with items times slots.
        /// </summary>
        public static ObservableCollection<InfoSlotPrenotazioneViewModel> ToViewModels(this List<InfoSlotPrenotazione> items, List<SlotPrenotazione> slots = null)
        {
            var vmList = new ObservableCollection<InfoSlotPrenotazioneViewModel>();

            foreach (var item in items)
            {
                vmList.Add(item.ToViewModel(slots));
            }

            return vmList;
        }
    }
}
