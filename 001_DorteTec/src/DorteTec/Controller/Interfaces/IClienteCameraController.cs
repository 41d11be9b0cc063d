/*
 * Lists what the photo-story pages ask of their controller. A story starts either from the camera
 * with no arguments or from a venue detail with its id, country and place. From there the
 * controller handles media capture or picking, venue and meal choice, text changes and sharing.
 */
using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Photo story for a discount (ClienteCameraPage, TeamClienteCameraPage).</summary>
    public interface IClienteCameraController
    {
        void InitFromCamera();
        void InitFromDettaglio(string idLocale, string nazione, string localita);
        void TakePic();
        void TakeFromGallery();
        void TakeVideo();
        void TakeNewMediaFile();
        bool IsFromDettaglio();
        void SetFotoLayout();
        void ToLocaleSelection();
        void ToPastoSelection(object sender, EventArgs e);
        void OnTextChanged(object sender, EventArgs e);
        void Share();
        void OnBackPressed();
    }
}
