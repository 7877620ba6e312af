/*
 * Code-behind for a XAML-compiled ContentView whose constructor only builds the controls from its
 * markup.
 */
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePhotoPage : ContentView
    {
        public ProfilePhotoPage()
        {
            // Child controls exist only after this call.
            InitializeComponent();
        }
    }
}
