/*
 * Wraps one boolean in an object with a named field.
 */
namespace DorteTec.Database.Model
{
    public class FirebaseBool
    {
        public bool Valore;

        public FirebaseBool(bool valore)
        {
            Valore = valore;
        }
    }
}
