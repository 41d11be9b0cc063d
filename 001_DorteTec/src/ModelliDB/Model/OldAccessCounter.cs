/*
 * Access record like the customer one, plus a restaurant-owner flag. It has only the full
 * constructor, so every field must be supplied.
 */
namespace DorteTec.Database.Model
{
    public class OldAccessCounter
    {
        public string Id;
        public long Count;
        public string DataNascita;
        public string Sesso;
        public long LastAccessTimestamp;
        public bool IsRistoratore;

        public OldAccessCounter(string id, long count, string dataNascita, string sesso, long lastAccessTimestamp, bool isRistoratore)
        {
            Id = id;
            Count = count;
            DataNascita = dataNascita;
            Sesso = sesso;
            LastAccessTimestamp = lastAccessTimestamp;
            IsRistoratore = isRistoratore;
        }
    }
}
