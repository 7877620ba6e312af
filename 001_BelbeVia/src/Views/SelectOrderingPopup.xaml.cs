/*
 * Code-behind for an Rg.Plugins.Popup page whose constructor only builds the layout declared in
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectOrderingPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SelectOrderingPopup()
        {
            InitializeComponent();
        }
    }
}
