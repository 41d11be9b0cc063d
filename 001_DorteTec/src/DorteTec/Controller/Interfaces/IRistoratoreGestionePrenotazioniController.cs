namespace DorteTec.Controller.Interfaces
{
    /// <summary>Manager's booking slots, requests and bookings (RistoratoreGestionePrenotazioniPage).</summary>
    public interface IRistoratoreGestionePrenotazioniController
    {
        void Init();
        void Load();
        void UpdateData();
        void ToRiepilogoPrenotazioniAttive();
        void OnBackPressed();
    }
}
