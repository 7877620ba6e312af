/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetNewPasswordPage : ContentView
    {
        public SetNewPasswordPage()
        {
            // Builds the elements declared in the XAML, so they exist only after this call.
            this.InitializeComponent();
        }
    }
}
