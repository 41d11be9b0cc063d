/*
 * Holds one report: its id, the author's name, the text and an IsRistoratore flag, all bindable
 * through SetProperty.
 */
namespace DorteTec.Views.Models
{
	public class SegnalazioneViewModel : BaseViewModel
	{
		string id;
		public string Id
		{
			get => id;
			set => SetProperty(ref id, value);
		}

		string nomeUtente;
		public string NomeUtente
		{
			get => nomeUtente;
			set => SetProperty(ref nomeUtente, value);
		}

		string testo;
		public string Testo
		{
			get => testo;
			set => SetProperty(ref testo, value);
		}

		bool isRistoratore;
		public bool IsRistoratore
		{
			get => isRistoratore;
			set => SetProperty(ref isRistoratore, value);
		}
	}
}
