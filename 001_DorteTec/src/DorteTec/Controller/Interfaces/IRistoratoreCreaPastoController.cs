/*
 * InitToCreate and InitToModify pick creating or editing; OnBackPressed handles the back action.
 */
namespace DorteTec.Controller.Interfaces
{
    /// <summary>Venue's discount deals (RistoratoreCreaPastoPage).</summary>
    public interface IRistoratoreCreaPastoController
    {
        void InitToCreate();
        void InitToModify();
        void OnBackPressed();
    }
}
