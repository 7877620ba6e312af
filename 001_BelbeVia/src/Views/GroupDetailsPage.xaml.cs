/*
 * Builds the group details page, attaching code-made templates to its lists, hiding new-post
 * controls on Android, and asking the view model for more discussions near the list's end.
 */
using BelbeVia.Models;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;

namespace BelbeVia.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupDetailsPage : BaseContentPage {
        public GroupDetailsPage() {
            InitializeComponent();
            ((Controls.GroupDetailsTemplateSelector)itemsList.ItemTemplate).DiscussionTemplate = CreateDiscussionItemTemplate();
            BindableLayout.SetItemTemplate(organizationsList, CreateOrganizationTemplate());

            if (Device.RuntimePlatform == Device.Android) {
                this.newPostBtn.IsVisible = false;
                this.newPostMsg.IsVisible = false;

                this.newPostMsg.Triggers.Clear();
            }
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e) {
            var itemIndex = e.ItemIndex;

            var list = (sender as ListView).ItemsSource as ObservableCollection<Discussion>;

            // Only the last three items trigger loading: with 20 discussions, indexes 17 to 19 do.
            if (list != null && itemIndex > list.Count - 4) {
                (BindingContext as GroupDetailsPageViewModel).LoadMoreCommand?.Execute(null);
            }
        }
    }
}
