/*
 * Code-behind for a profile page that starts with its filter and personal-stats sections hidden,
 * asks the view model to load more stories as the list nears its end, and lets the view model
 * block the back button.
 */
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : BaseContentPage
    {
        public ProfilePage()
        {
            InitializeComponent();

            filters.IsVisible = false;
            personalStats.IsVisible = false;
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var index = e.ItemIndex;
            var list = ((ListView) sender).ItemsSource as System.Collections.ObjectModel.ObservableCollection<Story>;
            
            // With 20 stories, only indexes 17–19 trigger loading; a source that is not an
            // ObservableCollection<Story> never does.
            if (list != null && index > list.Count - 4)
            {
                ((ProfilePageViewModel) BindingContext).LoadMoreCommand?.Execute(null);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true cancels the back navigation; false lets it proceed.
            return ((ProfilePageViewModel)BindingContext).GoBackBlocked;
        }
    }
}
