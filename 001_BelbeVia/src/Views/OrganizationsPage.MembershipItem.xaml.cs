/*
 * Builds one membership row in code rather than XAML. The row is a dark, tappable stack holding a
 * two-column grid, with the bound name on the left and a check box on the right, followed by a
 * faint separator line. Colors come from GetResourceValue. The name label's text color follows the
 * item's Selected value through data triggers, and the check box writes that same value back
 * through a two-way binding.
 */
using System;
using BelbeVia.Common;
using BelbeVia.ViewModels;
using FFImageLoading.Transformations;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using InputCheckBox = Plugin.InputKit.Shared.Controls.CheckBox;

namespace BelbeVia.Views
{
    public partial class OrganizationsPage : BaseContentPage
    {
        /// <summary>
        /// Checks the page's own resources first, then falls back to the application-wide
        /// dictionary, whose indexer throws if the key is absent there as well.
        /// </summary>
        private object GetResourceValue(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call returns a fresh view. No BindingContext is set here, so the Name and Selected
        /// bindings resolve against whatever context the caller or parent supplies.
        /// </summary>
        private View CreateMembershipItem()
        {
            var itemLayout = new StackLayout
            {
                BackgroundColor = (Color)GetResourceValue("blackColor"),
                HeightRequest = 40d,
                Orientation = StackOrientation.Vertical
            };

            // A tap anywhere on the row, not only on the check box, is routed to
            // slMembershipsItem_Tapped.
            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += slMembershipsItem_Tapped;
            itemLayout.GestureRecognizers.Add(tapGesture);

            // The star column takes the width left after the fixed 40-unit check-box column. For
            // example, a 300-wide row minus 1 unit of padding per side leaves 298, so the name
            // gets 258.
            var grid = new Grid { Padding = new Thickness(1d) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            var nameLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(nameLayout, 0);

            var nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = (Color)GetResourceValue("whiteColor"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            // This trigger and the one below swap the label color between accentColor12 and
            // whiteColor as Selected changes.
            var selectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Selected"),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = GetResourceValue("accentColor12")
            });
            nameLabel.Triggers.Add(selectedTrigger);

            var unselectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Selected"),
                Value = "False"
            };
            unselectedTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = GetResourceValue("whiteColor")
            });
            nameLabel.Triggers.Add(unselectedTrigger);

            nameLayout.Children.Add(nameLabel);
            grid.Children.Add(nameLayout);

            var checkLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(checkLayout, 1);

            var checkBox = new InputCheckBox
            {
                BackgroundColor = (Color)GetResourceValue("blackColor"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IconColor = (Color)GetResourceValue("accentColor12"),
                Type = InputCheckBox.CheckType.Check,
                Color = (Color)GetResourceValue("blackColor")
            };
            // Toggling the box raises cb_CheckChanged and, through the two-way binding, updates
            // Selected on the bound item, which also recolors the name label.
            checkBox.CheckChanged += cb_CheckChanged;
            checkBox.SetBinding(InputCheckBox.IsCheckedProperty, new Binding("Selected", BindingMode.TwoWay));

            checkLayout.Children.Add(checkBox);
            grid.Children.Add(checkLayout);
            itemLayout.Children.Add(grid);

            // Draws a horizontal line at y 0, 1000 units long, at 30% opacity, beneath the grid.
            var separator = new Line
            {
                Opacity = 0.3,
                Stroke = new SolidColorBrush((Color)GetResourceValue("whiteColor")),
                X1 = 0d,
                X2 = 1000d,
                Y1 = 0d,
                Y2 = 0d
            };
            itemLayout.Children.Add(separator);

            return itemLayout;
        }
    }
}
