/*
 * Describes a booking request. It holds ids for the slot window, slot, request, venue and user,
 * icon-and-value pairs for user name, venue name, time, date and seats, a phone number and a
 * status string. Compared with PrenotazioneViewModel, it holds one time instead of a start and an
 * end, and it adds Telefono.
 */
namespace DorteTec.Views.Models
{
    public class RichiestaPrenotazioneViewModel : BaseViewModel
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

		string idRichiestaPrenotazione;
		public string IdRichiestaPrenotazione
		{
			get => idRichiestaPrenotazione;
			set => SetProperty(ref idRichiestaPrenotazione, value);
		}

		string idLocale;
		public string IdLocale
		{
			get => idLocale;
			set => SetProperty(ref idLocale, value);
		}

		string idUtente;
		public string IdUtente
		{
			get => idUtente;
			set => SetProperty(ref idUtente, value);
		}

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

		string telefono;
		public string Telefono
		{
			get => telefono;
			set => SetProperty(ref telefono, value);
		}

		string orarioIcon;
		public string OrarioIcon
		{
			get => orarioIcon;
			set => SetProperty(ref orarioIcon, value);
		}

		string orario;
		public string Orario
		{
			get => orario;
			set => SetProperty(ref orario, value);
		}

		/// <summary>
		/// A double, while TimestampData below is a long, so the two need different handling when
		/// they are compared or combined.
		/// </summary>
		double timestampOrario;
		public double TimestampOrario
		{
			get => timestampOrario;
			set => SetProperty(ref timestampOrario, value);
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

		/// <summary>
		/// Orario and Data are display strings kept apart from their timestamps, and nothing here
		/// ties a string to its number.
		/// </summary>
		long timestampData;
		public long TimestampData
		{
			get => timestampData;
			set => SetProperty(ref timestampData, value);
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
		/// Stato is a plain string with no icon pair, unlike the StatoIcon and StatoLabel pair in
		/// PrenotazioneViewModel.
		/// </summary>
		string stato;
		public string Stato
		{
			get => stato;
			set => SetProperty(ref stato, value);
		}
    }
}
