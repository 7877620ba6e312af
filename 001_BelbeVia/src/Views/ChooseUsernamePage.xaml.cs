/*
 * Code-behind for a view whose layout is declared in XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseUsernamePage : ContentView
    {
        public ChooseUsernamePage()
        {
            // Creates the controls declared in the matching XAML markup.
            InitializeComponent();
        }
    }
}
