/*
 * Pairs an id with an image value, both set by the constructor.
 */
namespace DorteTec.Database.Model
{
    public class FirebaseImage
    {
        public string Id;
        public string Immagine;

        public FirebaseImage(string id, string immagine)
        {
            Id = id;
            Immagine = immagine;
        }
    }
}
