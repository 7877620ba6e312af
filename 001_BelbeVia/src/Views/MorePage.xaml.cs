/*
 * Code-behind for a page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorePage : BaseContentPage
    {
        public MorePage()
        {
            // Creates the controls declared in XAML; run it before using them.
            InitializeComponent();
        }
    }
}
