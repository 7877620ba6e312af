/*
 * Builds the item template that shows each past event as a 270-wide card bound to that event's
 * fields, with a tap that passes the event's Id to the page view model's navigation command.
 */
using BelbeVia.Controls;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Prism.AppModel;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class EventsPage : BaseContentPage
    {
        private DataTemplate CreatePastEventTemplate()
        {
            // The factory runs for each item the template renders, so every card gets its own
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                var card = new PastEventCard();
                card.SetBinding(PastEventCard.NameProperty, nameof(Event.Title));
                card.SetBinding(PastEventCard.ImageProperty, nameof(Event.FeaturePhotoURL));
                card.SetBinding(PastEventCard.IsPhysicalProperty, nameof(Event.IsPhysical));
                card.SetBinding(PastEventCard.IsVirtualProperty, nameof(Event.IsVirtual));
                card.SetBinding(PastEventCard.LocationProperty, nameof(Event.Location));
                card.SetBinding(PastEventCard.TagsProperty, nameof(Event.Tags));
                card.WidthRequest = 270;

                var tapGesture = new TapGestureRecognizer();
                // Sourcing from the page reaches the page's view model, because the card's own
                // context is the event item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.NavigateToEventDetailsCommand", source: this));
                // The parameter path resolves against the tapped event.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, nameof(Event.Id));
                card.GestureRecognizers.Add(tapGesture);

                return card;
            });
        }
    }
}
