/*
 * Builds the groups page, whose XAML bindings resolve against the injected view model, and
 * supplies a template for each interest group. The template shows the group's name as a heading
 * above a horizontally scrolling list of its interests. Styles and colours come from a lookup that
 * checks the page's resources before the application's.
 */
using BelbeVia.Models.Ui;
using BelbeVia.ViewModels;
using Xamarin.Forms;

namespace BelbeVia.Views
{
    public partial class GroupsPage : BaseContentPage
    {
        public GroupsPage(GroupsPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        private DataTemplate CreateInterestGroupTemplate()
        {
            // The factory runs each time the template is realized, so every group gets its own
            // layout, bound to that item's InterestGroup.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout();

                var nameLabel = new Label
                {
                    Margin = new Thickness(16, 20, 16, 16),
                    Style = (Style)FindResource("Heading2LabelStyle")
                };
                nameLabel.SetBinding(Label.TextProperty, nameof(InterestGroup.Name));
                // The cast throws at runtime if the key holds something other than a Color.
                nameLabel.TextColor = (Color)FindResource("neutral1Color");
                layout.Children.Add(nameLabel);

                var interestsView = new CollectionView
                {
                    HeightRequest = 99,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems
                };
                interestsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(InterestGroup.Interests));
                interestsView.VerticalOptions = LayoutOptions.Start;
                interestsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 4
                };
                interestsView.ItemTemplate = CreateInterestTemplate();
                layout.Children.Add(interestsView);

                return layout;
            });
        }

        private object FindResource(string key)
        {
            // A page-level entry overrides an application-wide one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // This fallback does no presence check, unlike the page lookup above.
            return Application.Current.Resources[key];
        }
    }
}
