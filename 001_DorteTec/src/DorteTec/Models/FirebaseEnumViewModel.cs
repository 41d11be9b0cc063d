/*
 * Pairs an integer value with a display name, both bindable through SetProperty.
 */
namespace DorteTec.Views.Models
{
	public class FirebaseEnumViewModel : BaseViewModel
	{
		int valore;
		public int Valore
		{
			get => valore;
			set => SetProperty(ref valore, value);
		}

		string nome;
		public string Nome
		{
			get => nome;
			set => SetProperty(ref nome, value);
		}
	}
}
