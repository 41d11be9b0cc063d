/*
 * A single Init call is this controller's whole contract.
 */
namespace DorteTec.Controller.Interfaces
{
    /// <summary>Venue's menu (RistoratoreMenuPage).</summary>
    public interface IRistoratoreMenuController
    {
        void Init();
    }
}
