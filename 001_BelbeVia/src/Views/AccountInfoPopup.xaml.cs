/*
 * Code-behind for a page built on BaseContentPage whose constructor only loads its
 * build-time-compiled XAML layout.
 */
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountInfoPopup : BaseContentPage
    {
        public AccountInfoPopup()
        {
            // Without this call the controls declared in the XAML are never created.
            InitializeComponent();
        }
    }
}
