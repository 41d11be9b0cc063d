/*
 * Create and modify entry points, a photo removal that takes both the image's id and its URL, and
 * Back as an event handler.
 */
using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Venue's secondary photos (RistoratoreGestisciFotoLocalePage).</summary>
    public interface IRistoratoreGestisciFotoLocaleController
    {
        void InitToCreate();
        void InitToModify();
        void RemoveFoto(string idImmagine, string urlImmagine);
        void Back(object sender, EventArgs e);
    }
}
