/*
 * Builds the Events page in code: a two-row grid where a refresh view spans both rows beneath a
 * 60-unit navigation bar drawn on top, around a collection of interest groups whose header holds
 * the featured event and the upcoming and past strips. Every binding is a path resolved against
 * the page's binding context, so the view model must expose those names.
 */
using BelbeVia.Common;
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views {
    public partial class EventsPage : BaseContentPage {

        /// <summary>
        /// The header's top padding of 60 equals the nav bar row height, so the first item starts
        /// below the overlaid bar; the bar is added after the refresh view so it draws above it.
        /// </summary>
        private void InitializeComponent() {
            Resources = new ResourceDictionary {
                { "heightConverter", new HeightConverter() },
                { "inverter", new NegateBooleanConverter() }
            };

            SetValue(BaseContentPage.IsCustomTitleProperty, true);
            SetValue(BaseContentPage.NavBarBackgroundProperty, CreateHeaderGradient());

            var titleLabel = new Label {
                HorizontalOptions = LayoutOptions.Center,
                Text = "Events",
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center
            };
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallTitleLabelStyle");
            SetValue(BaseContentPage.TitleViewProperty, titleLabel);

            var contentGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Header of the list: featured event, upcoming and past events
            var headerLayout = new StackLayout {
                Padding = new Thickness(0, 60, 0, 0)
            };

            var featuredLabel = new Label {
                Margin = new Thickness(16, 16, 16, 8),
                Text = "Featured"
            };
            featuredLabel.SetBinding(VisualElement.IsVisibleProperty, "HasFeaturedEvent");
            featuredLabel.SetDynamicResource(VisualElement.StyleProperty, "Heading2LabelStyle");
            featuredLabel.SetDynamicResource(Label.TextColorProperty, "neutral1Color");
            headerLayout.Children.Add(featuredLabel);

            var featuredEventCard = new FeaturedEventCard {
                HeightRequest = 350
            };
            featuredEventCard.SetBinding(FeaturedEventCard.NameProperty, "FeaturedEvent.Title");
            featuredEventCard.SetBinding(FeaturedEventCard.CanRegisterProperty, "FeaturedEvent.CanRegisterAttendees");
            featuredEventCard.SetBinding(FeaturedEventCard.DisplayDateProperty, "FeaturedEvent.DisplayDate");
            featuredEventCard.SetBinding(FeaturedEventCard.EventIdProperty, "FeaturedEvent.Id");
            featuredEventCard.SetBinding(FeaturedEventCard.ImageProperty, "FeaturedEvent.FeaturePhotoURL");
            featuredEventCard.SetBinding(FeaturedEventCard.IsPhysicalProperty, "FeaturedEvent.IsPhysical");
            featuredEventCard.SetBinding(FeaturedEventCard.IsVirtualProperty, "FeaturedEvent.IsVirtual");
            featuredEventCard.SetBinding(VisualElement.IsVisibleProperty, "HasFeaturedEvent");
            featuredEventCard.SetBinding(FeaturedEventCard.LocationProperty, "FeaturedEvent.Location");
            featuredEventCard.SetBinding(FeaturedEventCard.RegisterForEventCommandProperty, "NavigateToRegisterEvent");
            featuredEventCard.SetBinding(FeaturedEventCard.RegistrationCountProperty, "FeaturedEvent.RegistrationCount");
            featuredEventCard.SetBinding(FeaturedEventCard.TagsProperty, "FeaturedEvent.Tags");

            var featuredEventTap = new TapGestureRecognizer();
            featuredEventTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NavigateToEventDetailsCommand", source: this));
            featuredEventTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "FeaturedEvent.Id");
            featuredEventCard.GestureRecognizers.Add(featuredEventTap);
            headerLayout.Children.Add(featuredEventCard);

            headerLayout.Children.Add(CreateSectionHeader("Upcoming", "HasUpcomingEvents", "ViewAllUpcomingEventsCommand"));
            headerLayout.Children.Add(CreateEventsRow("HasUpcomingEvents", "UpcomingEvents",
                CreateUpcomingEventTemplate()));

            headerLayout.Children.Add(CreateSectionHeader("Past", "HasPastEvents", "ViewAllPastEventsCommand"));
            headerLayout.Children.Add(CreateEventsRow("HasPastEvents", "PastEvents",
                CreatePastEventTemplate()));

            var eventsCollection = new CollectionView {
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 8 },
                Header = headerLayout
            };
            eventsCollection.SetBinding(ItemsView.ItemsSourceProperty, "InterestGroups");

            var refreshView = new RefreshView {
                Content = eventsCollection
            };
            Grid.SetRowSpan(refreshView, 2);
            refreshView.SetBinding(RefreshView.CommandProperty, "ReloadCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "ShowLoader");
            contentGrid.Children.Add(refreshView);

            // Navigation bar with logo and title
            var navBarGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = 60 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 60 }
                },
                Background = CreateHeaderGradient()
            };
            Grid.SetRow(navBarGrid, 0);

            var logoImage = new CachedImage {
                Margin = new Thickness(16, 10, 10, 0),
                HeightRequest = 40
            };
            var themedLogo = new ThemedResource { Path = "secondary_logo_white.png" };
            logoImage.Source = (ImageSource)((IMarkupExtension)themedLogo).ProvideValue(null);
            navBarGrid.Children.Add(logoImage);

            var navBarTitle = new Label {
                Margin = new Thickness(60, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Events",
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumnSpan(navBarTitle, 3);
            navBarTitle.SetDynamicResource(VisualElement.StyleProperty, "SmallTitleLabelStyle");
            navBarGrid.Children.Add(navBarTitle);

            contentGrid.Children.Add(navBarGrid);

            SetValue(BaseContentPage.PageContentProperty, contentGrid);
        }

        /// <summary>
        /// Vertical gradient from opaque black to black at alpha AA; a fresh brush is made on each
        /// call and used for both the page and the bar.
        /// </summary>
        private static LinearGradientBrush CreateHeaderGradient() {
            return new LinearGradientBrush {
                EndPoint = new Point(0, 1),
                GradientStops = {
                    new GradientStop { Offset = 0f, Color = Color.FromHex("#FF000000") },
                    new GradientStop { Offset = 1f, Color = Color.FromHex("#AA000000") }
                }
            };
        }

        /// <summary>
        /// Visibility is bound on the whole row, so the title and View All button hide together.
        /// </summary>
        private static StackLayout CreateSectionHeader(string title, string visibilityPath, string viewAllCommandPath) {
            var sectionHeader = new StackLayout {
                Margin = new Thickness(16, 30, 16, 8),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            sectionHeader.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

            var sectionLabel = new Label {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = title
            };
            sectionLabel.SetDynamicResource(VisualElement.StyleProperty, "Heading2LabelStyle");
            sectionLabel.SetDynamicResource(Label.TextColorProperty, "neutral1Color");
            sectionHeader.Children.Add(sectionLabel);

            var viewAllButton = new CmFrameButton();
            viewAllButton.SetValue(CmFrameButton.BackColorProperty, "#4F2619");
            viewAllButton.SetBinding(CmFrameButton.CommandProperty, viewAllCommandPath);
            viewAllButton.SetValue(CmFrameButton.LeftIconProperty, "\uF04B");
            viewAllButton.SetValue(CmFrameButton.TextProperty, "View All");
            sectionHeader.Children.Add(viewAllButton);

            return sectionHeader;
        }

        /// <summary>
        /// Items come from eventsPath through BindableLayout, and the strip shows only while
        /// visibilityPath is true.
        /// </summary>
        private static ScrollView CreateEventsRow(string visibilityPath, string eventsPath, DataTemplate itemTemplate) {
            var eventsLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 16
            };
            eventsLayout.SetBinding(BindableLayout.ItemsSourceProperty, eventsPath);
            BindableLayout.SetItemTemplate(eventsLayout, itemTemplate);

            var eventsScroll = new ScrollView {
                Padding = new Thickness(16, 0),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal,
                Content = eventsLayout
            };
            eventsScroll.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

            return eventsScroll;
        }
    }
}
