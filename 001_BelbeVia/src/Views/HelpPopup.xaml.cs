/*
 * A popup page whose content is defined in its XAML and compiled at build time.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPopup : PopupPage
    {
        public HelpPopup()
        {
            // Builds the XAML-defined content, so it must run before any named element is touched.
            InitializeComponent();
        }
    }
}
