/*
 * Builds the stories page's visual tree in code and binds it to property paths on the page's
 * binding context. A two-row grid holds a stories list that fills both rows, with a 60-unit title
 * bar laid over the top row. The list header holds a spacer, a search bar and an ordering bar. The
 * title bar holds a logo or back button, a centred title, and add, open-search and close-search
 * icons. One shared negating converter lets paired controls show or hide in opposite states of
 * IsSearchOn and IsRelatedStories. Colours and styles come from GetResource, so the page
 * dictionary must be created before any lookup.
 */
using BelbeVia.Common;
using BelbeVia.Converters;
using BelbeVia.Infrastructure;
using BelbeVia.ViewModels;
using BelbeVia.Views;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
	public partial class StoriesPage : BaseContentPage
	{
		/// <summary>
		/// Must run before the binding context is used, because every binding is declared here by
		/// path string. Renaming IsSearchOn, IsRelatedStories, Stories or any of the command
		/// properties on the binding context breaks these bindings without a compile error.
		/// </summary>
		private void InitializeComponent ()
		{
			// One converter instance is shared by every inverted binding below and is also
			// published as the "inverter" page resource.
			var inverter = new NegateBooleanConverter ();

			var searchIcon = new Label ();
			searchEntry = new Entry ();
			addStoryBtn = new Label ();

			// Reuses a name scope already attached to the page if there is one, so the registered
			// names join it instead of replacing it.
			var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope (this) ?? new Xamarin.Forms.Internals.NameScope ();
			Xamarin.Forms.Internals.NameScope.SetNameScope (this, nameScope);
			nameScope.RegisterName ("page", this);
			if (StyleId == null)
				StyleId = "page";
			nameScope.RegisterName ("searchEntry", searchEntry);
			if (searchEntry.StyleId == null)
				searchEntry.StyleId = "searchEntry";
			nameScope.RegisterName ("addStoryBtn", addStoryBtn);
			if (addStoryBtn.StyleId == null)
				addStoryBtn.StyleId = "addStoryBtn";
			page = this;

			// Replaces any existing page dictionary, which leaves only "inverter" in it, so
			// GetResource falls through to the application dictionary for every colour and style
			// key.
			Resources = new ResourceDictionary ();
			Resources.Add ("inverter", inverter);
			SetValue (BaseContentPage.IsCustomTitleProperty, true);

			var pageGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength (60) },
					new RowDefinition { Height = GridLength.Star }
				}
			};

			// The element-and-template recycling strategy reuses cells and their templates while
			// scrolling.
			var storiesList = new ListView (ListViewCachingStrategy.RecycleElementAndDataTemplate)
			{
				BackgroundColor = GetResource<Color> ("blackColor"),
				HasUnevenRows = true,
				SelectionMode = ListViewSelectionMode.None,
				SeparatorVisibility = SeparatorVisibility.None
			};
			// Spanning both rows puts the list under the title bar, which is added to the same
			// grid later and is drawn over it. The 60-high spacer in the header keeps the first
			// content from starting beneath that bar.
			Grid.SetRowSpan (storiesList, 2);
			// Pull-to-refresh is switched off while search mode is on and back on when it ends.
			storiesList.SetBinding (ListView.IsPullToRefreshEnabledProperty, new Binding ("IsSearchOn", converter: inverter));
			storiesList.SetBinding (ListView.IsRefreshingProperty, "ShowLoader");
			storiesList.ItemAppearing += ListView_ItemAppearing;
			storiesList.SetBinding (ListView.ItemsSourceProperty, "Stories");
			storiesList.SetBinding (ListView.RefreshCommandProperty, "ReloadCommand");

			var listHeader = new StackLayout ();
			// This height matches the 60-unit first row, so header content starts just below the
			// title bar.
			listHeader.Children.Add (new StackLayout { HeightRequest = 60 });

			var searchBar = new StackLayout
			{
				Margin = new Thickness (16, 0, 0, 16),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal
			};
			// The search bar and the ordering bar are both shown only while IsSearchOn is true.
			searchBar.SetBinding (IsVisibleProperty, "IsSearchOn");

			var searchFrame = new Frame
			{
				Padding = new Thickness (0),
				BackgroundColor = GetResource<Color> ("neutral10Color"),
				CornerRadius = 20f,
				HasShadow = false,
				HeightRequest = 40,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsClippedToBounds = true
			};

			var searchContent = new StackLayout
			{
				Margin = new Thickness (12, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};

			searchIcon.Style = GetResource<Style> ("IconStyle");
			searchIcon.Text = "\uF002";
			searchIcon.TextColor = GetResource<Color> ("neutral1Color");
			searchIcon.VerticalOptions = LayoutOptions.Center;
			searchContent.Children.Add (searchIcon);

			searchEntry.BackgroundColor = Color.Transparent;
			searchEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
			searchEntry.Placeholder = "Search stories";
			searchEntry.PlaceholderColor = GetResource<Color> ("neutral4Color");
			searchEntry.SetBinding (Entry.TextProperty, "SearchText");
			searchEntry.TextColor = GetResource<Color> ("neutral1Color");
			searchContent.Children.Add (searchEntry);

			searchFrame.Content = searchContent;
			searchBar.Children.Add (searchFrame);

			var searchLabel = new Label
			{
				Padding = new Thickness (8, 2),
				Style = GetResource<Style> ("AssistiveTextLabelStyle"),
				Text = "Search",
				VerticalOptions = LayoutOptions.Center
			};
			var searchTap = new TapGestureRecognizer ();
			// Tapping the label runs SearchStoriesCommand. Text typed in the entry reaches
			// SearchText through the binding on the entry, without any tap.
			searchTap.SetBinding (TapGestureRecognizer.CommandProperty, "SearchStoriesCommand");
			searchLabel.GestureRecognizers.Add (searchTap);
			searchBar.Children.Add (searchLabel);
			listHeader.Children.Add (searchBar);

			var orderingBar = new StackLayout
			{
				Margin = new Thickness (8, 0, 8, 16),
				Orientation = StackOrientation.Horizontal,
				Spacing = 0
			};
			orderingBar.SetBinding (IsVisibleProperty, "IsSearchOn");
			var orderingTap = new TapGestureRecognizer ();
			orderingTap.SetBinding (TapGestureRecognizer.CommandProperty, "SetOrderingCommand");
			orderingBar.GestureRecognizers.Add (orderingTap);

			var orderingIcon = new Label
			{
				FontFamily = "fa_light",
				FontSize = 17,
				Text = "\uF883",
				TextColor = GetResource<Color> ("neutral1Color")
			};
			orderingBar.Children.Add (orderingIcon);

			var orderingLabel = new Label
			{
				Margin = new Thickness (8, 0),
				Style = GetResource<Style> ("AssistiveTextLabelStyle"),
				TextColor = GetResource<Color> ("neutral1Color"),
				VerticalOptions = LayoutOptions.Center
			};
			orderingLabel.SetBinding (Label.TextProperty, "CurrentOrdering");
			orderingBar.Children.Add (orderingLabel);
			listHeader.Children.Add (orderingBar);

			storiesList.Header = listHeader;

			var storyTemplate = CreateStoryItemTemplate ();
			storiesList.ItemTemplate = storyTemplate;
			pageGrid.Children.Add (storiesList);

			var titleBar = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength (60) },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};
			Grid.SetRow (titleBar, 0);

			// With the default start point and an end point of (0, 1), the gradient runs top to
			// bottom, from opaque black to a translucent black.
			var titleBackground = new LinearGradientBrush { EndPoint = new Point (0, 1) };
			titleBackground.GradientStops.Add (new GradientStop { Offset = 0f, Color = new Color (0, 0, 0, 1) });
			titleBackground.GradientStops.Add (new GradientStop { Offset = 1f, Color = new Color (0, 0, 0, 0.6666666865348816) });
			titleBar.Background = titleBackground;

			var logo = new CachedImage
			{
				Margin = new Thickness (16, 10, 10, 0),
				HeightRequest = 40
			};
			// The logo and the back button bind to the same flag with opposite senses, so only one
			// of them is visible at a time.
			logo.SetBinding (IsVisibleProperty, new Binding ("IsRelatedStories", converter: inverter));
			// Calls the markup extension by hand with no service provider and casts its result to
			// an image source.
			logo.Source = (ImageSource)((IMarkupExtension)new ThemedResource { Path = "secondary_logo_white.png" }).ProvideValue (null);
			titleBar.Children.Add (logo);

			var backButton = new Label
			{
				Margin = new Thickness (16, 8, 0, 8),
				FontSize = 24,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			backButton.SetBinding (IsVisibleProperty, "IsRelatedStories");
			backButton.Style = GetResource<Style> ("IconStyle");
			backButton.Text = "\uF053";
			backButton.TextColor = GetResource<Color> ("neutral1Color");
			backButton.VerticalOptions = LayoutOptions.CenterAndExpand;
			backButton.VerticalTextAlignment = TextAlignment.Center;
			var backTap = new TapGestureRecognizer ();
			backTap.SetBinding (TapGestureRecognizer.CommandProperty, "GoBackCommand");
			backButton.GestureRecognizers.Add (backTap);
			titleBar.Children.Add (backButton);

			var titleLabel = new Label
			{
				Margin = new Thickness (60, 0),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center
			};
			// Spanning all three columns, with a 60-unit margin on each side, centres the title
			// across the full bar whatever the first and third columns hold.
			Grid.SetColumnSpan (titleLabel, 3);
			titleLabel.SetBinding (IsVisibleProperty, new Binding ("IsRelatedStories", converter: inverter));
			titleLabel.Style = GetResource<Style> ("SmallTitleLabelStyle");
			titleLabel.Text = "Stories";
			titleLabel.TextTransform = TextTransform.Uppercase;
			titleLabel.VerticalOptions = LayoutOptions.Center;
			titleBar.Children.Add (titleLabel);

			var actions = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn (actions, 2);
			// The whole action group is hidden while related stories are shown, which leaves only
			// the back button in the bar.
			actions.SetBinding (IsVisibleProperty, new Binding ("IsRelatedStories", converter: inverter));

			addStoryBtn.Margin = new Thickness (8, 0, 12, 0);
			addStoryBtn.FontFamily = "fa_light";
			addStoryBtn.FontSize = 24;
			// The add button is hidden during search, so in search mode the action group shows
			// only the close button.
			addStoryBtn.SetBinding (IsVisibleProperty, new Binding ("IsSearchOn", converter: inverter));
			addStoryBtn.Text = "\uF055";
			addStoryBtn.TextColor = GetResource<Color> ("neutral1Color");
			addStoryBtn.VerticalOptions = LayoutOptions.Center;
			var addStoryTap = new TapGestureRecognizer ();
			addStoryTap.SetBinding (TapGestureRecognizer.CommandProperty, "AddStoryCommand");
			addStoryBtn.GestureRecognizers.Add (addStoryTap);
			actions.Children.Add (addStoryBtn);

			var openSearchButton = new Label
			{
				Padding = new Thickness (8, 0, 12, 0),
				FontFamily = "fa_light",
				FontSize = 24
			};
			openSearchButton.SetBinding (IsVisibleProperty, new Binding ("IsSearchOn", converter: inverter));
			openSearchButton.Text = "\uF002";
			openSearchButton.TextColor = GetResource<Color> ("neutral1Color");
			openSearchButton.VerticalOptions = LayoutOptions.Center;
			var openSearchTap = new TapGestureRecognizer ();
			openSearchTap.SetBinding (TapGestureRecognizer.CommandProperty, "ToggleSearchCommand");
			// A tap both runs the bound command and raises ToggleSearchTapped. The open and close
			// buttons share that handler, and their opposite visibility bindings mean exactly one
			// of them is shown.
			openSearchTap.Tapped += ToggleSearchTapped;
			openSearchButton.GestureRecognizers.Add (openSearchTap);
			actions.Children.Add (openSearchButton);

			var closeSearchButton = new Label
			{
				Padding = new Thickness (8, 0, 12, 0),
				FontFamily = "fa_light",
				FontSize = 24
			};
			closeSearchButton.SetBinding (IsVisibleProperty, "IsSearchOn");
			closeSearchButton.Text = "\uF00D";
			closeSearchButton.TextColor = GetResource<Color> ("neutral1Color");
			closeSearchButton.VerticalOptions = LayoutOptions.Center;
			var closeSearchTap = new TapGestureRecognizer ();
			closeSearchTap.SetBinding (TapGestureRecognizer.CommandProperty, "ToggleSearchCommand");
			closeSearchTap.Tapped += ToggleSearchTapped;
			closeSearchButton.GestureRecognizers.Add (closeSearchTap);
			actions.Children.Add (closeSearchButton);

			titleBar.Children.Add (actions);
			pageGrid.Children.Add (titleBar);

			// The grid is passed through the base page's PageContentProperty rather than through
			// Content.
			SetValue (BaseContentPage.PageContentProperty, pageGrid);
		}

		/// <summary>
		/// Looks in the page dictionary first and then in the application dictionary. A key found
		/// in neither makes the application dictionary indexer throw. A value of the wrong type
		/// makes the cast throw. For example, "blackColor" is not in the page dictionary, so it is
		/// read from the application dictionary and cast to Color.
		/// </summary>
		private T GetResource<T> (string key)
		{
			if (Resources != null && Resources.TryGetValue (key, out var value))
				return (T)value;
			return (T)Application.Current.Resources[key];
		}
	}
}
