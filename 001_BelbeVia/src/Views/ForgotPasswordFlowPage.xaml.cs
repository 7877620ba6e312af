/*
 * Code-behind that builds a XAML page compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordFlowPage : BaseContentPage
    {
        public ForgotPasswordFlowPage()
        {
            // Creates the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
