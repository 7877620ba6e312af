/*
 * Android renderer for every Xamarin.Forms ListView. When the element is a CmListView, it answers
 * that control's ScrollToTop event by smoothly scrolling the native list back to the first row.
 */
using Android.Content;
using Android.Widget;
using BelbeVia.Controls;
using BelbeVia.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListViewNew = Xamarin.Forms.ListView;

[assembly: ExportRenderer(typeof(ListViewNew), typeof(CmListViewRenderer))]

namespace BelbeVia.Droid.Renderers
{
    public class CmListViewRenderer : ListViewRenderer
    {
        public CmListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListViewNew> e)
        {
            base.OnElementChanged(e);

            if (Element is CmListView view)
            {
                view.ScrollToTop += ScrollToTop;
            }
        }

        public void ScrollToTop(object sender, EventArgs e)
        {
            // Position 0 with a zero pixel offset brings the first row flush with the list's top
            // edge.
            Control.SmoothScrollToPositionFromTop(0, 0);
        }
    }
}
