/*
 * Describes a bookable time window for one venue: its identifiers, start and end times, a day,
 * total seats, an expiry and the SlotPrenotazioneViewModel items inside it. Each time is stored
 * twice, once as a display string and once as a number. Nothing here keeps each pair in step, so
 * whoever fills the model sets both.
 */
using System.Collections.ObjectModel;

namespace DorteTec.Views.Models
{
	public class InfoSlotPrenotazioneViewModel : BaseViewModel
	{
		string idInfoSlotPrenotazione;
		public string IdInfoSlotPrenotazione
		{
			get => idInfoSlotPrenotazione;
			set => SetProperty(ref idInfoSlotPrenotazione, value);
		}

		string idLocale;
		public string IdLocale
		{
			get => idLocale;
			set => SetProperty(ref idLocale, value);
		}

		string orarioInizio;
		public string OrarioInizio
		{
			get => orarioInizio;
			set => SetProperty(ref orarioInizio, value);
		}

		/// <summary>
		/// A double, unlike ExpirationTimestamp, which is a long; moving a value from double to
		/// long needs an explicit cast.
		/// </summary>
		double timestampInizio;
		public double TimestampInizio
		{
			get => timestampInizio;
			set => SetProperty(ref timestampInizio, value);
		}

		string orarioFine;
		public string OrarioFine
		{
			get => orarioFine;
			set => SetProperty(ref orarioFine, value);
		}

		double timestampFine;
		public double TimestampFine
		{
			get => timestampFine;
			set => SetProperty(ref timestampFine, value);
		}

		string giorno;
		public string Giorno
		{
			get => giorno;
			set => SetProperty(ref giorno, value);
		}

		int postiTotali;
		public int PostiTotali
		{
			get => postiTotali;
			set => SetProperty(ref postiTotali, value);
		}

		string expirationDate;
		public string ExpirationDate
		{
			get => expirationDate;
			set => SetProperty(ref expirationDate, value);
		}

		long expirationTimestamp;
		public long ExpirationTimestamp
		{
			get => expirationTimestamp;
			set => SetProperty(ref expirationTimestamp, value);
		}

		/// <summary>
		/// No empty collection is created here, so Slots stays null until it is assigned.
		/// </summary>
		ObservableCollection<SlotPrenotazioneViewModel> slots;
		public ObservableCollection<SlotPrenotazioneViewModel> Slots
		{
			get => slots;
			set => SetProperty(ref slots, value);
		}
	}
}
