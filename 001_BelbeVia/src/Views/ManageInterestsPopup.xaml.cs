/*
 * A page whose layout comes from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageInterestsPopup : BaseContentPage
    {
        public ManageInterestsPopup()
        {
            // Builds the controls declared in the XAML, which do not exist before this call.
            InitializeComponent();
        }
    }
}
