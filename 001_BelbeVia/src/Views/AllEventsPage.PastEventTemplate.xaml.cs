/*
 * Builds the row template for past events, where each row is a PastEventCard inside a ViewCell.
 * The card's fields bind to the row item, and tapping it runs the page's navigation command with
 * the item's Id.
 */
using BelbeVia.Controls;
using Xamarin.Forms;

namespace BelbeVia.Views
{
	public partial class AllEventsPage : BaseContentPage
	{
		private DataTemplate CreatePastEventTemplate()
		{
			// The factory runs once per created cell, so each row gets its own card and tap
			// recognizer.
			return new DataTemplate(() =>
			{
				var pastEventCard = new PastEventCard
				{
					Margin = new Thickness(0, 0, 0, 8)
				};
				pastEventCard.SetBinding(PastEventCard.NameProperty, "Title");
				pastEventCard.SetBinding(PastEventCard.ImageProperty, "FeaturePhotoURL");
				pastEventCard.SetBinding(PastEventCard.IsPhysicalProperty, "IsPhysical");
				pastEventCard.SetBinding(PastEventCard.IsVirtualProperty, "IsVirtual");
				pastEventCard.SetBinding(PastEventCard.LocationProperty, "Location");
				pastEventCard.SetBinding(PastEventCard.TagsProperty, "Tags");

				var tapGestureRecognizer = new TapGestureRecognizer();
				// The command is looked up on the element named "page", because the card's own
				// binding context is the event item.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateToEventDetailsCommand", source: FindByName("page")));
				// This binds to the row item, so the tapped event's Id reaches the command.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
				pastEventCard.GestureRecognizers.Add(tapGestureRecognizer);

				return new ViewCell
				{
					View = pastEventCard
				};
			});
		}
	}
}
