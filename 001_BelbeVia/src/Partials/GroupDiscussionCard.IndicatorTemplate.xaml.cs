/*
 * Builds the data template for the card's indicator dots: an 8-by-8 clipped, rounded frame around
 * a box whose colour switches from a neutral resource to an accent resource while the bound item
 * is selected. Both colours are looked up through the card's resource helper.
 */
using System;
using System.IO;
using System.Windows.Input;
using BelbeVia.Common;
using BelbeVia.Controls;
using BelbeVia.Interfaces;
using BelbeVia.Models;
using BelbeVia.Models.Ui;
using BelbeVia.Partials;
using BelbeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelbeVia.Partials
{
    public partial class GroupDiscussionCard : ContentView
    {
        #region =====    INDICATOR    =====
        private DataTemplate CreateIndicatorTemplate()
        {
            return new DataTemplate(() =>
            {
                var dot = new BoxView
                {
                    BackgroundColor = (Color)GetStaticResource("neutral5Color"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                // Binds to IsSelected on each indicator item's binding context and applies the
                // accent setter only while that value matches "True". Otherwise the base neutral
                // colour stays.
                var selectedTrigger = new DataTrigger(typeof(BoxView))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = GetStaticResource("accentColor1")
                });
                dot.Triggers.Add(selectedTrigger);

                // A corner radius of 4 is half the 8-unit size, so clipping the box to this frame
                // draws a circle rather than a square.
                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 4f,
                    HasShadow = false,
                    HeightRequest = 8,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    IsClippedToBounds = true,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 8,
                    Content = dot
                };

                // The outer layout also requests 8 by 8, holding each indicator slot at the dot's
                // size.
                return new StackLayout
                {
                    HeightRequest = 8,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 8,
                    Children = { frame }
                };
            });
        }

        /// <summary>
        /// Checks the card's own resources before the application's, so a key defined on the card
        /// overrides an app-wide one. Returns null when neither dictionary has the key.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
        #endregion
    }
}
