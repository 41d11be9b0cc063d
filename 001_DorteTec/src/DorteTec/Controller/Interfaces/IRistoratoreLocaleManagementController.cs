/*
 * Declares the venue-management menu controller. Init receives the DettaglioLocalePage the menu
 * works on, the To methods open its sections, and Back takes an event's sender and arguments.
 */
using System;
using DorteTec.Views;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Venue management menu (RistoratoreLocaleManagementPage).</summary>
    public interface IRistoratoreLocaleManagementController
    {
        void Init(DettaglioLocalePage dettaglioLocaleView);
        void ToModificaLocale();
        void ToGestisciSconti();
        void ToGestisciFotoLocale();
        void ToGestisciPrenotazioni();
        void ToAnalytics();
        void Back(object sender, EventArgs e);
    }
}
