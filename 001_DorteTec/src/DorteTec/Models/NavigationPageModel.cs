namespace DorteTec.Models
{
    /// <summary>
    /// Pages pushed on the customer's navigation since the tabs were built.
    /// </summary>
    public static class NavigationPageModel
    {
        public static int NumberOfPages;
    }
}
