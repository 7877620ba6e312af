/*
 * Code-behind for a Xamarin.Forms content view; constructing it builds the controls declared in
 * its compiled XAML markup.
 */
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestGroupsPage : ContentView
    {
        public InterestGroupsPage()
        {
            InitializeComponent();
        }
    }
}
