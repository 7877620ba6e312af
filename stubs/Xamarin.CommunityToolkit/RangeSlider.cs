// Stand-in for Xamarin.CommunityToolkit.UI.Views.RangeSlider: a plain view whose LowerValue/UpperValue stay within 0..MaximumValue and in order.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class RangeSlider : ContentView
    {
        public static readonly BindableProperty MaximumValueProperty =
            BindableProperty.Create(nameof(MaximumValue), typeof(double), typeof(RangeSlider), 1d,
                propertyChanged: (b, o, n) => ((RangeSlider)b).Clamp());

        /// <summary>
        /// The lower bound is fixed at 0 and values are not rounded to steps, because this stub has
        /// no MinimumValue or StepValue, unlike the toolkit's RangeSlider.
        /// </summary>
        public static readonly BindableProperty LowerValueProperty =
            BindableProperty.Create(nameof(LowerValue), typeof(double), typeof(RangeSlider), 0d, BindingMode.TwoWay,
                coerceValue: (b, v) => Math.Max(0d, Math.Min((double)v, ((RangeSlider)b).UpperValue)));

        public static readonly BindableProperty UpperValueProperty =
            BindableProperty.Create(nameof(UpperValue), typeof(double), typeof(RangeSlider), 1d, BindingMode.TwoWay,
                coerceValue: (b, v) => Math.Min(((RangeSlider)b).MaximumValue, Math.Max((double)v, ((RangeSlider)b).LowerValue)));

        // Setting a value again runs its coercion against the new maximum.
        void Clamp()
        {
            UpperValue = UpperValue;
            LowerValue = LowerValue;
        }

        public double MaximumValue
        {
            get => (double)GetValue(MaximumValueProperty);
            set => SetValue(MaximumValueProperty, value);
        }

        public double LowerValue
        {
            get => (double)GetValue(LowerValueProperty);
            set => SetValue(LowerValueProperty, value);
        }

        public double UpperValue
        {
            get => (double)GetValue(UpperValueProperty);
            set => SetValue(UpperValueProperty, value);
        }
    }
}
