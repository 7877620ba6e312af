/*
 * Android renderer for every Xamarin.Forms Switch that tints the native switch track with the
 * application color resource neutral9Color.
 */
using Android.Graphics;
using Android.Widget;
using BelbeVia.Droid.Renderers;
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SwitchNew = Xamarin.Forms.Switch;

[assembly: ExportRenderer(typeof(SwitchNew), typeof(CmSwitchRenderer))]

namespace BelbeVia.Droid.Renderers
{
    public class CmSwitchRenderer : SwitchRenderer
    {
        public CmSwitchRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SwitchNew> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // The lookup needs an application resource named neutral9Color holding a
                // Xamarin.Forms Color; a missing key or another type throws here.
                Control.TrackDrawable.SetTint(((Xamarin.Forms.Color)PrismApplicationBase.Current.Resources["neutral9Color"]).ToAndroid());
             }
        }
    }
}
