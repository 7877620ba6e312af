/*
 * Builds the events tab body in code: a pull-to-refresh scrolling column with interest groups, a
 * featured event card, and horizontal lists of upcoming and past events. Each view gets its data
 * through bindings that resolve by name at runtime against the inherited BindingContext, so that
 * context must expose the EventTabPageViewModel members named here. Dotted paths such as
 * "FeaturedEvent.Title" read from the featured event object. Section visibility comes from the
 * Has* flags rather than from list counts, so the view model must keep those flags in step with
 * its collections.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BelbeVia.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Sharpnado.Tabs;
using Xamarin.Essentials;
using Sharpnado.Shadows;
using BelbeVia.Models.Ui;
using BelbeVia.Common.Models.Responses;
using Event = BelbeVia.Models.Ui.Event;
using BelbeVia.Common.Constants;

namespace BelbeVia.Views
{
    public partial class EventsPage : BaseContentPage
    {
        /// <summary>
        /// Builds a new, independent view tree on every call and keeps no references in fields, so
        /// later code can reach these views only through their bindings.
        /// </summary>
        private View CreateEventsContent()
        {
            var interestGroupsView = new CollectionView { ItemsLayout = LinearItemsLayout.Horizontal };
            // nameof only ties the member name to the view model at compile time. The binding
            // itself is still looked up by that name on whatever object is the BindingContext.
            interestGroupsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(EventTabPageViewModel.InterestGroups));

            var featuredHeader = new Label { Text = "Featured event", FontAttributes = FontAttributes.Bold };
            // The header and the card shown below share HasFeaturedEvent, so they appear and
            // disappear together.
            featuredHeader.SetBinding(VisualElement.IsVisibleProperty, nameof(EventTabPageViewModel.HasFeaturedEvent));

            var featuredTitle = new Label { FontAttributes = FontAttributes.Bold };
            // The compiler does not check string paths like this one. If FeaturedEvent is null,
            // the binding shows the property's default value instead of throwing.
            featuredTitle.SetBinding(Label.TextProperty, "FeaturedEvent.Title");

            var featuredDate = new Label();
            featuredDate.SetBinding(Label.TextProperty, "FeaturedEvent.DisplayDate");

            var featuredImage = new Image { Aspect = Aspect.AspectFill, HeightRequest = 180 };
            featuredImage.SetBinding(Image.SourceProperty, "FeaturedEvent.FeaturePhotoURL");

            var physicalLabel = new Label { Text = "In person" };
            // The in-person and online labels are bound separately. Both can show if both flags
            // are true, and neither shows if both are false.
            physicalLabel.SetBinding(VisualElement.IsVisibleProperty, "FeaturedEvent.IsPhysical");

            var virtualLabel = new Label { Text = "Online" };
            virtualLabel.SetBinding(VisualElement.IsVisibleProperty, "FeaturedEvent.IsVirtual");

            var featuredLocation = new Label();
            featuredLocation.SetBinding(Label.TextProperty, "FeaturedEvent.Location");

            var registerButton = new Button { Text = "Register" };
            registerButton.SetBinding(VisualElement.IsVisibleProperty, "FeaturedEvent.CanRegisterAttendees");
            // When tapped, the command receives the featured event's Id from the parameter binding
            // below it. The button is visible only while CanRegisterAttendees is true.
            registerButton.SetBinding(Button.CommandProperty, nameof(EventTabPageViewModel.NavigateToRegisterEvent));
            registerButton.SetBinding(Button.CommandParameterProperty, "FeaturedEvent.Id");

            var registrationCount = new Label();
            // The "{0}" format only turns the count into text, so a count of 12 displays as "12".
            registrationCount.SetBinding(Label.TextProperty, "FeaturedEvent.RegistrationCount", stringFormat: "{0}");

            var tagsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            // Setting the bindable layout's item source makes the layout generate one child per
            // entry in the featured event's Tags.
            tagsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "FeaturedEvent.Tags");

            var featuredCard = new StackLayout
            {
                Children =
                {
                    featuredImage,
                    featuredTitle,
                    featuredDate,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { physicalLabel, virtualLabel } },
                    featuredLocation,
                    tagsLayout,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { registrationCount, registerButton } }
                }
            };
            featuredCard.SetBinding(VisualElement.IsVisibleProperty, nameof(EventTabPageViewModel.HasFeaturedEvent));

            var viewAllUpcomingButton = new Button { Text = "View all" };
            viewAllUpcomingButton.SetBinding(Button.CommandProperty, nameof(EventTabPageViewModel.ViewAllUpcomingEventsCommand));

            var upcomingHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label { Text = "Upcoming events", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand },
                    viewAllUpcomingButton
                }
            };
            // The header and the upcoming list both use HasUpcomingEvents, so the "View all"
            // button hides along with the list.
            upcomingHeader.SetBinding(VisualElement.IsVisibleProperty, nameof(EventTabPageViewModel.HasUpcomingEvents));

            var upcomingEventsView = new CollectionView { ItemsLayout = LinearItemsLayout.Horizontal };
            upcomingEventsView.SetBinding(VisualElement.IsVisibleProperty, nameof(EventTabPageViewModel.HasUpcomingEvents));
            upcomingEventsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(EventTabPageViewModel.UpcomingEvents));

            var viewAllPastButton = new Button { Text = "View all" };
            viewAllPastButton.SetBinding(Button.CommandProperty, nameof(EventTabPageViewModel.ViewAllPastEventsCommand));

            var pastHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label { Text = "Past events", FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.StartAndExpand },
                    viewAllPastButton
                }
            };
            // Past events follow the same pattern as upcoming events, but with their own flag,
            // list and command.
            pastHeader.SetBinding(VisualElement.IsVisibleProperty, nameof(EventTabPageViewModel.HasPastEvents));

            var pastEventsView = new CollectionView { ItemsLayout = LinearItemsLayout.Horizontal };
            pastEventsView.SetBinding(VisualElement.IsVisibleProperty, nameof(EventTabPageViewModel.HasPastEvents));
            pastEventsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(EventTabPageViewModel.PastEvents));

            // The order of these children sets the top-to-bottom order on screen.
            var refreshView = new RefreshView
            {
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            interestGroupsView,
                            featuredHeader,
                            featuredCard,
                            upcomingHeader,
                            upcomingEventsView,
                            pastHeader,
                            pastEventsView
                        }
                    }
                }
            };
            refreshView.SetBinding(RefreshView.CommandProperty, nameof(EventTabPageViewModel.ReloadCommand));
            // For RefreshView, IsRefreshing binds two-way by default. A pull sets ShowLoader to
            // true and runs ReloadCommand, and the spinner stays visible until the view model sets
            // ShowLoader back to false.
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, nameof(EventTabPageViewModel.ShowLoader));

            return refreshView;
        }
    }
}
