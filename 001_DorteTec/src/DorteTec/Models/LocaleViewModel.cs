/*
 * Summarises one venue for a list or map: id, image, name, coordinates and location fields, a
 * discount text with a matching icon for each meal, a distance and a featured cuisine. Properties
 * raise PropertyChanged through SetProperty. The Peso members are plain public int fields, so
 * changing them notifies nothing.
 */
namespace DorteTec.Views.Models
{
	public class LocaleViewModel : BaseViewModel
	{
		string id;
		public string Id
		{
			get => id;
			set => SetProperty(ref id, value);
		}

		string immagine;
		public string Immagine
		{
			get => immagine;
			set => SetProperty(ref immagine, value);
		}

		string nomeAttività;
		public string NomeAttività
		{
			get => nomeAttività;
			set => SetProperty(ref nomeAttività, value);
		}

		double latitudine;
		public double Latitudine
		{
			get => latitudine;
			set => SetProperty(ref latitudine, value);
		}

		double longitudine;
		public double Longitudine
		{
			get => longitudine;
			set => SetProperty(ref longitudine, value);
		}

		/// <summary>
		/// The backing field is named citta but is exposed as Localita. Bindings must use Localita,
		/// because that is the name CallerMemberName passes to PropertyChanged.
		/// </summary>
		string citta;
		public string Localita
		{
			get => citta;
			set => SetProperty(ref citta, value);
		}

		string quartiere;
		public string Quartiere
		{
			get => quartiere;
			set => SetProperty(ref quartiere, value);
		}

		string nazione;
		public string Nazione
		{
			get => nazione;
			set => SetProperty(ref nazione, value);
		}

		string area;
		public string Area
		{
			get => area;
			set => SetProperty(ref area, value);
		}

		/// <summary>
		/// The discount is kept as a string, so it cannot be sorted or compared as a number
		/// directly; the per-meal variants below are strings too.
		/// </summary>
		string maxSconto;
		public string MaxSconto
		{
			get => maxSconto;
			set => SetProperty(ref maxSconto, value);
		}

		/// <summary>
		/// A public field, not a property: PropertyChanged never reports it, and it is read or
		/// written without going through SetProperty. The same holds for the four per-meal Peso
		/// fields.
		/// </summary>
		public int PesoMaxSconto;

		string pastoMaxSconto;
		public string PastoMaxSconto
		{
			get => pastoMaxSconto;
			set => SetProperty(ref pastoMaxSconto, value);
		}

		string maxScontoColazione;
		public string MaxScontoColazione
		{
			get => maxScontoColazione;
			set => SetProperty(ref maxScontoColazione, value);
		}

		public int PesoMaxScontoColazione;

		string iconaColazione;
		public string IconaColazione
		{
			get => iconaColazione;
			set => SetProperty(ref iconaColazione, value);
		}

		string maxScontoPranzo;
		public string MaxScontoPranzo
		{
			get => maxScontoPranzo;
			set => SetProperty(ref maxScontoPranzo, value);
		}

		public int PesoMaxScontoPranzo;

		string iconaPranzo;
		public string IconaPranzo
		{
			get => iconaPranzo;
			set => SetProperty(ref iconaPranzo, value);
		}

		string maxScontoAperitivo;
		public string MaxScontoAperitivo
		{
			get => maxScontoAperitivo;
			set => SetProperty(ref maxScontoAperitivo, value);
		}

		public int PesoMaxScontoAperitivo;

		string iconaAperitivo;
		public string IconaAperitivo
		{
			get => iconaAperitivo;
			set => SetProperty(ref iconaAperitivo, value);
		}

		string maxScontoCena;
		public string MaxScontoCena
		{
			get => maxScontoCena;
			set => SetProperty(ref maxScontoCena, value);
		}

		public int PesoMaxScontoCena;

		string iconaCena;
		public string IconaCena
		{
			get => iconaCena;
			set => SetProperty(ref iconaCena, value);
		}

		/// <summary>
		/// Distanza holds the number and DistanzaView the text that is shown. Nothing here derives
		/// one from the other, so both must be set.
		/// </summary>
		double distanza;
		public double Distanza
		{
			get => distanza;
			set => SetProperty(ref distanza, value);
		}

		string distanzaView;
		public string DistanzaView
		{
			get => distanzaView;
			set => SetProperty(ref distanzaView, value);
		}

		string cucinaInEvidenza;
		public string CucinaInEvidenza
		{
			get => cucinaInEvidenza;
			set => SetProperty(ref cucinaInEvidenza, value);
		}

	}
}
