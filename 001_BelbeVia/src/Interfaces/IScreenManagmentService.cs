using Xamarin.Forms;

namespace BelbeVia.Interfaces
{
    public interface IScreenManagmentService
    {
        /// <summary>
        /// Undoes orientation and full-screen changes made through this service.
        /// </summary>
        void ResetScreenSettings();

        void SetLockedPortraitOrientation();

        /// <summary>
        /// Sets settings back to auto-rotation mode (whatever that current settings is)
        /// </summary>
        void SetFreeRotationOrientation();

        /// <summary>
        /// Hides status-bar (at least in Android) 
        /// </summary>
        void SetFullScreen();

        /// <summary>
        /// Return the safe area size (notch cutout and other corners of rounded screens)
        /// </summary>
        Thickness GetSafeAreaInsets();

        /// <summary>
        /// Gets current status-bar height - this height will change when displaying incoming/ongoing calls
        /// </summary>
        int GetStatusBarHeight();
    }
}
