/*
 * Set up once per user kind, customer or manager; the other four parameterless methods are menu
 * actions.
 */
namespace DorteTec.Controller.Interfaces
{
    /// <summary>Side menu (SideMenu).</summary>
    public interface ISideMenuController
    {
        void InitByCliente();
        void InitByRistoratore();
        void Coupon();
        void Profile();
        void Tutorial();
        void Segnalazione();
    }
}
