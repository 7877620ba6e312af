/*
 * Builds the challenge list screen in code rather than from markup: a list that fills the screen
 * under a fixed top bar holding a logo. The list's header switches between two groups, depending
 * on the bound IsSearchOn flag. When it is false, the header shows the Fresh and My Challenges
 * tabs and the newest-challenge card. When it is true, it shows the search and ordering rows
 * instead. Every value and command is bound by name against the inherited BindingContext, except
 * the tab taps and the card height, which bind through the nearest ancestor Page. Local Resources
 * must be filled before any FindResource call, because those lookups check this dictionary first.
 */
using BelbeVia.Common;
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Resources;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class AllChallengesView : ContentView
    {
        /// <summary>
        /// Children of a Grid are layered in insertion order, so the top bar is added after the
        /// list and draws over it. The list spans both rows, and its header is padded 60 to start
        /// below the bar.
        /// </summary>
        private void InitializeComponent()
        {
            var inverter = new NegateBooleanConverter();
            Resources = new ResourceDictionary
            {
                { "heightConverter", new HeightConverter() },
                { "inverter", inverter }
            };

            var rootGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var challengesList = new ListView
            {
                BackgroundColor = FindResource<Color>("blackColor"),
                HasUnevenRows = true,
                HeightRequest = 10000,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRowSpan(challengesList, 2);
            challengesList.SetBinding(ListView.IsPullToRefreshEnabledProperty, new Binding("IsSearchOn", converter: inverter));
            challengesList.SetBinding(ListView.IsRefreshingProperty, "ShowLoader");
            challengesList.SetBinding(ListView.ItemsSourceProperty, "ShownChallenges");
            challengesList.SetBinding(ListView.RefreshCommandProperty, "ReloadCommand");
            challengesList.Header = CreateHeader(inverter);
            challengesList.ItemAppearing += ListView_ItemAppearing;

            var itemTemplate = CreateChallengeItemTemplate();
            challengesList.ItemTemplate = itemTemplate;
            rootGrid.Children.Add(challengesList);

            var topBar = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(60) }
                },
                Background = new LinearGradientBrush
                {
                    EndPoint = new Point(0, 1),
                    GradientStops =
                    {
                        new GradientStop(Color.FromHex("#FF000000"), 0f),
                        new GradientStop(Color.FromHex("#AA000000"), 1f)
                    }
                }
            };
            Grid.SetRow(topBar, 0);

            var logo = new CachedImage
            {
                Margin = new Thickness(16, 10, 10, 0),
                HeightRequest = 40,
                Source = (ImageSource)((IMarkupExtension)new ThemedResource { Path = "secondary_logo_white.png" }).ProvideValue(null)
            };
            topBar.Children.Add(logo);
            rootGrid.Children.Add(topBar);

            Content = rootGrid;
        }

        /// <summary>
        /// The tabs and the search controls are bound to IsSearchOn in opposite directions, with
        /// the shared inverter on the tabs, so exactly one group shows at a time.
        /// </summary>
        private View CreateHeader(IValueConverter inverter)
        {
            var tabs = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            CreateTab("Fresh", 0, new Thickness(0, 0, 8, 0), new Thickness(0, 4, 8, 0)),
                            CreateTab("My Challenges", 1, new Thickness(8, 0, 0, 0), new Thickness(8, 4, 0, 0))
                        }
                    },
                    CreateTopChallenge()
                }
            };
            // The newest-challenge card sits inside this layout, so it is hidden whenever the tabs
            // are hidden.
            tabs.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSearchOn", converter: inverter));

            // The entry is kept in the searchEntry field as well as being placed in the layout.
            // Typed text flows two-way into SearchText through the default Entry binding.
            searchEntry = new Entry
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = "Search content",
                PlaceholderColor = FindResource<Color>("neutral4Color"),
                TextColor = FindResource<Color>("neutral1Color")
            };
            searchEntry.SetBinding(Entry.TextProperty, "SearchText");

            var searchBox = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = FindResource<Color>("neutral10Color"),
                CornerRadius = 20,
                HasShadow = false,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsClippedToBounds = true,
                Content = new StackLayout
                {
                    Margin = new Thickness(12, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Children =
                    {
                        new Label
                        {
                            Style = FindResource<Style>("IconStyle"),
                            Text = "\uF002",
                            TextColor = FindResource<Color>("neutral1Color"),
                            VerticalOptions = LayoutOptions.Center
                        },
                        searchEntry
                    }
                }
            };

            // The label acts as a button: a tap runs SearchChallengesCommand with no parameter.
            var searchButton = new Label
            {
                Margin = new Thickness(8, 0),
                Style = FindResource<Style>("AssistiveTextLabelStyle"),
                Text = "Search",
                VerticalOptions = LayoutOptions.Center
            };
            var searchTap = new TapGestureRecognizer();
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "SearchChallengesCommand");
            searchButton.GestureRecognizers.Add(searchTap);

            var searchRow = new StackLayout
            {
                Margin = new Thickness(8, 0, 0, 16),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { searchBox, searchButton }
            };
            // This row uses a plain binding, not the inverter, so it shows only while a search is
            // active.
            searchRow.SetBinding(VisualElement.IsVisibleProperty, "IsSearchOn");

            var orderingLabel = new Label
            {
                Margin = new Thickness(8, 0),
                Style = FindResource<Style>("AssistiveTextLabelStyle"),
                TextColor = FindResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            };
            orderingLabel.SetBinding(Label.TextProperty, "CurrentOrdering");

            var orderingRow = new StackLayout
            {
                Margin = new Thickness(16, 0, 8, 16),
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Children =
                {
                    new Label
                    {
                        FontFamily = "fa_light",
                        FontSize = 17,
                        Text = "\uF883",
                        TextColor = FindResource<Color>("neutral1Color")
                    },
                    orderingLabel
                }
            };
            // The ordering row also shows only while searching. Tapping anywhere in the row, glyph
            // or text, runs SetOrderingCommand.
            orderingRow.SetBinding(VisualElement.IsVisibleProperty, "IsSearchOn");
            var orderingTap = new TapGestureRecognizer();
            orderingTap.SetBinding(TapGestureRecognizer.CommandProperty, "SetOrderingCommand");
            orderingRow.GestureRecognizers.Add(orderingTap);

            // The top padding of 60 matches the top bar's height, so the header starts below the
            // bar that overlays the list.
            return new StackLayout
            {
                Padding = new Thickness(0, 60, 0, 0),
                Children = { tabs, searchRow, orderingRow }
            };
        }

        /// <summary>
        /// Builds one tab as a two-row grid: the label sits in the Auto row and an underline bar in
        /// the 7-unit row. Both are styled by triggers that compare SelectedIndex with this tab's
        /// index.
        /// </summary>
        private View CreateTab(string text, int index, Thickness labelMargin, Thickness barMargin)
        {
            // The index is used in string form as the trigger Value. For example, the Fresh tab
            // gets "0", so its label turns neutral1 and its bar shows when SelectedIndex is 0.
            // Meanwhile the My Challenges tab ("1") stays neutral5 with its bar hidden.
            var selectedValue = index.ToString();

            var label = new Label
            {
                Margin = labelMargin,
                FontAttributes = FontAttributes.Bold,
                Style = FindResource<Style>("SmallTitleLabelStyle"),
                Text = text,
                TextColor = FindResource<Color>("neutral5Color"),
                VerticalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.End
            };
            var selectedTextTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("SelectedIndex"),
                Value = selectedValue
            };
            selectedTextTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindResource<Color>("neutral1Color") });
            label.Triggers.Add(selectedTextTrigger);

            // The int index is the command parameter, so the command receives 0 or 1.
            var tap = new TapGestureRecognizer { CommandParameter = index };
            // The command is taken from the ancestor Page's BindingContext instead of this
            // element's own BindingContext.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ChangeSelectedIndexCommand", source: PageSource()));
            label.GestureRecognizers.Add(tap);

            // The bar starts hidden and is shown only by the selected-index trigger below.
            var bar = new BoxView
            {
                Margin = barMargin,
                CornerRadius = new CornerRadius(4),
                HeightRequest = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Center,
                Color = FindResource<Color>("accentColor1")
            };
            // Row 1 is the 7-unit row, so the bar sits under the label.
            Grid.SetRow(bar, 1);
            var selectedBarTrigger = new DataTrigger(typeof(BoxView))
            {
                Binding = new Binding("SelectedIndex"),
                Value = selectedValue
            };
            selectedBarTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            bar.Triggers.Add(selectedBarTrigger);

            return new Grid
            {
                Margin = new Thickness(0, 0, 0, 4),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(7) }
                },
                VerticalOptions = LayoutOptions.End,
                Children = { label, bar }
            };
        }

        /// <summary>
        /// Builds the newest-challenge card. It stacks photo, shade and text in a single grid cell,
        /// so later children draw on top. The content comes from TopChallenge sub-properties of the
        /// inherited BindingContext.
        /// </summary>
        private View CreateTopChallenge()
        {
            var photo = new CachedImage { Aspect = Aspect.AspectFill };
            photo.SetBinding(CachedImage.SourceProperty, "TopChallenge.Photo");

            // The gradient runs from top to bottom and darkens toward the bottom, where the text
            // stack is aligned.
            var shade = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                    GradientStops =
                    {
                        new GradientStop(Color.FromHex("#00000000"), 0f),
                        new GradientStop(Color.FromHex("#CC000000"), 1f)
                    }
                }
            };

            // Only StartPoint is set, so the brush's default EndPoint applies and the gradient
            // runs horizontally from accentColor2 to accentColor1.
            var badge = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 2,
                HasShadow = false,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Start,
                IsClippedToBounds = true,
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    GradientStops =
                    {
                        new GradientStop(FindResource<Color>("accentColor2"), 0f),
                        new GradientStop(FindResource<Color>("accentColor1"), 1f)
                    }
                },
                Content = new Label
                {
                    Margin = new Thickness(4, 0),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Start,
                    Style = FindResource<Style>("BadgeTextLabelStyle"),
                    Text = "Newest Challenge",
                    TextTransform = TextTransform.Uppercase,
                    VerticalOptions = LayoutOptions.Center
                }
            };

            var title = new Label
            {
                Style = FindResource<Style>("Heading1LabelStyle"),
                TextColor = FindResource<Color>("whiteColor")
            };
            title.SetBinding(Label.TextProperty, "TopChallenge.Title");

            var description = new Label { Style = FindResource<Style>("StoryTextLabelStyle") };
            description.SetBinding(Label.TextProperty, "TopChallenge.Description");

            var card = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new Grid
                {
                    Children =
                    {
                        photo,
                        shade,
                        new StackLayout
                        {
                            Margin = new Thickness(16, 24),
                            Spacing = 4,
                            VerticalOptions = LayoutOptions.End,
                            Children = { badge, title, description }
                        }
                    }
                }
            };
            // The height comes from the ancestor Page's Height, passed with the parameter "0.5"
            // through the heightConverter registered in InitializeComponent. It therefore updates
            // whenever the page is resized.
            card.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", converter: FindResource<IValueConverter>("heightConverter"), converterParameter: "0.5", source: PageSource()));
            // The binding makes the card visible only when HasTopChallenge is true. The trigger
            // below also hides it while IsSearchOn is true.
            card.SetBinding(VisualElement.IsVisibleProperty, "HasTopChallenge");

            var searchTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("IsSearchOn"),
                Value = "True"
            };
            searchTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            card.Triggers.Add(searchTrigger);

            // A tap on the card passes TopChallenge.Id to NavigateToChallengeDetailsCommand.
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "NavigateToChallengeDetailsCommand");
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TopChallenge.Id");
            card.GestureRecognizers.Add(tap);

            return card;
        }

        /// <summary>
        /// A new source object is created on each call. It resolves to the nearest Page above the
        /// bound element in the visual tree.
        /// </summary>
        private static RelativeBindingSource PageSource()
        {
            return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page));
        }

        /// <summary>
        /// The local dictionary takes precedence over application-wide resources. A key missing
        /// from both makes the application dictionary's indexer throw, and a value of another type
        /// fails the cast.
        /// </summary>
        private T FindResource<T>(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
