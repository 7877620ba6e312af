/*
 * Code-behind for a popup page, whose layout comes from its XAML, compiled at build time.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionPopup : PopupPage
    {
        public SelectionPopup()
        {
            // Builds the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
