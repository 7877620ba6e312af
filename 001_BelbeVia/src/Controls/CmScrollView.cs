/*
 * A scroll view with a bindable ScrollEnabled flag, defaulting to true, that does not itself stop
 * scrolling; each change of the flag is reported through the ToggleScroll delegate for subscribers
 * to act on.
 */
using System;
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    public class CmScrollView : ScrollView
    {
        public static BindableProperty ScrollEnabledProperty =
            BindableProperty.Create(
                nameof(ScrollEnabled),
                typeof(bool),
                typeof(ContentCard),
                true,
                BindingMode.OneWay,
                propertyChanged:
                OnScrollEnabledPropertyChanged);

        public bool ScrollEnabled
        {
            get => (bool)GetValue(ScrollEnabledProperty);
            set => SetValue(ScrollEnabledProperty, value);
        }

        public EventHandler ToggleScroll;

        /// <summary>
        /// Xamarin.Forms calls this only when the stored value actually changes, so setting true
        /// twice raises nothing; subscribers receive the view as sender and null arguments, and
        /// read ScrollEnabled for the new state.
        /// </summary>
        private static void OnScrollEnabledPropertyChanged(
            BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is CmScrollView cmScrollView)
            {
                cmScrollView.ToggleScroll?.Invoke(bindable, null);
            }
        }
    }
}
