/*
 * Converts Prenotazione records into PrenotazioneViewModel instances for display. Timestamps
 * become formatted date and time strings, each field gets a platform-specific icon glyph, and the
 * booking state sets a label and icon. The list overload applies the single-item conversion to
 * each element in order.
 */
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Views.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace DorteTec.Utils.Extensions
{
    public static class PrenotazioniExtensions
    {
        /// <summary>
        /// The raw start and end timestamps are copied next to their formatted strings, so the
        /// original values stay available to the view model.
        /// </summary>
        public static PrenotazioneViewModel ToViewModel(this Prenotazione prenotazione)
        {
            var vm = new PrenotazioneViewModel
            {
                IdInfoSlotPrenotazione = prenotazione.IdInfoSlotPrenotazione,
                IdSlotPrenotazione = prenotazione.IdSlotPrenotazione,
                IdPrenotazione = prenotazione.IdPrenotazione,
                IdUtente = prenotazione.IdUtente,
                IdLocale = prenotazione.IdLocale,

                NomeUtenteIcon = Device.RuntimePlatform == "Android" ? "\uF007" : "\uE7FD",
                NomeUtente = prenotazione.NomeUtente,

                NomeLocaleIcon = Device.RuntimePlatform == "Android" ? "\uF015" : "\uE88A",
                NomeLocale = prenotazione.NomeLocale,

                DataIcon = Device.RuntimePlatform == "Android" ? "\uF784" : "\uE916",
                Data = prenotazione.TimestampInizio.GetDateTime().LocalizeAndBeautify(false),

                OrarioIcon = Device.RuntimePlatform == "Android" ? "\uF005" : "\uF8BB",
                OrarioInizio = prenotazione.TimestampInizio.GetDateTime().GetOrario(true),
                TimestampInizio = prenotazione.TimestampInizio,
                OrarioFine = prenotazione.TimestampFine.GetDateTime().GetOrario(true),
                TimestampFine = prenotazione.TimestampFine,

                PostiIcon = Device.RuntimePlatform == "Android" ? "\uF0C0" : "\uE7EF",
                Posti = prenotazione.Posti
            };

            // Only these three states set StatoIcon and StatoLabel; any other state leaves both at
            // their defaults. AttesaCliente is labelled "Accettata".
            switch (prenotazione.Stato)
            {
                case Database.Model.Prenotazioni.STATO_PRENOTAZIONE.Rifiutata:
                    vm.StatoIcon = Device.RuntimePlatform == "Android" ? "\uF00D" : "\uE5CD";
                    vm.StatoLabel = "Rifiutata";
                    break;
                case Database.Model.Prenotazioni.STATO_PRENOTAZIONE.AttesaCliente:
                    vm.StatoIcon = Device.RuntimePlatform == "Android" ? "\uF00C" : "\uE876";
                    vm.StatoLabel = "Accettata";
                    break;
                case Database.Model.Prenotazioni.STATO_PRENOTAZIONE.Annullata:
                    vm.StatoIcon = Device.RuntimePlatform == "Android" ? "\uF00D" : "\uE5CD";
                    vm.StatoLabel = "Annullata";
                    break;
            }

            return vm;
        }

        public static ObservableCollection<PrenotazioneViewModel> ToViewModels(this System.Collections.Generic.List<Prenotazione> items)
        {
            var vmList = new ObservableCollection<PrenotazioneViewModel>();

            foreach (var item in items)
            {
                vmList.Add(item.ToViewModel());
            }

            return vmList;
        }
    }
}
