/*
 * Builds, in code, the row template for an interest list on AllGroupsPage. Each row shows the
 * item's Name beside a check box, both following the item's IsSelected. Tapping anywhere on the
 * row sends the item to the page view model's ToggleSpecificInterestCommand. Colors come from
 * FindColor, which searches page resources before application resources.
 */
using System;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using InputCheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace BelbeVia.Views
{
    public partial class AllGroupsPage : BaseContentPage
    {
        private DataTemplate CreateInterestItemTemplate()
        {
            // The factory builds a new view tree each time the template is instantiated, so rows
            // never share views, recognizers or triggers.
            return new DataTemplate(() =>
            {
                var root = new StackLayout
                {
                    Margin = new Thickness(8, 0, 0, 0),
                    BackgroundColor = FindColor("blackColor"),
                    HeightRequest = 40,
                    Orientation = StackOrientation.Vertical
                };

                var tap = new TapGestureRecognizer();
                // The binding's source is the page rather than the row, so this path reaches the
                // page's view model command; the row's own context is an interest item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ToggleSpecificInterestCommand", source: this));
                // "." binds the whole item, so the command receives the tapped interest itself.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(tap);

                var grid = new Grid { Padding = new Thickness(1) };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The check box gets a fixed 40-unit column, and the name takes the remaining
                // width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

                var nameStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(nameStack, 0);

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = FindColor("whiteColor"),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

                // While IsSelected matches "True", the name turns from whiteColor to
                // accentColor12, and it reverts to white when the trigger stops matching.
                var selectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindColor("accentColor12") });
                nameLabel.Triggers.Add(selectedTrigger);

                nameStack.Children.Add(nameLabel);
                grid.Children.Add(nameStack);

                var checkStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(checkStack, 1);

                var checkBox = new InputCheckBox
                {
                    BackgroundColor = FindColor("blackColor"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    IconColor = FindColor("accentColor12")
                };
                checkBox.SetBinding(InputCheckBox.IsCheckedProperty, new Binding("IsSelected"));
                checkBox.Type = InputCheckBox.CheckType.Check;
                checkBox.Color = FindColor("blackColor");

                checkStack.Children.Add(checkBox);
                grid.Children.Add(checkStack);
                root.Children.Add(grid);

                return root;
            });
        }

        private Color FindColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            // Keys missing from the page fall back to application resources; a key found in
            // neither, or a value that is not a Color, makes the lookup or the cast throw.
            return (Color)Application.Current.Resources[key];
        }
    }
}
