namespace DorteTec.Controller.Interfaces
{
    /// <summary>Title bar with back and menu buttons (TopToolbarLayout).</summary>
    public interface ITopToolbarController
    {
        /// <summary>
        /// Only setup is exposed; controllers set toolbar controls directly through the view.
        /// </summary>
        void Init();
    }
}
