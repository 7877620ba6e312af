/*
 * Attached property that sets a Label's TextDecorations from a bool; on any other element the
 * value is stored but has no effect.
 */
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    public static class LabelEffects
    {
        /// <summary>
        /// Attached to a Label, underlines its text while true.
        /// </summary>
        public static readonly BindableProperty IsUnderlineProperty =
            BindableProperty.CreateAttached("IsUnderline", typeof(bool), typeof(LabelEffects), false, propertyChanged: OnIsUnderlineChanged);

        public static bool GetIsUnderline(BindableObject view) => (bool)view.GetValue(IsUnderlineProperty);

        public static void SetIsUnderline(BindableObject view, bool value) => view.SetValue(IsUnderlineProperty, value);

        /// <summary>
        /// Runs only on a change, so an unset label keeps its own decorations; false writes None,
        /// clearing any other decoration too.
        /// </summary>
        static void OnIsUnderlineChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Label label)
                label.TextDecorations = (bool)newValue ? TextDecorations.Underline : TextDecorations.None;
        }
    }
}
