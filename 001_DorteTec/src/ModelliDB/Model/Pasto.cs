/*
 * One meal offer: its type, the days it applies and its discount, given as a percentage, an
 * alternative option or text. The constructor sets the enums to Undefined, the text to empty and
 * the days to an empty list.
 */
using System.Collections.Generic;

namespace DorteTec.Database.Model
{
    public class Pasto
    {
        public string Id { get; set; }
        public TIPO_PASTO TipoPasto { get; set; }
        public List<GIORNO> Giorni { get; set; }
        public double ScontoPercentuale { get; set; }
        public SCONTO_ALTERNATIVO ScontoAlternativo { get; set; }
        public string ScontoTestuale { get; set; }

        public Pasto()
        {
            TipoPasto = Database.Model.TIPO_PASTO.Undefined;
            Giorni = new List<Database.Model.GIORNO>();
            ScontoAlternativo = SCONTO_ALTERNATIVO.Undefined;
            ScontoTestuale = "";
        }

        /// <summary>
        /// Replaces Giorni with a new empty list, dropping any days already added, and leaves the
        /// discount fields unchanged.
        /// </summary>
        public void Populate(string id, TIPO_PASTO tipoPasto)
        {
            Id = id;
            TipoPasto = tipoPasto;
            Giorni = new List<GIORNO>();
        }
    }
}
