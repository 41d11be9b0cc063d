/*
 * Code-behind for a stack layout defined in XAML, whose constructor builds that markup's content.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaveToGalleryLayout : StackLayout
	{
		public SaveToGalleryLayout ()
		{
			// Creates the child views declared in the XAML for this layout.
			InitializeComponent ();
		}
	}
}
