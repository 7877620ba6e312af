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

            // start hidden
            allStoriesBtn.IsVisible = false;
            // Views stay hidden until their content is ready and something else sets IsVisible to
            // true.
            statsGrid.IsVisible = false;
            challengeTitle.IsVisible = false;
            challenge.IsVisible = false;
        }
    }
}
