/*
 * Extends Frame with a bindable float TopCornersRadius that defaults to 0 and is stored through
 * the Xamarin.Forms property system.
 */
using Xamarin.Forms;

namespace BelbeVia.Controls
{
    public class PopupFrame : Frame
    {
        public PopupFrame()
        {

        }

        public static BindableProperty TopCornersRadiusProperty = BindableProperty.Create(
          "TopCornersRadius",
          typeof(float),
          typeof(PopupFrame),
          0f);


        public float TopCornersRadius
        {
            // The value may come from a binding or style, and reads 0f when unset.
            get { return (float)GetValue(TopCornersRadiusProperty); }
            set { SetValue(TopCornersRadiusProperty, value); }
        }
    }
}
