/*
 * Code-behind for a page listing stories. It hides the add-story label on Android, asks the view
 * model to load more items when the list scrolls near its end, and focuses or unfocuses the search
 * entry to match the view model's search flag. Both handlers cast BindingContext to
 * StoriesPageViewModel.
 */
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoriesPage : BaseContentPage
    {
        private BaseContentPage page;
        private Entry searchEntry;
        private Label addStoryBtn;

        public StoriesPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.Android)
                addStoryBtn.IsVisible = false;
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            int index = e.ItemIndex;
            var source = (sender as ListView).ItemsSource as System.Collections.ObjectModel.ObservableCollection<Story>;

            // This fires for the last three items. With Count 20, indexes 17 to 19 trigger it. It
            // can fire again for each of them. If ItemsSource is not an
            // ObservableCollection<Story>, source is null and nothing loads.
            if (source != null && index > source.Count - 4)
            {
                (BindingContext as StoriesPageViewModel).LoadMoreCommand?.Execute(null);
            }
        }

        private void ToggleSearchTapped(object sender, System.EventArgs e)
        {
            var viewModel = (BindingContext as StoriesPageViewModel);
            if (viewModel == null)
                return;

            if (viewModel.IsSearchOn)
            {
                searchEntry.Focus();
            }
            else
            {
                searchEntry.Unfocus();
                searchEntry.IsEnabled = false;
                searchEntry.IsEnabled = true;
            }
        }
    }
}
