/*
 * Partial code-behind of a Xamarin.Forms content view that adds no logic beyond loading its
 * XAML-defined layout.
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
