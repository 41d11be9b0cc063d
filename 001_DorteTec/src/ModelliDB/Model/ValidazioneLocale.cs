/*
 * Validation record for a restaurant owner: whether it is verified and the last payment timestamp.
 */
using DorteTec.Utils.Extensions;
using System;

namespace DorteTec.Database.Model
{
    public class ValidazioneLocale
    {
        public string IdRistoratore;
        public bool Verified;
        public long LastPaymentTimestamp;

        public ValidazioneLocale()
        {

        }

        /// <summary>
        /// Starts unverified and stamps LastPaymentTimestamp with the current UTC time in
        /// GetTimestamp units.
        /// </summary>
        public ValidazioneLocale(string idRistoratore)
        {
            IdRistoratore = idRistoratore;
            Verified = false;
            LastPaymentTimestamp = DateTime.UtcNow.GetTimestamp();
        }
    }
}
