/*
 * Converts RichiestaPrenotazione records into RichiestaPrenotazioneViewModel instances, one by one
 * or as an ObservableCollection in list order. Each field is paired with the same
 * platform-dependent glyphs used for bookings. The date and the time come from two separate
 * timestamps, which are formatted separately and also copied raw. Unlike bookings, no state label
 * or icon is set.
 */
using DorteTec.Database.Model.Prenotazioni;
using DorteTec.Views.Models;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace DorteTec.Utils.Extensions
{
    public static class RichiestaPrenotazioneExtensions
    {
        public static RichiestaPrenotazioneViewModel ToViewModel(this RichiestaPrenotazione item)
        {
            return new RichiestaPrenotazioneViewModel
            {
                IdInfoSlotPrenotazione = item.IdInfoSlotPrenotazione,
                IdSlotPrenotazione = item.IdSlotPrenotazione,
                IdRichiestaPrenotazione = item.IdRichiestaPrenotazione,
                IdLocale = item.IdLocale,
                IdUtente = item.IdUtente,

                NomeUtenteIcon = Device.RuntimePlatform == "Android" ? "\uF007" : "\uE7FD",
                NomeUtente = item.NomeUtente,

                NomeLocaleIcon = Device.RuntimePlatform == "Android" ? "\uF015" : "\uE88A",
                NomeLocale = item.NomeLocale,

                Telefono = item.Telefono,

                OrarioIcon = Device.RuntimePlatform == "Android" ? "\uF005" : "\uF8BB",
                Orario = item.TimestampOrario.GetDateTime().GetOrario(true),
                TimestampOrario = item.TimestampOrario,

                DataIcon = Device.RuntimePlatform == "Android" ? "\uF784" : "\uE916",
                Data = item.TimestampData.GetDateTime().LocalizeAndBeautify(false),
                TimestampData = item.TimestampData,

                PostiIcon = Device.RuntimePlatform == "Android" ? "\uF0C0" : "\uE7EF",
                Posti = item.Posti

            };
        }

        public static ObservableCollection<RichiestaPrenotazioneViewModel> ToViewModels(this System.Collections.Generic.List<RichiestaPrenotazione> items)
        {
            var vmList = new ObservableCollection<RichiestaPrenotazioneViewModel>();

            foreach (var item in items)
            {
                vmList.Add(item.ToViewModel());
            }

            return vmList;
        }
    }
}
