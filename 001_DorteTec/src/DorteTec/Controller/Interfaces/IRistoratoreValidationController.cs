namespace DorteTec.Controller.Interfaces
{
    /// <summary>Manager's venue registration data (RistoratoreValidationPage).</summary>
    public interface IRistoratoreValidationController
    {
        void Init();
        /// <summary>
        /// Takes no sender, so it is called directly, not wired to Clicked.
        /// </summary>
        void Back();
    }
}
