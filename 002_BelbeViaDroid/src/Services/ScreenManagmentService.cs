/*
 * Every method works on MainActivity.Instance, either its window or its resources.
 * ResetScreenSettings undoes SetFullScreen and any free rotation by clearing the full-screen flag
 * and locking portrait.
 */
using Android.Content.PM;
using Android.Views;
using BelbeVia.Interfaces;
using Xamarin.Forms;

namespace BelbeVia.Droid.Services
{
    /// <summary>
    /// Orientation and full screen of MainActivity's window; insets and the status bar height
    /// from Android (insets in device-independent units, the height in pixels).
    /// </summary>
    public class ScreenManagmentService : IScreenManagmentService
    {
        public void ResetScreenSettings()
        {
            MainActivity.Instance.Window.ClearFlags(WindowManagerFlags.Fullscreen);
            SetLockedPortraitOrientation();
        }

        public void SetLockedPortraitOrientation()
        {
            MainActivity.Instance.RequestedOrientation = ScreenOrientation.Portrait;
        }

        public void SetFreeRotationOrientation()
        {
            MainActivity.Instance.RequestedOrientation = ScreenOrientation.Unspecified;
        }

        public void SetFullScreen()
        {
            MainActivity.Instance.Window.AddFlags(WindowManagerFlags.Fullscreen);
        }

        public Thickness GetSafeAreaInsets()
        {
            var activity = MainActivity.Instance;
            // RootWindowInsets is null while the view is not attached, and DisplayCutout is null
            // on a screen without a cutout. Both cases give zero insets.
            var cutout = activity.Window.DecorView.RootWindowInsets?.DisplayCutout;
            if (cutout == null)
                return new Thickness(0);

            // Cutout insets come in pixels. Dividing by density gives device-independent units: a
            // 84-pixel top inset at density 3.0 becomes 28.
            var density = activity.Resources.DisplayMetrics.Density;
            return new Thickness(cutout.SafeInsetLeft / density, cutout.SafeInsetTop / density,
                cutout.SafeInsetRight / density, cutout.SafeInsetBottom / density);
        }

        public int GetStatusBarHeight()
        {
            var resources = MainActivity.Instance.Resources;
            // Looks up Android's own status_bar_height dimension. An id of 0 means it was not
            // found, and the method then returns 0.
            var resourceId = resources.GetIdentifier("status_bar_height", "dimen", "android");
            return resourceId > 0 ? resources.GetDimensionPixelSize(resourceId) : 0;
        }
    }
}
