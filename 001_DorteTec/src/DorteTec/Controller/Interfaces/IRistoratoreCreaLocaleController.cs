namespace DorteTec.Controller.Interfaces
{
    /// <summary>Creates or edits the manager's venue (RistoratoreCreaLocalePage).</summary>
    public interface IRistoratoreCreaLocaleController
    {
        /// <summary>
        /// The page has two modes; call the Init method that matches the mode.
        /// </summary>
        void InitToCreate();
        void InitToModify();
        void OnBackPressed();
    }
}
