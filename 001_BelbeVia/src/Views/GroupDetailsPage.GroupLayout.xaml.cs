/*
 * Builds the group details screen in code as one vertical stack whose controls pull text,
 * visibility, item sources and commands from string binding paths. Those paths resolve against
 * whatever BindingContext the returned layout inherits, so the view model behind it must expose
 * each named property and command. Tabs, header, about, members and organizations sections, post
 * and join controls, action buttons and the scrolling feed all live in the same stack.
 */
using Raygun4Xamarin.Forms;
using BelbeVia.Views;
using BelbeVia.Controls;
using BelbeVia.Models.NonUi;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class GroupDetailsPage : BaseContentPage
    {
        /// <summary>
        /// Makes a fresh set of controls on each call, so calling it twice yields two independent
        /// trees. A binding path that does not match a property on the context fails quietly in
        /// Xamarin.Forms, leaving that control empty or at its default.
        /// </summary>
        private View BuildGroupLayout()
        {
            // With a threshold of 1, LoadMoreCommand runs once scrolling leaves only one item
            // beyond the last visible one; for example, with 20 items it fires on reaching item
            // 19.
            var feed = new CollectionView { RemainingItemsThreshold = 1 };
            feed.SetBinding(ItemsView.ItemsSourceProperty, "Items");
            feed.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadMoreCommand");

            var groupName = new Label();
            groupName.SetBinding(Label.TextProperty, "Group.Name");

            // All four tabs call the same ChangeSelectedIndexCommand, and the CommandParameter
            // values 0 to 3 tell the command which section was picked.
            var discussionsTab = new Button { CommandParameter = 0 };
            // The discussions and organizations tabs can be hidden, so the visible tab row may
            // show anywhere from two to four buttons.
            discussionsTab.SetBinding(IsVisibleProperty, "Group.DiscussionsEnabled");
            discussionsTab.SetBinding(Button.CommandProperty, "ChangeSelectedIndexCommand");

            var aboutTab = new Button { CommandParameter = 1 };
            aboutTab.SetBinding(Button.CommandProperty, "ChangeSelectedIndexCommand");

            var membersTab = new Button { CommandParameter = 2 };
            membersTab.SetBinding(Button.CommandProperty, "ChangeSelectedIndexCommand");

            var organizationsTab = new Button { CommandParameter = 3 };
            organizationsTab.SetBinding(IsVisibleProperty, "HasOrganizations");
            organizationsTab.SetBinding(Button.CommandProperty, "ChangeSelectedIndexCommand");

            var aboutTitle = new Label();
            // The about title and description share the Group.ShowDescription flag, so they always
            // appear or hide together.
            aboutTitle.SetBinding(IsVisibleProperty, "Group.ShowDescription");
            aboutTitle.SetBinding(Label.TextProperty, "Group.Name");

            var description = new Label();
            description.SetBinding(IsVisibleProperty, "Group.ShowDescription");
            description.SetBinding(Label.TextProperty, "Group.Description");

            var interests = new StackLayout();
            interests.SetBinding(IsVisibleProperty, "Group.HasInterests");
            interests.SetBinding(BindableLayout.ItemsSourceProperty, "Group.Interests");

            var membersTitle = new Label();
            membersTitle.SetBinding(Label.TextProperty, "MembersTitle");

            var organizationsTitle = new Label();
            organizationsTitle.SetBinding(Label.TextProperty, "OrganizationsTitle");

            var organizations = new StackLayout();
            organizations.SetBinding(BindableLayout.ItemsSourceProperty, "Organizations");

            var newPostBar = new StackLayout();
            newPostBar.SetBinding(IsVisibleProperty, "ShowNewPost");

            var optionsButton = new Button();
            optionsButton.SetBinding(Button.CommandProperty, "OptionsCommand");

            var newPostButton = new Button();
            newPostButton.SetBinding(Button.CommandProperty, "NewPostCommand");
            // The new post button sits inside newPostBar, so ShowNewPost hides it along with its
            // container.
            newPostBar.Children.Add(newPostButton);

            var joinText = new Label();
            joinText.SetBinding(IsVisibleProperty, "ShowJoinText");

            var backButton = new Button();
            backButton.SetBinding(Button.CommandProperty, "GoBackCommand");

            var contactLeadersButton = new Button();
            contactLeadersButton.SetBinding(Button.CommandProperty, "ContactLeadersCommand");

            // These three buttons all run PrimaryButtonCommand, so changing that command changes
            // what each of them does.
            var primaryButton = new Button();
            primaryButton.SetBinding(Button.CommandProperty, "PrimaryButtonCommand");

            var primaryFullscreenButton = new Button();
            primaryFullscreenButton.SetBinding(Button.CommandProperty, "PrimaryButtonCommand");

            var primaryFooterButton = new Button();
            primaryFooterButton.SetBinding(Button.CommandProperty, "PrimaryButtonCommand");

            // The order of the children is the top-to-bottom order on screen, which places the
            // feed at the very end.
            return new StackLayout
            {
                Children =
                {
                    backButton,
                    groupName,
                    optionsButton,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { discussionsTab, aboutTab, membersTab, organizationsTab }
                    },
                    aboutTitle,
                    description,
                    interests,
                    membersTitle,
                    organizationsTitle,
                    organizations,
                    newPostBar,
                    joinText,
                    contactLeadersButton,
                    primaryButton,
                    primaryFullscreenButton,
                    primaryFooterButton,
                    feed
                }
            };
        }
    }
}
