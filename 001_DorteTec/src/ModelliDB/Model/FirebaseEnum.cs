/*
 * Pairs an integer value with a name, both set by the constructor.
 */
namespace DorteTec.Database.Model
{
    public class FirebaseEnum
    {
        public int Valore;
        public string Nome;

        public FirebaseEnum(int valore, string nome)
        {
            Valore = valore;
            Nome = nome;
        }
    }
}
