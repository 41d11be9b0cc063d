/*
 * Declares the home-feed controller. Localize and Update run asynchronously and report a bool,
 * while the other actions return nothing.
 */
using System;
using System.Threading.Tasks;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Customer's home feed (ClienteHomePage, TeamClienteHomePage).</summary>
    public interface IClienteHomeController
    {
        void Init();
        void ToLoad();
        Task<bool> Localize();
        Task<bool> Update();
        void ToHome(object sender, EventArgs e);
        void OnBackPressed();
    }
}
