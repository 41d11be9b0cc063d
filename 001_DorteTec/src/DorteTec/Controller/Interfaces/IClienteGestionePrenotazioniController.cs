using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Customer's booking requests and bookings (ClienteGestionePrenotazioniPage).</summary>
    public interface IClienteGestionePrenotazioniController
    {
        void Init();
        void Back(object sender, EventArgs e);
    }
}
