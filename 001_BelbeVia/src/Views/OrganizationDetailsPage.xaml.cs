/*
 * Builds the organization details screen entirely in code. A four-row root grid holds a scrolling
 * body, a top bar and a bottom action bar, and every element gets its data and commands by binding
 * to the page's BindingContext. The body places four tab content views in one grid cell and shows
 * whichever ones the view model flags as visible. A horizontal strip of tab buttons runs
 * view-model commands to change those flags, and the page itself only swaps the buttons' styles on
 * click. Styles and colors come from application-level resources, so those keys must exist before
 * the page is constructed.
 */
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Enums;
using BelbeVia.Partials;
using BelbeVia.ViewModels;
using FFImageLoading.Forms;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views {
    public partial class OrganizationDetailsPage : BaseContentPage {
        private OrganizationDetailsPage page;
        /// <summary>
        /// Each tab view wraps its control in a ScrollView, and its IsVisible is bound to its own
        /// view-model flag.
        /// </summary>
        private ContentView OrganizationOverviewTab;
        private ContentView OrganizationGalleryTab;
        private ContentView OrganizationEventsTab;
        private ContentView OrganizationContactTab;
        /// <summary>
        /// These are held so OnSelectedTabChanged can restyle all four buttons, and they are
        /// assigned in CreateBody before any click can reach the handler.
        /// </summary>
        private Button OverviewTabButton;
        private Button GalleryTabButton;
        private Button EventsTabButton;
        private Button ContactTabButton;

        public OrganizationDetailsPage() {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole visual tree once, from the constructor. The root rows are 60 for the
        /// top bar, Auto plus Star for the body, and 58 for the bottom bar. The finished grid goes
        /// into the base page's PageContentProperty rather than into Content.
        /// </summary>
        private void InitializeComponent() {
            page = this;
            Resources = new ResourceDictionary();
            Resources.Add("heightConverter", new HeightConverter());
            SetValue(IsCustomTitleProperty, true);

            var rootGrid = new Grid {
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 58 }
                }
            };

            rootGrid.Children.Add(CreateBody());
            rootGrid.Children.Add(CreateTopBar());
            rootGrid.Children.Add(CreateBottomBar());

            SetValue(PageContentProperty, rootGrid);
        }

        /// <summary>
        /// Spans root rows 1 and 2, so the header, tab strip and tab content share all space
        /// between the two bars. Inside, the rows are Auto for the header, 90 for the tab strip and
        /// Star for the tab content. Children are added out of row order, which works because each
        /// child's row is set explicitly.
        /// </summary>
        private View CreateBody() {
            var bodyStack = new StackLayout();
            Grid.SetRow(bodyStack, 1);
            Grid.SetRowSpan(bodyStack, 2);

            var bodyGrid = new Grid {
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 90 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // All four tab views sit in this grid's single row. Any view whose flag is true is
            // drawn in the same cell, so two true flags would overlap.
            var tabsGrid = new Grid {
                Padding = new Thickness(0, 0, 0, 0),
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };
            Grid.SetRow(tabsGrid, 2);

            var overview = new OrganizationOverview();
            // Commands bind with source: this and a "BindingContext." path, so they resolve
            // against the page's view model whatever the control's own context is. ModelProperty
            // uses a plain path, resolved against the BindingContext inherited through the
            // ContentView and ScrollView.
            overview.SetBinding(OrganizationOverview.LikeCommandProperty, new Binding("BindingContext.LikeCommand", source: this));
            overview.SetBinding(OrganizationOverview.ModelProperty, "OrganizationDetails");
            overview.SetBinding(OrganizationOverview.OpenSocialCommandProperty, new Binding("BindingContext.OpenSocialCommand", source: this));
            overview.SetBinding(OrganizationOverview.OpenWebsiteCommandProperty, new Binding("BindingContext.OpenWebsiteCommand", source: this));
            OrganizationOverviewTab = new ContentView { Content = new ScrollView { Content = overview } };
            OrganizationOverviewTab.SetBinding(VisualElement.IsVisibleProperty, "OrganizationOverviewTabVisible");
            tabsGrid.Children.Add(OrganizationOverviewTab);

            var gallery = new OrganizationGallery();
            gallery.SetBinding(OrganizationGallery.LikeCommandProperty, new Binding("BindingContext.LikeCommand", source: this));
            gallery.SetBinding(OrganizationGallery.ModelProperty, "OrganizationDetails");
            gallery.SetBinding(OrganizationGallery.OpenWebsiteCommandProperty, new Binding("BindingContext.OpenWebsiteCommand", source: this));
            OrganizationGalleryTab = new ContentView { Content = new ScrollView { Content = gallery } };
            OrganizationGalleryTab.SetBinding(VisualElement.IsVisibleProperty, "OrganizationGalleryTabVisible");
            tabsGrid.Children.Add(OrganizationGalleryTab);

            var events = new OrganizationEvents();
            events.SetBinding(OrganizationEvents.LikeCommandProperty, new Binding("BindingContext.LikeCommand", source: this));
            // The events tab is fed from OrganizationEventsModel rather than OrganizationDetails.
            events.SetBinding(OrganizationEvents.ModelProperty, "OrganizationEventsModel");
            events.SetBinding(OrganizationEvents.OpenWebsiteCommandProperty, new Binding("BindingContext.OpenWebsiteCommand", source: this));
            OrganizationEventsTab = new ContentView { Content = new ScrollView { Content = events } };
            OrganizationEventsTab.SetBinding(VisualElement.IsVisibleProperty, "OrganizationEventsTabVisible");
            tabsGrid.Children.Add(OrganizationEventsTab);

            var contact = new OrganizationContact();
            // Besides the shared model and commands, the contact tab binds Email, FirstName and
            // LastName values and the call, email, message and check-data commands from the view
            // model.
            contact.SetBinding(OrganizationContact.CallPhoneNumberCommandProperty, new Binding("BindingContext.CallPhoneNumberCommand", source: this));
            contact.SetBinding(OrganizationContact.CheckDataCommandProperty, new Binding("BindingContext.CheckDataCommand", source: this));
            contact.SetBinding(OrganizationContact.EmailProperty, new Binding("BindingContext.Email", source: this));
            contact.SetBinding(OrganizationContact.FirstNameProperty, new Binding("BindingContext.FirstName", source: this));
            contact.SetBinding(OrganizationContact.LastNameProperty, new Binding("BindingContext.LastName", source: this));
            contact.SetBinding(OrganizationContact.LikeCommandProperty, new Binding("BindingContext.LikeCommand", source: this));
            contact.SetBinding(OrganizationContact.ModelProperty, "OrganizationDetails");
            contact.SetBinding(OrganizationContact.OpenSocialCommandProperty, "OpenSocialCommand");
            contact.SetBinding(OrganizationContact.OpenWebsiteCommandProperty, new Binding("BindingContext.OpenWebsiteCommand", source: this));
            contact.SetBinding(OrganizationContact.SendEmailCommandProperty, new Binding("BindingContext.SendEmailCommand", source: this));
            contact.SetBinding(OrganizationContact.SendMessageCommandProperty, new Binding("BindingContext.SendMessageCommand", source: this));
            OrganizationContactTab = new ContentView { Content = new ScrollView { Content = contact } };
            OrganizationContactTab.SetBinding(VisualElement.IsVisibleProperty, "OrganizationContactTabVisible");
            tabsGrid.Children.Add(OrganizationContactTab);

            bodyGrid.Children.Add(tabsGrid);

            // The strip scrolls sideways because its content may exceed the screen width. Four
            // 100-wide buttons, 16 margin on each side, 16 trailing margin after Contact and three
            // default 6 spacings come to 400 + 32 + 16 + 18 = 466.
            var tabButtonsScroll = new ScrollView {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = ScrollOrientation.Horizontal
            };
            Grid.SetRow(tabButtonsScroll, 1);

            var tabButtonsStack = new StackLayout {
                Margin = new Thickness(16),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            // Overview starts with the active style and the other three with the inactive one.
            // After that, only OnSelectedTabChanged changes the styles.
            OverviewTabButton = CreateTabButton("OverviewTabButton", "Overview", "BindingContext.OverviewTabSelectedCommand", "TabButtonActiveStyle");
            tabButtonsStack.Children.Add(OverviewTabButton);

            GalleryTabButton = CreateTabButton("GalleryTabButton", "Gallery", "BindingContext.GalleryTabSelectedCommand", "TabButtonInactiveStyle");
            // The Gallery and Events button visibility bindings need source: this because each tab
            // button's BindingContext is its name string. Overview and Contact have no visibility
            // binding and stay shown.
            GalleryTabButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.GalleryTabButtonVisible", source: this));
            tabButtonsStack.Children.Add(GalleryTabButton);

            EventsTabButton = CreateTabButton("EventsTabButton", "Events", "BindingContext.EventsTabSelectedCommand", "TabButtonInactiveStyle");
            EventsTabButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.EventsTabButtonVisible", source: this));
            tabButtonsStack.Children.Add(EventsTabButton);

            ContactTabButton = CreateTabButton("ContactTabButton", "Contact", "BindingContext.ContactTabSelectedCommand", "TabButtonInactiveStyle");
            // Adds trailing space after the last button, on top of the stack's own 16 margin.
            ContactTabButton.Margin = new Thickness(0, 0, 16, 0);
            tabButtonsStack.Children.Add(ContactTabButton);

            tabButtonsScroll.Content = tabButtonsStack;
            bodyGrid.Children.Add(tabButtonsScroll);

            // Header in body row 0 with Auto height, so it grows with the name and address text.
            var header = new StackLayout {
                Padding = new Thickness(16),
                BackgroundColor = Color.FromHex("#1C2A3A"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(header, 0);

            var featurePhoto = new CachedImage { Aspect = Aspect.AspectFit };
            // CachedImage from FFImageLoading loads the feature photo, and AspectFit keeps the
            // whole image inside the 130 by 70 frame.
            featurePhoto.SetBinding(CachedImage.SourceProperty, "OrganizationDetails.FeaturePhoto");
            header.Children.Add(new Frame {
                Padding = new Thickness(0),
                CornerRadius = 8f,
                HasShadow = false,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 130,
                Content = featurePhoto
            });

            var nameLabel = new Label {
                Margin = new Thickness(0, 8),
                Style = GetResource<Style>("TitleLabelStyle"),
                TextColor = GetResource<Color>("neutral1Color")
            };
            nameLabel.SetBinding(Label.TextProperty, "OrganizationDetails.Name");
            header.Children.Add(nameLabel);

            var addressLabel = new Label { Style = GetResource<Style>("SmallTitleLabelStyle") };
            addressLabel.SetBinding(Label.TextProperty, "OrganizationDetails.AddressShortFormatted");
            header.Children.Add(addressLabel);

            bodyGrid.Children.Add(header);
            bodyStack.Children.Add(bodyGrid);
            return bodyStack;
        }

        /// <summary>
        /// Back and share controls share the single cell of this grid and are separated by their
        /// horizontal options, back at the start and share at the end.
        /// </summary>
        private View CreateTopBar() {
            var topBar = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(topBar, 0);

            var backStack = new StackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            backStack.GestureRecognizers.Add(backTap);
            // The icon text is a glyph code drawn through the IconStyle font; the margin keeps it
            // 16 from the left screen edge.
            backStack.Children.Add(CreateIconLabel("\uF053", new Thickness(16, 8, 0, 8)));
            topBar.Children.Add(backStack);

            var shareStack = new StackLayout { HorizontalOptions = LayoutOptions.End };
            // Share is shown only while OrganizationDetails.HasWebsite is true.
            shareStack.SetBinding(VisualElement.IsVisibleProperty, "OrganizationDetails.HasWebsite");
            var shareTap = new TapGestureRecognizer();
            shareTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShareCommand");
            shareStack.GestureRecognizers.Add(shareTap);
            shareStack.Children.Add(CreateIconLabel("\uF1E0", new Thickness(0, 8, 16, 8)));
            topBar.Children.Add(shareStack);

            return topBar;
        }

        /// <summary>
        /// Sits in the 58-high root row 3, centered horizontally and pinned to the bottom of the
        /// row.
        /// </summary>
        private View CreateBottomBar() {
            var bottomBar = new StackLayout {
                Margin = new Thickness(16, 8, 16, 2),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(bottomBar, 3);

            // The custom primary button gets its style type and caption once, and only its command
            // is bound.
            var websiteButton = new CmPrimaryButton();
            websiteButton.SetValue(CmPrimaryButton.ButtonStyleProperty, ButtonType.PrimaryDefault);
            websiteButton.SetBinding(CmPrimaryButton.CommandProperty, "OpenWebsiteCommand");
            websiteButton.SetValue(CmPrimaryButton.TextProperty, "VISIT WEBSITE");
            bottomBar.Children.Add(websiteButton);

            var likeButton = new Button {
                FontFamily = "fa_light",
                MinimumWidthRequest = 70,
                Style = GetResource<Style>("PrimaryButtonStyle"),
                Text = "\uF004",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.StartAndExpand,
                WidthRequest = 70
            };
            likeButton.SetBinding(Button.CommandProperty, "LikeCommand");
            // While the bound Liked value matches "True", the trigger switches the same glyph from
            // the fa_light font family to fa_solid. When the condition stops holding, the trigger
            // restores fa_light.
            likeButton.Triggers.Add(new DataTrigger(typeof(Button)) {
                Binding = new Binding("OrganizationDetails.Liked"),
                Value = "True",
                Setters = { new Setter { Property = Button.FontFamilyProperty, Value = "fa_solid" } }
            });
            bottomBar.Children.Add(likeButton);

            return bottomBar;
        }

        /// <summary>
        /// Setting BindingContext to the name string cuts the button off from the page's view
        /// model. That is why commandPath must start with "BindingContext." and be resolved with
        /// source: this. Clicked is hooked separately from Command so the page can restyle the
        /// buttons itself.
        /// </summary>
        private Button CreateTabButton(string name, string text, string commandPath, string styleKey) {
            var button = new Button {
                Padding = new Thickness(15),
                BindingContext = name,
                MinimumWidthRequest = 100,
                Style = GetResource<Style>(styleKey),
                Text = text,
                WidthRequest = 100
            };
            button.Clicked += OnSelectedTabChanged;
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: this));
            return button;
        }

        /// <summary>
        /// Gives the tapped tab button the active style and the other three the inactive one.
        /// </summary>
        private void OnSelectedTabChanged(object sender, System.EventArgs e) {
            // Matches by reference against sender, so tapping Events makes only Events active and
            // the other three inactive. Hidden buttons are restyled too.
            foreach (var button in new[] { OverviewTabButton, GalleryTabButton, EventsTabButton, ContactTabButton })
                button.Style = GetResource<Style>(button == sender ? "TabButtonActiveStyle" : "TabButtonInactiveStyle");
        }

        /// <summary>
        /// Static because it reads only application resources, not page state.
        /// </summary>
        private static Label CreateIconLabel(string icon, Thickness margin) {
            return new Label {
                Margin = margin,
                FontSize = 24,
                Style = GetResource<Style>("IconStyle"),
                Text = icon,
                TextColor = GetResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Looks only in Application.Current.Resources, so page-level entries such as
        /// heightConverter are not found here. A missing key throws when the indexer is read, which
        /// happens during construction. An entry of another type fails the cast, and Color values
        /// must be stored as Color to unbox.
        /// </summary>
        private static T GetResource<T>(string key) {
            return (T)Application.Current.Resources[key];
        }
    }
}
