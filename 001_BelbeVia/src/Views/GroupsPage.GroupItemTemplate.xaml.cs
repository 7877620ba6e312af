/*
 * Builds the row template for the groups list: each row is a card whose fields bind to the group
 * item, and tapping the card sends that item to the page view model's navigation command.
 */
using BelbeVia.Controls;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class GroupsPage : BaseContentPage
    {
        private DataTemplate CreateGroupItemTemplate()
        {
            // The factory lambda runs once per created row, so each card gets its own bindings and
            // tap recognizer.
            return new DataTemplate(() =>
            {
                var card = new GroupsCard();
                card.SetBinding(GroupsCard.NameProperty, "Name");
                card.SetValue(View.MarginProperty, new Thickness(0, 0, 0, 8));
                card.SetBinding(GroupsCard.DiscussionsCountProperty, "DiscussionsCount");
                card.SetBinding(GroupsCard.DiscussionsEnabledProperty, "DiscussionsEnabled");
                card.SetBinding(GroupsCard.GroupStatusProperty, "Status");
                card.SetBinding(GroupsCard.ImageSourceProperty, "ImageSource");
                card.SetValue(GroupsCard.MaxTagsInRowProperty, 2);
                card.SetBinding(GroupsCard.MembersCountProperty, "MembersCount");
                card.SetBinding(GroupsCard.PostsCountProperty, "PostsCount");
                card.SetBinding(GroupsCard.TagsProperty, "Interests");

                var tap = new TapGestureRecognizer();
                // The card's BindingContext is the group item, so the command is taken from the
                // BindingContext of the element named "page" instead.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToGroupDetailsCommand", source: this.FindByName<BindableObject>("page")));
                // The "." path passes the whole group item as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                card.GestureRecognizers.Add(tap);

                // The card is wrapped in a ViewCell because cell-based lists take Cell objects
                // rather than plain views.
                return new ViewCell { View = card };
            });
        }
    }
}
