/*
 * ImageButton with two extra colour properties, both defaulting to Color.Default; this class only
 * stores them, and nothing here applies them to the drawn button.
 */
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    /// <summary>
    /// An image button that also carries the tint and outline colours the pages set.
    /// </summary>
    public class TaldeRexImageButton : ImageButton
    {
        /// <summary>
        /// Color.Default means no colour was chosen, so code that reads these values can tell an
        /// unset property from an explicit colour.
        /// </summary>
        public static BindableProperty SubImageColorProperty =
            BindableProperty.Create(nameof(SubImageColor), typeof(Color), typeof(TaldeRexImageButton), Color.Default, BindingMode.OneWay);

        public static BindableProperty OutlineColorProperty =
            BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(TaldeRexImageButton), Color.Default, BindingMode.OneWay);

        public Color SubImageColor
        {
            get => (Color)GetValue(SubImageColorProperty);
            set => SetValue(SubImageColorProperty, value);
        }

        public Color OutlineColor
        {
            get => (Color)GetValue(OutlineColorProperty);
            set => SetValue(OutlineColorProperty, value);
        }
    }
}
