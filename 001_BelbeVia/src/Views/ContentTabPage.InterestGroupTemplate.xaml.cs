/*
 * Builds the item template for a list of interest groups. Each group shows a heading bound to its
 * name, then a sideways-scrolling two-row grid of its selected interests drawn with the
 * selected-interest template. Styles and colors are looked up in the page's resources first, then
 * in the application's.
 */
using System;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable enable

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentTabPage : BaseContentPage
    {
        private DataTemplate CreateInterestGroupTemplate()
        {
            // The factory runs once per rendered group, so each group gets its own views, bound to
            // that group as binding context.
            return new DataTemplate(() =>
            {
                var groupLayout = new StackLayout();

                var nameLabel = new Label
                {
                    Margin = new Thickness(16, 32, 16, 16),
                    Style = (Style)FindStaticResource("Heading2LabelStyle")!
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(InterestGroup.Name));
                // A missing key returns null, and unboxing null to Color throws when the template
                // is instantiated.
                nameLabel.TextColor = (Color)FindStaticResource("neutral1Color")!;
                groupLayout.Children.Add(nameLabel);

                var interestsView = new CollectionView
                {
                    HeightRequest = 160,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems
                };
                interestsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(InterestGroup.SelectedInterests));
                interestsView.VerticalOptions = LayoutOptions.Start;
                // With horizontal orientation, Span 2 means two rows that scroll sideways within
                // the 160 height.
                interestsView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    HorizontalItemSpacing = 4,
                    Span = 2,
                    VerticalItemSpacing = 4
                };
                interestsView.ItemTemplate = CreateSelectedInterestTemplate();
                groupLayout.Children.Add(interestsView);

                return groupLayout;
            });
        }

        private object? FindStaticResource(string key)
        {
            // The page is checked first, so a page key overrides an application key with the same
            // name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
