/*
 * A named menu holding a list of dishes; the constructor makes that list empty rather than null.
 */
using System.Collections.Generic;

namespace DorteTec.Database.Model
{
    public class Menu
    {
        public string Name { get; set; }
        public List<Piatto> Piatti { get; set; }

        public Menu()
        {
            Piatti = new List<Piatto>();
        }
    }
}
