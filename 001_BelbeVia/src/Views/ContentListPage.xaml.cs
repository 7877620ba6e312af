/*
 * Code-behind for a list page that asks its view model to load more content as the last items
 * scroll into view.
 */
using System.Collections.ObjectModel;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentListPage : BaseContentPage
    {
        public ContentListPage()
        {
            InitializeComponent();
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            int index = e.ItemIndex;
            var items = (sender as ListView).ItemsSource as ObservableCollection<Content>;
            // With 20 items, indices 17 to 19 pass the check; a source other than an
            // ObservableCollection of Content never triggers loading.
            if (items != null && index > items.Count - 4)
            {
                (BindingContext as ContentListPageViewModel).LoadMoreCommand?.Execute(null);
            }
        }
    }
}
