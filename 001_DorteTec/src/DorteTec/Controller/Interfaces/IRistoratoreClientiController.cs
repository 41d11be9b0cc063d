using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Customers' stories of the venue (RistoratoreClientiPage).</summary>
    public interface IRistoratoreClientiController
    {
        void init();
        void OnBackPressed(object sender, EventArgs e);
    }
}
