/*
 * Android renderer for every Xamarin.Forms Editor. Once the native control exists, it strips the
 * default background and padding and sets the text cursor to the cm_cursor drawable, choosing
 * between the public API and a JNI field write by Android version.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using BelbeVia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditorNew = Xamarin.Forms.Editor;
using TextViewNew = Android.Widget.TextView;

[assembly: ExportRenderer(typeof(EditorNew), typeof(CmEditorRenderer))]

namespace BelbeVia.Droid.Renderers
{
    public class CmEditorRenderer : EditorRenderer
    {
        public CmEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<EditorNew> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Without the default background and padding, the text sits flush with the bounds
                // the Forms layout assigns.
                Control.SetBackground(null);
                Control.SetPadding(0, 0, 0, 0);


                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    Control.SetTextCursorDrawable(Resource.Drawable.cm_cursor);
                else
                {
                    // SetTextCursorDrawable exists only from API 29, so older devices get the
                    // resource id written straight into TextView's int field mCursorDrawableRes.
                    IntPtr textViewClass = JNIEnv.FindClass(typeof(TextViewNew));
                    IntPtr mCursorDrawableResProperty = JNIEnv.GetFieldID(textViewClass, "mCursorDrawableRes", "I");
                    JNIEnv.SetField(Control.Handle, mCursorDrawableResProperty, Resource.Drawable.cm_cursor);
                }

            }

        }
    }
}
