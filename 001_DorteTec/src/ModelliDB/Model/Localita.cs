/*
 * A named place with its country, area and coordinates. All five values come from the only
 * constructor, which has no parameterless alternative.
 */
namespace DorteTec.Database.Model
{
    public class Localita
    {
        public string Nome;
        public string Nazione;
        public string Area;
        public double Latitudine;
        public double Longitudine;

        public Localita(string nome, string nazione, string area, double latitudine, double longitudine)
        {
            Nome = nome;
            Nazione = nazione;
            Area = area;
            Latitudine = latitudine;
            Longitudine = longitudine;
        }
    }
}
