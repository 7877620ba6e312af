/*
 * Builds, in code, the view for one interest row and returns it as object, the shape a
 * DataTemplate factory takes. A black vertical stack holds a two-column grid with the item's Name
 * on the left and a checkbox bound to IsSelected on the right. Tapping anywhere on the row runs a
 * command taken from the page's binding context, passing the row's item. Colours come from
 * application resources, so those keys must exist before this runs.
 */
using System;
using TaldeRex.Api;
using TaldeRex.Lib;
using BelbeVia.Models.Ui;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Sharpnado.Shadows;

namespace BelbeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupsPage : BaseContentPage
    {        
        object LoadDataTemplate()
        {
            // The casts and indexer reads need each named resource key. A missing key throws, and
            // a non-Color value fails the cast.
            StackLayout interestRowView = new StackLayout
            {
                Margin = new Thickness(8, 0, 0, 0),
                BackgroundColor = (Color)Application.Current.Resources["blackColor"],
                HeightRequest = 40,
                Orientation = StackOrientation.Vertical
            };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            // Source = page makes the path resolve against the page's BindingContext rather than
            // the row's. The row's own BindingContext is the interest item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = page, Path = "BindingContext.ToggleSpecificInterestCommand" });
            // Path "." binds to the row's BindingContext itself, so the command receives the whole
            // item.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
            interestRowView.GestureRecognizers.Add(tapGestureRecognizer);

            // "*" gives the name whatever the fixed column leaves. In a 300-wide grid, padding 1
            // leaves 298, so the checkbox gets 40 and the name gets 258.
            Grid interestGridView = new Grid
            {
                Padding = new Thickness(1),
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                    new ColumnDefinition{ Width = new GridLengthTypeConverter().ConvertFromInvariantString("40") }
                }
            };

            // Name
            StackLayout interestNameContainerView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };
            Grid.SetColumn(interestNameContainerView, 0);

            Label interestNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = (Color)Application.Current.Resources["whiteColor"]
            };
            interestNameLabel.SetBinding(Label.TextProperty, new Binding { Path = "Name" });
            // While IsSelected matches "True", the name turns accentColor12. When it stops
            // matching, the trigger restores the white set above.
            interestNameLabel.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsSelected"),
                Value = "True",
                Setters = { new Setter { Property = Label.TextColorProperty, Value = Application.Current.Resources["accentColor12"] } }
            });

            interestNameContainerView.Children.Add(interestNameLabel);
            interestGridView.Children.Add(interestNameContainerView);

            // Checkbox
            StackLayout checkBoxContainerView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(checkBoxContainerView, 1);

            Plugin.InputKit.Shared.Controls.CheckBox interestCheckBoxView = new Plugin.InputKit.Shared.Controls.CheckBox
            {
                BackgroundColor = (Color)Application.Current.Resources["blackColor"],
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IconColor = (Color)Application.Current.Resources["accentColor12"],
                Color = (Color)Application.Current.Resources["blackColor"],
                Type = Plugin.InputKit.Shared.Controls.CheckBox.CheckType.Check
            };

            // The tick mirrors the same IsSelected that recolours the label, so both change
            // together.
            interestCheckBoxView.SetBinding(Plugin.InputKit.Shared.Controls.CheckBox.IsCheckedProperty, new Binding
            {
                Path = "IsSelected"
            });

            checkBoxContainerView.Children.Add(interestCheckBoxView);

            interestGridView.Children.Add(checkBoxContainerView);

            interestRowView.Children.Add(interestGridView);

            // The stack is the outermost element and carries the tap recognizer, so a tap anywhere
            // on the row reaches the command.
            return interestRowView;
        }
    }
}
