using System;

namespace DorteTec.Controller.Interfaces
{
    /// <summary>Completes or edits the customer's profile (CompletaRegistrazionePage).</summary>
    public interface ICompletaRegistrazioneController
    {
        void InitToCreate();
        void InitToModify();
        void OnBackPressed(object sender, EventArgs e);
    }
}
