/*
 * A Grid that exposes two row heights, a keyboard height and a keyboard-shown flag as bindable
 * properties, and sets its own bottom margin from a supplied keyboard height minus those row
 * heights.
 */
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    public class KeyboardView : Grid
    {
        /// <summary>
        /// Each of the four bindable properties here is registered with TwoWay binding, so values
        /// set on the view can flow back to a bound source.
        /// </summary>
        public static BindableProperty TagsRowHeightProperty = BindableProperty.Create(nameof(TagsRowHeight), typeof(double), typeof(KeyboardView), null,
          BindingMode.TwoWay);

        public static BindableProperty ChallengeRowHeightProperty = BindableProperty.Create(nameof(ChallengeRowHeight), typeof(double), typeof(KeyboardView), null,
          BindingMode.TwoWay);

        public static BindableProperty KeyboardHeightProperty = BindableProperty.Create(nameof(KeyboardHeight), typeof(double), typeof(KeyboardView), null,
            BindingMode.TwoWay);

        public static BindableProperty IsKeyboardShownProperty = BindableProperty.Create(nameof(IsKeyboardShown),
        typeof(bool),
        typeof(KeyboardView),
        null,
        BindingMode.TwoWay);

       public double TagsRowHeight
        {
            get { return (double)GetValue(TagsRowHeightProperty); }
            set { SetValue(TagsRowHeightProperty, value); }
        }

        public double ChallengeRowHeight
        {
            get { return (double)GetValue(ChallengeRowHeightProperty); }
            set { SetValue(ChallengeRowHeightProperty, value); }
        }

        public double KeyboardHeight
        {
            get { return (double)GetValue(KeyboardHeightProperty); }
            set { SetValue(KeyboardHeightProperty, value); }
        }

        public bool IsKeyboardShown
        {
            get { return (bool)GetValue(IsKeyboardShownProperty); }
            set { SetValue(IsKeyboardShownProperty, value); }
        }

        public bool SetMarginNotEnabled { get; set; }

        /// <summary>
        /// Subtracts a fixed 60 plus both row heights from the given height to get the bottom
        /// margin, e.g. 300 - 60 - 40 - 50 leaves 150; left, top and right become zero, and the
        /// KeyboardHeight property itself is not read.
        /// </summary>
        public void SetMargin(double keyboardHeight)
        {
            this.Margin = new Thickness(0, 0, 0, keyboardHeight - 60 - this.ChallengeRowHeight -this.TagsRowHeight);
        }
	}
}
