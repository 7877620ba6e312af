/*
 * Builds the template for each group cell: a GroupsCard bound to the item's fields, plus a tap
 * recognizer that passes the item to the page view model's navigation command.
 */
using BelbeVia.Controls;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class GroupsPage : BaseContentPage
    {
        /// <summary>
        /// Builds the list cell that shows a single group as a card.
        /// </summary>
        private DataTemplate CreateGroupTemplate()
        {
            // The factory runs once per created cell, so each cell gets its own card and
            // recognizer.
            return new DataTemplate(() =>
            {
                var card = new GroupsCard
                {
                    Margin = new Thickness(0, 0, 0, 8),
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };

                card.SetBinding(GroupsCard.NameProperty, "Name");
                card.SetBinding(GroupsCard.DiscussionsCountProperty, "DiscussionsCount");
                card.SetBinding(GroupsCard.DiscussionsEnabledProperty, "DiscussionsEnabled");
                card.SetBinding(GroupsCard.GroupStatusProperty, "Status");
                card.SetBinding(GroupsCard.ImageSourceProperty, "ImageSource");
                // Fixed at 2 for every card, not bound to the item.
                card.SetValue(GroupsCard.MaxTagsInRowProperty, 2);
                card.SetBinding(GroupsCard.MembersCountProperty, "MembersCount");
                card.SetBinding(GroupsCard.PostsCountProperty, "PostsCount");
                card.SetBinding(GroupsCard.TagsProperty, "Interests");

                var tap = new TapGestureRecognizer();
                // Source is the page, so the path resolves on the page's BindingContext rather
                // than on the cell's item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToGroupDetailsCommand", source: this));
                // Path "." passes the whole bound group item as the parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                card.GestureRecognizers.Add(tap);

                return new ViewCell { View = card };
            });
        }
    }
}
