namespace DorteTec.Controller.Interfaces
{
    using System;

    /// <summary>Customers' stories of the venue (RistoratoreClientiPage).</summary>
    public interface IRistoratoreClientiController
    {
        void init();
        void OnBackPressed(object sender, EventArgs e);
    }
}
