/*
 * Builds, in code, the data template that lays out one event session as a four-row grid: its name,
 * a details block, the attendance badges and a separator line. The caller passes in the template
 * used to draw each speaker. Every label, badge and bound list reads from the session item's
 * binding context, using the paths Name, Speakers, Location, SpeakersFormatted, IsInPerson and
 * IsVirtual. Styles and colors come from FindResource, which checks this view's resources before
 * the application's.
 */
using BelbeVia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials {
    public partial class EventSessions : ContentView {
        /// <summary>
        /// A key defined in this view's own dictionary wins over the application-wide one of the
        /// same name. The application dictionary is only consulted when the local dictionary is
        /// null or lacks the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateSessionTemplate(DataTemplate speakerTemplate)
        {
            // The factory runs each time the template is instantiated, so every session item gets
            // its own fresh controls. The four Auto rows each take only the height of their
            // content.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var nameLabel = new Label
                {
                    Style = (Style)FindResource("LabelStyle")
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                // No row is set on the name label, so it sits in row 0 by default.
                grid.Children.Add(nameLabel);

                var detailsLayout = new StackLayout
                {
                    Margin = new Thickness(0, 8, 0, 6),
                    Spacing = 8
                };
                Grid.SetRow(detailsLayout, 1);

                // A spacing of -10 makes each speaker item overlap the previous one by 10 units,
                // so the speakers show as a stacked row.
                var speakersLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = -10
                };
                speakersLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Speakers");
                BindableLayout.SetItemTemplate(speakersLayout, speakerTemplate);
                detailsLayout.Children.Add(speakersLayout);

                var locationLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = (Style)FindResource("LabelStyle")
                };
                locationLabel.SetBinding(Label.TextProperty, "Location");
                locationLabel.TextColor = (Color)FindResource("neutral2Color");
                locationLabel.VerticalOptions = LayoutOptions.Center;
                detailsLayout.Children.Add(locationLabel);

                var speakerNamesLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Style = (Style)FindResource("LabelStyle")
                };
                // The binding is one-way, so the label only shows the item's formatted speakers
                // text and never writes back to it.
                speakerNamesLabel.SetBinding(Label.TextProperty, "SpeakersFormatted", BindingMode.OneWay);
                speakerNamesLabel.TextColor = (Color)FindResource("neutral2Color");
                speakerNamesLabel.VerticalOptions = LayoutOptions.Center;
                detailsLayout.Children.Add(speakerNamesLabel);

                grid.Children.Add(detailsLayout);

                var badgesLayout = new StackLayout
                {
                    Margin = new Thickness(0, 6, 0, 0),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 4
                };
                Grid.SetRow(badgesLayout, 2);

                var inPersonBadge = new IconBadge();
                inPersonBadge.SetValue(IconBadge.IconProperty, "\uE00D");
                // Each badge's visibility follows its own flag, so a session can show both badges,
                // either one, or neither.
                inPersonBadge.SetBinding(VisualElement.IsVisibleProperty, "IsInPerson");
                inPersonBadge.SetValue(IconBadge.TextProperty, "In Person");
                badgesLayout.Children.Add(inPersonBadge);

                var virtualBadge = new IconBadge();
                virtualBadge.SetValue(IconBadge.IconProperty, "\uF03D");
                virtualBadge.SetBinding(VisualElement.IsVisibleProperty, "IsVirtual");
                virtualBadge.SetValue(IconBadge.TextProperty, "Virtual Event");
                badgesLayout.Children.Add(virtualBadge);

                grid.Children.Add(badgesLayout);

                var separator = new Line
                {
                    Margin = new Thickness(0, 14, 0, 8),
                    Opacity = 0.3
                };
                Grid.SetRow(separator, 3);
                // "whiteColor" holds a Color, so the stroke is a solid brush of it.
                separator.Stroke = new SolidColorBrush((Color)FindResource("whiteColor"));
                // The line runs horizontally at height 0 from x 0 to x 1000. Its margin adds 14
                // units of space above it and 8 below.
                separator.X1 = 0;
                separator.X2 = 1000;
                separator.Y1 = 0;
                separator.Y2 = 0;
                grid.Children.Add(separator);

                return grid;
            });
        }
    }
}
