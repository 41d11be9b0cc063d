/*
 * Pairs an identifier with an image string; both setters raise PropertyChanged only when the new
 * value differs.
 */
namespace DorteTec.Views.Models
{
    public class FirebaseImageViewModel : BaseViewModel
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
    }
}
