/*
 * Builds in code the view tree for one interest group: a header with the group's name and an icon
 * label inside an expander, whose body lists the group's interests, then a name-only fallback row
 * and a faint horizontal line. The expander and the fallback row both carry data triggers on
 * Interests.Count against "0". When the count matches, the expander hides and the fallback shows.
 * Otherwise each keeps its default visibility: the expander shown, the fallback hidden. Colors and
 * styles come from dynamic resources, so they follow resource changes at runtime.
 */
namespace BelbeVia.Views {
    using Xamarin.CommunityToolkit.UI.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Shapes;

    public partial class GroupsPage : BelbeVia.Views.BaseContentPage {

        private sealed partial class InterestGroupTemplate
        {
            /// <summary>
            /// Returns object so the method can serve as a DataTemplate factory delegate; each call
            /// builds a fresh tree, so items never share view instances.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var groupLayout = new StackLayout();

                var headerLayout = new StackLayout
                {
                    Margin = new Thickness(0, 8),
                    Orientation = StackOrientation.Horizontal
                };

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Start
                };
                // The path resolves against the BindingContext each item receives from its
                // template, so the header shows that group's Name.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.SetDynamicResource(Label.TextColorProperty, "whiteColor");
                headerLayout.Children.Add(nameLabel);

                var arrowLabel = new Label
                {
                    Margin = new Thickness(16, 0),
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                arrowLabel.SetDynamicResource(VisualElement.StyleProperty, "IconStyle");
                arrowLabel.Text = "\uF0D7";
                arrowLabel.SetDynamicResource(Label.TextColorProperty, "whiteColor");
                headerLayout.Children.Add(arrowLabel);

                var expander = new Expander();
                // While Interests.Count matches "0", the setter hides the expander; once the
                // trigger stops matching, IsVisible returns to its default of true.
                expander.Triggers.Add(new DataTrigger(typeof(Expander))
                {
                    Binding = new Binding("Interests.Count"),
                    Value = "0",
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
                });
                expander.Header = headerLayout;

                var contentLayout = new StackLayout
                {
                    Padding = new Thickness(0, 8)
                };

                var interestsLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.Start
                };
                // Each element of Interests becomes one child of this layout, built by the item
                // template set below.
                interestsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Interests");
                // A new item-template instance is created for every group tree, and the current
                // root value is passed on to it unchanged.
                var interestTemplate = new bk { root = root };
                // Wrapping the method as a DataTemplate lets the bindable layout call it once per
                // interest.
                BindableLayout.SetItemTemplate(interestsLayout, new DataTemplate(interestTemplate.LoadDataTemplate));
                contentLayout.Children.Add(interestsLayout);

                expander.Content = contentLayout;
                groupLayout.Children.Add(expander);

                // Starts hidden so it appears only through the trigger below, which is the exact
                // opposite of the expander's trigger; for any count exactly one of the two is
                // visible.
                var emptyGroupLayout = new StackLayout
                {
                    HeightRequest = 40,
                    IsVisible = false,
                    Orientation = StackOrientation.Vertical
                };
                emptyGroupLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "blackColor");
                emptyGroupLayout.Triggers.Add(new DataTrigger(typeof(StackLayout))
                {
                    Binding = new Binding("Interests.Count"),
                    Value = "0",
                    Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = true } }
                });

                var emptyGroupGrid = new Grid
                {
                    Padding = new Thickness(1)
                };
                emptyGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The star column takes all width left after the fixed 40-unit column, and that
                // right-hand column holds no child here.
                emptyGroupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

                var emptyNameLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(emptyNameLayout, 0);

                var emptyNameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start
                };
                emptyNameLabel.SetBinding(Label.TextProperty, "Name");
                emptyNameLabel.SetDynamicResource(Label.TextColorProperty, "whiteColor");
                emptyNameLabel.VerticalOptions = LayoutOptions.FillAndExpand;
                emptyNameLayout.Children.Add(emptyNameLabel);

                emptyGroupGrid.Children.Add(emptyNameLayout);
                emptyGroupLayout.Children.Add(emptyGroupGrid);
                groupLayout.Children.Add(emptyGroupLayout);

                var separator = new Line
                {
                    Opacity = 0.3
                };
                separator.SetDynamicResource(Shape.StrokeProperty, "whiteColor");
                // The line is a fixed segment from x 0 to x 1000 at y 0, so its length doesn't
                // follow the page width.
                separator.X1 = 0d;
                separator.X2 = 1000d;
                separator.Y1 = 0d;
                separator.Y2 = 0d;
                groupLayout.Children.Add(separator);

                return groupLayout;
            }
        }
    }
}
