/*
 * Code-behind for a Xamarin.Forms page that pages in more events: when a list row near the end of
 * the bound collection appears, it runs the view model's load-more command.
 */
using System.Collections.ObjectModel;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllEventsPage : BaseContentPage
    {
        private BaseContentPage page;

        public AllEventsPage()
        {
            InitializeComponent();
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var listView = sender as ListView;
            var itemIndex = e.ItemIndex;
            var events = listView.ItemsSource as ObservableCollection<Event>;
            // The last three rows trigger loading; with 20 events, rows 17 to 19 do, and each of
            // them can fire the command again.
            if (events != null && itemIndex > events.Count - 4)
            {
                var viewModel = BindingContext as AllEventsPageViewModel;
                viewModel.LoadMoreCommand?.Execute(null);
            }
        }
    }
}
