/*
 * Describes one booking as shown to a user or a venue. Ids link it to its slot window, slot, user
 * and venue. Display pairs of an icon string and a value cover user name, venue name, date, times,
 * seats and status. Start and end are kept both as strings and as long timestamps, and nothing
 * here keeps them in step.
 */
namespace DorteTec.Views.Models
{
	public class PrenotazioneViewModel : BaseViewModel
	{
		string idInfoSlotPrenotazione;
		public string IdInfoSlotPrenotazione
		{
			get => idInfoSlotPrenotazione;
			set => SetProperty(ref idInfoSlotPrenotazione, value);
		}

		string idSlotPrenotazione;
		public string IdSlotPrenotazione
		{
			get => idSlotPrenotazione;
			set => SetProperty(ref idSlotPrenotazione, value);
		}

		string idPrenotazione;
		public string IdPrenotazione
		{
			get => idPrenotazione;
			set => SetProperty(ref idPrenotazione, value);
		}

		string idUtente;
		public string IdUtente
		{
			get => idUtente;
			set => SetProperty(ref idUtente, value);
		}

		string idLocale;
		public string IdLocale
		{
			get => idLocale;
			set => SetProperty(ref idLocale, value);
		}

		/// <summary>
		/// Each Icon property sits next to the value it labels; both are plain strings and are set
		/// independently.
		/// </summary>
		string nomeUtenteIcon;
		public string NomeUtenteIcon
		{
			get => nomeUtenteIcon;
			set => SetProperty(ref nomeUtenteIcon, value);
		}

		string nomeUtente;
		public string NomeUtente
		{
			get => nomeUtente;
			set => SetProperty(ref nomeUtente, value);
		}

		string nomeLocaleIcon;
		public string NomeLocaleIcon
		{
			get => nomeLocaleIcon;
			set => SetProperty(ref nomeLocaleIcon, value);
		}

		string nomeLocale;
		public string NomeLocale
		{
			get => nomeLocale;
			set => SetProperty(ref nomeLocale, value);
		}

		string dataIcon;
		public string DataIcon
		{
			get => dataIcon;
			set => SetProperty(ref dataIcon, value);
		}

		string data;
		public string Data
		{
			get => data;
			set => SetProperty(ref data, value);
		}

		string orarioIcon;
		public string OrarioIcon
		{
			get => orarioIcon;
			set => SetProperty(ref orarioIcon, value);
		}

		string orarioInizio;
		public string OrarioInizio
		{
			get => orarioInizio;
			set => SetProperty(ref orarioInizio, value);
		}

		/// <summary>
		/// A long here, while InfoSlotPrenotazioneViewModel stores its start and end timestamps as
		/// double, so copying a value from there needs an explicit cast.
		/// </summary>
		long timestampInizio;
		public long TimestampInizio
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

		long timestampFine;
		public long TimestampFine
		{
			get => timestampFine;
			set => SetProperty(ref timestampFine, value);
		}

		string postiIcon;
		public string PostiIcon
		{
			get => postiIcon;
			set => SetProperty(ref postiIcon, value);
		}

		int posti;
		public int Posti
		{
			get => posti;
			set => SetProperty(ref posti, value);
		}

		/// <summary>
		/// StatoIcon and StatoLabel are both free strings, and no enum or mapping here restricts
		/// which states exist.
		/// </summary>
		string statoIcon;
		public string StatoIcon
		{
			get => statoIcon;
			set => SetProperty(ref statoIcon, value);
		}

		string statoLabel;
		public string StatoLabel
		{
			get => statoLabel;
			set => SetProperty(ref statoLabel, value);
		}
	}
}
