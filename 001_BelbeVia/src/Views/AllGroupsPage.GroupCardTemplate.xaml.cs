/*
 * Builds the cell template for the group list: each cell wraps a card whose display properties
 * bind to fields of its group item, and a tap on the card passes that item to a command on the
 * page's binding context.
 */
using BelbeVia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
	[XamlFilePath("Views/AllGroupsPage.xaml")]
	public partial class AllGroupsPage : BaseContentPage
	{
		// Item template for the group list: one card per group, tapping it runs the page's GroupTappedCommand.
		private DataTemplate CreateGroupTemplate()
		{
			// The factory runs once per created cell, so each cell gets its own card and tap
			// recognizer.
			return new DataTemplate(() =>
			{
				var card = new GroupsCard();
				card.SetBinding(GroupsCard.NameProperty, new Binding("Name"));
				card.Margin = new Thickness(16d, 8d);
				card.SetBinding(GroupsCard.DiscussionsCountProperty, new Binding("DiscussionsCount"));
				card.SetBinding(GroupsCard.DiscussionsEnabledProperty, new Binding("DiscussionsEnabled"));
				card.SetBinding(GroupsCard.GroupStatusProperty, new Binding("Status"));
				card.SetBinding(GroupsCard.ImageSourceProperty, new Binding("ImageSource"));
				// This is set as a fixed value, not bound, so every card allows two tags per row
				// whatever its item holds.
				card.SetValue(GroupsCard.MaxTagsInRowProperty, 2);
				card.SetBinding(GroupsCard.MembersCountProperty, new Binding("MembersCount"));
				card.SetBinding(GroupsCard.PostsCountProperty, new Binding("PostsCount"));
				card.SetBinding(GroupsCard.TagsProperty, new Binding("Interests"));

				var tapGesture = new TapGestureRecognizer();
				// The source is the page, because the cell's own context is the group item; the
				// command is resolved through the page's BindingContext.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.GroupTappedCommand", source: this));
				// "." binds the parameter to the cell's own context, the group item that was
				// tapped.
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				card.GestureRecognizers.Add(tapGesture);

				return new ViewCell { View = card };
			});
		}
	}
}
