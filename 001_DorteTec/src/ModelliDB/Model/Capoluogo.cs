/*
 * Pairs a place name with its area; both values are set by the constructor.
 */
namespace DorteTec.Database.Model
{
    public class Capoluogo
    {
        public string Localita { get; set; }
        public string Area { get; set; }

        public Capoluogo(string localita, string area)
        {
            Localita = localita;
            Area = area;
        }
    }
}
