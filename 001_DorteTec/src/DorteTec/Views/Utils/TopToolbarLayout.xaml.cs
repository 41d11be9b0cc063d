/*
 * Shared top toolbar that builds its XAML and then fetches and initializes its own controller from
 * ControllerFactory.
 */
using DorteTec.Controller;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopToolbarLayout : StackLayout
    {
        public TopToolbarLayout()
        {
            InitializeComponent();
            ControllerFactory.Instance.GetController(this).Init();
        }
    }
}
