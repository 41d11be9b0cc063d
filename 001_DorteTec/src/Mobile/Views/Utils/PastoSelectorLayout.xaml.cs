/*
 * Code-behind for a StackLayout whose tap handler flips each CheckBox directly inside the tapped
 * StackLayout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views.Utils
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PastoSelectorLayout : StackLayout
    {
        public PastoSelectorLayout()
        {
            InitializeComponent();
        }

        public void FilterTap(object o, System.EventArgs e)
        {
            // The cast throws if the sender is not a StackLayout.
            var stackContainer = (StackLayout)o;

            foreach(var child in stackContainer.Children)
            {
                // Only exact CheckBox types match, so subclasses and boxes nested deeper are left
                // unchanged.
                if(child.GetType() == typeof(CheckBox))
                {
                    var c = (CheckBox)child;
                    c.IsChecked = !c.IsChecked;
                }
            }
        }
    }
}
