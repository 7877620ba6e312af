/*
 * Builds in code the view for one event pricing card: a rounded dark frame holding a four-row
 * grid. The title, subtitle and list of prices bind to the card's item, and each price row is
 * built by a nested price template that shares the same root. The register button's command binds
 * to the element named "control" on root, so root must be set before LoadDataTemplate runs. Styles
 * and colors come from FindResource, which looks in root's resources first and then in the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelbeVia.Enums;
using BelbeVia.Models.Ui;
using BelbeVia.Resources;

namespace BelbeVia.Partials
{
    public partial class EventPricing : ContentView
    {
        private sealed partial class PricingCardTemplate
        {
            /// <summary>
            /// DataTemplate calls this for each card it creates, so every card gets its own
            /// controls, bindings and trigger, and the pricing item becomes its binding context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    BackgroundColor = Color.FromRgb(28, 42, 58),
                    BorderColor = Color.Transparent,
                    CornerRadius = 16f,
                    HasShadow = false,
                    IsClippedToBounds = true
                };

                // The columns are a fixed 125 and 145, so the card is 270 units wide. The prices
                // row is Auto, so the card grows with the number of prices.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 125 },
                        new ColumnDefinition { Width = 145 }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 45 },
                        new RowDefinition { Height = 25 },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 84 }
                    }
                };

                var titleLabel = new Label
                {
                    Margin = new Thickness(16, 16, 16, 0),
                    Style = (Style)FindResource("Heading1LabelStyle")
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumnSpan(titleLabel, 2);
                grid.Children.Add(titleLabel);

                // The negative top margin of -8 pulls the subtitle up toward the title row.
                var subtitleLabel = new Label
                {
                    Margin = new Thickness(16, -8, 16, 0),
                    TextColor = Color.White
                };
                subtitleLabel.SetBinding(Label.TextProperty, new Binding("Subtitle"));
                Grid.SetRow(subtitleLabel, 1);
                Grid.SetColumnSpan(subtitleLabel, 2);
                grid.Children.Add(subtitleLabel);

                var pricesLayout = new StackLayout
                {
                    Margin = new Thickness(16, 0, 16, 0)
                };
                Grid.SetRow(pricesLayout, 2);
                Grid.SetColumnSpan(pricesLayout, 2);
                pricesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Prices"));
                // Passing root lets each price row find resources and named elements the same way
                // this card does.
                var priceTemplate = new PriceTemplate { root = root };
                BindableLayout.SetItemTemplate(pricesLayout, new DataTemplate(priceTemplate.LoadDataTemplate));
                grid.Children.Add(pricesLayout);

                var registerButton = new Button
                {
                    Margin = new Thickness(16, 32, 16, 16),
                    CommandParameter = EventType.InPersonOnly,
                    Style = (Style)FindResource("QuaternaryButtonStyle"),
                    Text = "REGISTER"
                };
                Grid.SetRow(registerButton, 3);
                // The binding source is the element named "control", not the pricing item, so the
                // command comes from the host view. Every card passes EventType.InPersonOnly as
                // its parameter.
                registerButton.SetBinding(Button.CommandProperty, new Binding("RegisterForEventCommand", source: root.FindByName<object>("control")));

                // When IsCurrentPricing matches "False", the button turns neutral5Color and is
                // disabled. Otherwise it keeps its style and stays enabled.
                var notCurrentTrigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsCurrentPricing"),
                    Value = "False"
                };
                notCurrentTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = FindResource("neutral5Color") });
                notCurrentTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
                registerButton.Triggers.Add(notCurrentTrigger);
                grid.Children.Add(registerButton);

                card.Content = grid;
                return card;
            }

            /// <summary>
            /// If root or its resources are null, or root lacks the key, the lookup falls back to
            /// Application.Current.Resources. That indexer throws when the key is missing there
            /// too.
            /// </summary>
            private object FindResource(string key)
            {
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }

                return Application.Current.Resources[key];
            }
        }
    }
}
