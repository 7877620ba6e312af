/*
 * Code-behind for a list page of Content items whose item height comes from the screen size;
 * scrolling near the end of the list runs the view model's LoadMoreCommand, and a search toggle
 * moves focus to or from the search entry.
 */
using BelbeVia.ViewModels;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentTabPage : BaseContentPage
    {
        public ContentTabPage()
        {
            InitializeComponent();

            // Dividing pixels by density gives device-independent units; for example, 2400 / 3 =
            // 800, and subtracting 350 leaves 450.
            ContentItemHeight = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - 350;
        }

        public double ContentItemHeight
        {
            get => (double)GetValue(ContentItemHeightProperty);
            set => SetValue(ContentItemHeightProperty, value);
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            int currentIndex = e.ItemIndex;
            var items = (sender as ListView).ItemsSource as System.Collections.ObjectModel.ObservableCollection<Content>;

            // This fires only for the last three items; for example, with 20 items it fires at
            // indexes 17 to 19. A null ItemsSource, or one of a different type, loads nothing.
            if (items != null && currentIndex > items.Count - 4)
            {
                (BindingContext as ContentTabPageViewModel).LoadMoreCommand?.Execute(null);
            }
        }

        void ToggleSearchTapped(object sender, System.EventArgs e)
        {
            var vm = BindingContext as ContentTabPageViewModel;

            if(vm != null)
            {
                if (vm.IsSearchOn)
                    searchEntry.Focus();
                else
                {
                    searchEntry.Unfocus();
                    searchEntry.IsEnabled = false;
                    searchEntry.IsEnabled = true;
                }
            }
        }
    }
}
