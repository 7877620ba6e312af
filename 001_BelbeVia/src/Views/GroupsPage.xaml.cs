/*
 * Code-behind for a groups page that builds each list's item template with a separate
 * CreateGroupTemplate call, asks the view model to load more groups as a list nears its end, and
 * moves focus into or out of the search entry to follow the view model's IsSearchOn flag.
 */
using System.Collections.ObjectModel;
using BelbeVia.Common;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class GroupsPage : BaseContentPage
    {
        public GroupsPage()
        {
            InitializeComponent();
            myGroupsList.ItemTemplate = CreateGroupTemplate();
            searchedGroupsList.ItemTemplate = CreateGroupTemplate();
        }

        void ListView_ItemAppearing(System.Object sender, Xamarin.Forms.ItemVisibilityEventArgs e)
        {
            var index = e.ItemIndex;
            var items = (sender as ListView).ItemsSource as ObservableCollection<Group>;
            // Fires for the last three items. With 20 items, indexes 17 to 19 pass. A source that
            // isn't an ObservableCollection<Group> never loads more.
            if (items != null && index > items.Count - 4)
            {
                (BindingContext as GroupsPageViewModel).LoadMoreCommand?.Execute(null);
            }
        }

        private void ToggleSearchTapped(object sender, System.EventArgs e)
        {
            if(BindingContext is GroupsPageViewModel vm)
            {
                if (vm.IsSearchOn)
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
}
