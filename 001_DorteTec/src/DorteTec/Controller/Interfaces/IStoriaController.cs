namespace DorteTec.Controller.Interfaces
{
    using DorteTec.Views.Models;

    /// <summary>One story shown full screen (StoriaPage).</summary>
    public interface IStoriaController
    {
        void InitByCliente(StoriaViewModel storia);
        void InitByRistoratore(StoriaViewModel storia);
    }
}
