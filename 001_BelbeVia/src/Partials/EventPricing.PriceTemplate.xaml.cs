/*
 * Builds, in code, the row template for a list of prices: a product name and formatted amount side
 * by side, followed by a faint dashed white separator. Styles and colours come from
 * GetStaticResource, which looks in this view's resources first, then the application's.
 * CreatePricesBinding binds to an item's Prices collection.
 */
using System.Collections.Generic;
using BelbeVia.Models.Ui;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials {
    public partial class EventPricing : ContentView {
        private static Binding CreatePricesBinding() {
            return new Binding(nameof(EventPricingItem.Prices));
        }

        private DataTemplate CreatePriceTemplate() {
            // The factory runs for each row that is created, so every row gets its own controls,
            // and their bindings resolve against that row's Price.
            return new DataTemplate(() => {
                var priceLayout = new StackLayout();

                var headersGrid = new StackLayout {
                    Margin = new Thickness(0.0, 8.0, 0.0, 4.0),
                    Orientation = StackOrientation.Horizontal
                };

                var titleLabel = new Label {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap
                };
                titleLabel.Style = (Style)GetStaticResource("SmallTitleLabelStyle");
                titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Price.ProductName)));
                titleLabel.TextColor = Color.White;
                // The fixed widths of 220 for the name and 75 for the amount keep the columns
                // aligned from row to row, and a long name wraps instead of pushing the amount
                // aside.
                titleLabel.WidthRequest = 220.0;
                headersGrid.Children.Add(titleLabel);

                var priceLabel = new Label {
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End
                };
                priceLabel.Style = (Style)GetStaticResource("SmallTitleLabelStyle");
                priceLabel.SetBinding(Label.TextProperty, new Binding(nameof(Price.AmountFormatted), BindingMode.OneWay));
                priceLabel.WidthRequest = 75.0;
                headersGrid.Children.Add(priceLabel);

                priceLayout.Children.Add(headersGrid);

                var dashedLine = new Line {
                    Opacity = 0.5
                };
                dashedLine.Stroke = new SolidColorBrush((Color)GetStaticResource("whiteColor"));
                // This gives dashes 4 units long with gaps of 5, starting 10 units into the
                // pattern, and X2 of 1000 sets a fixed line length whatever the row width.
                dashedLine.StrokeDashArray = new DoubleCollection { 4.0, 5.0 };
                dashedLine.StrokeDashOffset = 10.0;
                dashedLine.X1 = 0.0;
                dashedLine.X2 = 1000.0;
                dashedLine.Y1 = 0.0;
                dashedLine.Y2 = 0.0;
                priceLayout.Children.Add(dashedLine);

                return priceLayout;
            });
        }

        /// <summary>
        /// A key defined in this view overrides the app-wide one. A missing key throws while a row
        /// is being built, so a label is never shown without its style.
        /// </summary>
        private object GetStaticResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
