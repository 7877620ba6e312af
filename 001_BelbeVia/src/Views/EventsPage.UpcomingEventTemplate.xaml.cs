/*
 * Builds the item template for upcoming events as UpcomingEventCard views whose display properties
 * bind to the item's Event fields, while the register and details commands come from the page's
 * own BindingContext.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class EventsPage : BaseContentPage
    {
        private DataTemplate CreateUpcomingEventTemplate()
        {
            // The factory runs once for each item shown, so each card gets its own bindings and
            // tap recognizer, and relative paths resolve against that item's Event.
            return new DataTemplate(() =>
            {
                var card = new UpcomingEventCard();
                card.SetBinding(UpcomingEventCard.NameProperty, nameof(Event.Title));
                card.SetBinding(UpcomingEventCard.CanRegisterProperty, nameof(Event.CanRegisterAttendees));
                card.SetBinding(UpcomingEventCard.DisplayDateProperty, nameof(Event.DisplayDate));
                card.SetBinding(UpcomingEventCard.EventIdProperty, nameof(Event.Id));
                card.SetBinding(UpcomingEventCard.ImageProperty, nameof(Event.FeaturePhotoURL));
                card.SetBinding(UpcomingEventCard.IsPhysicalProperty, nameof(Event.IsPhysical));
                card.SetBinding(UpcomingEventCard.IsVirtualProperty, nameof(Event.IsVirtual));
                card.SetBinding(UpcomingEventCard.LocationProperty, nameof(Event.Location));
                // Setting source to the page makes this path resolve against the page's view
                // model, not the item.
                card.SetBinding(UpcomingEventCard.RegisterForEventCommandProperty,
                    new Binding("BindingContext.NavigateToRegisterEvent", source: this));
                card.SetBinding(UpcomingEventCard.RegistrationCountProperty, nameof(Event.RegistrationCount));
                card.SetBinding(UpcomingEventCard.TagsProperty, nameof(Event.Tags));
                card.WidthRequest = 270d;

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToEventDetailsCommand", source: this));
                // Each tap passes the tapped event's Id to the details command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(Event.Id));
                card.GestureRecognizers.Add(tapGesture);

                return card;
            });
        }
    }
}
