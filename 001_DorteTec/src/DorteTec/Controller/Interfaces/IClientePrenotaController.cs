/*
 * Declares the booking-request controller. Init receives the venue's id, name and all its slot
 * definitions, and the page reports the chosen slot by passing the tapped Button itself.
 */
using System;
using System.Collections.Generic;
using DorteTec.Database.Model.Prenotazioni;
using Xamarin.Forms;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Customer's booking request (ClientePrenotaPage).</summary>
    public interface IClientePrenotaController
    {
        void Init(string idLocale, string nomeLocale, List<InfoSlotPrenotazione> allInfoSlotPrenotazione);
        void SelectedSlotPrenotazione(Button sender);
        void Back(object sender, EventArgs e);
    }
}
