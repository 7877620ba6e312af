/*
 * Reusable Xamarin.Forms content view whose constructor loads its XAML-defined layout, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeChallengesView : ContentView
    {
        public HomeChallengesView()
        {
            InitializeComponent();
        }
    }
}
