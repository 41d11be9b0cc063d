/*
 * Init comes in two forms, one per user kind, plus Back.
 */
namespace DorteTec.Controller.Interfaces
{
    /// <summary>Problem reports (SegnalazioniPage).</summary>
    public interface ISegnalazioniController
    {
        void InitByCliente();
        void InitByRistoratore();
        void Back();
    }
}
