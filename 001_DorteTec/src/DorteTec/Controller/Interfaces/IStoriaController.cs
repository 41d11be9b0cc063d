using DorteTec.Views.Models;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>One story shown full screen (StoriaPage).</summary>
    public interface IStoriaController
    {
        /// <summary>
        /// Both take the story to show; pick the one for the viewer's role.
        /// </summary>
        void InitByCliente(StoriaViewModel storia);
        void InitByRistoratore(StoriaViewModel storia);
    }
}
