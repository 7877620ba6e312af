/*
 * Code-behind for a group details page: the constructor binds a flex list of member cards to the
 * view model's member collection, and click handlers switch which sections are shown. The view
 * model is read from BindingContext on every use. Tapping a hit-count widget updates a label with
 * that count and opens an assignment popup for the tapped tag.
 */
using BelbeVia.Common;
using BelbeVia.Common.Constants;
using BelbeVia.Common.Enum;
using BelbeVia.Common.Helpers;
using BelbeVia.Common.Models;
using BelbeVia.Constants;
using BelbeVia.Controls;
using BelbeVia.Controls.Popups;
using BelbeVia.Helpers;
using BelbeVia.Models.Ui;
using BelbeVia.Popups;
using BelbeVia.Resources.Languages;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Analytics = Microsoft.AppCenter.Analytics.Analytics;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupDetailsPage : BaseContentPage
    {
        public GroupDetailsPage()
        {
            InitializeComponent();

            // Binding Observable Collection to FlexList
            MemberCardList.ItemsSource = ViewModel.Members;
            // Each card binds its name, image, membership name and title to the item, and its
            // relative basis of 0.33 gives it 33% of the container's main-axis size.
            MemberCardList.ItemTemplate = new DataTemplate(() =>
            {
                MemberCard widget = new MemberCard();

                widget.SetBinding(MemberCard.NameProperty, new Binding("Name"));
                widget.SetBinding(MemberCard.DisplayImageProperty, new Binding("DisplayImage"));
                widget.SetValue(FlexLayout.BasisProperty, new FlexBasis(0.33f, true));
                widget.SetBinding(MemberCard.MembershipNameProperty, new Binding("MembershipName"));
                widget.SetBinding(MemberCard.TitleAtOrganizationProperty, new Binding("TitleAtOrganization"));

                return widget;
            });
        }

        /// <summary>
        /// The as-cast yields null when BindingContext is unset or of another type, so every member
        /// that reads ViewModel needs a GroupDetailsPageViewModel to be in place first.
        /// </summary>
        private GroupDetailsPageViewModel ViewModel => BindingContext as GroupDetailsPageViewModel;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }

        private void MoreInfo_Clicked(object sender, EventArgs e)
        {
            // Members are reloaded on every click, in both branches.
            ViewModel.LoadMembers();

            // The facilitator list's visibility acts as the toggle state: when it is shown, the
            // picker and more-info views replace it; otherwise every section but the member card
            // list is hidden.
            if (FacilitatorListView.IsVisible)
            {
                FacilitatorListView.IsVisible = GroupMemberListView.IsVisible = AnchorNotificationStack.IsVisible = TopNotificationStack.IsVisible = false;
                PickerView.IsVisible = MoreInfoStackLayout.IsVisible = true;
                MoreMembersLabel.Text = "More Members";
                MemberCardList.IsVisible = false;
            }
            else
            {
                MoreMembersLabel.Text = "Members";
                PickerView.IsVisible = FacilitatorListView.IsVisible = GroupMemberListView.IsVisible = AnchorNotificationStack.IsVisible = TopNotificationStack.IsVisible = MoreInfoStackLayout.IsVisible = false;
                MemberCardList.IsVisible = true;
            }
        }

        private void DropDown_Clicked(object sender, EventArgs e)
        {
            ToggleChevron(sender as StackLayout);

            // The anchor collection's visibility decides the direction: when it is open, both
            // collections collapse and only the top stack is shown.
            if (AnchorNotificationCollectionViewControl.IsVisible)
            {
                AnchorNotificationStack.IsVisible = AnchorNotificationCollectionViewControl.IsVisible = TopNotificationCollectionViewControl.IsVisible = false;
                TopNotificationStack.IsVisible = true;
            }
            else
            {
                // For example, if the top collection is hidden, the anchor stack and collection
                // both become visible.
                AnchorNotificationStack.IsVisible = AnchorNotificationCollectionViewControl.IsVisible = !TopNotificationCollectionViewControl.IsVisible;
                TopNotificationStack.IsVisible = false;
            }
        }

        private void ToggleChevron(StackLayout clicked)
        {
            // The sender must be a StackLayout holding a ChevronWidget; otherwise the next line
            // throws.
            ChevronWidget currentWidget = clicked.Children.FirstOrDefault(item => item is ChevronWidget) as ChevronWidget;
            // Rotation flips between 0 and 90; any other start value becomes 90.
            currentWidget.Rotation = currentWidget.Rotation == 90 ? 0 : 90;
        }

        public void TagHitCountOnTapped(object sender, EventArgs e)
        {
            TagHitCountResult tag = (sender as HitCountWidget)?.BindingContext as TagHitCountResult;

            // A count of 0 hides the label and sets its text to "> 0". A null tag gives a null
            // count, which is not equal to 0, so the label stays visible.
            PreviousSelectionLabel.Opacity = tag?.HitCountDisplay == 0 ? 0 : 1;
            PreviousSelectionLabel.Text = tag?.HitCountDisplay == 0 ? "> 0" : Common.Helpers.StringHelper.PluralizeMembers(tag?.HitCountDisplay);

            // Open a MemberAssignPopUp with values injected
            PopupService.Instance.ShowPopup(new MemberAssignPopUp(ViewModel.Group.OrganizationSlug, ViewModel.Group.Slug, tag?.Taggable_Id, tag?.HitCountDisplay, tag?.Category));
        }
    }
}
