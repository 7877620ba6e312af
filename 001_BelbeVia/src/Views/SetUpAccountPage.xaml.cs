/*
 * Code-behind for a XAML-compiled content view whose constructor only builds its declared markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetUpAccountPage : ContentView
    {
        public SetUpAccountPage()
        {
            // Creates the controls from the paired XAML, so it must run before they're used.
            InitializeComponent();
        }
    }
}
