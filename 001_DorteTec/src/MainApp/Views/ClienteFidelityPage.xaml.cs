/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteFidelityPage : ContentPage
    {
        public ClienteFidelityPage()
        {
            // Builds the XAML-declared elements; code using named elements must come after this
            // call.
            InitializeComponent();
        }
    }
}
