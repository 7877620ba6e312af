/*
 * Page code-behind that asks its view model to load more groups when the user scrolls near the end
 * of the group list.
 */
using System.Collections.ObjectModel;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllGroupsPage : BaseContentPage
    {
        private BaseContentPage page;

        public AllGroupsPage()
        {
            InitializeComponent();
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var index = e.ItemIndex;
            // If the list's items source is not an ObservableCollection of Group, this gives null
            // and nothing loads.
            var groups = (sender as ListView).ItemsSource as ObservableCollection<Group>;
            // With 20 groups loaded, only items 17 to 19, the last three, start loading more.
            if (groups != null)
                if (index > groups.Count - 4)
                {
                    (BindingContext as AllGroupsPageViewModel).LoadMoreCommand?.Execute(null);
                }
        }
    }
}
