/*
 * A record with Id, Nome, Testo and a restaurant-owner flag, all set by the constructor.
 */
namespace DorteTec.Database.Model
{
    public class Segnalazione
    {
        public string Id;
        public string Nome;
        public bool IsRistoratore;
        public string Testo;

        public Segnalazione(string id, string nome, bool isRistoratore, string testo)
        {
            Id = id;
            Nome = nome;
            IsRistoratore = isRistoratore;
            Testo = testo;
        }
    }
}
