/*
 * Code-behind for a page whose whole layout comes from its XAML, compiled at build time.
 */
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewChallengePage : BaseContentPage
    {
        public CreateNewChallengePage()
        {
            // Builds the controls declared in the XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}
