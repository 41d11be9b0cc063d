using Xamarin.Forms.Maps;

namespace DorteTec.Services
{
    /// <summary>
    /// Map of the venues; its pins are drawn by the platform's CustomMapRenderer.
    /// </summary>
    public class CustomMap : Map
    {
    }
}
