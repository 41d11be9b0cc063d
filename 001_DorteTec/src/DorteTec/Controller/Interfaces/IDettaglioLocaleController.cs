/*
 * Declares the venue-detail controller, which exposes its view model through Current. A customer
 * starts it with the venue's id, place and country, and a manager starts it with no arguments.
 */
using DorteTec.Views.Models;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Venue detail (DettaglioLocalePage, TeamDettaglioLocalePage).</summary>
    public interface IDettaglioLocaleController
    {
        DettaglioLocaleViewModel Current { get; }

        void InitByCliente(string idLocale, string localita, string nazione);
        void InitByRistoratore();
        void HandleUpdatedLocale();
        void CopiaDeepLink();
        void Preferito();
        void ToInstagramLocale();
        void ToScatta();
        void ToChiama();
        void ToPrenota();
        void ToMappa();
        void OnBackPressed();
    }
}
