/*
 * Builds the item template for group cards on this page: each created card binds its display
 * properties to the item's group fields, gets a fixed width for its platform, and on tap runs the
 * page view model's navigation command with the tapped item.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CM = BelbeVia;
using BelbeVia.Controls;

namespace BelbeVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupsPage : BaseContentPage
    {
        private DataTemplate CreateGroupsCardTemplate()
        {
            // The lambda runs each time the template creates a view, so every card gets its own
            // bindings and tap recognizer.
            return new DataTemplate(() =>
            {
                GroupsCard groupsCard = new GroupsCard();

                groupsCard.SetBinding(GroupsCard.NameProperty, new Binding(nameof(CM.Models.Ui.Group.Name)));

                groupsCard.Margin = new Thickness(8, 0);

                groupsCard.SetBinding(GroupsCard.DiscussionsCountProperty, new Binding(nameof(CM.Models.Ui.Group.DiscussionsCount)));

                groupsCard.SetBinding(GroupsCard.DiscussionsEnabledProperty, new Binding(nameof(CM.Models.Ui.Group.DiscussionsEnabled)));

                groupsCard.SetBinding(GroupsCard.GroupStatusProperty, new Binding(nameof(CM.Models.Ui.Group.Status)));

                groupsCard.SetBinding(GroupsCard.ImageSourceProperty, new Binding(nameof(CM.Models.Ui.Group.ImageSource)));

                // Set as a constant rather than bound, so every card gets the same value of 2.
                groupsCard.SetValue(GroupsCard.MaxTagsInRowProperty, 2);

                groupsCard.SetBinding(GroupsCard.MembersCountProperty, new Binding(nameof(CM.Models.Ui.Group.MembersCount)));

                groupsCard.SetBinding(GroupsCard.PostsCountProperty, new Binding(nameof(CM.Models.Ui.Group.PostsCount)));

                groupsCard.SetBinding(GroupsCard.TagsProperty, new Binding(nameof(CM.Models.Ui.Group.Interests)));

                // On platforms other than iOS and Android no case matches and the width request
                // stays 0.
                double widthRequest = 0;

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        widthRequest = 340;
                        break;

                    case Device.Android:
                        widthRequest = 300;
                        break;
                }

                groupsCard.SetValue(WidthRequestProperty, widthRequest);

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

                // The source is the page, not the card, because the card's binding context is the
                // group item; the path reaches the command through the page's BindingContext.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateToGroupDetailsCommand", source: this));

                // "." binds the whole item, so the command receives the tapped group itself.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                groupsCard.GestureRecognizers.Add(tapGestureRecognizer);

                return groupsCard;
            });
        }
    }
}
