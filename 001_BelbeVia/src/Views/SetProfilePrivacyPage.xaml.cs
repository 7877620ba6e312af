/*
 * Code-behind for a Xamarin.Forms ContentView whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetProfilePrivacyPage : ContentView
    {
        public SetProfilePrivacyPage()
        {
            // Loads the XAML layout; named controls are null until this runs.
            InitializeComponent();
        }
    }
}
