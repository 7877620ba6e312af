/*
 * Builds, in code, the view for one InterestGroup, with every binding resolved against the
 * BindingContext the view receives. The view holds two versions of the group. One is an Expander
 * whose header shows the group name and whose content lists its Interests. The other is a plain
 * bar that shows only the name. Data triggers on Interests.Count decide which version is visible,
 * and a thin divider closes the view.
 */
using BelbeVia.Models.Ui;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;


namespace BelbeVia.Views
{
    public partial class AllGroupsPage : BaseContentPage
    {
        /// <summary>
        /// Each call builds a new, independent tree of views, so no view is shared between groups.
        /// </summary>
        private View LoadInterestGroupTemplate()
        {
            var container = new StackLayout();

            var expander = new Expander();
            // The trigger hides the Expander while Interests.Count equals 0. When the count
            // changes to a non-zero value, the setter is withdrawn and IsVisible goes back to its
            // default of true.
            var hideWhenEmpty = new DataTrigger(typeof(Expander))
            {
                Binding = new Binding(nameof(InterestGroup.Interests) + ".Count"),
                Value = 0
            };
            hideWhenEmpty.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            expander.Triggers.Add(hideWhenEmpty);

            // The header row places the name on the left, and EndAndExpand pushes the arrow label
            // to the right edge.
            var header = new StackLayout
            {
                Margin = new Thickness(0, 8),
                Orientation = StackOrientation.Horizontal
            };

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(InterestGroup.Name));
            // The colour is looked up by resource key instead of being fixed, so it follows any
            // change to that resource.
            nameLabel.SetDynamicResource(Label.TextColorProperty, "whiteColor");
            header.Children.Add(nameLabel);

            var arrowLabel = new Label
            {
                Margin = new Thickness(16, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "\uF0D7"
            };
            // The style and the colour both come from dynamic resources, which lets the glyph's
            // look be set outside this method.
            arrowLabel.SetDynamicResource(VisualElement.StyleProperty, "IconStyle");
            arrowLabel.SetDynamicResource(Label.TextColorProperty, "whiteColor");
            header.Children.Add(arrowLabel);

            expander.Header = header;

            var content = new StackLayout
            {
                Padding = new Thickness(0, 8)
            };

            var interestsList = new StackLayout
            {
                Margin = new Thickness(0, 0),
                VerticalOptions = LayoutOptions.Start
            };
            interestsList.SetBinding(BindableLayout.ItemsSourceProperty, nameof(InterestGroup.Interests));
            // Each interest gets its row from CreateInterestItemTemplate; an empty list adds no children
            // here.
            BindableLayout.SetItemTemplate(interestsList, CreateInterestItemTemplate());
            content.Children.Add(interestsList);

            expander.Content = content;
            container.Children.Add(expander);

            // The bar starts hidden, and its trigger shows it only when the count is 0. For
            // example, a count of 0 hides the Expander and shows the bar, while a count of 3 shows
            // the Expander and leaves the bar hidden.
            var emptyGroupBar = new StackLayout
            {
                HeightRequest = 40,
                IsVisible = false,
                Orientation = StackOrientation.Vertical
            };
            emptyGroupBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "blackColor");
            var showWhenEmpty = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(InterestGroup.Interests) + ".Count"),
                Value = 0
            };
            showWhenEmpty.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            emptyGroupBar.Triggers.Add(showWhenEmpty);

            var barGrid = new Grid
            {
                Padding = new Thickness(1)
            };
            // Column 0 takes all remaining width and column 1 is fixed at 40 units. Only column 0
            // gets a child here.
            barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            barGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var barNameContainer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(barNameContainer, 0);

            var barNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            barNameLabel.SetBinding(Label.TextProperty, nameof(InterestGroup.Name));
            barNameLabel.SetDynamicResource(Label.TextColorProperty, "whiteColor");
            barNameContainer.Children.Add(barNameLabel);

            barGrid.Children.Add(barNameContainer);
            emptyGroupBar.Children.Add(barGrid);
            container.Children.Add(emptyGroupBar);

            var divider = new Line
            {
                Opacity = 0.3,
                X1 = 0,
                X2 = 1000,
                Y1 = 0,
                Y2 = 0
            };
            divider.SetDynamicResource(Shape.StrokeProperty, "whiteColor");
            container.Children.Add(divider);

            return container;
        }
    }
}
