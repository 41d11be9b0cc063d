/*
 * Wraps one string in an object with a named field.
 */
namespace DorteTec.Database.Model
{
    public class FirebaseString
    {
        public string Nome;

        public FirebaseString(string nome)
        {
            Nome = nome;
        }
    }
}
