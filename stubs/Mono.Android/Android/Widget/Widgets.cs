// Stand-in for the Android.Widget views the renderers use: TextView/EditText/Switch/ListView and the layouts.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        Java.Lang.ICharSequence text = new Java.Lang.String("");

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => text.ToString();
            set => text = new Java.Lang.String(value ?? "");
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => text;
            set => text = value ?? new Java.Lang.String("");
        }

        public IMovementMethod MovementMethod { get; set; }

        public int TextCursorDrawable { get; private set; }

        /// <summary>
        /// The colour is dropped in this stub; Android uses it for the link spans.
        /// </summary>
        public void SetLinkTextColor(Color color)
        {
        }

        public void SetTextCursorDrawable(int drawable) => TextCursorDrawable = drawable;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Switch : TextView
    {
        public Switch(Context context) : base(context)
        {
        }

        public Drawable TrackDrawable { get; set; } = new ColorDrawable(Color.Gray);
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Does nothing in this stub; Android scrolls the list to that item.
        /// </summary>
        public void SmoothScrollToPositionFromTop(int position, int offset)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }
    }

    public enum LayoutRules
    {
        AlignParentBottom = 12,
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int w, int h) : base(w, h)
            {
            }

            /// <summary>
            /// The rule is ignored in this stub; Android keeps it to place the child.
            /// </summary>
            public void AddRule(LayoutRules verb)
            {
            }
        }
    }
}
