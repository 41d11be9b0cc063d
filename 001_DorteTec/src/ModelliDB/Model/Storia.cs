/*
 * One story linked to a venue and a user, with its image, timestamp, discount text, meal type,
 * state and whether it appears on the profile.
 */
using DorteTec.Database.Model;

namespace DorteTec.Database.Models
{
    public class Storia
    {
        public string IDLocale;
        public string IDStoria;
        public string IDUtente;
        public string NomeUtente;
        public string Immagine;
        public long Timestamp;
        public string Sconto;
        public TIPO_PASTO TipoPasto;
        public STATO_STORIA Stato;
        public bool OnProfile;

        /// <summary>
        /// Stato always starts Undefined and OnProfile false, whatever the arguments are.
        /// </summary>
        public Storia(string idLocale, string idStoria, string idUtente, string nomeUtente, string immagine, long timestamp, string sconto, TIPO_PASTO tipoPasto)
        {
            this.IDLocale = idLocale;
            IDStoria = idStoria;
            IDUtente = idUtente;
            NomeUtente = nomeUtente;
            Immagine = immagine;
            Timestamp = timestamp;
            this.Sconto = sconto;
            TipoPasto = tipoPasto;
            Stato = STATO_STORIA.Undefined;
            OnProfile = false;
        }
    }
}
