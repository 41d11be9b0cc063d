/*
 * Init takes a first-access flag, and Avanti and Back are its two navigation actions.
 */
namespace DorteTec.Controller.Interfaces
{
    /// <summary>Customer's tutorial (ClienteTutorialPage).</summary>
    public interface IClienteTutorialController
    {
        void Init(bool firstAccess);
        void Avanti();
        void Back();
    }
}
