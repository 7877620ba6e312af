/*
 * Builds the row template for the events list: each Event item becomes a card whose display values
 * bind to that item, while its register and tap commands bind to the page's view model.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views {
	public partial class AllEventsPage : BaseContentPage {
		private DataTemplate CreateEventTemplate () {
			// Each call of this factory builds a fresh card with its own bindings and tap
			// recognizer.
			return new DataTemplate (() => {
				var card = new UpcomingEventCard {
					Margin = new Thickness (0, 0, 0, 8)
				};
				card.SetBinding (UpcomingEventCard.NameProperty, nameof (Event.Title));
				card.SetBinding (UpcomingEventCard.CanRegisterProperty, nameof (Event.CanRegisterAttendees));
				card.SetBinding (UpcomingEventCard.DisplayDateProperty, nameof (Event.DisplayDate));
				card.SetBinding (UpcomingEventCard.EventIdProperty, nameof (Event.Id));
				card.SetBinding (UpcomingEventCard.ImageProperty, nameof (Event.FeaturePhotoURL));
				card.SetBinding (UpcomingEventCard.IsPhysicalProperty, nameof (Event.IsPhysical));
				card.SetBinding (UpcomingEventCard.IsVirtualProperty, nameof (Event.IsVirtual));
				card.SetBinding (UpcomingEventCard.LocationProperty, nameof (Event.Location));
				// The source is the page, so this path reads the page's BindingContext, not the
				// Event item the card is bound to.
				card.SetBinding (UpcomingEventCard.RegisterForEventCommandProperty, new Binding ("BindingContext.NavigateToRegisterEvent", source: this));
				card.SetBinding (UpcomingEventCard.RegistrationCountProperty, nameof (Event.RegistrationCount));
				card.SetBinding (UpcomingEventCard.TagsProperty, nameof (Event.Tags));

				var tap = new TapGestureRecognizer ();
				tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.NavigateToEventDetailsCommand", source: this));
				// The tap sends the event's Id as the command parameter.
				tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, nameof (Event.Id));
				card.GestureRecognizers.Add (tap);

				// The card is wrapped in a ViewCell because cell-based lists expect each template
				// to return a Cell.
				return new ViewCell { View = card };
			});
		}
	}
}
