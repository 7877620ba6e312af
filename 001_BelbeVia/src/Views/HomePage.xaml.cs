using BelbeVia.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BaseContentPage
    {
        public HomePage()
        {
            // Named elements are null until InitializeComponent runs, so the visibility settings
            // below must follow it.
            InitializeComponent();

            // start hidden; each shows once its data has arrived (statsGrid by its own HideUserStats
            // binding; a count or id that is not 0 reads as true)
            allStoriesBtn.SetBinding(IsVisibleProperty, new Binding("Stories.Count") { FallbackValue = false });
            challengeTitle.SetBinding(IsVisibleProperty, new Binding("Challenge.Id") { FallbackValue = false });
            challenge.SetBinding(IsVisibleProperty, new Binding("Challenge.Id") { FallbackValue = false });
        }
    }
}
