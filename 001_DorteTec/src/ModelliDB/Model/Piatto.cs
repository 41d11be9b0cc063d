/*
 * A dish with a name and a price kept as text; the empty constructor leaves both null.
 */
namespace DorteTec.Database.Model
{
    public class Piatto
    {
        public string Name { get; set; }
        public string Prezzo { get; set; }

        public Piatto()
        {

        }

        public Piatto(string name, string prezzo)
        {
            Name = name;
            Prezzo = prezzo;
        }
    }
}
