// Stand-in for the Xamarin.CommunityToolkit piece the app names: MediaElement (the type of a camera controller's field).
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>A media player view; the app declares one and plays nothing.</summary>
    public class MediaElement : View { }
}
