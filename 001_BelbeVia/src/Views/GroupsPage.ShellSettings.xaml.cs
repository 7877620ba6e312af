/*
 * Builds the groups page from its compiled XAML and sets how an enclosing Xamarin.Forms Shell
 * shows its bars.
 */
using BelbeVia.Converters;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : BaseContentPage
    {
        public GroupsPage()
        {
            InitializeComponent();

            // These per-page Shell settings hide the top navigation bar while keeping the tab bar
            // visible on this page.
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, true);
        }
    }
}
