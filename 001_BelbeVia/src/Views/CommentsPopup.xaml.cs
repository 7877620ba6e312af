/*
 * Code-behind for a comments popup that asks its view model to load more comments as the list
 * scrolls near its end.
 */
using System.Collections.ObjectModel;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommentsPopup
    {
        public CommentsPopup()
        {
            InitializeComponent();
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var index = e.ItemIndex;
            // Any items source other than an ObservableCollection<Comment> gives null, so nothing
            // loads.
            var list = (sender as ListView)?.ItemsSource as ObservableCollection<Comment>;
            if (list != null)
            {
                // Fires for each of the last three items; with 20 comments, indexes 17 to 19 run
                // LoadMoreCommand.
                if (index > list.Count - 4)
                {
                    (BindingContext as CommentsPopupViewModel).LoadMoreCommand?.Execute(null);
                }
            }
        }
    }
}
