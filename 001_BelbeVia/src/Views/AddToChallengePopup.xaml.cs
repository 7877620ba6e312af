/*
 * A popup page that asks its view model to load more challenges as the list scrolls near its end.
 */
using System.Collections.ObjectModel;
using Rg.Plugins.Popup.Pages;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddToChallengePopup : PopupPage
    {
        public AddToChallengePopup()
        {
            InitializeComponent();
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var listView = sender as ListView;
            var position = e.ItemIndex;
            // Only an ObservableCollection<Challenge> source counts. With 20 challenges, items at
            // index 17 through 19 appearing run LoadMoreCommand, if the view model has one.
            if (listView.ItemsSource is ObservableCollection<Challenge> challenges && position > challenges.Count - 4)
            {
                (this.BindingContext as AddToChallengePopupViewModel).LoadMoreCommand?.Execute(null);
            }
        }
    }
}
