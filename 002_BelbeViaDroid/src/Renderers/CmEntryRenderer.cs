/*
 * Android renderer for every Xamarin.Forms Entry that mirrors the Editor renderer. It clears the
 * background and padding of the native control, then applies the cm_cursor drawable as the text
 * cursor: through the public setter on Android 10 and later, and through JNI on earlier versions.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using BelbeVia.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using EntryNew = Xamarin.Forms.Entry;
using TextViewNew = Android.Widget.TextView;

[assembly: ExportRenderer(typeof(EntryNew), typeof(CmEntryRenderer))]

namespace BelbeVia.Droid.Renderers
{
    public class CmEntryRenderer : EntryRenderer
    {

        public CmEntryRenderer(Context context) : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<EntryNew> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Removing the background drops the stock EditText look, and zero padding aligns
                // the text with the Forms bounds.
                Control.SetBackground(null);
                Control.SetPadding(0, 0, 0, 0);




                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    Control.SetTextCursorDrawable(Resource.Drawable.cm_cursor);
                else
                {
                    // Before API 29 there is no cursor setter, so the JNI field id for
                    // mCursorDrawableRes is looked up on TextView and set on this control's
                    // handle.
                    IntPtr textViewClass = JNIEnv.FindClass(typeof(TextViewNew));
                    IntPtr mCursorDrawableResProperty = JNIEnv.GetFieldID(textViewClass, "mCursorDrawableRes", "I");
                    JNIEnv.SetField(Control.Handle, mCursorDrawableResProperty, Resource.Drawable.cm_cursor);
                }

            }

        }


    }
}
