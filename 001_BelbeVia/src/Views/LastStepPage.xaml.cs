/*
 * Xamarin.Forms view code-behind; all its content comes from the paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LastStepPage : ContentView
    {
        public LastStepPage()
        {
            // Builds the XAML-declared controls, compiled at build time.
            InitializeComponent();
        }
    }
}
