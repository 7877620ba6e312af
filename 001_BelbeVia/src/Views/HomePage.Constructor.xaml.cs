/*
 * Builds the home page, a BaseContentPage whose XAML is compiled at build time.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using BelbeVia.ViewModels;
using BelbeVia.Controls;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseContentPage
    {
        public HomePage()
        {
            // Creates the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
