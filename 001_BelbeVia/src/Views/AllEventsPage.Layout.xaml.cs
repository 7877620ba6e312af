/*
 * Builds the events page's view tree in code. A root grid holds a two-row grid whose content stack
 * spans both rows, and a 60-unit header is drawn over the top row. Two list views bound to the
 * same "Items" source share the content area: "IsUpcoming" and its negation pick which one shows,
 * and "IsEmpty" swaps both for a no-data label. Colours and styles come from application resources
 * through GetResource.
 */
using BelbeVia.Converters;
using BelbeVia.Enums;
using BelbeVia.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class AllEventsPage : BaseContentPage
    {
        /// <summary>
        /// The content stack's 60-high spacer matches the header row, and the header grid is added
        /// after the content so it draws on top. The past list can also be shown by a trigger when
        /// "Type" equals EventsType.Past.
        /// </summary>
        private void InitializeComponent()
        {
            var inverter = new NegateBooleanConverter();
            Resources = new ResourceDictionary();
            Resources.Add("inverter", inverter);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("page", this);
            if (StyleId == null)
            {
                StyleId = "page";
            }
            page = this;

            SetValue(IsCustomTitleProperty, true);

            var rootGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            var contentLayout = new StackLayout();
            Grid.SetRow(contentLayout, 0);
            Grid.SetRowSpan(contentLayout, 2);

            contentLayout.Children.Add(new StackLayout { HeightRequest = 60 });

            var noDataLabel = new Label { Margin = new Thickness(16, 92) };
            noDataLabel.SetBinding(IsVisibleProperty, "IsEmpty");
            noDataLabel.Style = (Style)GetResource("TitleDescriptionLabelStyle");
            noDataLabel.SetBinding(Label.TextProperty, "NoDataText");
            contentLayout.Children.Add(noDataLabel);

            var listsLayout = new StackLayout();
            listsLayout.SetBinding(IsVisibleProperty, new Binding("IsEmpty", converter: inverter));

            var upcomingEventsList = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                Margin = new Thickness(16, 0),
                BackgroundColor = (Color)GetResource("blackColor"),
                HasUnevenRows = true,
                HeightRequest = 10000
            };
            upcomingEventsList.SetBinding(IsVisibleProperty, "IsUpcoming");
            upcomingEventsList.SeparatorVisibility = SeparatorVisibility.None;
            upcomingEventsList.ItemAppearing += ListView_ItemAppearing;
            upcomingEventsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");
            upcomingEventsList.SelectionMode = ListViewSelectionMode.None;
            upcomingEventsList.VerticalOptions = LayoutOptions.FillAndExpand;
            upcomingEventsList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;

            var upcomingTemplate = CreateEventTemplate();
            upcomingEventsList.ItemTemplate = upcomingTemplate;
            upcomingEventsList.Header = CreateOrderingHeader(inverter);
            listsLayout.Children.Add(upcomingEventsList);

            var pastEventsList = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                Margin = new Thickness(16, 0),
                BackgroundColor = (Color)GetResource("blackColor"),
                HasUnevenRows = true,
                HeightRequest = 10000
            };
            pastEventsList.SetBinding(IsVisibleProperty, new Binding("IsUpcoming", converter: inverter));
            pastEventsList.ItemAppearing += ListView_ItemAppearing;
            pastEventsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Items");
            pastEventsList.SelectionMode = ListViewSelectionMode.None;
            pastEventsList.SeparatorVisibility = SeparatorVisibility.None;
            pastEventsList.VerticalOptions = LayoutOptions.FillAndExpand;
            pastEventsList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;

            var pastTrigger = new DataTrigger(typeof(ListView))
            {
                Binding = new Binding("Type"),
                Value = EventsType.Past
            };
            pastTrigger.Setters.Add(new Setter { Property = IsVisibleProperty, Value = true });
            pastEventsList.Triggers.Add(pastTrigger);

            var pastTemplate = CreatePastEventTemplate();
            pastEventsList.ItemTemplate = pastTemplate;
            pastEventsList.Header = CreateOrderingHeader(inverter);
            listsLayout.Children.Add(pastEventsList);

            contentLayout.Children.Add(listsLayout);
            mainGrid.Children.Add(contentLayout);

            var headerBackground = new LinearGradientBrush { EndPoint = new Point(0, 1) };
            headerBackground.GradientStops.Add(new GradientStop { Offset = 0f, Color = new Color(0, 0, 0, 1) });
            headerBackground.GradientStops.Add(new GradientStop { Offset = 1f, Color = new Color(0, 0, 0, 0.6666666865348816) });

            var headerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Background = headerBackground
            };

            var backLayout = new StackLayout();
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            backLayout.GestureRecognizers.Add(backTap);

            var backLabel = new Label
            {
                Margin = new Thickness(16, 8, 0, 8),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = (Style)GetResource("IconStyle"),
                Text = "\uF053",
                TextColor = (Color)GetResource("neutral1Color"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            backLayout.Children.Add(backLabel);
            headerGrid.Children.Add(backLayout);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetResource("SmallTitleLabelStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetBinding(Label.TextProperty, "Name");
            headerGrid.Children.Add(titleLabel);

            mainGrid.Children.Add(headerGrid);
            rootGrid.Children.Add(mainGrid);

            SetValue(PageContentProperty, rootGrid);
        }

        /// <summary>
        /// Called once per list because each list needs its own header view. The row is hidden
        /// while "IsEmpty" is true.
        /// </summary>
        private Grid CreateOrderingHeader(IValueConverter inverter)
        {
            var headerGrid = new Grid();

            var orderingRow = new StackLayout
            {
                Margin = new Thickness(16),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            orderingRow.SetBinding(IsVisibleProperty, new Binding("IsEmpty", converter: inverter));

            var orderingButton = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var orderingTap = new TapGestureRecognizer();
            // Tapping anywhere in the button stack runs the bound command, and the label beside it
            // shows "CurrentOrdering".
            orderingTap.SetBinding(TapGestureRecognizer.CommandProperty, "SetOrderingCommand");
            orderingButton.GestureRecognizers.Add(orderingTap);

            orderingButton.Children.Add(new Label
            {
                FontFamily = "fa_light",
                FontSize = 17,
                Text = "\uF884",
                TextColor = (Color)GetResource("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            });

            var orderingLabel = new Label
            {
                Margin = new Thickness(8, 0),
                Style = (Style)GetResource("AssistiveTextLabelStyle"),
                TextColor = (Color)GetResource("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            };
            orderingLabel.SetBinding(Label.TextProperty, "CurrentOrdering");
            orderingButton.Children.Add(orderingLabel);

            orderingButton.Children.Add(new Label
            {
                FontFamily = "fa_light",
                FontSize = 17,
                Text = "\uF0D7",
                TextColor = (Color)GetResource("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            });

            orderingRow.Children.Add(orderingButton);
            headerGrid.Children.Add(orderingRow);
            return headerGrid;
        }

        /// <summary>
        /// Looks only in the application's resources, not the page's own dictionary, so every key
        /// used must be defined there.
        /// </summary>
        private static object GetResource(string key)
        {
            return Application.Current.Resources[key];
        }
    }
}
