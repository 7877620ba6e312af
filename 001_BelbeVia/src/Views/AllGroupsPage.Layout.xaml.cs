/*
 * Builds the page's UI in code: a group list with a header and title bar, and a filters panel,
 * both placed in the same root grid cell. Only one panel shows at a time, because one binds to
 * FiltersShown and the other to its negation.
 */
using System.Collections.Generic;
using BelbeVia.Controls;
using BelbeVia.Converters;
using BelbeVia.Enums;
using System.Linq;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Views
{
    public partial class AllGroupsPage : BaseContentPage
    {
        private void InitializeComponent()
        {
            var inverter = new NegateBooleanConverter();
            var resources = new ResourceDictionary();

            page = this;
            Resources = resources;
            resources.Add("inverter", inverter);
            IsCustomTitle = true;

            var rootGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } }
            };

            // Group list
            var groupsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            groupsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("FiltersShown", converter: inverter));

            var listContainer = new StackLayout();
            Grid.SetRow(listContainer, 0);
            Grid.SetRowSpan(listContainer, 2);

            listContainer.Children.Add(new StackLayout { HeightRequest = 60 });

            var noDataLabel = new Label
            {
                Margin = new Thickness(16, 92),
                Style = FindStaticResource<Style>("TitleDescriptionLabelStyle")
            };
            noDataLabel.SetBinding(VisualElement.IsVisibleProperty, "IsEmpty");
            noDataLabel.SetBinding(Label.TextProperty, "NoDataText");
            listContainer.Children.Add(noDataLabel);

            var groupsList = new ListView(ListViewCachingStrategy.RecycleElementAndDataTemplate)
            {
                Margin = new Thickness(0),
                BackgroundColor = FindStaticResource<Color>("blackColor"),
                HeightRequest = 10000,
                RowHeight = 190,
                SelectionMode = ListViewSelectionMode.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            groupsList.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEmpty", converter: inverter));
            groupsList.ItemAppearing += ListView_ItemAppearing;
            groupsList.SetBinding(ListView.ItemsSourceProperty, "Items");
            groupsList.ItemTemplate = CreateGroupTemplate();

            var listHeader = new StackLayout
            {
                Margin = new Thickness(16),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            listHeader.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEmpty", converter: inverter));

            var filtersButtonGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = 46 } }
            };

            var filtersFrame = new Frame
            {
                Padding = new Thickness(0),
                BackgroundColor = FindStaticResource<Color>("accentColor1"),
                BorderColor = FindStaticResource<Color>("accentColor1"),
                CornerRadius = 23f,
                HorizontalOptions = LayoutOptions.Start,
                IsClippedToBounds = true
            };
            var filtersTap = new TapGestureRecognizer();
            filtersTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleFiltersCommand");
            filtersFrame.GestureRecognizers.Add(filtersTap);

            var noFiltersTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("SelectedFilters.Count"),
                Value = "0"
            };
            noFiltersTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            noFiltersTrigger.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = FindStaticResource<object>("neutral2Color") });
            filtersFrame.Triggers.Add(noFiltersTrigger);

            var filtersContent = new StackLayout
            {
                Margin = new Thickness(18, 2),
                Orientation = StackOrientation.Horizontal
            };

            filtersContent.Children.Add(new Label
            {
                FontFamily = "fa_light",
                FontSize = 17,
                Text = "\uF0B0",
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            });

            var filtersTextLabel = new Label
            {
                Margin = new Thickness(8, 0),
                Style = FindStaticResource<Style>("AssistiveTextLabelStyle"),
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            };
            filtersTextLabel.SetBinding(Label.TextProperty, "FiltersText");
            filtersContent.Children.Add(filtersTextLabel);

            filtersContent.Children.Add(new Label
            {
                FontFamily = "fa_light",
                FontSize = 17,
                Text = "\uF0D7",
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            });

            filtersFrame.Content = filtersContent;
            filtersButtonGrid.Children.Add(filtersFrame);
            listHeader.Children.Add(filtersButtonGrid);

            var orderingLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            var orderingTap = new TapGestureRecognizer();
            orderingTap.SetBinding(TapGestureRecognizer.CommandProperty, "SetOrderingCommand");
            orderingLayout.GestureRecognizers.Add(orderingTap);

            orderingLayout.Children.Add(new Label
            {
                FontFamily = "fa_light",
                FontSize = 17,
                Text = "\uF884",
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            });

            var orderingLabel = new Label
            {
                Margin = new Thickness(8, 0),
                Style = FindStaticResource<Style>("AssistiveTextLabelStyle"),
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            };
            orderingLabel.SetBinding(Label.TextProperty, "CurrentOrdering");
            orderingLayout.Children.Add(orderingLabel);

            orderingLayout.Children.Add(new Label
            {
                FontFamily = "fa_light",
                FontSize = 17,
                Text = "\uF0D7",
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            });

            listHeader.Children.Add(orderingLayout);
            groupsList.Header = listHeader;
            listContainer.Children.Add(groupsList);
            groupsGrid.Children.Add(listContainer);

            var titleBar = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 40 },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Background = CreateHeaderBrush()
            };

            var backLayout = new StackLayout();
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
            backLayout.GestureRecognizers.Add(backTap);

            backLayout.Children.Add(new Label
            {
                Margin = new Thickness(16, 8, 0, 8),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = FindStaticResource<Style>("IconStyle"),
                Text = "\uF053",
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            });
            titleBar.Children.Add(backLayout);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStaticResource<Style>("SmallTitleLabelStyle"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetBinding(Label.TextProperty, "Name");
            titleBar.Children.Add(titleLabel);

            groupsGrid.Children.Add(titleBar);
            rootGrid.Children.Add(groupsGrid);

            // Filters panel
            var filtersGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 60 },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            filtersGrid.SetBinding(VisualElement.IsVisibleProperty, "FiltersShown");

            var filtersBody = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid.SetRow(filtersBody, 1);

            var interestsScroll = new ScrollView
            {
                Margin = new Thickness(16, 8)
            };
            Grid.SetRow(interestsScroll, 0);

            var interestsLayout = new StackLayout();
            interestsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Interests");

            var noInterestsTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("Interests.Count"),
                Value = "0"
            };
            noInterestsTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            interestsLayout.Triggers.Add(noInterestsTrigger);

            BindableLayout.SetItemTemplate(interestsLayout, new DataTemplate(LoadInterestGroupTemplate));

            interestsScroll.Content = interestsLayout;
            filtersBody.Children.Add(interestsScroll);

            var applyButton = new CmPrimaryButton
            {
                Margin = new Thickness(64, 32, 64, 32),
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(applyButton, 1);
            applyButton.SetValue(CmPrimaryButton.ButtonStyleProperty, ButtonType.PrimaryDefault);
            applyButton.SetBinding(CmPrimaryButton.CommandProperty, "ApplyFiltersCommand");
            applyButton.SetValue(CmPrimaryButton.TextProperty, "APPLY FILTERS");
            filtersBody.Children.Add(applyButton);

            filtersGrid.Children.Add(filtersBody);

            var filtersTitleBar = new Grid
            {
                Background = CreateHeaderBrush()
            };
            Grid.SetRow(filtersTitleBar, 0);

            var closeFiltersLabel = new Label
            {
                Padding = new Thickness(16, 8, 0, 8),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.Start,
                Style = FindStaticResource<Style>("IconStyle"),
                Text = "\uF053",
                TextColor = FindStaticResource<Color>("neutral1Color"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(closeFiltersLabel, 0);
            var closeFiltersTap = new TapGestureRecognizer();
            closeFiltersTap.SetBinding(TapGestureRecognizer.CommandProperty, "ToggleFiltersCommand");
            closeFiltersLabel.GestureRecognizers.Add(closeFiltersTap);
            filtersTitleBar.Children.Add(closeFiltersLabel);

            var filtersTitleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = FindStaticResource<Style>("SmallTitleLabelStyle"),
                Text = "Filters",
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(filtersTitleLabel, 1);
            filtersTitleBar.Children.Add(filtersTitleLabel);

            var resetLabel = new Label
            {
                Margin = new Thickness(8, 0),
                Padding = new Thickness(8, 0, 12, 0),
                HorizontalOptions = LayoutOptions.End,
                Style = FindStaticResource<Style>("AssistiveTextLabelStyle"),
                Text = "Reset",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(resetLabel, 2);
            var resetTap = new TapGestureRecognizer();
            resetTap.SetBinding(TapGestureRecognizer.CommandProperty, "ResetFiltersCommand");
            resetLabel.GestureRecognizers.Add(resetTap);
            filtersTitleBar.Children.Add(resetLabel);

            filtersGrid.Children.Add(filtersTitleBar);
            rootGrid.Children.Add(filtersGrid);

            SetValue(BaseContentPage.PageContentProperty, rootGrid);
        }

        /// <summary>
        /// Vertical gradient from opaque black at the top to about two-thirds opacity at the
        /// bottom.
        /// </summary>
        private static LinearGradientBrush CreateHeaderBrush()
        {
            return new LinearGradientBrush
            {
                EndPoint = new Point(0, 1),
                GradientStops =
                {
                    new GradientStop(new Color(0, 0, 0, 1), 0f),
                    new GradientStop(new Color(0, 0, 0, 0.6666666865348816), 1f)
                }
            };
        }

        private T FindStaticResource<T>(string key)
        {
            // Looks in page resources before application resources, so a page key shadows an app
            // key.
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return (T)value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }

            // A missing key throws instead of returning a default, so a wrong key fails while the
            // page is being built.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
