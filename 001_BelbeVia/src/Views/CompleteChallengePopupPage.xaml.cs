/*
 * Popup page backed by compiled XAML, whose constructor only builds the layout declared there.
 */
using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteChallengePopupPage : PopupPage
    {
        public CompleteChallengePopupPage()
        {
            // Without this call, the controls declared in the XAML are never created.
            InitializeComponent ();
        }
    }
}
