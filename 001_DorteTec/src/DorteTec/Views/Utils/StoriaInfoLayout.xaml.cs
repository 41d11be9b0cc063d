/*
 * A StackLayout whose children are declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoriaInfoLayout : StackLayout
    {
        public StoriaInfoLayout()
        {
            // Builds those XAML-declared children onto this layout.
            InitializeComponent();
        }
    }
}
