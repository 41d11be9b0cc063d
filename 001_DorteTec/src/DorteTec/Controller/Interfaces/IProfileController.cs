/*
 * Declares the profile controller, started by InitByCliente or InitByRistoratore to match
 * ProfilePage's constructor flag. Most actions take the event sender and arguments that
 * ProfilePage forwards unchanged, while Back takes none.
 */
using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>User profile: sections, password, logout, account deletion (ProfilePage).</summary>
    public interface IProfileController
    {
        void InitByCliente();
        void InitByRistoratore();
        void Tutorial(object sender, EventArgs e);
        void ToRegolamento(object sender, EventArgs e);
        void Coupon(object sender, EventArgs e);
        void Prenotazioni(object sender, EventArgs e);
        void Segnalazioni(object sender, EventArgs e);
        void ModificaAccount(object sender, EventArgs e);
        void ModificaPassword(object sender, EventArgs e);
        void Esci(object sender, EventArgs e);
        void ToDeleteAccount(object sender, EventArgs e);
        void Back();
    }
}
